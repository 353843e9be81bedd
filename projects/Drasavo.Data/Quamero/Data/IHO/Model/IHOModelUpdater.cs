/*
 * Applies S-57 update files to an in-memory IHOENCDataModel. ApplyUpdates decodes each existing
 * file through a Cache and an S57Decoder, then hands the dataset to ApplyUpdate. ApplyUpdate
 * accepts an update only when its number is exactly one past Model.LastUpdateNumberApplied. It
 * then runs deletes, inserts and modifies, in that order and vector records before feature records
 * within each pass, and bumps the counter. Out-of-sequence and unreadable updates are logged when
 * a logger is present.
 */
using Drasavo.Data.ENC;
using Drasavo.Data.ENC.OEMProcesses;
using Drasavo.Data.ENC.SQLDB;
using Drasavo.Data.General;
using Drasavo.Data.IHO;
using Drasavo.Data.S57;
using Quamero.Data.IHO;
using Quamero.Data.IHO.Data;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Quamero.Data.IHO.Model
{
    public class IHOModelUpdater
    {
        public string RootFolder { get; private set; }
        public IHOENCDataModel Model { get; private set; }
        public IENCUpdateLogger ENCUpdateLogger { get; private set; }
        bool useSENC;

        /// <summary>
        /// updateLogger may be null, which turns off all logging in this class; useSenc is only
        /// passed on to each Cache.
        /// </summary>
        public IHOModelUpdater(IHOENCDataModel model, string rootFolder, IENCUpdateLogger updateLogger = null, bool useSenc = false)
        {
            useSENC = useSenc;
            RootFolder = rootFolder;
            Model = model;
            ENCUpdateLogger = updateLogger;
        }

        /// <summary>
        /// Files are applied in array order and each must be the next number, so they must be
        /// sorted. For example, with 3 already applied, files [5, 4] reject 5, apply 4, and return
        /// 4. Files that do not exist are skipped with no log entry.
        /// </summary>
        public int ApplyUpdates(S57Cell cell, string[] files, List<S63ImportResult> results = null)
        {
            S63Value s63Value = new S63Value(S63ProtectionScheme.HWID);
            foreach (string file in files)
            {
                if (File.Exists(file))
                {
                    // A new Cache and decoder per file keep each file's decoded dataset separate.
                    var cache = new Cache(s63Value, RootFolder, useSENC);
                    S57Decoder decoder = new S57Decoder();
                    cache.LoadCellFile(decoder, file, cell, "", results, false);

                    ApplyUpdate(decoder.S57DataSet, results);
                }
            }

            return Model.LastUpdateNumberApplied;
        }

        private int ApplyUpdate(S57ENCDataSet update, List<S63ImportResult> results = null)
        {
            int updateNumber;
            // A non-numeric update number is logged when a logger is present and nothing is
            // applied; no entry is added to results.
            if (int.TryParse(update.DataSetGeneralInformationRecord.DataSetIdentification.UpdateNumber, out updateNumber))
            {
                string fileName = string.Format("{0} {1}", update.DataSetGeneralInformationRecord.DataSetIdentification.ProducingAgency, update.DataSetGeneralInformationRecord.DataSetIdentification.DataSetName);
                if (updateNumber == Model.LastUpdateNumberApplied + 1)
                {
                    #region Delete

                    // Cast throws InvalidCastException if a matching record is not of the cast
                    // type, and the exception leaves ApplyUpdate with the counter unchanged.
                    foreach (S57VectorRecord r in update.VectorRecords.Where(record => record.RecordId.RecordUpdateInstruction == UpdateInstruction.Delete).Cast<S57VectorRecord>())
                    {
                        DeleteRecord(r);
                    }

                    foreach (S57FeatureRecord r in update.FeatureRecords.Where(record => record.RecordId.RecordUpdateInstruction == UpdateInstruction.Delete).Cast<S57FeatureRecord>())
                    {
                        DeleteRecord(r);
                    }

                    #endregion

                    #region Insert

                    // The Acceptor filters make both factories build only records whose
                    // instruction is Insert; features are then linked to the spatials just built.
                    SpatialFactory sf = new SpatialFactory(Model, update);
                    sf.Acceptor = InsertVectorFilter;
                    sf.CreateSpatials();

                    FeatureFactory ff = new FeatureFactory(Model, update);
                    ff.Acceptor = InsertFeatureFilter;
                    ff.CreateFeatures(sf.Spatials);

                    #endregion

                    #region Update
                    foreach (S57VectorRecord r in update.VectorRecords.Where(record => record.RecordId.RecordUpdateInstruction == UpdateInstruction.Modify).Cast<S57VectorRecord>())
                    {
                        ModifyRecord(r);
                    }
                    foreach (S57FeatureRecord r in update.FeatureRecords.Where(record => record.RecordId.RecordUpdateInstruction == UpdateInstruction.Modify).Cast<S57FeatureRecord>())
                    {
                        ModifyRecord(r);
                    }
                    #endregion Update

                    // Reached only if every pass finished; an exception in any pass propagates out
                    // and the update number is not advanced.
                    Model.LastUpdateNumberApplied++;
                    if (ENCUpdateLogger != null)
                    {
                        ENCUpdateLogger.Log(fileName, string.Format("Update {0}", updateNumber), false, true);
                    }
                }
                else
                {
                    if (ENCUpdateLogger != null)
                    {
                        ENCUpdateLogger.Log(fileName, string.Format("Update {0} out of sequence", updateNumber), false, false);
                    }

                    if (results != null)
                    {
                        // A result entry is added only when the caller supplied a list.
                        results.Add(new S63ImportResult(fileName, S63ErrorCode.SSE23));
                    }
                }
            }
            else
            {
                if (ENCUpdateLogger != null)
                {
                    ENCUpdateLogger.Log(update.DataSetGeneralInformationRecord.DataSetIdentification.DataSetName, "Could not read update number", false, false);
                }
            }

            return Model.LastUpdateNumberApplied;
        }

        /// <summary>
        /// Matches features by record identification number. Each match is first removed from every
        /// feature's Children, at a cost of Features × matches Remove calls, so no parent keeps it.
        /// It is then removed from Features and AutoUpdateFeatures. No match means no change.
        /// </summary>
        private void DeleteRecord(S57FeatureRecord update)
        {
            var id = update.RecordIdentificationField.RecordIdentifier;

            List<Feature> FeatToDelete = Model.Features.Where(f => f.RecordIdentificationNumber == update.RecordIdentificationField.Identifier.RecordIdentificationNumber).ToList();
            if (FeatToDelete.Count > 0)
            {
                foreach (Feature f in Model.Features)
                {
                    foreach (Feature fd in FeatToDelete)
                    {
                        f.Children.Remove(fd);
                    }
                }

                foreach (Feature f in FeatToDelete)
                {
                    Model.Features.Remove(f);
                    Model.AutoUpdateFeatures.Remove(f);
                }
            }
        }

        /// <summary>
        /// Matches features by object identifier, replaces their attributes, then adds a reference
        /// for each spatial pointer. A pointer whose name is absent from SpatialDictionary throws
        /// inside the try, so only that pointer is skipped.
        /// </summary>
        private void ModifyRecord(S57FeatureRecord update)
        {
            ulong id = update.ObjectIdentifierField.ObjectIdentifier;

            List<Feature> matchingFeatures = Model.FindAllFeatures(id).ToList();
            foreach (Feature f in matchingFeatures)
            {
                f.UpdateAttributes(update.Attributes);

                foreach (FeaturePointer p in update.FeaturePointers)
                {
                }

                foreach (SpatialPointer p in update.SpatialPointers)
                {
                    try
                    {
                        Spatial ss = Model.SpatialDictionary[p.Name];
                        bool reverseSpatial = p.Orientation == Orientation.Reverse;
                        bool isMask = p.MaskIndicator == MaskIndicator.Mask;
                        f.AddSpatialReference(ss, reverseSpatial, isMask, p.UsageIndicator);
                    }
                    catch (Exception e)
                    {
                        new ExceptionHandler(e);
                    }

                }
            }
        }

        /// <summary>
        /// The dictionary indexer throws KeyNotFoundException when the id is absent, and that
        /// propagates. When found, the entry leaves the dictionary first, then every list spatial
        /// with that identifier is detached from its features and removed.
        /// </summary>
        private void DeleteRecord(S57VectorRecord update)
        {
            ulong id = update.VectorRecordIdentificationField.RecordIdentifier;
            Spatial spatial = Model.SpatialDictionary[id];
            Model.SpatialDictionary.Remove(id);

            List<Spatial> spatialsToRemove = Model.Spatials.Where(s => s.Identifier == id).ToList();

            foreach (Spatial s in spatialsToRemove)
            {
                foreach (Feature f in s.Features)
                {
                    // Walks backwards so RemoveAt does not shift entries not yet visited. For
                    // example, with [A(id), B, C(id)], i=2 removes C, i=1 keeps B, and i=0 removes
                    // A.
                    for (int i = f.Spatials.Count - 1; i >= 0; i--)
                    {
                        if (id == f.Spatials[i].spatial.Identifier)
                        // we shouldn't use RCID as features may be referencing spatials that have been replaced which leaves them with a new rcid
                        {
                            f.Spatials.RemoveAt(i);
                        }
                    }
                }

                // Safe to remove here because spatialsToRemove is a separate list made by ToList.
                Model.Spatials.Remove(s);
            }
        }

        /// <summary>
        /// Throws KeyNotFoundException when the id is not in SpatialDictionary; only attributes
        /// change, and only when the record carries any.
        /// </summary>
        private void ModifyRecord(S57VectorRecord update)
        {
            ulong id = update.VectorRecordIdentificationField.RecordIdentifier;
            Spatial spatial = Model.SpatialDictionary[id];
            if (update.Attributes.Any())
            {
                spatial.UpdateAttributes(update.Attributes);
            }
        }

        private bool InsertFeatureFilter(IFeatureRecord record)
        {
            return record.RecordId.RecordUpdateInstruction == Quamero.Data.IHO.UpdateInstruction.Insert;
        }

        private bool InsertVectorFilter(IVectorRecord record)
        {
            return record.RecordUpdateInstruction == Quamero.Data.IHO.UpdateInstruction.Insert;
        }
    }
}
