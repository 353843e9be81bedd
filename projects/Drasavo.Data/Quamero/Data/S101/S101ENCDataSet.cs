/*
 * Holds the decoded content of one S-101 data set: a general information record, a coordinate
 * reference system record, and lists of information, point, multipoint, curve, composite curve,
 * surface and feature records. A decoder fills it step by step. Each NewRecord overload opens a
 * record of one kind, and the Add overloads that follow attach fields to the last record of the
 * matching kind, so a field must arrive after the record it belongs to. GetAllRecords indexes the
 * records by their identifier key. ApplyUpdate merges another data set's records into these lists
 * according to each record's update instruction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Drasavo.Data.S57;
using Quamero.Data.IHO;


namespace Quamero.Data.S101
{
    public class S101ENCDataSet
    {
        /// <summary>
        /// Set only by the matching NewRecord overload and null until then; GetAllRecords reads
        /// through it without a null check.
        /// </summary>
        private S101DataSetGeneralInformationRecord s101DataSetGeneralInformationRecord;
        /// <summary>
        /// Set only by the matching NewRecord overload and null until then; GetAllRecords reads
        /// through it without a null check.
        /// </summary>
        private S101DataSetCoordinateReferenceSystem s101DataSetCoordinateReferenceSystem;
        /// <summary>
        /// Filled on the first GetAllRecords call and returned as is on every later call.
        /// </summary>
        private Dictionary<string, object> allRecords;
        /// <summary>
        /// Collects the feature records that ApplyUpdate inserted or used as replacements; deleted
        /// features are not added, and nothing in this class clears the set.
        /// </summary>
        public HashSet<S101FeatureTypeRecord> AutomaticUpdates = new HashSet<S101FeatureTypeRecord>();

        /// <summary>
        /// Only the record lists are created here; the two single records, the code tables and the
        /// cache stay null until something assigns them.
        /// </summary>
        public S101ENCDataSet()
        {
            InformationRecords = new List<S101DataSetInformationRecord>();
            PointRecords = new List<S101PointRecord>();
            MultiPointsRecords = new List<S101MultiPointRecord>();
            CurveRecords = new List<S101CurveRecord>();
            CompositeCurvesRecords = new List<S101CompositeCurveRecord>();
            SurfaceRecords = new List<S101SurfaceRecord>();
            FeaturesRecords = new List<S101FeatureTypeRecord>();
        }

        /// <summary>
        /// Replaces any earlier general information record and returns the new one, so the caller
        /// can keep filling it.
        /// </summary>
        public S101DataSetGeneralInformationRecord NewRecord(S101DataSetIdentificationField idField)
        {
            s101DataSetGeneralInformationRecord = new S101DataSetGeneralInformationRecord(idField);
            return GeneralInformationRecord;
        }
        /// <summary>
        /// Same pattern for the coordinate reference system record: a second call overwrites the
        /// first.
        /// </summary>
        public S101DataSetCoordinateReferenceSystem NewRecord(S101CoordinateReferenceSystemRecordIdentifierField idField)
        {
            s101DataSetCoordinateReferenceSystem = new S101DataSetCoordinateReferenceSystem(idField);
            return CoordinateReferenceSystem;
        }
        /// <summary>
        /// The list-based overloads append a new record, which then receives the Add calls for its
        /// kind until another record of that kind is opened; they return nothing, so callers reach
        /// the record through the list.
        /// </summary>
        public void NewRecord(S101InformationTypeIdentifierField idField)
        {
            S101DataSetInformationRecord record = new S101DataSetInformationRecord(idField);
            InformationRecords.Add(record);
        }
        public void NewRecord(S101PointRecordIdentifierField idField)
        {
            S101PointRecord record = new S101PointRecord(idField);
            PointRecords.Add(record);
        }
        public void NewRecord(S101MultiPointRecordIdentifierField idField)
        {
            S101MultiPointRecord record = new S101MultiPointRecord(idField);
            MultiPointsRecords.Add(record);
        }
        public void NewRecord(S101CurveRecordIdentifierField idField)
        {
            S101CurveRecord record = new S101CurveRecord(idField);
            if (record != null)
            {
                CurveRecords.Add(record);
            }
        }
        public void NewRecord(S101CompositeCurveIdentifierField idField)
        {
            S101CompositeCurveRecord record = new S101CompositeCurveRecord(idField);
            if (record != null)
            {
                CompositeCurvesRecords.Add(record);
            }
        }
        public void NewRecord(S101SurfaceRecordIdentifier idField)
        {
            S101SurfaceRecord record = new S101SurfaceRecord(idField);
            if (record != null)
            {
                SurfaceRecords.Add(record);
            }
        }
        public void NewRecord(S101FeatureTypeRecordIdentifierField idField)
        {
            S101FeatureTypeRecord record = new S101FeatureTypeRecord(idField);
            if (record != null)
            {
                FeaturesRecords.Add(record);
            }
        }
        /// <summary>
        /// An attribute goes to the last feature record whenever any feature record exists,
        /// otherwise to the last information record; if neither exists, it is dropped. Once the
        /// first feature has been opened, no later attribute can reach an information record.
        /// </summary>
        public void Add(S101AttributeField field)
        {
            S101DataSetInformationRecord infoRecord = InformationRecords.LastOrDefault();
            S101FeatureTypeRecord featureTypeRecord = FeaturesRecords.LastOrDefault();
            if (featureTypeRecord != null)
            {
                featureTypeRecord.AttributeFields.Add(field);
            }
            else
            {
                if (infoRecord != null)
                {
                    infoRecord.Attributes.Add(field);
                }
            }
        }
        /// <summary>
        /// Overwrites the 2D position of the last point record; ignored while no point record
        /// exists.
        /// </summary>
        public void Add(S101Coordinate2DIntegerField feild)
        {
            S101PointRecord pointRecord = PointRecords.LastOrDefault();
            if (pointRecord != null)
            {
                pointRecord.Point = feild.Point;
            }
        }
        /// <summary>
        /// Same as the 2D overload but sets Point3D; the two positions are stored separately, so
        /// one point can carry both.
        /// </summary>
        public void Add(S101Coordinate3DIntegerField feild)
        {
            S101PointRecord pointRecord = PointRecords.LastOrDefault();
            if (pointRecord != null)
            {
                pointRecord.Point3D = feild.Point;
            }
        }
        /// <summary>
        /// 3D coordinate lists go only to multipoints, replacing any earlier Points3D list.
        /// </summary>
        public void Add(S101Coordinate3DIntegerListField feild)
        {
            S101MultiPointRecord mutltipoint = MultiPointsRecords.LastOrDefault();
            if (mutltipoint != null)
            {
                mutltipoint.Points3D = feild.S101Point3D;
            }
        }
        /// <summary>
        /// A 2D coordinate list goes to the last curve if any curve exists, otherwise to the last
        /// multipoint. The owner is right only when every multipoint is read before the first
        /// curve; a multipoint that follows a curve would have its list assigned to that curve.
        /// </summary>
        public void Add(S101Coordinate2DIntegerListField feild)
        {
            S101MultiPointRecord multipointRecord = MultiPointsRecords.LastOrDefault();
            S101CurveRecord curveRecord = CurveRecords.LastOrDefault();
            if (curveRecord != null)
            {
                curveRecord.Points = feild.Points;
            }
            else if (multipointRecord != null)
            {
                multipointRecord.Points2D = feild.Points;
            }
        }
        /// <summary>
        /// Point associations append only to the last curve record and are dropped when no curve
        /// exists.
        /// </summary>
        public void Add(S101PointAssoicationField field)
        {
            S101CurveRecord curveRecord = CurveRecords.LastOrDefault();
            if (curveRecord != null)
            {
                curveRecord.PointAssociations.Add(field);
            }
        }

        /// <summary>
        /// Assigned, not appended: a later segment header replaces the earlier one on the same
        /// curve.
        /// </summary>
        public void Add(S101SegmentHeaderField field)
        {
            S101CurveRecord curveRecord = CurveRecords.LastOrDefault();
            if (curveRecord != null)
            {
                curveRecord.SegmentHeader = field;
            }
        }
        /// <summary>
        /// Curve components append to the last composite curve and are dropped when none exists.
        /// </summary>
        public void Add(S101CurveComponentField field)
        {
            S101CompositeCurveRecord compositeCurveRecord = CompositeCurvesRecords.LastOrDefault();
            if (compositeCurveRecord != null)
            {
                compositeCurveRecord.CurveComponentFields.Add(field);
            }
        }
        /// <summary>
        /// Ring associations append to the last surface record and are dropped when none exists.
        /// </summary>
        public void Add(S101RingAssociationField field)
        {
            S101SurfaceRecord curveRecord = SurfaceRecords.LastOrDefault();
            if (curveRecord != null)
            {
                curveRecord.RingAssoications.Add(field);
            }
        }

        /// <summary>
        /// Assigned, not appended: a later object identifier replaces the earlier one on the same
        /// feature.
        /// </summary>
        public void Add(S101FeatureObjectIdentifier field)
        {
            S101FeatureTypeRecord featureTypeRecord = FeaturesRecords.LastOrDefault();
            if (featureTypeRecord != null)
            {
                featureTypeRecord.ObjectIdentifier = field;
            }
        }
        /// <summary>
        /// Spatial associations, feature associations and masks each append to the last feature
        /// record and are dropped when no feature exists.
        /// </summary>
        public void Add(S101SpatialAssociationField field)
        {
            S101FeatureTypeRecord featureTypeRecord = FeaturesRecords.LastOrDefault();
            if (featureTypeRecord != null)
            {
                featureTypeRecord.SpatialAssoicationFields.Add(field);
            }
        }
        public void Add(S101FeatureAssociationField field)
        {
            S101FeatureTypeRecord featureTypeRecord = FeaturesRecords.LastOrDefault();
            if (featureTypeRecord != null)
            {
                featureTypeRecord.FeatureAssoicationFields.Add(field);
            }
        }
        public void Add(S101MaskedSpatialTypeField field)
        {
            S101FeatureTypeRecord featureTypeRecord = FeaturesRecords.LastOrDefault();
            if (featureTypeRecord != null)
            {
                featureTypeRecord.Masks.Add(field);
            }
        }
        /// <summary>
        /// Any kind of record can own an information association, so the owner is the last record
        /// of the highest-priority kind present: feature, surface, composite curve, curve,
        /// multipoint, point, then information. This picks the right owner only when records arrive
        /// grouped in the reverse of that order. For example, once a point record exists, the
        /// associations of a later information record go to that point.
        /// </summary>
        public void Add(S101InformationAssociationField field)
        {
            S101PointRecord pointRecord = PointRecords.LastOrDefault();
            S101DataSetInformationRecord infoRecord = InformationRecords.LastOrDefault();
            S101MultiPointRecord multipointRecord = MultiPointsRecords.LastOrDefault();
            S101CurveRecord curveRecord = CurveRecords.LastOrDefault();
            S101CompositeCurveRecord compositeCurveRecord = CompositeCurvesRecords.LastOrDefault();
            S101SurfaceRecord surfaceRecord = SurfaceRecords.LastOrDefault();
            S101FeatureTypeRecord featureTypeRecord = FeaturesRecords.LastOrDefault();
            if (featureTypeRecord != null)
            {
                featureTypeRecord.InformationAssociationFields.Add(field);
            }
            else if (surfaceRecord != null)
            {
                surfaceRecord.InformationAssociationFields.Add(field);
            }
            else if (compositeCurveRecord != null)
            {
                compositeCurveRecord.InformationAssociationFields.Add(field);
            }
            else if (curveRecord != null)
            {
                curveRecord.InformationAssociationFields.Add(field);
            }
            else if (multipointRecord != null)
            {
                multipointRecord.InformationAssociationFields.Add(field);
            }
            else if (pointRecord != null)
            {
                pointRecord.InformationAssociationFields.Add(field);
            }
            else if (infoRecord != null)
            {
                if (infoRecord != null)
                    infoRecord.InformationAssociationFields.Add(field);
            }
        }

        /// <summary>
        /// Read-only views of the records set by the first two NewRecord overloads; null before
        /// those calls.
        /// </summary>
        public S101DataSetGeneralInformationRecord GeneralInformationRecord { get { return s101DataSetGeneralInformationRecord; } }
        public S101DataSetCoordinateReferenceSystem CoordinateReferenceSystem { get { return s101DataSetCoordinateReferenceSystem; } }

        /// <summary>
        /// Lookup tables from numeric code to name, assigned by callers and null until then.
        /// </summary>
        public Dictionary<int, string> AttributeCodes { get; set; }
        public Dictionary<int, string> InformationTypeCodes { get; set; }
        public Dictionary<int, string> FeatureTypeCodes { get; set; }
        public Dictionary<int, string> InformationAssociationCodes { get; set; }
        public Dictionary<int, string> FeatureAssociationCodes { get; set; }
        public Dictionary<int, string> AssociationRoleCodes { get; set; }

        /// <summary>
        /// The setters are private, so the Add and ApplyUpdate methods always work on the list
        /// instances created in the constructor; callers can still add and remove items.
        /// </summary>
        public List<S101DataSetInformationRecord> InformationRecords { get; private set; }
        public List<S101PointRecord> PointRecords { get; private set; }
        public List<S101MultiPointRecord> MultiPointsRecords { get; private set; }
        public List<S101CurveRecord> CurveRecords { get; private set; }
        public List<S101CompositeCurveRecord> CompositeCurvesRecords { get; private set; }
        public List<S101SurfaceRecord> SurfaceRecords { get; private set; }
        public List<S101FeatureTypeRecord> FeaturesRecords { get; private set; }

        /// <summary>
        /// Builds one dictionary keyed by each record's Key on the first call, for example a curve
        /// numbered 12 under "CRID: 12", and returns that same dictionary afterwards. Records added
        /// later by NewRecord or ApplyUpdate do not appear in it. Dictionary.Add throws
        /// ArgumentException when two records produce the same key.
        /// </summary>
        public Dictionary<string, object> GetAllRecords()
        {
            if (allRecords == null)
            {
                allRecords = new Dictionary<string, object>();
                // The general record is stored as its DataSetIdentification object, not as the
                // record itself, unlike every other entry.
                allRecords.Add(GeneralInformationRecord.DataSetIdentification.Identifier.Key, GeneralInformationRecord.DataSetIdentification);
                allRecords.Add(CoordinateReferenceSystem.Identifier.Identifier.Key, CoordinateReferenceSystem);
                foreach (var point in PointRecords)
                {
                    allRecords.Add(point.Identifier.Identifier.Key, point);
                }
                foreach (var multipoint in MultiPointsRecords)
                {
                    allRecords.Add(multipoint.Identifier.Identifier.Key, multipoint);
                }
                foreach (var curve in CurveRecords)
                {
                    allRecords.Add(curve.Identifier.Identifier.Key, curve);
                }
                foreach (var compcurve in CompositeCurvesRecords)
                {
                    allRecords.Add(compcurve.Identifier.Identifier.Key, compcurve);
                }
                foreach (var surface in SurfaceRecords)
                {
                    allRecords.Add(surface.Identifier.Identifier.Key, surface);
                }
                foreach (var feature in FeaturesRecords)
                {
                    allRecords.Add(feature.Identifier.Identifier.Key, feature);
                }
                foreach (var info in InformationRecords)
                {
                    allRecords.Add(info.Identifier.Identifier.Key, info);
                }
            }
            return allRecords;
        }
        /// <summary>
        /// Merges an update data set into this one, kind by kind, in the order feature, point,
        /// multipoint, curve, composite curve, surface, information. Insert requires that no
        /// existing record matches, while Modify and Delete require a match. An unmet requirement
        /// sets the result to false, but processing continues, so a false return can come with many
        /// changes already applied. The update's record objects are added themselves, so both data
        /// sets then hold the same instances.
        /// </summary>
        public bool ApplyUpdate(S101ENCDataSet updateDataset)
        {
            bool result = true;
            try
            {

                foreach (S101FeatureTypeRecord record in updateDataset.FeaturesRecords)
                {
                    // Find returns the first record with an equal packed RecordIdentifier, or
                    // null, and compares only within the list for this kind.
                    S101FeatureTypeRecord oldRecord = FeaturesRecords.Find(r => r.Identifier.RecordIdentifier == record.Identifier.RecordIdentifier);
                    switch (record.Identifier.RecordUpdateInstruction)
                    {
                        case RecordUpdateInstruction.Insert:
                            if (oldRecord == null)
                            {
                                FeaturesRecords.Add(record);
                                AutomaticUpdates.Add(record);
                            }
                            else
                            {
                                result = false;
                            }
                            break;
                        case RecordUpdateInstruction.Modify:
                            if (oldRecord != null)
                            {
                                // The old record is removed and the new one appended, so a
                                // modified record moves to the end of the list instead of keeping
                                // its place.
                                FeaturesRecords.Remove(oldRecord);
                                FeaturesRecords.Add(record);
                                AutomaticUpdates.Add(record);
                            }
                            else
                            {
                                result = false;
                            }
                            break;
                        // Delete only removes the match; the update record itself is not kept and
                        // does not enter AutomaticUpdates.
                        case RecordUpdateInstruction.Delete:
                            if (oldRecord != null)
                            {
                                FeaturesRecords.Remove(oldRecord);
                            }
                            else
                            {
                                result = false;
                            }
                            break;
                        // Any other instruction value leaves the list unchanged and does not
                        // affect the result.
                        default:
                            break;
                    }
                }
                // The remaining kinds follow the same rules as features, but none of their changes
                // are tracked in AutomaticUpdates.
                foreach (S101PointRecord record in updateDataset.PointRecords)
                {
                    S101PointRecord oldRecord = PointRecords.Find(r => r.Identifier.RecordIdentifier == record.Identifier.RecordIdentifier);
                    switch (record.Identifier.RecordUpdateInstruction)
                    {
                        case RecordUpdateInstruction.Insert:
                            if (oldRecord == null)
                            {
                                PointRecords.Add(record);
                            }
                            else
                            {
                                result = false;
                            }
                            break;
                        case RecordUpdateInstruction.Modify:
                            if (oldRecord != null)
                            {
                                PointRecords.Remove(oldRecord);
                                PointRecords.Add(record);
                            }
                            else
                            {
                                result = false;
                            }
                            break;
                        case RecordUpdateInstruction.Delete:
                            if (oldRecord != null)
                            {
                                PointRecords.Remove(oldRecord);
                            }
                            else
                            {
                                result = false;
                            }
                            break;
                        default:
                            break;
                    }
                }
                foreach (S101MultiPointRecord record in updateDataset.MultiPointsRecords)
                {
                    S101MultiPointRecord oldRecord = MultiPointsRecords.Find(r => r.Identifier.RecordIdentifier == record.Identifier.RecordIdentifier);
                    switch (record.Identifier.RecordUpdateInstruction)
                    {
                        case RecordUpdateInstruction.Insert:
                            if (oldRecord == null)
                            {
                                MultiPointsRecords.Add(record);
                            }
                            else
                            {
                                result = false;
                            }
                            break;
                        case RecordUpdateInstruction.Modify:
                            if (oldRecord != null)
                            {
                                MultiPointsRecords.Remove(oldRecord);
                                MultiPointsRecords.Add(record);
                            }
                            else
                            {
                                result = false;
                            }
                            break;
                        case RecordUpdateInstruction.Delete:
                            if (oldRecord != null)
                            {
                                MultiPointsRecords.Remove(oldRecord);
                            }
                            else
                            {
                                result = false;
                            }
                            break;
                        default:
                            break;
                    }
                }
                foreach (S101CurveRecord record in updateDataset.CurveRecords)
                {
                    S101CurveRecord oldRecord = CurveRecords.Find(r => r.Identifier.RecordIdentifier == record.Identifier.RecordIdentifier);
                    switch (record.Identifier.RecordUpdateInstruction)
                    {
                        case RecordUpdateInstruction.Insert:
                            if (oldRecord == null)
                            {
                                CurveRecords.Add(record);
                            }
                            else
                            {
                                result = false;
                            }
                            break;
                        case RecordUpdateInstruction.Modify:
                            if (oldRecord != null)
                            {
                                CurveRecords.Remove(oldRecord);
                                CurveRecords.Add(record);
                            }
                            else
                            {
                                result = false;
                            }
                            break;
                        case RecordUpdateInstruction.Delete:
                            if (oldRecord != null)
                            {
                                CurveRecords.Remove(oldRecord);
                            }
                            else
                            {
                                result = false;
                            }
                            break;
                        default:
                            break;
                    }
                }
                foreach (S101CompositeCurveRecord record in updateDataset.CompositeCurvesRecords)
                {
                    S101CompositeCurveRecord oldRecord = CompositeCurvesRecords.Find(r => r.Identifier.RecordIdentifier == record.Identifier.RecordIdentifier);
                    switch (record.Identifier.RecordUpdateInstruction)
                    {
                        case RecordUpdateInstruction.Insert:
                            if (oldRecord == null)
                            {
                                CompositeCurvesRecords.Add(record);
                            }
                            else
                            {
                                result = false;
                            }
                            break;
                        case RecordUpdateInstruction.Modify:
                            if (oldRecord != null)
                            {
                                CompositeCurvesRecords.Remove(oldRecord);
                                CompositeCurvesRecords.Add(record);
                            }
                            else
                            {
                                result = false;
                            }
                            break;
                        case RecordUpdateInstruction.Delete:
                            if (oldRecord != null)
                            {
                                CompositeCurvesRecords.Remove(oldRecord);
                            }
                            else
                            {
                                result = false;
                            }
                            break;
                        default:
                            break;
                    }
                }
                foreach (S101SurfaceRecord record in updateDataset.SurfaceRecords)
                {
                    S101SurfaceRecord oldRecord = SurfaceRecords.Find(r => r.Identifier.RecordIdentifier == record.Identifier.RecordIdentifier);
                    switch (record.Identifier.RecordUpdateInstruction)
                    {
                        case RecordUpdateInstruction.Insert:
                            if (oldRecord == null)
                            {
                                SurfaceRecords.Add(record);
                            }
                            else
                            {
                                result = false;
                            }
                            break;
                        case RecordUpdateInstruction.Modify:
                            if (oldRecord != null)
                            {
                                SurfaceRecords.Remove(oldRecord);
                                SurfaceRecords.Add(record);
                            }
                            else
                            {
                                result = false;
                            }
                            break;
                        case RecordUpdateInstruction.Delete:
                            if (oldRecord != null)
                            {
                                SurfaceRecords.Remove(oldRecord);
                            }
                            else
                            {
                                result = false;
                            }
                            break;
                        default:
                            break;
                    }
                }
                foreach (S101DataSetInformationRecord record in updateDataset.InformationRecords)
                {
                    S101DataSetInformationRecord oldRecord = InformationRecords.Find(r => r.Identifier.RecordIdentifier == record.Identifier.RecordIdentifier);
                    switch (record.Identifier.RecordUpdateInstruction)
                    {
                        case RecordUpdateInstruction.Insert:
                            if (oldRecord == null)
                            {
                                InformationRecords.Add(record);
                            }
                            else
                            {
                                result = false;
                            }
                            break;
                        case RecordUpdateInstruction.Modify:
                            if (oldRecord != null)
                            {
                                InformationRecords.Remove(oldRecord);
                                InformationRecords.Add(record);
                            }
                            else
                            {
                                result = false;
                            }
                            break;
                        case RecordUpdateInstruction.Delete:
                            if (oldRecord != null)
                            {
                                InformationRecords.Remove(oldRecord);
                            }
                            else
                            {
                                result = false;
                            }
                            break;
                        default:
                            break;
                    }
                }
            }
            catch
            {
                // An exception ends the merge partway; changes made before it stay in place, and
                // only the return value reports the failure.
                result = false;
            }
            return result;
        }


        /// <summary>
        /// Optional hook that turns a string list into an object of the caller's choosing; when it
        /// is unset, GetLuArray returns the list itself.
        /// </summary>
        public Func<List<string>, object> OnGetLuaArray;
        private object GetLuArray(List<string> array)
        {
            if (OnGetLuaArray != null)
            {
                return OnGetLuaArray(array);
            }

            return array;
        }
    }
}
