/*
 * Applies S-57 update data sets to a loaded base data set. The constructor records the base's
 * current update number and indexes its feature and vector records by record identifier.
 * ApplyUpdate checks that an update is next in sequence, then sends each record's instruction to
 * the matching Delete, Insert or Modify overload. Those overloads keep the data set and the two
 * dictionaries in step. Automatic updates must be given one at a time in increasing number,
 * because each call accepts only the number after LastUpdateApplied.
 */
using System;
using System.Collections.Generic;
using Quamero.Data.IHO.Model;
using System.Linq;
using Drasavo.Data.ENC.SQLDB;
using Quamero.Data.IHO.Data;
using Quamero.Data.IHO;


namespace Drasavo.Data.ENC
{
    /// <summary>
    /// Applies a DataSet update (contains only official updates)
    /// 
    /// </summary>
    public class Updater
    {
        /// <summary>
        /// Number of the last automatic update applied; ApplyUpdate returns it and uses it to check
        /// sequence.
        /// </summary>
        private int LastUpdateApplied = 0;

        private IDataSet dataSet;

        /// <summary>
        /// Replaced in the constructor; maps record identifier to the live feature record that
        /// modify instructions change in place.
        /// </summary>
        private Dictionary<ulong, IFeatureRecord> featureLookup =
            new Dictionary<ulong, IFeatureRecord>();

        private Dictionary<ulong, IVectorRecord> vectorLookup =
            new Dictionary<ulong, IVectorRecord>();


        /// <summary>
        /// Creates an updater for a data set.
        /// </summary>
        /// <param name="dataSet">The data set to update</param>
        /// <param name="updateLogger">Optional logger for applied updates</param>
        public Updater(IDataSet dataSet, IENCUpdateLogger updateLogger = null)
        {
            this.dataSet = dataSet;

            // If the identifier's update number is not numeric, TryParse leaves this at 0, as for
            // a base edition.
            int.TryParse(dataSet.Identifier.UpdateNumber, out LastUpdateApplied);

            // ToDictionary throws ArgumentException if two records share an identifier, so
            // construction fails on such a data set.
            featureLookup = dataSet.FeatureRecords
                .ToDictionary(fr => fr.RecordId.RecordIdentifier, fr => fr);

            vectorLookup = dataSet.VectorRecords
                .ToDictionary(vr => vr.RecordId.RecordIdentifier, vr => vr);

            UpdateLogger = updateLogger;
        }

        private IENCUpdateLogger UpdateLogger { get; set; }

