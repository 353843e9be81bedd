/*
 * Keeps one entry per ENC cell, keyed by the cell's ENC ID, holding the cell plus an optional data
 * model, summary and client data, and builds each form only when asked. CreateModel reads a stored
 * SENC model when enabled and falls back to LoadCell when that model is missing or older than the
 * cell record. LoadCell decodes the base file through LoadCellFile, then walks the cell's updates
 * in order, checking sequence numbers and edition before handing each to an Updater and refreshing
 * the ENC record. Summaries are built from models and written under rootFolder/SENC.
 * EnsureCacheEntry marks an entry as touched, and CleanCache later ages every entry and trims
 * models, summaries and client data back to the configured limits.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using Drasavo.IO;
using Drasavo.Data.General;
using Drasavo.Data.DownLoad;
using Drasavo.Data.Encryption;
using Drasavo.Data.S57;
using Drasavo.Data.ENC;
using Drasavo.Data.ENC.SQLDB;

using System.Management;

namespace Drasavo.Data.IHO
{
    /*! \brief Cache

    The cache is used to load and hold model and display forms of S-57 data.
    */
    public class Cache
    {
        /// <summary>
        /// Static, so one callback serves every Cache instance. UpdateSummary and SummariseCell
        /// call it with the path of each summary file they have just saved.
        /// </summary>
        public static DownLoad.OnSyncFile OnSyncFile { get; set; }

        /// <summary>
        /// Raised by Clear for every entry and by ReleaseClientData when CleanCache drops client
        /// data, so the owner can dispose of it. The carried client data may be null.
        /// </summary>
        public event EventHandler<CacheClearEventArgs> ClientDataRemoved;

        /// <summary>
        /// Passed to every S57File that LoadCellFile opens. Only the first constructor sets it.
        /// </summary>
        public S57.GetTimeStamp OnGetTimeStamp { get; set; }

        /// <summary>
        /// When true, CreateModel tries the stored model first and writes any rebuilt model back to
        /// disk. Only the second constructor can turn it off.
        /// </summary>
        readonly bool useSENC = true;
        private readonly string rootFolder;

        /// <summary>
        /// One cell's cached forms. Any mix of model, summary and client data may be null, and
        /// CleanCache releases them independently.
        /// </summary>
        public class CacheEntry
        {
            /// <summary>
            /// Set to -1 by every EnsureCacheEntry and incremented by every CleanCache, so an entry
            /// with age 0 during a clean was touched since the previous clean.
            /// </summary>
            public int age { get; set; }

            public S57Cell cell { get; set; }
            public Summary summary { get; set; }
            public IHOENCDataModel model { get; set; }
            public object clientData { get; set; }

            /// <summary>
            /// Orders entries by ascending age, which puts the most recently touched entries first.
            /// </summary>
            public static int Compare(CacheEntry lhs, CacheEntry rhs) { return lhs.age.CompareTo(rhs.age); }
        }
        /// <summary>
        /// Static, so model creation in GetModel is serialised across all Cache instances, not just
        /// within this one.
        /// </summary>
        public static readonly object Lock = new object();
        /// <summary>
        /// Keyed by cell.ENC.ID. Entries are added only by EnsureCacheEntry and removed only by
        /// CleanCache and Clear.
        /// </summary>
        readonly ConcurrentDictionary<long, CacheEntry> cache = new ConcurrentDictionary<long, CacheEntry>();

        /// <summary>
        /// A null HW_ID throws. The update logger exists only when rootFolder is non-empty, and
        /// LogUpdate does nothing without it.
        /// </summary>
        public Cache(S63Value HW_ID, S57.GetTimeStamp onGetTimeStamp, string rootFolder)
        {
            this.OnGetTimeStamp = onGetTimeStamp;
            if (null == HW_ID) throw new ArgumentNullException("HW_ID");
            this.hwid = HW_ID;
            if (!String.IsNullOrEmpty(rootFolder))
            {
                ENCUpdateLogger = new ENCUpdateLogger(rootFolder);
            }
            this.rootFolder = rootFolder;
        }

        public IENCUpdateLogger ENCUpdateLogger { get; private set; } 

        /// <summary>
        /// Unlike the other constructor, this one leaves OnGetTimeStamp unset, so files are opened
        /// with a null timestamp callback unless the property is assigned later.
        /// </summary>
        public Cache(S63Value HW_ID, string rootFolder, bool useSenc = true)
        {
            this.useSENC = useSenc;
            if (null == HW_ID) throw new ArgumentNullException("HW_ID");
            this.hwid = HW_ID;
            if (!String.IsNullOrEmpty(rootFolder))
            {
                ENCUpdateLogger = new ENCUpdateLogger(rootFolder);
            }
            this.rootFolder = rootFolder;
        }

        public S63Value HW_ID { get { return hwid; } set { hwid = value; } }

        /// <summary>
        /// This counter and the three below it count creations since the last ClearCounters. The
        /// Loaded counts further down instead scan the live entries.
        /// </summary>
        public int NewCacheEntryCount
        {
            get;
            private set;
        }

        public int NewSummaryCount
        {
            get;
            private set;
        }

        public int NewModelCount
        {
            get;
            private set;
        }

        public int NewClientDataCount
        {
            get;
            private set;
        }

        public int CacheEntryCount { get { return cache.Count; } }

        /// <summary>
        /// Walks every entry on each read, so the cost grows with the number of cached cells.
        /// </summary>
        public int LoadedModelCount
        {
            get
            {
                var count = 0;
                foreach (var entry in cache.Values)
                {
                    if (entry.model != null) ++count;
                }
                return count;
            }
        }

        public int LoadedSummaryCount
        {

            get
            {
                var count = 0;
                foreach (var entry in cache.Values)
                {
                    if (entry.summary != null) ++count;
                }
                return count;
            }
        }

        public int LoadedClientDataCount
        {
            get
            {
                var count = 0;
                foreach (var entry in cache.Values)
                {
                    if (entry.clientData != null) ++count;
                }
                return count;
            }
        }

        /// <summary>
        /// Adds up the feature counts of every loaded model. Entries without a model contribute
        /// nothing.
        /// </summary>
        public int LoadedIHOFeatureCount
        {
            get
            {
                var count = 0;
                foreach (var model in from e in cache.Values where e.model != null select e.model)
                {
                    count += model.Features.Count;
                }
                return count;
            }
        }

        /// <summary>
        /// Resets only the New counters. Cached entries and their contents are left as they are.
        /// </summary>
        public void ClearCounters()
        {
            NewCacheEntryCount = 0;
            NewModelCount = 0;
            NewSummaryCount = 0;
            NewClientDataCount = 0;
        }

        /// <summary>
        /// A negative summaryLimit derives one from the model limit. For example, SetCacheLimits(3,
        /// 5) gives summaryLimit 5 * 4 = 20, which matches the field defaults.
        /// </summary>
        public void SetCacheLimits(int clientLimit, int modelLimit, int summaryLimit = -1)
        {
            this.clientLimit = clientLimit;
            this.modelLimit = modelLimit;
            this.summaryLimit = summaryLimit < 0 ? modelLimit * 4 : summaryLimit;
        }

        // Cell, Model and Summary

        int clientLimit = 3;
        /// <summary>
        /// These defaults apply until SetCacheLimits is called and are read only by CleanCache.
        /// </summary>
        int modelLimit = 5;
        int summaryLimit = 20;

        /// <summary>
        /// Returns a model for the cell, preferring the stored SENC copy and decoding the S-57
        /// files only when that copy is stale. The cell's ENC record is then brought into line with
        /// the model. It may return null when there is no stored model and the base cell fails to
        /// load.
        /// </summary>
        public IHOENCDataModel CreateModel(S57Cell cell, List<S63ImportResult> results = null)
        {
            if (cell == null) throw new ArgumentNullException("cell");
            IHOENCDataModel model = null;
            if (useSENC)
            {
                // Reads the stored model by cell name from rootFolder, using the current model
                // file version.
                var r = new IHOModelReader(rootFolder, IHOENCDataModel.FileVersion);
                model = r.Read(cell.Name, true, false);
            }

            var mostRecentUpdateFileSeq = 0;
            var sw = new Stopwatch();
            sw.Start();
            // Finds the highest update present on disk. It stops at the first missing file, and
            // each extension is parsed as a number, so ".003" gives 3. An extension that does not
            // parse, such as a manual ".003m1", sets the value back to 0.
            foreach (var u in cell.UpdatesToApply)
            {
                if (!File.Exists(u.FilePath))
                {
                    break;
                }
                int.TryParse(Path.GetExtension(u.FilePath).TrimStart(".".ToCharArray()), out mostRecentUpdateFileSeq);
            }

            // A rebuild happens if the stored model is absent or empty, or older in edition, base
            // update or applied update than the record or the files on disk. For example, a stored
            // model with LastUpdateNumberApplied 2 and a file ".003" present gets a rebuild.
            if (model == null || model.Features.Count == 0 || model.EditionNumber < cell.ENC.Edition || model.EditionNumber < cell.ENC.OnBoardEdition || model.BaseCellUpdateNumber < cell.ENC.BaseCellUpdateNumber || model.LastUpdateNumberApplied < mostRecentUpdateFileSeq)
            {
                var s57 = LoadCell(cell, results);
                if (s57 != null)
                {
                    model = new IHOENCDataModel();
                    model.CreateModel(s57);
                    // LoadCell sets both update numbers on every path that returns a data set, so
                    // the Value reads here have something to read.
                    model.BaseCellUpdateNumber = cell.ENC.BaseCellUpdateNumber.Value;
                    model.LastUpdateNumberApplied = cell.ENC.LastUpdateNumberApplied.Value;
                    if (useSENC)
                    {
                        var w = new IHOModelWriter(rootFolder, IHOENCDataModel.FileVersion);
                        // Persists the rebuilt model so the next CreateModel can take the stored
                        // path.
                        w.Save(model, "");
                    }
                    NewModelCount++;
                }
            }
            else
            {
                // Loading a current stored model is also counted as a new model.
                NewModelCount++;
            }
            if (model != null)
            {
                // Only a model with features updates the record and marks the cell as compiled to
                // SENC.
                if (model.Features.Count > 0)
                {
                    if (model.EditionNumber != cell.ENC.OnBoardEdition)
                    {
                        cell.ENC.OnBoardEdition = model.EditionNumber;
                    }
                    if (model.LastUpdateNumberApplied != cell.ENC.LastUpdateNumberApplied)
                    {
                        cell.ENC.LastUpdateNumberApplied = model.LastUpdateNumberApplied;
                    }
                    cell.ENC.IsCompiledToSENC = true;
                }

                // An optional static hook that receives every model returned with a non-null
                // value, whether stored or rebuilt.
                if (IHOENCDataModel.ExportFormatter != null && model != null)
                {
                    IHOENCDataModel.ExportFormatter(model);
                }
            }
            sw.Stop();

            return model;
        }

        /// <summary>
        /// Merges a base cell's general information into the ENC record, only ever raising values.
        /// Unset values take the parsed one, and unparsable fields are skipped. For example,
        /// Edition 3 with an info record edition of "4" sets both Edition and OnBoardEdition to 4.
        /// Dates must be in yyyyMMdd form.
        /// </summary>
        public void UpdateENCRecord(IS57ENC enc, S57DataSetGeneralInformationRecord infoRecord)
        {
            if ((null == enc) || (null == infoRecord)) return;

            int edition;
            if (int.TryParse(infoRecord.DataSetIdentification.EditionNumber, out edition))
            {
                if (!enc.Edition.HasValue || enc.Edition < edition) enc.OnBoardEdition = enc.Edition = edition;
            }
            DateTime issueDate;
            if (DateTime.TryParseExact(infoRecord.DataSetIdentification.IssueDate, "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out issueDate))
            {
                if (!enc.IssueDate.HasValue || (enc.IssueDate < issueDate)) enc.IssueDate = issueDate;
            }
            int updateNumber;
            if (int.TryParse(infoRecord.DataSetIdentification.UpdateNumber, out updateNumber))
            {
                if (!enc.LastUpdateNumber.HasValue || (enc.LastUpdateNumber < updateNumber)) enc.LastUpdateNumber = updateNumber;
            }
            DateTime applyDate;
            if (DateTime.TryParseExact(infoRecord.DataSetIdentification.UpdateApplicationDate, "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out applyDate))
            {
                if (!enc.LastUpdateDate.HasValue || (enc.LastUpdateDate < applyDate)) enc.LastUpdateDate = applyDate;
            }
        }

        /// <summary>
        /// A variant for updates. Because the comparisons use nullable values, an unset Edition or
        /// LastUpdateNumber is never filled here. LastUpdateDate takes the update's issue date
        /// whenever it differs, including when that date is earlier.
        /// </summary>
        public void UpdateENCRecordUpdate(IS57ENC enc, S57DataSetGeneralInformationRecord infoRecord)
        {
            if ((null == enc) || (null == infoRecord)) return;

            int edition;
            if (int.TryParse(infoRecord.DataSetIdentification.EditionNumber, out edition))
            {
                if (enc.Edition < edition) enc.OnBoardEdition = enc.Edition = edition;
            }
            int updateNumber;
            if (int.TryParse(infoRecord.DataSetIdentification.UpdateNumber, out updateNumber))
            {
                if (enc.LastUpdateNumber < updateNumber) enc.LastUpdateNumber = updateNumber;
            }
            DateTime issueDate;
            if (DateTime.TryParseExact(infoRecord.DataSetIdentification.IssueDate, "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out issueDate))
            {
                if (enc.LastUpdateDate != issueDate) enc.LastUpdateDate = issueDate;
            }
        }

        /// <summary>
        /// Decodes the base cell, then applies each update in cell.UpdatesToApply in order.
        /// Validity is tracked on the cell and on each update, and results and log entries are
        /// recorded along the way. It returns null when the base fails or the cell is cancelled.
        /// </summary>
        public S57ENCDataSet LoadCell(S57Cell cell, List<S63ImportResult> results = null)
        {
            String cellName = String.Empty;
            S63ErrorCode status;
            var decoder = new S57Decoder();

            // Starts as the file name and is replaced with agency plus data set name once decoded,
            // for messages only.
            cellName = Path.GetFileName(cell.BaseFilePath);
            var fileRef = cell.LookupFileReference(cell.BaseFilePath);
            var expectedCRC = fileRef == null ? string.Empty : fileRef.CRC;
            // The base is loaded as non-manual, so its CRC is checked whenever results are
            // supplied and a CRC is known.
            status = LoadCellFile(decoder, cell.BaseFilePath, cell, expectedCRC, results, false);
            if (decoder.GeneralInfo != null)
            {
                cellName = String.Format("{0} {1}", decoder.GeneralInfo.DataSetIdentification.ProducingAgency, decoder.GeneralInfo.DataSetIdentification.DataSetName);
            }

            UpdateENCRecord(cell.ENC, decoder.GeneralInfo);
            var r = new S63ImportResult(string.Format("Decode base cell for {0}", cellName), status);
            if (results != null)
            {
                results.Add(r);
            }
            if (CheckCanDecode(status))
            {
                cell.CellValidity = S57Cell.Validity.Valid;
                // Unlike the TryParse calls, Convert.ToInt32 throws on a non-numeric edition and
                // gives 0 for a null one.
                cell.ENC.OnBoardEdition = Convert.ToInt32(decoder.S57DataSet.DataSetGeneralInformationRecord.DataSetIdentification.EditionNumber);
                DateTime onBoardIssueDate = new DateTime();
                if (DateTime.TryParseExact(decoder.S57DataSet.DataSetGeneralInformationRecord.DataSetIdentification.IssueDate, "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out onBoardIssueDate))
                {
                    cell.ENC.OnBoardIssueDate = onBoardIssueDate;
                }
                cell.ENC.IssuingAuthority = decoder.S57DataSet.DataSetGeneralInformationRecord.DataSetIdentification.ProducingAgency;
                int applyUpdateNumber;
                if (int.TryParse(decoder.S57DataSet.DataSetGeneralInformationRecord.DataSetIdentification.UpdateNumber, out applyUpdateNumber))
                {
                    // The base, last and applied update numbers all start at the base's own update
                    // number, which is above 0 only for a re-issued base cell.
                    cell.ENC.BaseCellUpdateNumber = cell.ENC.LastUpdateNumber = cell.ENC.LastUpdateNumberApplied = applyUpdateNumber;
                }
                else
                {
                    cell.ENC.BaseCellUpdateNumber = cell.ENC.LastUpdateNumber = cell.ENC.LastUpdateNumberApplied = 0;
                }
                DateTime applyUpdateDate = new DateTime();
                if (DateTime.TryParseExact(decoder.S57DataSet.DataSetGeneralInformationRecord.DataSetIdentification.UpdateApplicationDate, "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out applyUpdateDate))
                {
                    cell.ENC.LastUpdateDate = applyUpdateDate;
                }
                LogUpdate(cellName, "Loaded Base Cell", false, true);
                if (cell.ENC.BaseCellUpdateNumber.GetValueOrDefault() > 0)
                {
                    var s = string.Format("Re-issued {0} with base cell update number {1}", cellName, cell.ENC.BaseCellUpdateNumber);
                    if (results != null)
                    {
                        results.Add(new S63ImportResult(s, S63ErrorCode.NoError));
                    }
                    cell.ENC.S63Status = s;
                }
                // The updater edits the decoded base data set in place, so updates must be applied
                // in sequence.
                var updater = new Updater(decoder.S57DataSet, ENCUpdateLogger);
                int baseCellUpdateNumber = (int)cell.ENC.BaseCellUpdateNumber;
                // With a base update number of 2, the first automatic update must be number 3.
                // Manual updates are numbered from 1 within each automatic update, and automatic
                // updates are counted from 0.
                int expectedUpdateNumber = baseCellUpdateNumber + 1;
                var expectedManualUpdateNumber = 1;
                var expectedAutomaticUpdateNumber = 0;
                foreach (var update in cell.UpdatesToApply)
                {
                    // Each automatic update restarts the manual sequence at 1.
                    if (!String.Equals(update.UpdateType, "Manual", StringComparison.OrdinalIgnoreCase))
                    {
                        expectedAutomaticUpdateNumber++;
                        expectedManualUpdateNumber = 1;
                    }
                    cellName = Path.GetFileName(update.FilePath);

                    var applyUpdateNumberAndSeq = 0;
                    if (cell.ENC.BaseCellUpdateNumber.HasValue)
                    {
                        applyUpdateNumberAndSeq = cell.ENC.BaseCellUpdateNumber.Value;
                    }

                    // Splitting ".003m2" on 'm' gives ".003" and "2", that is update 3, manual
                    // sequence 2. For ".003" the sequence part is absent. If the number part is
                    // empty, the base update number stands.
                    var i = Path.GetExtension(update.FilePath).Split("m".ToCharArray());
                    var t = i[0];
                    if(t.Length>1)
                    {
                        int.TryParse(t.Substring(1), out applyUpdateNumberAndSeq);
                    }

                    var isManual = string.Equals(update.UpdateType, "Manual", StringComparison.OrdinalIgnoreCase);
                    // A manual update must carry the next manual sequence and the number of the
                    // last automatic update applied. For example, with base 0 and automatic update
                    // 1 applied, expectedUpdateNumber is 2, so ".001m1" passes.
                    if (isManual)
                    {
                        var seq = 1;
                        if (i.Length > 1)
                        {
                            int.TryParse(i[1], out seq);
                        }
                        if (seq != expectedManualUpdateNumber)
                        {
                            cell.CellValidity = S57Cell.Validity.Missing;
                        }
                        if (applyUpdateNumberAndSeq != expectedUpdateNumber - 1)
                        {
                            cell.CellValidity = S57Cell.Validity.Missing;
                        }
                    }
                    else
                    {
                        // Once the cell is marked Missing, nothing in this loop resets it. Every
                        // later update skips decoding and goes through the out-of-sequence branch
                        // below.
                        if (applyUpdateNumberAndSeq != expectedUpdateNumber)
                        {
                            cell.CellValidity = S57Cell.Validity.Missing;
                        }
                    }
                    if (!File.Exists(update.FilePath))
                    {
                        update.Validity = S57Cell.Validity.Missing;
                        cell.CellValidity = S57Cell.Validity.Missing;

                    }
                    else
                    {
                        fileRef = cell.LookupFileReference(update.FilePath);
                        if (cell.CellValidity != S57Cell.Validity.Missing)
                        {
                            var updateDecoder = new S57Decoder();
                            // Manual updates skip the CRC check inside LoadCellFile.
                            status = LoadCellFile(updateDecoder, update.FilePath, cell, fileRef.CRC, results, isManual);
                            if (CheckCanDecode(status))
                            {
                                int baseEdition = 0;
                                int.TryParse(updateDecoder.GeneralInfo.DataSetIdentification.PreviousEditionNumber, out baseEdition);
                                int updateEdition;
                                if (int.TryParse(updateDecoder.GeneralInfo.DataSetIdentification.EditionNumber, out updateEdition))
                                {
                                    // Cancellation zeroes the record, optionally deletes the base
                                    // file and marks the cell BaseFailed. The break then ends the
                                    // update loop, so LoadCell returns null.
                                    if (updateEdition == 0)
                                    {
                                        try
                                        {
                                            // Edition 0 means the ENC has been cancelled, so clear the cell
                                            var s = string.Format(" {0} Cancelled base cell {1}", cellName, cell.ENC.CellName);
                                            if (results != null)
                                            {
                                                results.Add(new S63ImportResult(s, S63ErrorCode.NoError));
                                            }

                                            LogUpdate(cellName, "Cancelled Base Cell", false, true);
                                            cell.ENC.S63Status = s;
                                            // ENC edition and update to apply number = onboard edition and update number
                                            cell.ENC.LastUpdateNumber = cell.ENC.OnBoardEdition = cell.ENC.Edition = cell.ENC.LastUpdateNumberApplied = updateEdition;
                                            // ENC issue date and last update date = onboard issue date
                                            cell.ENC.LastUpdateDate = cell.ENC.IssueDate = cell.ENC.OnBoardIssueDate = new DateTime();
                                            if (S57Control.CleanFilesWhenRequired)
                                            {
                                                File.Delete(cell.BaseFilePath);
                                            }
                                            cell.BaseFilePath = String.Empty;
                                            cell.CellValidity = S57Cell.Validity.BaseFailed;
                                            break;
                                        }
                                        catch (System.Exception ex)
                                        {
                                            var h = new ExceptionHandler(ex);
                                        }
                                    }
                                    else if (updateEdition != cell.ENC.Edition)
                                    {
                                        status = S63ErrorCode.SSE27;
                                        fileRef.S63Code = 27;
                                        cell.ENC.S63Code = 27;
                                        string mess;
                                        if (updateEdition < cell.ENC.Edition)
                                        {
                                            mess = string.Format("Failed to load update for incorrect edition number {0} expecting updates for edition {1} of the ENC", updateEdition, cell.ENC.Edition);
                                        }
                                        else
                                        {
                                            mess = string.Format("Failed to load update for a newer version of the ENC edition {0} which is available", updateEdition);
                                        }
                                        LogUpdate(cellName, mess, isManual, false);
                                        r = new S63ImportResult(string.Format("Apply update {0} {1}", cellName, mess), S63ErrorCode.SSE27);
                                        if (results != null)
                                        {
                                            results.Add(r);
                                        }
                                        update.Validity = S57Cell.Validity.Failed;
                                    }
                                    else
                                    {
                                        update.Validity = S57Cell.Validity.Valid;
                                        // Updates are applied only while the cell is still Valid.
                                        // After a failure, later files are decoded but not
                                        // applied.
                                        if (cell.CellValidity == S57Cell.Validity.Valid)
                                        {
                                            if (isManual)
                                            {
                                                // The updater's return value is ignored for manual
                                                // updates, so LastUpdateNumberApplied stays at the
                                                // last automatic update.
                                                updater.ApplyUpdate(updateDecoder.S57DataSet, isManual, results, cell.AvailableAutomaticUpdatesToApply);
                                                // The decode result is recorded only when the
                                                // applied number matches the count of automatic
                                                // updates seen so far.
                                                if (expectedAutomaticUpdateNumber == cell.ENC.LastUpdateNumberApplied)
                                                {
                                                    r = new S63ImportResult(string.Format("Decode update {0}", cellName), status);
                                                    if (results != null)
                                                    {
                                                        results.Add(r);
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // For automatic updates, the updater's return value
                                                // becomes the applied update number.
                                                cell.ENC.LastUpdateNumberApplied = updater.ApplyUpdate(updateDecoder.S57DataSet, isManual, results, cell.AvailableAutomaticUpdatesToApply);
                                                if (expectedAutomaticUpdateNumber == cell.ENC.LastUpdateNumberApplied)
                                                {
                                                    r = new S63ImportResult(string.Format("Decode update {0}", cellName), status);
                                                    if (results != null)
                                                    {
                                                        results.Add(r);
                                                    }
                                                }
                                            }
                                            if (isManual)
                                            {
                                                expectedManualUpdateNumber++;
                                            }
                                            else
                                            {
                                                expectedUpdateNumber++;
                                            }
                                            // Runs only after a successful apply, so record fields
                                            // reflect applied updates.
                                            UpdateENCRecordUpdate(cell.ENC, updateDecoder.GeneralInfo);
                                        }
                                    }
                                }
                                else update.Validity = S57Cell.Validity.Failed;
                            }
                            else
                            {
                                // A decode failure fails the cell, so every later update is
                                // decoded, logged as failed and optionally deleted, but never
                                // applied.
                                cell.CellValidity = S57Cell.Validity.Failed;
                                update.Validity = S57Cell.Validity.Failed;
                            }
                        }
                        // Out-of-sequence handling sets code 23 on the file reference and 27 on
                        // the record, and optionally deletes the update file.
                        if (cell.CellValidity == S57Cell.Validity.Missing)
                        {
                            fileRef.S63Code = 23;
                            cell.ENC.S63Code = 27;
                            LogUpdate(cellName, "Update out of sequence", isManual, false);
                            if (results != null)
                            {
                                results.Add(new S63ImportResult(string.Format("Apply update {0}", cellName), S63ErrorCode.SSE23));

                            }
                            if (S57Control.CleanFilesWhenRequired)
                            {
                                try
                                {
                                    var fi = new FileInfo(update.FilePath);
                                    fi.Delete();
                                }
                                catch (System.Exception ex)
                                {
                                    var h = new ExceptionHandler(ex);
                                }
                            }

                            LogUpdate(cellName, "Failed to load update file", isManual, false);
                        }
                        else if (cell.CellValidity == S57Cell.Validity.Failed)
                        {
                            LogUpdate(cellName, "Failed to load update file", isManual, false);
                            r = new S63ImportResult(string.Format("Apply update {0}", cellName), status);
                            if (results != null)
                            {
                                results.Add(r);
                            }
                            if (S57Control.CleanFilesWhenRequired)
                            {
                                try
                                {
                                    File.Delete(update.FilePath);
                                }
                                catch (System.Exception ex)
                                {
                                    var h = new ExceptionHandler(ex);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // The updates are not examined when the base cannot be decoded.
                cell.CellValidity = S57Cell.Validity.BaseFailed;
                LogUpdate(cellName, "Loaded Base Cell", false, false);
            }

            cell.FinaliseValidity();
            // The data set needs a hardware ID only when the record says it is encrypted. An
            // unknown state counts as not encrypted.
            if (cell.ENC.IsEncrypted.HasValue)
            {
                decoder.S57DataSet.IsHWIDRequired = cell.ENC.IsEncrypted.Value;
            }
            else
            {
                decoder.S57DataSet.IsHWIDRequired = false;
            }
            // BaseFailed covers both an undecodable base and a cancelled cell.
            if (cell.CellValidity == S57Cell.Validity.BaseFailed)
                return null;
            return decoder.S57DataSet;
        }

        /// <summary>
        /// Does nothing when no rootFolder was given, since the logger is then absent.
        /// </summary>
        public void LogUpdate(string ident, string msg, bool isManualUpdate, bool applied)
        {
            if (ENCUpdateLogger != null)
            {
                ENCUpdateLogger.Log(ident, msg, isManualUpdate, applied);
            }
        }

        /// <summary>
        /// Looks an entry up without creating it or resetting its age, unlike EnsureCacheEntry, so
        /// it does not protect the entry from CleanCache.
        /// </summary>
        public S57Cell TestForCell(long id)
        {
            CacheEntry entry = null;
            cache.TryGetValue(id, out entry);

            return entry == null ? null : entry.cell;
        }

        /// <summary>
        /// Returns only a model already cached for the cell's ENC ID and never builds one.
        /// </summary>
        public IHOENCDataModel TestForModel(S57Cell cell)
        {
            CacheEntry entry = null;
            cache.TryGetValue(cell.ENC.ID, out entry);

            return entry == null ? null : entry.model;
        }

        public Summary TestForSummary(S57Cell cell)
        {
            CacheEntry entry = null;
            cache.TryGetValue(cell.ENC.ID, out entry);

            return entry == null ? null : entry.summary;
        }

        /// <summary>
        /// Returns the cell's summary, trying in order the cache, the file on disk (only for cells
        /// compiled to SENC), and building a new one from the model. A file that fails to load, or
        /// was built for another edition or update, is rebuilt.
        /// </summary>
        public Summary GetSummary(S57Cell cell)
        {
            var entry = EnsureCacheEntry(cell);
            // A cached summary is returned without checking whether it is current.
            if (entry.summary != null) return entry.summary;

            String path = SummaryPath(cell);

            // The file is used only if the record says the cell is compiled to SENC. Otherwise the
            // summary is rebuilt from the model.
            if (File.Exists(path) && cell.ENC.IsCompiledToSENC)
            {
                entry.summary = new Summary();

                if (!entry.summary.Load(path))
                {
                    // Rebuild summary
                    SummariseCell(entry);
                }
                else
                {
                    // A file built for a different edition or update number is replaced by a fresh
                    // summary.
                    if (!entry.summary.IsCurrent(entry.cell.Edition, entry.cell.LatestUpdateNumber))
                    {
                        SummariseCell(entry);
                    }
                }
                // Only this file path counts toward NewSummaryCount, and SummariseCell does not
                // count what it builds.
                NewSummaryCount++;
                return entry.summary;
            }

            SummariseCell(entry);

            return entry.summary;
        }

        /// <summary>
        /// When results are passed, the model is still built and reported into them, but the entry
        /// keeps Summary.Empty, because the private overload summarises only when results is null.
        /// </summary>
        public void SummariseCell(S57Cell cell, List<S63ImportResult> results = null)
        {
            var entry = EnsureCacheEntry(cell);
            SummariseCell(entry, results);
        }

        /// <summary>
        /// Drops the cached summary and its file, so the next GetSummary has to rebuild it.
        /// </summary>
        public void ClearSummary(S57Cell cell)
        {
            EnsureCacheEntry(cell).summary = null;
            String path = SummaryPath(cell);
            if (File.Exists(path)) File.Delete(path);
        }

        /// <summary>
        /// The entry keeps the new summary even if saving fails, and the failure is only reported.
        /// </summary>
        public void UpdateSummary(S57Cell cell, Summary summary)
        {
            var entry = EnsureCacheEntry(cell);
            entry.summary = summary;

            try
            {
                String path = SummaryPath(entry.cell);
                summary.Save(path);
                if (OnSyncFile != null)
                {
                    OnSyncFile(path);
                }
            }
            catch (Exception e)
            {
                string message = String.Format("Couldn't save updated summary: {0}", e.Message);
                var h = new ExceptionHandler(e, message);
            }
        }

        /// <summary>
        /// Searches only cells whose models are loaded, returning the first match in dictionary
        /// order, or -1 when none holds the feature.
        /// </summary>
        public long FindCellContainingFeature(ulong featureID)
        {
            foreach (var p in cache)
            {
                if (p.Value.model != null)
                {
                    if (p.Value.model.FindFeatureObject(featureID) != null) return p.Key;
                }
            }

            return -1;
        }

        /// <summary>
        /// Same search as FindCellContainingFeature, returning the cell rather than its ID, or
        /// null.
        /// </summary>
        public S57Cell FindCellFromFeature(Feature feature)
        {
            var featureID = feature.Identifier;
            foreach (var p in cache)
            {
                if (p.Value.model != null)
                {
                    if (p.Value.model.FindFeatureObject(featureID) != null) return p.Value.cell;
                }
            }

            return null;
        }

        /// <summary>
        /// The check and the build both happen under the static Lock, so two callers never build
        /// the same model twice. While one model builds, every other GetModel waits. A null cell
        /// returns null.
        /// </summary>
        public IHOENCDataModel GetModel(S57Cell cell, List<S63ImportResult> results = null)
        {
            var entry = EnsureCacheEntry(cell);

            if (entry != null)
            {
                lock (Lock)
                {
                    if (entry.model != null) return entry.model;

                    if (entry.cell != null)
                    {
                        entry.model = CreateModel(entry.cell, results);
                    }
                }
                return entry.model;
            }

            return null;
        }

        /// <summary>
        /// Lists the cells whose models are currently loaded, in dictionary order.
        /// </summary>
        public List<S57Cell> CellsWithModels()
        {
            var lcells = new List<S57Cell>();
            foreach (var entry in cache.Values)
            {
                if (entry.model != null)
                    lcells.Add(entry.cell);
            }
            return lcells;
        }

        public object GetClientData(S57Cell cell)
        {
            return EnsureCacheEntry(cell).clientData;
        }

        /// <summary>
        /// Creates the entry if needed. Only non-null data counts toward NewClientDataCount.
        /// </summary>
        public void SetClientData(S57Cell cell, object clientData)
        {
            EnsureCacheEntry(cell).clientData = clientData;
            if(clientData != null)
            {
                NewClientDataCount++;
            }
        }

        public void SetClientData(IHOENCDataModel model, object clientData)
        {

        }

        /// <summary>
        /// Ages every entry, then trims once the entry count reaches modelLimit or exceeds
        /// clientLimit or summaryLimit. Entries touched since the last clean are kept whole. Older
        /// models, then summaries, then client data, fill what capacity remains, youngest first,
        /// and whatever does not fit is released.
        /// </summary>
        public void CleanCache()
        {
            foreach (var entry in cache.Values)
            {
                ++entry.age;
            }

            // With the defaults (3, 5, 20), five entries are enough to trigger trimming, since the
            // model test uses < rather than <=.
            if (cache.Count <= clientLimit && cache.Count < modelLimit && cache.Count <= summaryLimit) return;

            // Rebuild collections
            var list = cache.Values.ToList();
            // Sorting by age puts the most recently touched entries first, so they are the first
            // to claim capacity.
            list.Sort(CacheEntry.Compare);

            var newModels = 0;
            var newSummaries = 0;
            var newClientData = 0;

            var newEntries = new List<CacheEntry>();
            var oldModels = new List<CacheEntry>();
            var oldSummaries = new List<CacheEntry>();
            var oldClientData = new List<CacheEntry>();
            var discarded = new List<CacheEntry>();

            // Each older entry is filed by its heaviest form: model, else summary, else client
            // data. Entries holding none of these are removed.
            foreach (var item in list)
            {
                bool hasModel = item.model != null;
                bool hasSummary = item.summary != null;
                bool hasClientData = item.clientData != null;

                if (item.age == 0)
                {
                    if (hasModel) ++newModels;
                    if (hasSummary) ++newSummaries;
                    if (hasClientData) ++newClientData;
                    newEntries.Add(item);
                }
                else if (hasModel) oldModels.Add(item);
                else if (hasSummary) oldSummaries.Add(item);
                else if (hasClientData) oldClientData.Add(item);
                else discarded.Add(item);
            }

            // Fresh entries already use part of the model limit. With modelLimit 5 and 2 fresh
            // models, only the 3 youngest old models survive, and each kept one also adds its
            // summary and client data to the running totals.
            var modelCapacity = modelLimit - newModels;
            foreach (var model in oldModels)
            {
                bool hasSummary = model.summary != null;
                bool hasClientData = model.clientData != null;

                if (modelCapacity > 0)
                {
                    if (hasSummary) ++newSummaries;
                    if (hasClientData) ++newClientData;

                    if (newSummaries > summaryLimit)
                    {
                        ReleaseSummary(model);
                    }
                    if (newClientData > clientLimit)
                    {
                        ReleaseClientData(model);
                    }
                    newEntries.Add(model);
                    --modelCapacity;
                }
                else
                {
                    // The released model's entry drops to the summary or client-data bucket, where
                    // it can still keep those forms.
                    ReleaseModel(model);
                    if (hasSummary) oldSummaries.Add(model);
                    else if (hasClientData) oldClientData.Add(model);
                    else discarded.Add(model);
                }
            }

            // Out of place oldSummaries
            oldSummaries.Sort(CacheEntry.Compare);

            var summaryCapacity = summaryLimit - newSummaries;
            foreach (var summary in oldSummaries)
            {
                bool hasClientData = summary.clientData != null;

                if (summaryCapacity > 0)
                {
                    if (hasClientData) ++newClientData;
                    if (newClientData > clientLimit)
                    {
                        ReleaseClientData(summary);
                    }

                    newEntries.Add(summary);
                    --summaryCapacity;
                }
                else
                {
                    ReleaseSummary(summary);
                    if (hasClientData) oldClientData.Add(summary);
                    else discarded.Add(summary);
                }
            }

            // Out of place oldClientData
            oldClientData.Sort(CacheEntry.Compare);

            // Whatever capacity for client data remains goes to the youngest entries in the
            // remaining client-data bucket.
            var clientDataCapacity = clientLimit - newClientData;
            foreach (var clientData in oldClientData)
            {
                if (clientDataCapacity > 0)
                {
                    newEntries.Add(clientData);
                    --clientDataCapacity;
                }
                else
                {
                    ReleaseClientData(clientData);
                    discarded.Add(clientData);
                }
            }

            // Only entries left with nothing cached are removed, and any client data they held has
            // already been announced through ClientDataRemoved.
            foreach (var rm in discarded)
            {
                cache.TryRemove(rm.cell.ENC.ID, out var data);
            }
        }

        /// <summary>
        /// Announces every entry's client data, including null values, then empties the cache. The
        /// New counters are left as they are.
        /// </summary>
        public void Clear()
        {
            var evt = ClientDataRemoved;
            if (evt != null)
            {
                foreach (var entry in cache.Values)
                {
                    evt(this, new CacheClearEventArgs(entry.clientData));
                }
            }

            cache.Clear();
        }

        /// <summary>
        /// Creates an entry for the cell's ENC ID on first use and counts it. Every call resets the
        /// age to -1 so the next CleanCache treats the entry as fresh. A null cell returns null.
        /// </summary>
        CacheEntry EnsureCacheEntry(S57Cell cell)
        {
            CacheEntry entry = null;
            if (cell != null)
            {
                if (!cache.TryGetValue(cell.ENC.ID, out entry))
                {
                    entry = new CacheEntry();
                    entry.cell = cell;
                    cache[cell.ENC.ID] = entry;
                    NewCacheEntryCount++;
                }
                entry.age = -1;
            }

            return entry;
        }

        S63Value hwid;

        /// <summary>
        /// Opens the file through S57File with the hardware ID, optionally checks its CRC, then
        /// decodes it into the given decoder. It returns Unknown for a missing file, the opener's
        /// status otherwise, and SSE16 on a CRC mismatch or any exception.
        /// </summary>
        public S63ErrorCode LoadCellFile(S57Decoder decoder, string cellFile, S57Cell cell, string expectedCRC = "", List<S63ImportResult> results = null, bool isManualUpdate = false)
        {
            var fileLoadstatus = S63ErrorCode.Unknown;
            if (File.Exists(cellFile))
            {

                var encRecord = cell.ENC;
                var s57file = new S57File(HW_ID, null, OnGetTimeStamp);
                using (var stream = s57file.OpenDecode(cellFile, encRecord))
                {
                    try
                    {
                        fileLoadstatus = s57file.FileLoadStatus;
                        if (stream == null)
                        {
                            return fileLoadstatus;
                        }
                        uint expectCRC = 0;
                        uint matchCRC = 0;
                        // The CRC is checked only when results are collected, the file is not a
                        // manual update, and an expected CRC is given.
                        if (results != null && !isManualUpdate && !string.IsNullOrEmpty(expectedCRC))
                        {
                            // The expected CRC bytes are reversed into a four-byte buffer before
                            // BitConverter reads them, so on little-endian hosts the string's
                            // first byte becomes the most significant byte.
                            var x = ByteArrayConverter.StringToByteArray(expectedCRC);
                            var y = new byte[4];
                            x.Reverse().ToArray().CopyTo(y,0);
                            expectCRC = BitConverter.ToUInt32(y, 0);
                            var hash = new Crc32();
                            stream.Position = 0;
                            hash.ComputeHash(stream);
                            matchCRC = hash.CrcValue;

                        }
                        // When the check was skipped, both values stay 0 and compare equal, so the
                        // file proceeds to decoding.
                        if (results != null && matchCRC != expectCRC)
                        {
                            fileLoadstatus = S63ErrorCode.SSE16;
                            if (S57Control.CleanFilesWhenRequired)
                            {
                                try
                                {
                                    File.Delete(cellFile);
                                }
                                catch (System.Exception ex)
                                {
                                    var e = new ExceptionHandler(ex);
                                }
                            }
                            return fileLoadstatus;
                        }
                        // Hashing read the stream to its end, so it must be rewound before
                        // decoding.
                        stream.Position = 0;
                        decoder.Decode(stream);

                        return fileLoadstatus;
                    }
                    catch (Exception ex)
                    {
                        string message = string.Format("Error in LoadCellFile loading {0}:  ERROR: {1}",cellFile, ex.Message);
                        var h = new ExceptionHandler(ex, message);
                        fileLoadstatus = S63ErrorCode.SSE16;
                        return fileLoadstatus;
                    }
                }
            }
            return fileLoadstatus;
        }

        /// <summary>
        /// Builds and saves a summary from the entry's model, loading the model through GetModel if
        /// needed. The entry first gets Summary.Empty, which remains when there is no model, the
        /// model has no features, or results were supplied.
        /// </summary>
        void SummariseCell(CacheEntry entry, List<S63ImportResult> results = null)
        {
            var model = entry.model;
            if (model == null)
            {
                model = GetModel(entry.cell, results);
            }
            entry.summary = Summary.Empty;
            if (model != null && model.Features.Count > 0 && results==null)
            {
                Summary summary = null;
                try
                {
                    summary = model.Summarise(ENCUpdateLogger);
                    // Stamping the edition and update number lets GetSummary's IsCurrent check
                    // detect a stale file later.
                    summary.TargetEdition = entry.cell.Edition;
                    summary.LastUpdate = entry.cell.LatestUpdateNumber;

                    string path = SummaryPath(entry.cell);
                    if (File.Exists(path))
                        File.Delete(path);

                    summary.Save(path);
                    if (OnSyncFile != null)
                    {
                        OnSyncFile(path);
                    }
                    // Marks the cell as compiled and calls the optional index hook. Later
                    // GetSummary calls may then trust the file on disk.
                    entry.cell.ENC.IsCompiledToSENC = true;
                    if(IHOENCDataModel.UpdateSENCIndex != null)
                    {
                        IHOENCDataModel.UpdateSENCIndex(entry.cell.ENC);
                    }
                    if(!entry.cell.ENC.LastUpdateNumber.HasValue)
                    {
                        entry.cell.ENC.LastUpdateNumber = 0;
                    }

                }
                catch (Exception e)
                {
                    var h = new ExceptionHandler(e);
                }

                // If Summarise throws, the entry ends up with a null summary, so the next
                // GetSummary tries again.
                entry.summary = summary;
            }
        }

        /// <summary>
        /// Summaries live in rootFolder/SENC as the cell name plus ".jeix".
        /// </summary>
        string SummaryPath(S57Cell cell)
        {
            return Path.Combine(rootFolder, "SENC", cell.Name + ".jeix");
        }

        void ReleaseModel(CacheEntry entry)
        {
            entry.model = null;
        }

        void ReleaseSummary(CacheEntry entry)
        {
            entry.summary = null;
        }

        /// <summary>
        /// The event fires before the reference is cleared, so handlers still receive the data
        /// being dropped.
        /// </summary>
        void ReleaseClientData(CacheEntry entry)
        {
            var evt = ClientDataRemoved;
            if (evt != null)
            {
                evt(this, new CacheClearEventArgs(entry.clientData));
            }

            entry.clientData = null;
        }

        /// <summary>
        /// Only these four statuses count as decodable. Every other status stops the base or update
        /// from being applied.
        /// </summary>
        public bool CheckCanDecode(S63ErrorCode fileLoadstatus)
        {
            switch (fileLoadstatus)
            {
                case S63ErrorCode.NoError:
                case S63ErrorCode.SSE15:
                case S63ErrorCode.SSE20:
                case S63ErrorCode.SSE25:
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Hands out the cache's own dictionary, so changes made through it change the cache
        /// directly.
        /// </summary>
        public ConcurrentDictionary<long, CacheEntry> Entries { get { return cache; } }
    }
}
