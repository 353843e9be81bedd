/*
 * Builds a manual S-57 update for one cell. Features, their clones and correction markers, and the
 * spatial records behind them are made against the cell's cached model and queued in two pending
 * lists. The lists are then turned into an update dataset, written to the cell's next update file
 * and published through the updater. Each identifier comes from bumping the model's stored
 * maximum, so every create call changes shared model state. The calls must run in order: create
 * and correction calls, then BuildDataset, then EncodeDataset, which throws without a dataset,
 * then SaveUpdates, which publishes every pending correction path of the cell.
 */
using Drasavo.Data.ENC.SQLDB;
using Drasavo.Data.IHO;
using Drasavo.Data.S57;
using Drasavo.IO.Spatial;
using Quamero.Data.IHO;
using Quamero.Data.IHO.Model;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Drasavo.Data.ENC
{
    public class UpdateBuilder
    {
        #region Constants

        /// <summary>
        /// Producing agency code stamped on the object identifier of every feature this builder
        /// creates or clones.
        /// </summary>
        private const ushort cUpdatingAgency = 11111;

        /// <summary>
        /// Added to the geometric primitive value to form the feature identification subdivision.
        /// For example, a primitive whose value is 1 gives 1001.
        /// </summary>
        private const ushort cSubdivision = 1000;

        #endregion Constants

        #region Properties

        /// <summary>
        /// SaveUpdates casts this to AbstractSQLDBManager, so SaveUpdates needs that runtime type
        /// or the cast throws InvalidCastException.
        /// </summary>
        private IENCManualUpdater dbm;
        private Cache cache;
        private S57Cell cell;
        /// <summary>
        /// Taken from the cache for this cell. It holds the identifier maxima and the registered
        /// manual features.
        /// </summary>
        private IHOENCDataModel model;

        /// <summary>
        /// Stays null until BuildDataset runs, and EncodeDataset refuses to run without it.
        /// </summary>
        private S57ENCDataSet dataset;
        /// <summary>
        /// Set by BuildDataset from the original cell. ToVectorRecord reads its multiplication
        /// factors, so BuildDataset must run before any vector conversion.
        /// </summary>
        private S57DataSetParameterField dspm;

        /// <summary>
        /// Both pending lists are read by BuildDataset. Only what is in them at that point ends up
        /// in the update.
        /// </summary>
        private List<Feature> featuresToAdd = new List<Feature>();
        private List<Spatial> spatialsToAdd = new List<Spatial>();

        /// <summary>
        /// Maps each copy made by CreateForModification to the feature it was cloned from.
        /// </summary>
        private Dictionary<Feature, Feature> modifications = new Dictionary<Feature, Feature>();

        #endregion Properties

        #region Constructors

        public UpdateBuilder(IENCManualUpdater dbm, Cache cache, S57Cell cell)
        {
            if (dbm == null) throw new ArgumentNullException(nameof(dbm));
            if (cache == null) throw new ArgumentNullException(nameof(cache));
            if (cell == null) throw new ArgumentNullException(nameof(cell));

            this.dbm = dbm;
            this.cache = cache;
            this.cell = cell;

            // The model is fetched once, so identifiers carry on from whatever maxima it already
            // holds.
            this.model = cache.GetModel(cell);
        }

        #endregion Constructors

        #region Operations

        /// <summary>
        /// Makes an insert feature. It takes a fresh object id first, then a fresh record id, and
        /// registers the feature in both the model and the pending list.
        /// </summary>
        public Feature CreateFeature(GeometricPrimitive featureType)
        {
            var keyObject = new S57FeatureRecordObjectIdentifierField(cUpdatingAgency, NextObjectID(), (int)(cSubdivision + featureType));
            // This record id only names the feature in the model. ToFeatureRecord gives the
            // written record a new one.
            var keyRecord = new S57FeatureRecordIdentifierField(NextRecordID(), featureType, 1, 1, 1, UpdateInstruction.Insert);
            var result = new Feature(keyObject, keyRecord);

            AddFeature(result);

            return result;
        }

        /// <summary>
        /// Any exception is swallowed. If DeleteManualFeature throws, the Remove after it is
        /// skipped and the feature stays pending.
        /// </summary>
        public void RemoveFeature(Feature feature)
        {
            try
            {
                this.model.DeleteManualFeature(feature);
                this.featuresToAdd.Remove(feature);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Clones the feature with a new object id but the original's record id. It then drops the
        /// copy's spatial links so the caller can attach new geometry.
        /// </summary>
        public Feature CreateForMoving(Feature original)
        {
            ushort primitive = (ushort)(cSubdivision + (ushort)original.GeometricPrimitive);
            var keyObject = new global::Quamero.Data.IHO.Data.ObjectID(cUpdatingAgency, NextObjectID(), primitive);
            var keyRecord = new global::Quamero.Data.IHO.Data.FeatureRecordID(original.RecordIdentifier);
            var copy = original.Clone(keyObject, keyRecord);

            // Without this the moved copy would still point at the original's spatial records.
            copy.IsLocatedBy.Clear();
            AddFeature(copy);

            return copy;
        }

        /// <summary>
        /// Same clone as CreateForMoving, but the spatial links are kept. The copy is also recorded
        /// against its original, and a repeated call for the same copy overwrites that entry.
        /// </summary>
        public Feature CreateForModification(Feature original)
        {
            ushort primitive = (ushort)(cSubdivision + (ushort)original.GeometricPrimitive);
            var keyObject = new global::Quamero.Data.IHO.Data.ObjectID(cUpdatingAgency, NextObjectID(), primitive);
            var keyRecord = new global::Quamero.Data.IHO.Data.FeatureRecordID(original.RecordIdentifier);
            var copy = original.Clone(keyObject, keyRecord);

            AddFeature(copy);

            this.modifications[copy] = original;

            return copy;
        }

        #region Corrections

        /// <summary>
        /// Symbology strings stored as the marker's pictorial representation. Areas get both a line
        /// style and a symbol.
        /// </summary>
        private const string pointCHCRID = "SY(CHCRID01)";
        private const string lineCHCRID = "LC(CHCRID01)";
        private const string areaCHCRID = "LC(CHCRID01);SY(CHCRID01)";

        /// <summary>
        /// The marker is created and registered before the switch. An unsupported primitive
        /// therefore throws only after the marker is already in the model and pending list.
        /// </summary>
        public void AddAdditionCorrection(Feature correction)
        {
            var correctionMarker = CreateFeature(correction.GeometricPrimitive);
            var symins = "";

            switch (correction.GeometricPrimitive)
            {
                case GeometricPrimitive.Area:
                    symins = areaCHCRID;
                    break;

                case GeometricPrimitive.Point:
                    symins = pointCHCRID;
                    break;

                case GeometricPrimitive.Line:
                    symins = lineCHCRID;
                    break;

                default:
                    throw new ArgumentException("NULL geometry feature given: " + correction);
            }

            AddCorrection(correctionMarker, correction, symins, cAddition);
        }

        private const string pointCHCRDEL = "SY(CHCRDEL1)";
        private const string lineCHCRDEL = "LC(CHCRDEL1)";
        private const string areaCHCRDEL = "LC(CHCRDEL1);SY(CHCRDEL1)";

        public void AddDeletionCorrection(Feature original)
        {
            var correctionMarker = CreateFeature(original.GeometricPrimitive);
            var symins = "";

            // This is the same primitive as the original's, because the marker was just created
            // from it.
            switch (correctionMarker.GeometricPrimitive)
            {
                case GeometricPrimitive.Area:
                    symins = areaCHCRDEL;
                    break;

                case GeometricPrimitive.Point:
                    symins = pointCHCRDEL;
                    break;

                case GeometricPrimitive.Line:
                    symins = lineCHCRDEL;
                    break;

                default:
                    throw new ArgumentException("NULL geometry feature given: " + original);
            }

            AddCorrection(correctionMarker, original, symins, cDeletion);
        }

        /// <summary>
        /// The deletion marker sits on the original's geometry and the addition marker on the
        /// correction's. Each marker takes its own object and record ids.
        /// </summary>
        public void AddMovementCorrections(Feature original, Feature correction)
        {
            AddDeletionCorrection(original);
            AddAdditionCorrection(correction);
        }

        /// <summary>
        /// When both flags are set, both markers land on the copy's geometry and both name the
        /// copy's identifier, addition first.
        /// </summary>
        public void AddModificationCorrections(Feature copy, bool addition, bool deletion)
        {
            if (addition) AddAdditionCorrection(copy);
            if (deletion) AddDeletionCorrection(copy);
        }

        #region Correction Markers

        private const string cCLSNAM = "Manual correction";
        /// <summary>
        /// Filled by AddCorrection. A deletion gives "Manual correction/DELETION/" followed by the
        /// marked feature's identifier.
        /// </summary>
        private const string cCLSDEF = "Manual correction/{0}/{1}";

        private const string cAddition = "ADDITION";
        private const string cDeletion = "DELETION";
        private const string cModification = "MODIFICATION";

        /// <summary>
        /// Turns an already registered marker into a correction marker. It copies the marked
        /// feature's spatial links so the marker is drawn on the same geometry.
        /// </summary>
        private void AddCorrection(Feature correctionMarker, Feature orignal, string symins, string operation)
        {
            correctionMarker.GeoObjectLabel = GeoObjectLabel.CorrectionMarker;

            correctionMarker.SetAttribute(IHOAttribute.PictorialRepresentation, symins);
            correctionMarker.SetAttribute(IHOAttribute.ClassificationName, cCLSNAM);

            var cclsdef = String.Format(cCLSDEF, operation, orignal.Identifier);
            correctionMarker.SetAttribute(IHOAttribute.ClassificationDefinition, cclsdef);

            correctionMarker.IsLocatedBy.AddRange(orignal.IsLocatedBy);
        }

        #endregion Correction Markers

        #endregion Corrections

        #endregion Operations

        #region Spatials

        /// <summary>
        /// The first and last points become connected nodes and the interior points go on the edge.
        /// For example, points p0..p3 give nodes at p0 and p3 and an edge holding p1 and p2. This
        /// takes three record ids.
        /// </summary>
        public Edge CreateLine(IEnumerable<GPoint> points)
        {
            // The sequence is enumerated several times here and below, so a lazy sequence is
            // re-run on each Count, First, Last and ElementAt.
            if (points.Count() < 2)
                throw new ArgumentException("Not enough points given");

            var startNode = new ConnectedNode(NextRecordID());
            startNode.CoordinateList2D.Add(points.First());

            var stopNode = new ConnectedNode(NextRecordID());
            stopNode.CoordinateList2D.Add(points.Last());

            var result = new Edge(NextRecordID());
            result.StartNode = startNode;
            result.EndNode = stopNode;

            if (points.Count() > 2)
                for (int i = 1; i < points.Count() - 1; i++)
                    result.CoordinateList2D.Add(points.ElementAt(i));

            spatialsToAdd.Add(startNode);
            spatialsToAdd.Add(stopNode);
            spatialsToAdd.Add(result);

            return result;
        }

        /// <summary>
        /// One node serves as both start and end. The edge holds the remaining points and leaves
        /// out a last point that repeats the first. For example, p0..p4 with p4 equal to p0 gives
        /// node p0 and edge p1..p3, while an open p0..p3 gives edge p1..p3.
        /// </summary>
        public Edge CreatePolygon(IEnumerable<GPoint> points)
        {
            if (points.Count() < 3)
                throw new ArgumentException("Not enough points given");

            var startstopNode = new ConnectedNode(NextRecordID());
            startstopNode.CoordinateList2D.Add(points.First());

            var result = new Edge(NextRecordID());
            result.StartNode = startstopNode;
            result.EndNode = startstopNode;

            // Uses exact coordinate equality, so a near-closed ring counts as open and keeps its
            // final point.
            var closedRing = points.Last().x == points.First().x && points.Last().y == points.First().y;
            if (points.Count() > 1)
                for (int i = 1; i < points.Count() - (closedRing ? 1 : 0); i++)
                    result.CoordinateList2D.Add(points.ElementAt(i));

            spatialsToAdd.Add(startstopNode);
            spatialsToAdd.Add(result);

            return result;
        }

        /// <summary>
        /// One isolated node gets every given point. With no points, the node has no coordinates.
        /// </summary>
        public IsolatedNode CreatePoint(params GPoint[] points)
        {
            var result = new IsolatedNode(NextRecordID());
            result.CoordinateList2D.AddRange(points);

            spatialsToAdd.Add(result);

            return result;
        }

        /// <summary>
        /// Same as CreatePoint but with 3D points, which ToVectorRecord scales with the sounding
        /// factor.
        /// </summary>
        public IsolatedNode CreateSoundings(params GPoint3[] soundings)
        {
            var result = new IsolatedNode(NextRecordID());
            result.CoordinateList3D.AddRange(soundings);

            spatialsToAdd.Add(result);

            return result;
        }

        /// <summary>
        /// Only takes the spatial out of the pending list. Features that still link to it keep the
        /// link, and its record id is not reused.
        /// </summary>
        public void RemoveSpatial(Spatial spatialToRemove)
        {
            if (spatialsToAdd.Contains(spatialToRemove))
                spatialsToAdd.Remove(spatialToRemove);
        }

        #endregion Spatials

        #region Dataset

        /// <summary>
        /// Each call builds a fresh dataset from the original cell. Every call also takes new
        /// record ids, one for the general record and one per feature record. The method throws
        /// S57DataException when the cell cannot be loaded.
        /// </summary>
        public S57ENCDataSet BuildDataset()
        {
            var orgCell = this.cache.LoadCell(this.cell);
            if (orgCell == null) throw new S57DataException("Unable to load cell " + this.cell.Name);
            this.dspm = orgCell.DataSetGeographicReferenceRecord.DataSetParameterField;

            //
            // Dataset
            //
            this.dataset = new S57ENCDataSet();
            this.dataset.DataSetGeneralInformationRecord = new S57DataSetGeneralInformationRecord(NextRecordID());
            var newIdField = this.dataset.DataSetGeneralInformationRecord.DataSetIdentification;
            var orgIdField = orgCell.DataSetGeneralInformationRecord.DataSetIdentification;

            newIdField.ExchangePurpose = ExchangePurpose.Update;
            newIdField.IntendedUsage = orgIdField.IntendedUsage;
            newIdField.DataSetName = orgIdField.DataSetName;
            newIdField.EditionNumber = orgIdField.EditionNumber;
            // The update number is taken from the cell's latest update number rather than the
            // original edition's field.
            newIdField.UpdateNumber = this.cell.LatestUpdateNumber.ToString();
            newIdField.ApplicationProfileIdentification = ApplicationProfile.EncRevision;
            newIdField.ProducingAgency = orgIdField.ProducingAgency;
            // Reads the dates of the new identification field, not those of the original.
            newIdField.Comment = "Corrections update: " + newIdField.UpdateApplicationDate + " - " + newIdField.IssueDate;

            this.dataset.DataSetGeneralInformationRecord.DataSetStructureInformation = 
                orgCell.DataSetGeneralInformationRecord.DataSetStructureInformation.CloneZeroed();

            this.dataset.DataSetGeographicReferenceRecord = null; // Delta updates should not contain geographic record

            //
            // File content
            //
            foreach (var spatial in this.spatialsToAdd)
                if (spatial.EncodingID != null) // Exclude sub parts of edges
                {
                    // ToVectorRecord dereferences EncodingID, so the check above also keeps
                    // spatials without one out of the conversion.
                    var sr = ToVectorRecord(spatial);
                    this.dataset.AddVector(sr);
                }

            // Features are added after all vector records, each converted with a new record id.
            foreach (var feature in this.featuresToAdd)
                this.dataset.AddFeature(ToFeatureRecord(feature));

            return this.dataset;
        }

        /// <summary>
        /// The file goes to the cell's next update path, is registered as a pending correction, and
        /// the cell's cached summary is cleared.
        /// </summary>
        public string EncodeDataset()
        {
            if (this.dataset == null)
                throw new InvalidOperationException("No dataset: BuildDataset() should be called");

            var updatePath = this.cell.NextUpdatePath();

            var cue = new CellUpdateEncoder(this.dataset);
            // OpenWrite does not truncate. Deleting first keeps a longer earlier file from leaving
            // trailing bytes after the new content.
            if (File.Exists(updatePath))
                File.Delete(updatePath);
            using (var fs = File.OpenWrite(updatePath))
            using (var bw = new BinaryWriter(fs))
                cue.Encode(bw);

            // The path is registered only after Encode returns, so a failed encode leaves the
            // pending list unchanged.
            this.cell.PendingCorrections.Add(updatePath);
            this.cache.ClearSummary(this.cell);

            return updatePath;
        }

        /// <summary>
        /// The cell's SENC is dropped and marked uncompiled so it gets rebuilt. Each pending file
        /// is then published, and the corrections are marked applied and saved.
        /// </summary>
        public void SaveUpdates()
        {
            // Update meta
            ((AbstractSQLDBManager)dbm).DeleteSenc(cell.Name);
            cell.ENC.IsCompiledToSENC = false;
            // The exact type check skips subclasses of SQLDB.ENC, whose file references stay
            // untouched.
            if (cell.ENC.GetType() == typeof(SQLDB.ENC))
                ((SQLDB.ENC)cell.ENC).fileReferences.Clear();

            // Publish updates
            foreach (var pendingcor in cell.PendingCorrections)
            {
                dbm.AddUpdate(cell, pendingcor, "V01X01");

                // The static sync hook is optional and, when set, is told about each published
                // file.
                if (Cache.OnSyncFile != null)
                    Cache.OnSyncFile(pendingcor);
            }

            // Runs only after every pending path has been passed to AddUpdate and the sync hook.
            cell.CorrectionsApplied();
            ((AbstractSQLDBManager)dbm).UpdateJeix(cell.ENC);
            ((AbstractSQLDBManager)dbm).SaveChanges();
        }

        #endregion Dataset

        #region Private Members

        /// <summary>
        /// Pre-increment stores and returns the next value. For example, a maximum of 41 becomes 42
        /// and 42 is returned. Builders sharing the model therefore keep drawing from one sequence.
        /// </summary>
        private uint NextObjectID()
        {
            return ++model.MaxObjectIdentifier;
        }

        private uint NextRecordID()
        {
            return ++model.MaxRecordIdentier;
        }

        #endregion Private Members

        #region Utilities

        /// <summary>
        /// Keeps the model and the pending list in step. Every created or cloned feature goes
        /// through here.
        /// </summary>
        private void AddFeature(Feature f)
        {
            this.model.AddManualFeature(f);

            this.featuresToAdd.Add(f);
        }

        #region Convert

        /// <summary>
        /// The record id comes fresh from NextRecordID. The group is the feature's GeoObjectLabel
        /// cast to int, and the object identifier is copied unchanged. Attributes are split into
        /// national and standard lists.
        /// </summary>
        private S57FeatureRecord ToFeatureRecord(Feature feature)
        {
            var keyrecord = new S57FeatureRecordIdentifierField(NextRecordID(), feature.GeometricPrimitive, 1, (int)feature.GeoObjectLabel, 1, UpdateInstruction.Insert);
            var keyObject = new S57FeatureRecordObjectIdentifierField(
                feature.ObjectIdentifier.ProducingAgency,
                feature.ObjectIdentifier.FeatureIdentificationNumber,
                feature.ObjectIdentifier.FeatureIdentificationSubdivision);

            var record = new S57FeatureRecord(keyrecord);
            record.ObjectIdentifierField = keyObject;

            // Attributes
            var attributes = new List<global::Quamero.Data.IHO.Data.IHOAttrValue>();
            var nationals = new List<global::Quamero.Data.IHO.Data.IHOAttrValue>();

            foreach (IHOAttribute attrKey in feature.AttributeKeys)
            {
                // Every attribute is written in its string form.
                var avp = new global::Quamero.Data.IHO.Data.IHOAttrValue((int)attrKey, feature.GetStringAttribute(attrKey));
                if (feature.IsNationalAttribute(attrKey))
                    nationals.Add(avp);
                else
                    attributes.Add(avp);
            }

            record.AddAttributes(attributes);
            record.AddNationalAttributes(nationals);

            // No referenc to other records
            record.FeaturePointerControlField = null;
            // No reference to other features

            //Spatial pointer
            record.SpatialPointerControlField = new S57RecordControlField(FieldTag.FSPC, UpdateInstruction.Insert, 0, 0);
            record.SpatialPointerControlField.UpdateInstruction = UpdateInstruction.Insert;
            record.SpatialPointerControlField.Index = 0;
            // The pointer count equals the number of spatial links added below.
            record.SpatialPointerControlField.Count = feature.IsLocatedBy.Count;

            var spatialPointers = new List<global::Quamero.Data.IHO.Data.SpatialPointer>();

            foreach (var spatialLink in feature.IsLocatedBy)
            {
                // FileKey makes each pointer match the key its vector record is written under.
                var spointer = new global::Quamero.Data.IHO.Data.SpatialPointer(FileKey(spatialLink.spatial),
                    spatialLink.isForward ? Orientation.Forward : Orientation.Reverse,
                    spatialLink.usage,
                    spatialLink.isMasked ? MaskIndicator.Masked : MaskIndicator.NotMasked);

                spatialPointers.Add(spointer);
            }

            record.AddSpatialPointers(spatialPointers);

            return record;
        }

        /// <summary>
        /// Pointers name a vector record by its key in the file (RCNM and RCID), the key
        /// ToVectorRecord writes, not by the model identifier.
        /// </summary>
        private static ulong FileKey(Spatial spatial)
        {
            // A spatial without an encoding id is never written by BuildDataset and falls back to
            // its model identifier.
            var encodingID = spatial.EncodingID;
            return encodingID != null
                ? new S57BinaryIdentifier(encodingID.RecordName, encodingID.RecordIdentificationNumber).RecordIdentifier
                : spatial.Identifier;
        }

        /// <summary>
        /// Needs a non-null EncodingID and dspm set by BuildDataset. Edges get pointers to their
        /// nodes, and the coordinates are scaled to integers.
        /// </summary>
        public S57VectorRecord ToVectorRecord(Spatial spatial)
        {
            var record = new S57VectorRecord(spatial.EncodingID.RecordName, spatial.EncodingID.RecordIdentificationNumber);

            #region Pointers

            // Vector pointer: Edge only
            record.VectorPointerControlField = new S57RecordControlField(FieldTag.VRPC, UpdateInstruction.Insert, 0, 0);
            record.VectorPointerControlField.UpdateInstruction = UpdateInstruction.Insert;
            record.VectorPointerControlField.Index = 0;
            record.VectorPointerControlField.Count = 0;

            if (spatial is Edge)
            {
                var vectorPointers = new List<global::Quamero.Data.IHO.Data.VectorPointer>();
                var edge = (Edge)spatial;

                // The count grows with each pointer. A polygon edge, whose start and end are one
                // node, gets two pointers to the same key.
                if (edge.StartNode != null)
                {
                    record.VectorPointerControlField.Count++;
                    vectorPointers.Add(new global::Quamero.Data.IHO.Data.VectorPointer(
                        FileKey(edge.StartNode),
                        TopologyIndicator.BeginningNodeOfArc,
                        Orientation.NotApplicable,
                        UsageIndicator.NotApplicable,
                        MaskIndicator.NotApplicable));
                }

                if (edge.EndNode != null)
                {
                    record.VectorPointerControlField.Count++;
                    vectorPointers.Add(new global::Quamero.Data.IHO.Data.VectorPointer(
                        FileKey(edge.EndNode),
                        TopologyIndicator.EndNodeOfArc,
                        Orientation.NotApplicable,
                        UsageIndicator.NotApplicable,
                        MaskIndicator.NotApplicable));
                }

                record.AddVectorPointers(vectorPointers);
            }

            #endregion Pointers

            #region Positions

            // Coordinates
            record.CoordinateControlField = new S57RecordControlField(FieldTag.SGCC, UpdateInstruction.Insert, 0, 0);
            record.CoordinateControlField.UpdateInstruction = UpdateInstruction.Insert;
            record.CoordinateControlField.Index = 0;
            record.CoordinateControlField.Count = spatial.CoordinateList2D.Count + spatial.CoordinateList3D.Count;

            // 2D coordinates win, and 3D ones are written only when there are no 2D points.
            if (spatial.CoordinateList2D.Count > 0)
            {
                // The cast truncates toward zero. For example, with a factor of 10000000, a value
                // of 1.23456789 becomes 12345678.
                var coords = new S57CoordinateField2D(spatial.CoordinateList2D.Select(pt => new IHOPoint2(
                    (int)(pt.x * dspm.CoordinateMultiplicationFactor), 
                    (int)(pt.y * dspm.CoordinateMultiplicationFactor))));                

                record.AddCoordinates2D(coords);
            }
            else if (spatial.CoordinateList3D.Count > 0)
            {
                // Depth uses the sounding factor, while x and y use the coordinate factor.
                var coords = new S57CoordinateField3D(spatial.CoordinateList3D.Select(pt => new IHOPoint3(
                    (int)(pt.x * dspm.CoordinateMultiplicationFactor), 
                    (int)(pt.y * dspm.CoordinateMultiplicationFactor), 
                    (int)(pt.z * dspm.SoundingMultiplicationFactor3D))));

                record.AddCoordinates3D(coords);
            }

            #endregion Positions

            return record;
        }

        #endregion Convert

        #endregion Utilities
    }
}
