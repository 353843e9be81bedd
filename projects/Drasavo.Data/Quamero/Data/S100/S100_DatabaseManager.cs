/*
 * Keeps an in-memory catalogue of dataset discovery records, grouped by product type and then
 * keyed by file name, along with support files grouped by product key. The most recently
 * constructed instance is published through a static field. Loading and saving go through
 * registered database segments in registration order. Imports go through registered importers,
 * each tried in turn until one reports success. S-57 cells from an ENC database become discovery
 * records with coverage outlines and display-scale ranges, either one at a time or in a background
 * migration task. Bounds, point and route-segment searches read the same dictionaries, S-124
 * warnings are decoded from files on demand, and the S-128 product catalogue is read at
 * construction and written on every save.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Drasavo.Data.ENC;
using Drasavo.Data.ENC.OEMProcesses;
using Drasavo.Data.ENC.SQLDB;
using Drasavo.Data.General;
using Drasavo.IO.Spatial;
using Drasavo.IO.SHP;
using Drasavo.Quamero;
using Quamero.Data.IHO.Model;
using Quamero.Data.S101;
using Quamero.Data.S100.Common;
using Quamero.Data.S100.S124;
using Quamero.Data.S100.S128;

namespace Quamero.Data.S100
{
    /// <summary>
    /// Acts as the progress source for long operations: per-instance progress goes out through the
    /// ProgressChanged event, while showing and hiding a progress display goes through static
    /// callbacks shared by every instance.
    /// </summary>
    public class S100_DatabaseManager : IProgressFeedback
    {
        /// <summary>
        /// Assigned as the last step of the constructor, so it stays null until the first instance
        /// is built and is replaced by each later construction.
        /// </summary>
        public static S100_DatabaseManager TheDataBase;
        /// <summary>
        /// Segments are loaded in the order they were added, and Save locks on this list while
        /// writing them.
        /// </summary>
        private readonly List<DatabaseSegment> dbSegments = new List<DatabaseSegment>();

        /// <summary>
        /// Both dictionaries start empty and are only filled by Load or the add methods; the S-128
        /// product catalogue, by contrast, is read from disk here.
        /// </summary>
        public S100_DatabaseManager(string workingFolder)
        {
            this.workingFolder = workingFolder;
            S101CatalogueManager = new S101CatalogueManager(workingFolder);
            S100CatalogueManager = new S100CatalogueManager(workingFolder);
            s100DataDictionary = new Dictionary<string, ConcurrentDictionary<string, S100_DatasetDiscovery>>();
            s100_SupportFilesDictionary = new ConcurrentDictionary<string, ConcurrentDictionary<string, S100_SupportFile>>();
            // The cache receives this instance before TheDataBase is assigned, so during cache
            // construction the static field does not yet refer to this manager.
            S100Cache = new S100Cache(this);
            S124DataSet = new S124DataSet();
            LoadS128();
            TheDataBase = this;
        }


        /// <summary>
        /// Decodes each S-124 entry's base file into a navigation warning at most once per
        /// initialisation. The key check runs before the flag check, so with no S-124 entries the
        /// flag stays false and a later call will try again.
        /// </summary>
        public void IntialiseS124()
        {
            if (!S100DataDictionary.ContainsKey("S-124"))
                return;

            if (intialised)
                return;

            foreach (var ds in S100DataDictionary["S-124"].Values)
            {
                // A failure on one file is passed to the handler and the loop moves on to the
                // remaining datasets.
                try
                {
                    var path = GetBaseFilePath(ds);
                    if (File.Exists(path))
                    {
                        var decoder = new S124GMLDecoder();
                        var warning = decoder.Decode(path);
                        // The decoder can return null, and such files add nothing to the data set.
                        if (warning != null)
                        {
                            S124DataSet.AddNavigationWarning(warning);
                        }
                    }
                }
                catch (Exception ex)
                {
                    var _ = new ExceptionHandler(ex);
                }
            }

            // The flag is set even when some files failed, so those files are not retried until
            // Reset124InitialisationFlag or Reload clears it.
            intialised = true;
        }

        /// <summary>
        /// Only clears the flag, so the next IntialiseS124 call decodes all S-124 files again;
        /// warnings already held in S124DataSet are left as they are.
        /// </summary>
        public void Reset124InitialisationFlag()
        {
            intialised = false;
        }

        /// <summary>
        /// Segment identity is decided only by ID, using a linear scan; a second segment with an ID
        /// already present is silently ignored.
        /// </summary>
        public void AddSegment(DatabaseSegment segment)
        {
            //Do not allow duplicate segments
            if (!dbSegments.Any(s => s.ID == segment.ID))
            {
                dbSegments.Add(segment);
            }
        }

        /// <summary>
        /// Order matters, because Import tries these importers in the order they were added and
        /// stops at the first one that succeeds.
        /// </summary>
        private readonly List<IImporter> importers = new List<IImporter>();
        public void AddImporter(IImporter importer)
        {
            importers.Add(importer);
        }

        /// <summary>
        /// Clears both dictionaries and the S-124 flag before loading, so the segments refill the
        /// manager from scratch. The S-128 product catalogue and the S124DataSet are not cleared
        /// here.
        /// </summary>
        public async Task Reload()
        {
            s100DataDictionary.Clear();
            s100_SupportFilesDictionary.Clear();
            intialised = false;
            await Load();
        }

        /// <summary>
        /// Segments are awaited one after another, and each receives this manager; a segment
        /// therefore starts only after the previous one has finished.
        /// </summary>
        public async Task Load()
        {
            foreach (var dbSegment in dbSegments)
            {
                await dbSegment.Load(this);
            }
        }

        /// <summary>
        /// Looks the record up by its product type and file name, and persists through Save only
        /// when an entry was actually removed.
        /// </summary>
        public void Remove(S100_DatasetDiscovery ds)
        {
            if (S100DataDictionary.ContainsKey(ds.ProductTypeString))
            {
                if (s100DataDictionary[ds.ProductTypeString].ContainsKey(ds.FileName))
                {
                    // Keyed by FileName, as every insert is.
                    s100DataDictionary[ds.ProductTypeString].TryRemove(ds.FileName, out ds);
                    Save();
                }
            }
        }
        /// <summary>
        /// Scans the product's records for a matching FileName and removes that key.
        /// ConcurrentDictionary tolerates removal during enumeration, and the early return means
        /// Save runs at most once. When nothing matches, nothing is saved.
        /// </summary>
        public void Remove(string productType, string fileName)
        {
            if (S100DataDictionary.ContainsKey(productType))
            {
                foreach (var ds in s100DataDictionary[productType].Values)
                {
                    if (ds.FileName == fileName)
                    {
                        s100DataDictionary[productType].TryRemove(ds.FileName, out _);
                        Save();
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Returns a snapshot of the product keys, which can include keys whose inner dictionary
        /// has become empty after removals.
        /// </summary>
        public List<string> AvailableProducts => s100DataDictionary.Keys.ToList();

        #region private data members

        /// <summary>
        /// The outer level is keyed by product type string, such as "S-101", "S-124" or "S57". Each
        /// inner dictionary is keyed by the record's FileName, and every insert and removal in this
        /// class uses that key.
        /// </summary>
        private readonly Dictionary<string, ConcurrentDictionary<string, S100_DatasetDiscovery>> s100DataDictionary;
        /// <summary>
        /// Support files are grouped by ProductKey and then keyed by FileName.
        /// </summary>
        private readonly ConcurrentDictionary<string, ConcurrentDictionary<string, S100_SupportFile>> s100_SupportFilesDictionary;
        private readonly string workingFolder;
        /// <summary>
        /// Prevents AddS57 from starting a second background migration while one is still running.
        /// </summary>
        private bool s57MigrationInProgress;
        /// <summary>
        /// Set by IntialiseS124 and cleared by Reset124InitialisationFlag and Reload.
        /// </summary>
        private bool intialised;
        /// <summary>
        /// Replaced wholesale by LoadS128 and written by Save128 each time Save runs.
        /// </summary>
        public Dictionary<string, S128_ElectronicProduct> ProductCatalogue = new Dictionary<string, S128_ElectronicProduct>();
        #endregion

        #region public methods

        public string WorkingFolder => workingFolder;

        public S101CatalogueManager S101CatalogueManager { get; private set; }

        public S100CatalogueManager S100CatalogueManager { get; private set; }


        /// <summary>
        /// When true, AddOrUpdateS57 also records the update files of each cell and may save, and
        /// AddS57 saves once at the end of its run.
        /// </summary>
        public bool Migrate { get; private set; }
        public void SetMigrationFlag(bool migrateFlag)
        {
            Migrate = migrateFlag;
        }

        /// <summary>
        /// This property has a public setter and is not created by the constructor, so it is null
        /// until something assigns it.
        /// </summary>
        public IS101Cache S101Cache { get; set; }

        public IS100Cache S100Cache { get; private set; }


        public S124DataSet S124DataSet { get; private set; }


        /// <summary>
        /// Returns the S100 folder under the working folder and creates it on first access. A
        /// creation error is passed to the handler, and the path is returned anyway.
        /// </summary>
        public string S100Folder
        {
            get
            {
                var folder = Path.Combine(workingFolder, "S100");
                if (!Directory.Exists(folder))
                {
                    try
                    {
                        Directory.CreateDirectory(folder);
                    }
                    catch (Exception ex)
                    {
                        var _ = new ExceptionHandler(ex);
                    }
                }
                return folder;
            }
        }

        /// <summary>
        /// Picks a storage folder by product type. "S57", compared case-insensitively, maps to
        /// workingFolder/&lt;specification name&gt;/ENC_ROOT; any other record with a specification
        /// maps to workingFolder/S100/&lt;product type&gt;; a record with no specification maps to
        /// workingFolder/S100. With workingFolder "C:\w" and a specification named "P" on an S57
        /// record, the result is "C:\w\P\ENC_ROOT".
        /// </summary>
        public string GetProductFolder(S100_DatasetDiscovery ds)
        {
            var productType = ds.ProductTypeString;
            string folder;
            if (string.Equals(productType, "S57", StringComparison.OrdinalIgnoreCase))
            {
                folder = Path.Combine(workingFolder, ds.ProductSpecification.Name, "ENC_ROOT");
            }
            else if (ds.ProductSpecification != null)
            {
                folder = Path.Combine(workingFolder, "S100", ds.ProductTypeString);
            }
            else
            {
                folder = Path.Combine(workingFolder, "S100");
            }
            // The chosen folder is created when missing, and a failure there is only passed to the
            // handler, so callers can still receive a path that does not exist.
            if (!Directory.Exists(folder))
            {
                try
                {
                    Directory.CreateDirectory(folder);
                }
                catch (Exception ex)
                {
                    var _ = new ExceptionHandler(ex);
                }
            }
            return folder;
        }
        public string GetBaseFilePath(S100_DatasetDiscovery ds) =>
            ds.GetBaseFilePath(WorkingFolder);

        /// <summary>
        /// Returns the stored record for this product type and file name, creating it with default
        /// values when absent. An existing record is returned unchanged, with no field refreshed.
        /// </summary>
        public S100_DatasetDiscovery GetOrCreate(string fileName, string productType)
        {
            if (!S100DataDictionary.ContainsKey(productType))
                s100DataDictionary.Add(productType, new ConcurrentDictionary<string, S100_DatasetDiscovery>());

            if (!s100DataDictionary[productType].ContainsKey(fileName))
            {
                // A new record gets edition 1, update 0, issue and application dates of the
                // current UTC time, a fixed producer code and no protection scheme.
                var ds = new S100_DatasetDiscovery();
                ds.ProductSpecification = new S100_ProductSpecification();
                ds.ProductSpecification.Name = productType;
                ds.ProductSpecification.ProductIdentifier = productType;
                ds.ProductSpecification.Version = "1";

                ds.FileName = fileName;
                ds.ProtectionScheme = "N/A";
                ds.ProducerCode = "Quamero";
                ds.DigitalSignatureValues = new List<S100_DigitalSignature>();
                ds.DigitalSignatureReference = "";
                ds.EditionNumber = 1;

                ds.IssueDate = DateTime.UtcNow;
                ds.UpdateApplicationDate = DateTime.UtcNow;
                ds.UpdateNumber = 0;
                // The record is mapped to this manager before it is inserted.
                ds.Map(this);
                s100DataDictionary[productType].TryAdd(fileName, ds);
            }
            // The result is read back from the dictionary, so if another caller added the same key
            // between the check and TryAdd, the caller gets that stored record.
            return s100DataDictionary[productType][fileName];
        }

        /// <summary>
        /// Strips any directory from fileName before the lookup, so "C:\x\A.000" looks up "A.000".
        /// Returns null when the product type or file is missing, and never creates anything.
        /// </summary>
        public S100_DatasetDiscovery GetManualUpdate(string fileName, string productType)
        {
            if (!s100DataDictionary.ContainsKey(productType))
                return null;

            var ef = Path.GetFileName(fileName);
            s100DataDictionary[productType].TryGetValue(ef, out S100_DatasetDiscovery ds);
            return ds;
        }

        /// <summary>
        /// Behaves like GetOrCreate, except that a newly created record starts at update number 1.
        /// The fileName is used as given, with no directory stripped, unlike GetManualUpdate.
        /// </summary>
        public S100_DatasetDiscovery GetOrCreateManualUpdate(string fileName, string productType)
        {
            if (!S100DataDictionary.ContainsKey(productType))
                s100DataDictionary.Add(productType, new ConcurrentDictionary<string, S100_DatasetDiscovery>());

            if (!s100DataDictionary[productType].ContainsKey(fileName))
            {
                var ds = new S100_DatasetDiscovery();
                ds.ProductSpecification = new S100_ProductSpecification();
                ds.ProductSpecification.Name = productType;
                ds.ProductSpecification.ProductIdentifier = productType;
                ds.ProductSpecification.Version = "1";

                ds.FileName = fileName;
                ds.ProtectionScheme = "N/A";
                ds.ProducerCode = "Quamero";
                ds.DigitalSignatureValues = new List<S100_DigitalSignature>();
                ds.DigitalSignatureReference = "";
                ds.EditionNumber = 1;

                ds.IssueDate = DateTime.UtcNow;
                ds.UpdateApplicationDate = DateTime.UtcNow;
                ds.UpdateNumber = 1;
                ds.Map(this);
                s100DataDictionary[productType].TryAdd(fileName, ds);
            }

            return s100DataDictionary[productType][fileName];
        }

        /// <summary>
        /// Called through DoUpdate; when no handler is set, DoUpdate does nothing.
        /// </summary>
        public Action OnUpdate { get; set; }

        /// <summary>
        /// The show and hide callbacks are static, so one registration serves every manager
        /// instance; each helper checks for null before calling.
        /// </summary>
        public static Action OnShowProgress { get; set; }

        public static void ShowProgress()
        {
            if (OnShowProgress != null)
            {
                OnShowProgress();
            }
        }
        public static Action OnHideProgress { get; set; }
        public static void HideProgress()
        {
            if (OnHideProgress != null)
            {
                OnHideProgress();
            }
        }

        public void DoUpdate()
        {
            OnUpdate?.Invoke();
        }

        /// <summary>
        /// Raised for the duration of Import and used to refuse a second, overlapping import.
        /// </summary>
        public bool IsImportingExchangeSet { get; private set; }
        /// <summary>
        /// Tries each importer in turn and returns true at the first one that accepts the file.
        /// Returns false when none accept it. The finally block clears the busy flag even when an
        /// importer throws, and the exception then reaches the caller.
        /// </summary>
        public async Task<bool> Import(string fileName)
        {
            if (IsImportingExchangeSet)
            {
                throw new InvalidOperationException("Cannot launch an import while one is underway");
            }
            IsImportingExchangeSet = true;
            ShowProgress();
            try
            {
                foreach (var importer in importers)
                {
                    if (await importer.Import(fileName, this))
                    {
                        // A zero percentage with an empty message is sent after a successful
                        // import, the same message AddS57 sends when it finishes.
                        var args = new ProgressChangedEventArgs(0, "");
                        NotifyProgressChanged(this, args);
                        HideProgress();
                        return true;
                    }
                }

            }
            finally
            {
                IsImportingExchangeSet = false;
            }
            HideProgress();
            return false;
        }
        /// <summary>
        /// Returns without saving when the file does not exist. Only a file named CATALOG.XML, in
        /// any letter case, is parsed, but any other existing file still leads to a Save.
        /// Exceptions, including those thrown by Save, go to the handler.
        /// </summary>
        public void LoadCatalogue(string xml, string system = null)
        {
            try
            {
                var fi = new FileInfo(xml);
                if (!fi.Exists)
                {
                    return;
                }

                if (string.Equals(fi.Name, "CATALOG.XML", StringComparison.InvariantCultureIgnoreCase))
                {
                    var catalogue = new S100_ExchangeCatalogue();
                    if (catalogue.LoadFile(xml))
                    {
                        // Each discovered dataset is mapped to this manager and then added,
                        // replacing any record with the same product type and file name.
                        foreach (var item in catalogue.S100DatasetDiscoveries)
                        {
                            item.Map(this);
                            AddDiscoveryItem(item);
                        }
                    }
                }
                Save();
            }
            catch (Exception ex)
            {
                var _ = new ExceptionHandler(ex);
            }
        }
        /// <summary>
        /// Uses indexer assignment, so an existing record with the same product type and file name
        /// is overwritten, unlike GetOrCreate, which keeps it. This method does not call Map or
        /// Save.
        /// </summary>
        public void AddDiscoveryItem(S100_DatasetDiscovery ds)
        {
            var fileName = ds.FileName;

            if (!S100DataDictionary.ContainsKey(ds.ProductTypeString))
            {
                S100DataDictionary[ds.ProductTypeString] = new ConcurrentDictionary<string, S100_DatasetDiscovery>();
            }
            S100DataDictionary[ds.ProductTypeString][fileName] = ds;
        }


        /// <summary>
        /// Support files use the same overwrite-on-duplicate rule, keyed by ProductKey and
        /// FileName.
        /// </summary>
        public void AddSupportFile(S100_SupportFile sf)
        {
            if (!s100_SupportFilesDictionary.ContainsKey(sf.ProductKey))
            {
                s100_SupportFilesDictionary[sf.ProductKey] = new ConcurrentDictionary<string, S100_SupportFile>();
            }
            s100_SupportFilesDictionary[sf.ProductKey][sf.FileName] = sf;
        }

        /// <summary>
        /// Expects "productType/fileName": "S-101/A.000" splits into two parts and is looked up
        /// directly. A name with no slash or more than one slash, or an unknown key, returns null.
        /// </summary>
        public S100_DatasetDiscovery FromCellName(string cellName)
        {
            S100_DatasetDiscovery ds = null;

            var folders = cellName.Split('/');
            if (folders.Length == 2 && S100DataDictionary.ContainsKey(folders[0]) && S100DataDictionary[folders[0]].ContainsKey(folders[1]))
            {
                ds = S100DataDictionary[folders[0]][folders[1]];
            }
            return ds;
        }

        /// <summary>
        /// Collects on-board records of the given product types whose coverage bounds overlap the
        /// search box, either directly or across the date line. Unknown keys and records without
        /// coverage bounds are skipped. The HashSet removes duplicates when a key is repeated, and
        /// an exception ends the search but still returns what was gathered so far.
        /// </summary>
        public HashSet<S100_DatasetDiscovery> FindByBounds(string[] keys, GBounds bounds)
        {
            var dss = new HashSet<S100_DatasetDiscovery>();
            try
            {
                foreach (var key in keys)
                {
                    if (s100DataDictionary.ContainsKey(key))
                    {
                        foreach (var ds in S100DataDictionary[key].Values)
                        {
                            if (ds.DataCoverage == null || ds.DataCoverage.Bounds == null)
                                continue;

                            if (!ds.DataCoverage.Bounds.GBounds.Intersects(bounds)
                                && !ds.DataCoverage.Bounds.GBounds.IntersectsAcrossDateLine(bounds))
                            {
                                continue;
                            }

                            if (ds.IsOnBoard)
                            {
                                dss.Add(ds);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                var _ = new ExceptionHandler(ex);
            }
            return dss;
        }
        /// <summary>
        /// Wraps a percentage and message in event arguments and raises this manager's
        /// ProgressChanged event.
        /// </summary>
        public void Progress(int percentageComplete, string message)
        {
            var args = new ProgressChangedEventArgs(percentageComplete, message);
            NotifyProgressChanged(this, args);
        }

        /// <summary>
        /// Converts one S-57 cell into a discovery record and stores it, unless a record found for
        /// it already has the same update number. All exceptions are passed to the handler, so a
        /// cell that fails conversion is simply not stored.
        /// </summary>
        public void AddOrUpdateS57(IENCSQLDBManager eNCSQLDBManager, IS57ENC ienc, bool saveChanges = false)
        {
            try
            {
                var bNew = true;
                var fileName = Path.GetFileName(ienc.FileName);
                // The lookup compares each stored record's CellName with the cell's file name
                // without its directory.
                var old = FindProductByCellName("S57", fileName);
                if (old != null)
                {
                    // A cell is treated as new when it has no stored record or when its last
                    // update number differs from the stored one.
                    bNew = old.UpdateNumber != ienc.LastUpdateNumber;
                }


                if (bNew)
                {
                    var s100_DatasetDiscovery = CreateDataSetDiscoveryFromS57(ienc);
                    s100_DatasetDiscovery.Map(this);
                    s100_DatasetDiscovery.DataCoverage = new S100_DataCoverage();
                    var s100_Extent = S100_Extent.Create(ienc.Bounds);

                    // With geometry present, the first shape becomes the coverage outline; if
                    // there are no shapes, the LineString is left unset.
                    if (ienc.Geom != null)
                    {
                        var shapes = AbstractSQLDBManager.GetShapes(ienc);
                        if (shapes.Count > 0)
                        {
                            var fisrt = shapes.FirstOrDefault();
                            s100_DatasetDiscovery.DataCoverage.LineString = fisrt.GetLineString();
                        }
                    }
                    else
                    {
                        // Without geometry, the extent becomes a closed rectangle of five points
                        // running north-east, south-east, south-west, north-west and back to
                        // north-east.
                        var gpoints = new[]{
                                new GPoint(s100_Extent.eastBoundLongitude, s100_Extent.northBoundLatitude),
                                new GPoint(s100_Extent.eastBoundLongitude, s100_Extent.southBoundLatitude),
                                new GPoint( s100_Extent.westBoundLongitude, s100_Extent.southBoundLatitude),
                                new GPoint(s100_Extent.westBoundLongitude, s100_Extent.northBoundLatitude),
                                new GPoint(s100_Extent.eastBoundLongitude, s100_Extent.northBoundLatitude)
                        };
                        var shape = new Shape(ShapeType.Polygon, gpoints);
                        s100_DatasetDiscovery.DataCoverage.LineString = shape.GetLineString();
                    }

                    s100_DatasetDiscovery.DataCoverage.Bounds = s100_Extent;

                    // Both display scales come from the cell's usage band. Reading UsageBand.Value
                    // throws when the band is missing, and the record is then not stored.
                    s100_DatasetDiscovery.DataCoverage.MinimumDisplayScale =
                        (int)UsageBandInfo.MinScale((UsageBand)ienc.UsageBand.Value);

                    s100_DatasetDiscovery.DataCoverage.MaximumDisplayScale =
                        (int)UsageBandInfo.MaxScale((UsageBand)ienc.UsageBand.Value);
                    // Update file references are gathered only in migration mode.
                    if (Migrate)
                    {
                        AddUpdateFileReferences(eNCSQLDBManager, ienc, s100_DatasetDiscovery);
                    }
                    // Inserting replaces any record with the same file name, and Save runs only
                    // when both Migrate and saveChanges are set; AddS57 passes false here and
                    // saves once after the whole batch.
                    UpdateInsert(s100_DatasetDiscovery);
                    if (Migrate && saveChanges)
                        Save();

                }
            }

            catch (Exception ex)
            {
                var _ = new ExceptionHandler(ex);
            }
        }

        /// <summary>
        /// Applies only to the concrete SQL-database ENC type; any other implementation is skipped.
        /// All references from the database are added to the ENC first, and then each file
        /// reference becomes an update record.
        /// </summary>
        private void AddUpdateFileReferences(IENCSQLDBManager eNCSQLDBManager, IS57ENC ienc, S100_DatasetDiscovery s100_DatasetDiscovery)
        {
            try
            {
                // Add (secondary) file references - .001, .002 etc.
                if (ienc is Drasavo.Data.ENC.SQLDB.ENC z)
                {
                    var refs = eNCSQLDBManager.GetAllENCReferences(ienc.Product, ienc);
                    foreach (var r in refs)
                    {
                        z.Add(r);
                    }
                    foreach (var fileReference in z.FileReferences)
                    {
                        var file = new FileInfo(fileReference.FileName);
                        // The update number comes from the file extension: ".003" becomes "003"
                        // and parses to 3. The base file ".000" parses to 0, and a non-numeric
                        // extension fails to parse and leaves 0, so both are skipped.
                        var extent = file.Extension.Replace(".", string.Empty);
                        int.TryParse(extent, out int updateNumber);
                        if (updateNumber > 0)
                        {
                            var s100_UpdateDiscovery = CreateDataSetDiscoveryFromS57(fileReference, updateNumber);
                            s100_UpdateDiscovery.Map(this);
                            // Updates are stored by update number, so two references with the same
                            // number leave only the last one.
                            s100_DatasetDiscovery.Updates[s100_UpdateDiscovery.UpdateNumber] = s100_UpdateDiscovery;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                var _ = new ExceptionHandler(ex);
            }
        }

        /// <summary>
        /// Builds a temporary record only to get the product type and file name keys for the
        /// removal. Unlike Remove, this does not call Save.
        /// </summary>
        public void DeleteS57(IS57ENC eNC)
        {
            var s100_DatasetDiscovery = CreateDataSetDiscoveryFromS57(eNC);
            Delete(s100_DatasetDiscovery);
        }

        /// <summary>
        /// Edition.Value and LastUpdateNumber.Value throw when those values are missing, while
        /// missing dates simply leave the record's defaults in place. The record is keyed by the
        /// base cell file reference, and FilePath keeps the full file name.
        /// </summary>
        private static S100_DatasetDiscovery CreateDataSetDiscoveryFromS57(IS57ENC eNC)
        {
            var s100_DatasetDiscovery = new S100_DatasetDiscovery();
            s100_DatasetDiscovery.ProductSpecification = new S100_ProductSpecification();
            s100_DatasetDiscovery.ProductSpecification.Name = eNC.Product.Name;
            s100_DatasetDiscovery.ProductSpecification.ProductIdentifier = "S57";
            s100_DatasetDiscovery.ProductSpecification.Version = "1";

            s100_DatasetDiscovery.FileName = eNC.BaseCellFileReference;
            s100_DatasetDiscovery.Purpose = "Import";
            s100_DatasetDiscovery.ProtectionScheme = "S63";
            s100_DatasetDiscovery.ProducerCode = eNC.ProducerCode;
            s100_DatasetDiscovery.DigitalSignatureValues = new List<S100_DigitalSignature>();
            s100_DatasetDiscovery.DigitalSignatureReference = "";
            s100_DatasetDiscovery.EditionNumber = eNC.Edition.Value;

            if (eNC.IssueDate != null)
            {
                s100_DatasetDiscovery.IssueDate = eNC.IssueDate.Value;
            }
            if (eNC.LastUpdateDate != null)
            {
                s100_DatasetDiscovery.UpdateApplicationDate = eNC.LastUpdateDate.Value;
            }
            s100_DatasetDiscovery.UpdateNumber = eNC.LastUpdateNumber.Value;

            s100_DatasetDiscovery.CellName = eNC.CellName;
            s100_DatasetDiscovery.FilePath = eNC.FileName;

            return s100_DatasetDiscovery;
        }

        /// <summary>
        /// Builds an update record from a file reference, keyed by the reference's path. The
        /// edition, producer and dates come from the owning ENC, and CellName and FilePath are left
        /// unset.
        /// </summary>
        private static S100_DatasetDiscovery CreateDataSetDiscoveryFromS57(IENCFileReference ifileReference, int updateNumber)
        {
            var s100_DatasetDiscovery = new S100_DatasetDiscovery();
            s100_DatasetDiscovery.ProductSpecification = new S100_ProductSpecification();
            s100_DatasetDiscovery.ProductSpecification.Name = ifileReference.ENC.Product.Name;
            s100_DatasetDiscovery.ProductSpecification.ProductIdentifier = "S57";
            s100_DatasetDiscovery.ProductSpecification.Version = "1";

            s100_DatasetDiscovery.FileName = ifileReference.FilePath;
            s100_DatasetDiscovery.Purpose = "Enc FileReference";
            s100_DatasetDiscovery.ProtectionScheme = "S63";
            s100_DatasetDiscovery.ProducerCode = ifileReference.ENC.ProducerCode;
            s100_DatasetDiscovery.DigitalSignatureValues = new List<S100_DigitalSignature>();
            s100_DatasetDiscovery.DigitalSignatureReference = "";
            // The cast from the ENC's edition value throws when the edition is missing, and
            // AddUpdateFileReferences catches that.
            s100_DatasetDiscovery.EditionNumber = (int)ifileReference.ENC.Edition;

            if (ifileReference.ENC.IssueDate != null)
            {
                s100_DatasetDiscovery.IssueDate = ifileReference.ENC.IssueDate.Value;
            }
            if (ifileReference.ENC.LastUpdateDate != null)
            {
                s100_DatasetDiscovery.UpdateApplicationDate = ifileReference.ENC.LastUpdateDate.Value;
            }
            s100_DatasetDiscovery.UpdateNumber = updateNumber;

            return s100_DatasetDiscovery;
        }

        /// <summary>
        /// Starts a background migration of every S-57 cell into the catalogue and returns at once.
        /// It does nothing when there is no ENC manager, the migration option is disabled, a run is
        /// already going, or the number of stored S57 records equals the number of ENCs. That final
        /// test compares counts only.
        /// </summary>
        public void AddS57(IENCSQLDBManager eNCSQLDBManager)
        {
            if (eNCSQLDBManager == null || !S63ProtectionScheme.GetOptionIsEnabled(Option.S57Migration))
                return;

            var dsCount = ProductCount("S57");
            var encCount = eNCSQLDBManager.ENCs.Count();

            if (s57MigrationInProgress || dsCount == encCount)
                return;

            s57MigrationInProgress = true;
            ShowProgress();

            // The work runs on a thread-pool task, so callers cannot await it; completion is
            // signalled only through the progress messages and the hide callback.
            Task.Run(() =>
            {
                try
                {
                    var i = 0;
                    foreach (var ienc in eNCSQLDBManager.ENCs)
                    {
                        AddOrUpdateS57(eNCSQLDBManager, ienc, false);

                        i = i + 1;
                        // Integer percentage of cells processed: the third of eight cells gives 3
                        // * 100 / 8 = 37. The ENC count is re-evaluated on every pass.
                        var percent = i * 100 / eNCSQLDBManager.ENCs.Count();

                        var msg = "Adding S57 " + ienc.CellName + " index to S100 Database.";
                        var args = new ProgressChangedEventArgs(percent, msg);
                        // Progress goes through the ENC manager's notifier, not through this
                        // manager's ProgressChanged event.
                        eNCSQLDBManager.NotifyProgressChanged(this, args);
                    }

                    var pargs = new ProgressChangedEventArgs(0, string.Empty);
                    eNCSQLDBManager.NotifyProgressChanged(this, pargs);
                    if (Migrate)
                    {
                        Save();
                    }
                    OnHideProgress?.Invoke();
                }
                catch (Exception ex)
                {
                    var _ = new ExceptionHandler(ex);
                }
                finally
                {
                    // Clearing the flag in finally lets a later call start a new run even after a
                    // failed one.
                    s57MigrationInProgress = false;
                    HideProgress();
                }
            });
        }

        /// <summary>
        /// Narrows the on-board S-101 bounds search by usage band, keeping cells whose band is at
        /// most one above the requested band. A request for band 3, for example, keeps cells of
        /// band 4 or lower. Each record's base file is read through S101CellInfo to get its band.
        /// </summary>
        public HashSet<S100_DatasetDiscovery> FindS101ByBounds(GBounds bounds, int usageBand)
        {
            var dss = new HashSet<S100_DatasetDiscovery>();
            var inBounds = FindS101ByBounds(bounds);
            foreach (var ds in inBounds)
            {
                var file = GetBaseFilePath(ds);
                var si = new S101CellInfo(ds, file);
                if ((int)si.UsageBand <= usageBand + 1)
                {
                    dss.Add(ds);
                }
            }
            return dss;
        }

        public IEnumerable<S100_DatasetDiscovery> FindS101ByBounds(GBounds bounds) => FindProductByBounds(bounds, "S-101");

        /// <summary>
        /// Uses the same rules as FindByBounds, so only on-board records whose coverage overlaps
        /// the box are returned.
        /// </summary>
        public IEnumerable<S100_DatasetDiscovery> FindProductByBounds(GBounds bounds, string product)
        {
            return FindByBounds(new[] { product }, bounds);
        }

        /// <summary>
        /// Returns the records of the given product types whose coverage bounding box contains the
        /// point.
        /// </summary>
        public IEnumerable<S100_DatasetDiscovery> FindByPoint(string[] keys, GPoint searchPoint)
        {
            var dss = new HashSet<S100_DatasetDiscovery>();
            // Unknown product keys are filtered out before indexing into the dictionary. Unlike
            // FindByBounds, this search includes datasets that are not on board. Entries without
            // coverage are skipped, as in FindByBounds.
            var q = from key in keys.Cast<string>().Where(key => S100DataDictionary.ContainsKey(key))
                    from ds in S100DataDictionary[key].Values.Cast<S100_DatasetDiscovery>()
                    select new { key, ds } into a
                    where a.ds.DataCoverage != null && a.ds.DataCoverage.Bounds != null
                    where a.ds.DataCoverage.Bounds.GBounds.Contains(searchPoint)
                    select a.ds;
            foreach (var ds in q)
            {
                dss.Add(ds);
            }
            return dss;
        }

        /// <summary>
        /// Finds records of the given product types whose coverage meets the route segment from
        /// start to end, widened by a proximity given in metres.
        /// </summary>
        public IEnumerable<S100_DatasetDiscovery> FindByIntersect(string[] keys, GPoint start, GPoint end, double proximity = 0)
        {
            var dss = new HashSet<S100_DatasetDiscovery>();

            foreach (var key in keys)
            {
                if (s100DataDictionary.ContainsKey(key))
                {
                    foreach (var ds in S100DataDictionary[key].Values)
                    {
                        // Cells whose name starts with "GB8" are always left out of route
                        // searches, as are entries without coverage.
                        if (ds.CellName.StartsWith("GB8") || ds.DataCoverage == null || ds.DataCoverage.Bounds == null)
                            continue;
                        // The proximity is divided by the number of metres in a nautical mile,
                        // so a value of 3704 becomes 2 nm.
                        var p = proximity / Drasavo.Data.VoyagePlan.CONSTS.M_PER_NM;//nm
                        if (ds.DataCoverage.Intersects(start, end, p))
                        {
                            dss.Add(ds);
                        }
                    }
                }
            }
            return dss;
        }

        /// <summary>
        /// Returns the first record whose CellName matches exactly. With several matches, which one
        /// comes back depends on the concurrent dictionary's enumeration order; an unknown key or
        /// no match gives null.
        /// </summary>
        public S100_DatasetDiscovery FindProductByCellName(string productKey, string cellName)
        {
            if (S100DataDictionary.Keys.Contains(productKey))
                return S100DataDictionary[productKey].Values.FirstOrDefault(i => (i.CellName == cellName));
            return null;
        }

        /// <summary>
        /// Returns the number of records under a product type, or 0 for an unknown key; AddS57
        /// compares this with the ENC count.
        /// </summary>
        public int ProductCount(string productKey)
        {
            if (S100DataDictionary.ContainsKey(productKey))
            {
                return S100DataDictionary[productKey].Count;
            }
            return 0;
        }

        /// <summary>
        /// Records whose Purpose contains lowercase "update" are ignored; the test is
        /// case-sensitive, so "Import" and "Enc FileReference" both pass. Any other record replaces
        /// the one stored under the same product type and file name.
        /// </summary>
        public void UpdateInsert(S100_DatasetDiscovery ds)
        {
            if (!string.IsNullOrEmpty(ds.Purpose))
            {
                if (ds.Purpose.Contains("update"))
                {
                    return;
                }
            }

            if (!S100DataDictionary.ContainsKey(ds.ProductTypeString))
                S100DataDictionary[ds.ProductTypeString] = new ConcurrentDictionary<string, S100_DatasetDiscovery>();


            S100DataDictionary[ds.ProductTypeString][ds.FileName] = ds;
        }

        /// <summary>
        /// Removes by product type and file name only, without saving. Remove is the variant that
        /// saves.
        /// </summary>
        public void Delete(S100_DatasetDiscovery ds)
        {
            if (S100DataDictionary.ContainsKey(ds.ProductTypeString))
            {
                S100DataDictionary[ds.ProductTypeString].TryRemove(ds.FileName, out ds);
            }
        }

        public GenerateS102Images OnGenerateS102Images { get; set; }
        public GenerateS102Image OnGenerateS102Image { get; set; }
        public CompileENC OnCompileENC { get; set; }

        /// <summary>
        /// Exposes the live dictionaries, so callers read and change the same shared state that
        /// this class uses.
        /// </summary>
        public Dictionary<string, ConcurrentDictionary<string, S100_DatasetDiscovery>> S100DataDictionary { get { return s100DataDictionary; } }

        public ConcurrentDictionary<string, ConcurrentDictionary<string, S100_SupportFile>> S100_SupportFilesDictionary
        {
            get => s100_SupportFilesDictionary;
        }

        #endregion 

        #region IProgressFeedback

        public event ProgressChangedEventHandler ProgressChanged;

        /// <summary>
        /// Writes every segment while holding the segment list lock, so a save from the background
        /// migration task and one from another caller run one at a time. The S-128 catalogue is
        /// written after the lock is released.
        /// </summary>
        public void Save()
        {
            lock (dbSegments)
            {
                foreach (var dbSegment in dbSegments)
                {
                    dbSegment.Save(this);
                }
            }
            Save128();
        }

        /// <summary>
        /// Does nothing when no logger is set, and always passes false as the logger's third
        /// argument.
        /// </summary>
        public void LogUpdate(string ident, string msg, bool applied)
        {
            if (ENCUpdateLogger != null)
                ENCUpdateLogger.Log(ident, msg, false, applied);
        }
        public IENCUpdateLogger ENCUpdateLogger { get; set; }
        /// <summary>
        /// Raises ProgressChanged with the given sender; with no subscribers, nothing happens.
        /// </summary>
        public void NotifyProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (ProgressChanged != null)
            {
                ProgressChanged(sender, e);
            }
        }
        #endregion

        /// <summary>
        /// Ensures that the S-124 database folder exists, and passes any creation error to the
        /// handler.
        /// </summary>
        public void Save124()
        {
            var folder = S100Paths.DbPath(workingFolder, "S-124");
            var witer = new S100_DatabaseReadWriter(folder);
            try
            {
                if (!Directory.Exists(folder))
                    Directory.CreateDirectory(folder);
            }
            catch (Exception ex)
            {
                var _ = new ExceptionHandler(ex);
            }
        }
        /// <summary>
        /// Wraps the current product catalogue in an S-128 data set and writes it to the S-128
        /// database folder; a failure only goes to the handler.
        /// </summary>
        public void Save128()
        {
            var folder = S100Paths.DbPath(workingFolder, "S-128");
            try
            {
                S100_DatabaseReadWriter.Save(new S128DataSet { Products = ProductCatalogue }, folder);
            }
            catch (Exception ex)
            {
                var _ = new ExceptionHandler(ex);
            }

        }
        /// <summary>
        /// Called from the constructor. The catalogue is replaced by whatever the data set holds
        /// after TryLoad, and if an exception is thrown first, the current catalogue is kept.
        /// </summary>
        public void LoadS128()
        {
            var folder = S100Paths.DbPath(workingFolder, "S-128");
            try
            {
                var ds = new S128DataSet();
                S100_DatabaseReadWriter.TryLoad(folder, ds);
                ProductCatalogue = ds.Products;
            }
            catch (Exception ex)
            {
                var _ = new ExceptionHandler(ex);
            }
        }
    }
}