        /// <summary>
        /// isManual selects manual sequencing; results, if given, collects error codes; a
        /// non-negative cellUpdatesToApply limits which deletes take effect. Returns the last
        /// automatic update number applied, unchanged if the update is rejected or fails.
        /// </summary>
        public int ApplyUpdate(IDataSet update, bool isManual, List<S63ImportResult> results = null, int cellUpdatesToApply = -1)
        {
            int uid;

            //If it's not in the right dataset, just ignore it.
            if (update.Identifier != null && int.TryParse(update.Identifier.UpdateNumber, out uid))
            {
                // Update zero is the base edition itself, so only numbers above zero are treated
                // as updates; a manual update on a cell without automatic updates carries zero.
                if (uid > 0 || isManual)
                {
                    // Producing agency plus data set name, used as the label in log entries and
                    // results.
                    string updateName = string.Format("{0} {1}", update.Identifier.ProducingAgency, update.Identifier.DataSetName);

                    try
                    {
                        // Automatic updates must be exactly the next number: with
                        // LastUpdateApplied 3, only update 4 is accepted. A manual update must
                        // carry the current number, e.g. 3, or 0 on a base-only cell. Anything
                        // else goes to the out-of-sequence branch and yields SSE23.
                        if (isManual ? uid == LastUpdateApplied : uid == LastUpdateApplied + 1)
                        {
                            foreach (var fupdate in update.FeatureRecords)
                            {
                                if (!isManual)
                                {
                                    // Marks each feature from an automatic update with its update
                                    // number; manual records are not marked.
                                    fupdate.AddedByUpdateNumber = uid;
                                }

                                if (fupdate.RecordId == null)
                                {
                                    // The throw is caught below and reported as SSE27. Records
                                    // processed before it stay applied, and LastUpdateApplied does
                                    // not advance.
                                    throw new RecordException("Malformed record found in update", fupdate);
                                }

                                // Instructions other than the three handled here change nothing,
                                // but the record is still added to the update list below.
                                switch (fupdate.RecordId.RecordUpdateInstruction)
                                {
                                    case UpdateInstruction.Delete:
                                        // Deletes apply only when the update number is below
                                        // cellUpdatesToApply; with the default of -1 every delete
                                        // is applied.
                                        if (cellUpdatesToApply < 0 || uid < cellUpdatesToApply)
                                        {
                                            // Example: with cellUpdatesToApply 5, deletes in
                                            // updates 1 to 4 are applied and those in update 5 are
                                            // skipped.
                                            DeleteRecord(fupdate);
                                        }
                                        break;

                                    case UpdateInstruction.Insert:
                                        InsertRecord(fupdate);
                                        break;

                                    case UpdateInstruction.Modify:
                                        ModifyRecord(fupdate);
                                        break;
                                }

                                // Every feature record in an accepted update is recorded with the
                                // data set, whatever its instruction or whether a delete was
                                // skipped.
                                if (isManual)
                                {
                                    dataSet.AddManualUpdate(fupdate);
                                }
                                else
                                {
                                    dataSet.AddAutomaticUpdate(fupdate);
                                }
                            }

                            foreach (var vupdate in update.VectorRecords)
                            {
                                if (vupdate.RecordId == null)
                                {
                                    throw new RecordException("Malformed record found in update", vupdate);
                                }

                                // Vector records are not stamped with the update number or
                                // recorded as manual or automatic updates; only their instruction
                                // is applied.
                                switch (vupdate.RecordUpdateInstruction)
                                {
                                    case UpdateInstruction.Delete:
                                        if (cellUpdatesToApply < 0 || uid < cellUpdatesToApply)
                                        {
                                            DeleteRecord(vupdate);
                                        }
                                        break;

                                    case UpdateInstruction.Insert:
                                        InsertRecord(vupdate);
                                        break;

                                    case UpdateInstruction.Modify:
                                        ModifyRecord(vupdate);
                                        break;
                                }
                            }

                            if (!isManual)
                            {
                                // Only automatic updates move the sequence on, so a manual update
                                // can follow without changing which automatic number is expected
                                // next.
                                LastUpdateApplied++;
                            }

                            if (UpdateLogger != null)
                            {
                                UpdateLogger.Log(updateName, string.Format("Update {0}", uid), isManual, true);
                            }
                        }
                        else
                        //Flag an error (out of sequence)
                        {
                            if (UpdateLogger != null)
                            {
                                UpdateLogger.Log(updateName, string.Format("Update {0} out of sequence", uid), isManual, updateAccepted: false);
                            }
                            if (results != null)
                            {
                                results.Add(new S63ImportResult(updateName, S63ErrorCode.SSE23));
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception from the records or the overloads ends up here; the update
                        // is logged as failed and reported as SSE27.
                        if (UpdateLogger != null)
                        {
                            UpdateLogger.Log(updateName, string.Format("Update {0} Failed {1}", uid, ex.Message), isManual, false);
                        }
                        var result = new S63ImportResult($"Failed update {updateName} : {ex.Message}", S63ErrorCode.SSE27);
                        if (results != null)
                        {
                            results.Add(result);
                        }
                    }
                }
                else if (UpdateLogger != null)
                {
                    // Reached when the parsed number is zero or negative and the update is not
                    // manual. An unparseable number or missing identifier logs nothing.
                    UpdateLogger.Log(update.Identifier.DataSetName, $"Could not read update number", isManual, false);

                }
            }

            return LastUpdateApplied;
        }
        

        #region Feature Record management

        private void DeleteRecord(IFeatureRecord update)
        {
            ulong id = update.RecordId.RecordIdentifier;

            // Removes every feature with this identifier from the data set. Deleting an identifier
            // that is absent is not an error.
            dataSet.RemoveFeatures(f => id == f.RecordId.RecordIdentifier);

            featureLookup.Remove(id);
        }

        private void InsertRecord(IFeatureRecord update)
        {
            // An inserted record must be at version 1. ModifyRecord also falls through to here, so
            // modifying an unknown record at any later version throws.
            if (update.RecordId.RecordVersion != 1)
            {
                throw new RecordException("Insert update not at revision 1", update);
            }

            dataSet.AddFeature(update);

            // The indexer overwrites an existing entry with the same identifier instead of
            // throwing.
            featureLookup[update.RecordId.RecordIdentifier] = update;
        }


        private void ModifyRecord(IFeatureRecord update)
        {
            IFeatureRecord dsrecord;

            //If the modify record does not exist, just insert it.
            if (!featureLookup.TryGetValue(update.RecordId.RecordIdentifier, out dsrecord))
            {
                InsertRecord(update);
                return;
            }

            // The version must go up by exactly one: a stored record at version 2 accepts only a
            // modify at version 3.
            if (update.RecordId.RecordVersion != dsrecord.RecordId.RecordVersion + 1)
            {
                throw new RecordException("Trying to modify incorrect revision", update);
            }

            // Only the parts present in the update are passed on; empty attribute lists and null
            // pointer controls leave the stored record unchanged.
            if (update.Attributes.Any())
            {
                dsrecord.UpdateAttributes(update.Attributes);
            }

            if (update.NationalAttributes.Any())
            {
                dsrecord.UpdateNationalAttributes(update.NationalAttributes);
            }

            if (update.FeaturePointerControl != null)
            {
                dsrecord.UpdateFeaturePointers(update.FeaturePointerControl, update.FeaturePointers);
            }

            if (update.SpatialPointerControl != null)
            {
                dsrecord.UpdateSpatialPointers(update.SpatialPointerControl, update.SpatialPointers);
            }

            // Setting the record id last stores the new version, which the next modify's version
            // check is compared against.
            dsrecord.UpdateRecordId(update.RecordId);
        }
        #endregion


        #region Vector Record management

        private void DeleteRecord(IVectorRecord update)
        {
            ulong id = update.RecordId.RecordIdentifier;

            dataSet.RemoveVectors(v => id == v.RecordId.RecordIdentifier);

            vectorLookup.Remove(id);
        }

        private void InsertRecord(IVectorRecord update)
        {
            if (update.RecordId.RecordVersion != 1)
            {
                throw new RecordException("Insert update not at revision 1", update);
            }

            dataSet.AddVector(update);

            vectorLookup[update.RecordId.RecordIdentifier] = update;
        }


        private void ModifyRecord(IVectorRecord update)
        {
            IVectorRecord dsrecord;

            // As with features, a modify for an unknown vector becomes an insert.
            if (!vectorLookup.TryGetValue(update.RecordId.RecordIdentifier, out dsrecord))
            {
                InsertRecord(update);
                return;
            }

            if (update.RecordId.RecordVersion != dsrecord.RecordId.RecordVersion + 1)
            {
                throw new RecordException("Trying to modify incorrect revision", update);
            }

            if (update.Attributes.Any())
            {
                dsrecord.UpdateAttributes(update.Attributes);
            }

            if (update.VectorPointerControl != null)
            {
                dsrecord.UpdateVectorPointers(update.VectorPointerControl, update.VectorPointers);
            }

            // 2D handling takes priority: if either the update or the stored record has 2D
            // coordinates, only the 2D call is made, even with empty update coordinates. The 3D
            // call happens only when neither side has 2D coordinates.
            bool update2d = update.Coordinates2D.Any() || dsrecord.Coordinates2D.Any();
            bool update3d = update.Coordinates3D.Any() || dsrecord.Coordinates3D.Any();

            // A coordinate pointer control with no coordinates on either side passes this test,
            // but neither branch runs, so nothing changes.
            if (update.CoordinatePointerControl != null || update2d || update3d)
            {
                if (update2d)
                {
                    dsrecord.UpdateCoordinates2D(update.CoordinatePointerControl, update.Coordinates2D);
                }
                else if (update3d)
                {
                    dsrecord.UpdateCoordinates3D(update.CoordinatePointerControl, update.Coordinates3D);
                }
            }

            // Stores the new version so that later modifies are checked against it.
            dsrecord.UpdateRecordId(update.RecordId);
        }
        #endregion
    }
}
