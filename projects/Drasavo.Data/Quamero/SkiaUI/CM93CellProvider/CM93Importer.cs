/*
 * Imports CM-93 chart exchange sets and their licence files into a folder tree under cm93Root and
 * into an S-100 discovery database. Import first tries a file as a licence set. A file that names
 * a known exchange-set member stands for its parent folder, and any other file is tried as a zip.
 * Folder and zip imports read the product ID file, place the set under DATA_SETS/<exchange set
 * name>, and then AddToDatabase reads the catalogue, coverage and area files and adds one
 * discovery record per usable cell. Licence import checks the system id and expiry, stores the
 * file under LICENCES, registers it and marks matching cells as on board.
 */
using Drasavo.Data.Utils;
using Drasavo.IO.SHP;
using Drasavo.IO.Spatial;
using Quamero.Data.CM93.Data;
using Quamero.Data.CM93.Decoders;
using Quamero.Data.CM93.Encryption;
using Quamero.Data.CM93.OEMProcesses;
using Quamero.Data.S100;
using Quamero.Data.S100.Common;
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using Quamero.Data.CM93.Import;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;

namespace Quamero.SkiaUI.CM93CellProvider
{
    public class CM93Importer : IImporter
    {
        /// <summary>
        /// File names of catalogue cells left out of the database, either because their intended
        /// usage is 0 or above 6, or because they are listed in CM93CellManager.BANNED. Names are
        /// only ever added here, so the list keeps growing across imports.
        /// </summary>
        public List<string> SkippedDbImport { get; } = new List<string>();

        private readonly S100_DatabaseManager dbManager;
        private readonly string cm93Root;
        private readonly LicenceManager licenceManager;
        private readonly string datasetsDir;
        private readonly string licencesDir;
        private readonly ICM93Cache cache;
        private readonly OEMConfig config;

        /// <summary>
        /// Rejects a config that lacks a system id or a user key, derives the DATA_SETS and
        /// LICENCES folders, and then writes the user key to User.usr. cm93Root is created first so
        /// that the file can be opened.
        /// </summary>
        public CM93Importer(S100_DatabaseManager dbManager, OEMConfig config, string cm93Root, LicenceManager licenceManager, ICM93Cache cache)
        {
            if (config.SystemId == null)
            {
                throw new InvalidOperationException("CM-93 system id must be configured in OEMConfig");
            }
            if (config.UserKey == null)
            {
                throw new InvalidOperationException("CM-93 user key must be configured in OEMConfig");
            }

            this.dbManager = dbManager;
            this.config = config;
            this.cm93Root = cm93Root;
            this.licenceManager = licenceManager;
            datasetsDir = Path.Combine(cm93Root, "DATA_SETS");
            licencesDir = Path.Combine(cm93Root, "LICENCES");
            this.cache = cache;

            string userKeyFilePath = Path.Combine(cm93Root, "User.usr");
            Directory.CreateDirectory(cm93Root);
            using (FileStream userKeyStream = File.OpenWrite(userKeyFilePath))
            {
                config.UserKey.Write(userKeyStream);
            }
        }

        /// <summary>
        /// Moment that licence expiry is compared with; when null, DateTime.Now at import time is
        /// used.
        /// </summary>
        public DateTime? LicenceExpiryReference { get; set; }

        /// <summary>
        /// The work runs synchronously and comes back as a completed task. The order matters: a
        /// file accepted as a licence ends the import before any exchange-set handling. If the
        /// upper-cased file name is in CM93Files.Set, the parent folder is imported instead. Any
        /// other file keeps its path and falls through to zip import.
        /// </summary>
        public Task<bool> Import(string path, IProgressFeedback feedback)
        {
            if (path == null)
                throw new ArgumentNullException(nameof(path));

            string tryDir = path;
            if (File.Exists(path))
            {
                if (ImportLicences(path, feedback)) return Task.FromResult(true);
                var expectedFiles = CM93Files.Set;
                if (expectedFiles.Contains(Path.GetFileName(path).ToUpperInvariant()))
                {
                    tryDir = Path.GetDirectoryName(path);
                }
            }

            // Path.GetDirectoryName returns null for a root path, so a member file cannot resolve
            // to one.
            if (tryDir == null)
            {
                throw new ArgumentException($"Invalid import path '{path}'");
            }

            if (Directory.Exists(tryDir))
            {
                return Task.FromResult(ImportDirectory(tryDir, feedback));
            }
            else if (File.Exists(tryDir))
            {
                // A file that was neither a licence nor a set member is tried as a zip; a file
                // that is not a zip yields false through SafeOpenAsZip.
                return Task.FromResult(ImportFromZip(tryDir, feedback));
            }
            else
            {
                return Task.FromResult(false);
            }
        }

        /// <summary>
        /// Returns false for a folder. A file that LicenceSet.Read rejects with
        /// InvalidDataException gives false without logging, which lets Import go on to try the
        /// other forms. Any other exception is logged and also gives false.
        /// </summary>
        public bool ImportLicences(string path, IProgressFeedback feedback)
        {
            if (Directory.Exists(path))
                return false;


            LicenceSet newLicences;
            try
            {
                using (FileStream fs = FileOpener.Read(path))
                {
                    newLicences = LicenceSet.Read(fs);
                    if (newLicences.SystemId != config.SystemId)
                    {
                        DrasavoLogger.LogErrMSg($"Rejecting licence file '{path}': different system id");
                        return false;
                    }
                    DateTime reference = LicenceExpiryReference ?? DateTime.Now;
                    // Rejection needs the reference to be strictly later than the expiry, so a
                    // licence that expires exactly at the reference is still accepted.
                    if (reference > newLicences.Expiry)
                    {
                        DrasavoLogger.LogErrMSg($"Rejecting licence file '{path}': out-of-date");
                        return false;
                    }

                    if (!Directory.Exists(licencesDir))
                        Directory.CreateDirectory(licencesDir);


                    string standardLicencePath = Path.Combine(licencesDir, newLicences.StandardFileName());
                    // The copy overwrites any file with the same standard name. It must come
                    // before CleanOldLicences, which keeps only the file with that name.
                    File.Copy(path, Path.Combine(cm93Root, standardLicencePath), true);
                    CleanOldLicences(newLicences);

                    // The licence manager learns of the set before cells are marked, so later
                    // licence lookups in AddToDatabase also find it.
                    licenceManager.AddLicenceSet(newLicences);
                    MarkCellsAsLicensed(newLicences);

                    feedback.Progress(100, $"Completed licence import from '{path}'");
                    return true;
                }
            }
            catch (InvalidDataException)
            {
                return false;
            }
            catch (Exception ex)
            {
                DrasavoLogger.LogError(ex, $"Error importing licence file '{path}'");
                return false;
            }
        }

        /// <summary>
        /// Returns false if the folder is not an exchange set or its product file does not decode.
        /// Otherwise, unless the data lookup is external, any earlier copy under DATA_SETS is
        /// deleted outright and replaced by a fresh copy, with no backup as in zip import. All
        /// exceptions are logged and give false.
        /// </summary>
        public bool ImportDirectory(string path, IProgressFeedback feedback)
        {
            var exchangeSet = new ExchangeSet(path);
            if (!exchangeSet.IsExchangeSet)
            {
                return false;
            }

            try
            {
                ProductSet productSet = new ProductSet();
                using (var stream = FileOpener.Read(exchangeSet.ProductPath))
                {
                    productSet = ReadProduct(stream, feedback);
                }

                if (productSet == null)
                {
                    return false;
                }

                feedback.Progress(0, $"Starting directory import from '{path}'");

                string targetDir = Path.Combine(cm93Root, datasetsDir, productSet.Base.ExchangeSetName);
                // With DataLookupIsExternal set, nothing is copied and AddToDatabase reads
                // targetDir as it stands.
                if (!config.DataLookupIsExternal)
                {
                    if (Directory.Exists(targetDir))
                    {
                        Directory.Delete(targetDir, true);
                    }
                    DirectoryCopy.Copy(path, targetDir);
                }

                var importResult = AddToDatabase(targetDir, productSet.Base, feedback);
                feedback.Progress(100, $"Completed import from '{path}'");
                return importResult;
            }
            catch (Exception ex)
            {
                DrasavoLogger.LogError(ex, $"Error importing directory '{path}'");
                return false;
            }
        }

        /// <summary>
        /// The steps are: open the archive, check entry names, read the product file beneath the
        /// first entry's folder, keep any earlier copy as "-bak", extract with the folder prefix
        /// stripped, then add to the database. Exceptions from opening the file or the archive come
        /// before the try and are not caught here.
        /// </summary>
        public bool ImportFromZip(string path, IProgressFeedback feedback)
        {
            using (var fs = FileOpener.Read(path))
            using (var archive = SafeOpenAsZip(fs))
            {
                // Both stay null until the product file has been read, so the catch block can tell
                // whether any folder was touched.
                string targetDir = null;
                string targetDirBackup = null;
                try
                {
                    if (archive == null)
                    {
                        return false;
                    }

                    // Checking the zip before trying to extract it
                    var contents = archive.Entries.Select(e => e.Name).ToArray();

                    // Only entry file names are checked here, not their folders or contents.
                    if (!VerifyContents(contents))
                    {
                        // is not a CM-93 exchange set
                        return false;
                    }

                    feedback.Progress(0, $"Starting zip import from '{path}'");

                    // extract the root folder (1st entry)
                    ProductSet productSet = new ProductSet();
                    // The first entry is taken as the root folder. For example, a first entry
                    // "SET1/" gives the prefix "SET1/", and the product entry is then looked up as
                    // "SET1/CM93_3._ID".
                    var prefixPath = archive.Entries[0].FullName;
                    if (!prefixPath.EndsWith("/"))
                    {
                        prefixPath = prefixPath + "/";
                    }

                    productSet = ReadProduct(archive.GetEntry($"{prefixPath}CM93_3._ID")?.Open(), feedback);

                    if (productSet == null)
                    {
                        return false;
                    }

                    targetDir = Path.Combine(cm93Root, datasetsDir, productSet.Base.ExchangeSetName);
                    // Any stale backup is removed first. The current copy is then kept as
                    // "<target>-bak" before the target is emptied, so a failed extraction can be
                    // rolled back.
                    targetDirBackup = $"{targetDir}-bak";
                    if (Directory.Exists(targetDirBackup))
                    {
                        Directory.Delete(targetDirBackup, true);
                    }

                    if (Directory.Exists(targetDir))
                    {
                        DirectoryCopy.Copy(targetDir, targetDirBackup);
                        Directory.Delete(targetDir, true);
                    }

                    Directory.CreateDirectory(targetDir);

                    foreach (var sourceEntry in archive.Entries)
                    {
                        var entry = archive.GetEntry(sourceEntry.FullName);
                        if (entry != null)
                        {
                            // Replace removes every occurrence of the prefix. "SET1/DATA/" becomes
                            // "DATA/", and the root entry "SET1/" becomes empty and is skipped.
                            var trimmedPath = entry.FullName.Replace(prefixPath, "");
                            if (!string.IsNullOrEmpty(trimmedPath))
                            {
                                // extract trimmedPath
                                string destinationPath = ResolveInsideDirectory(targetDir, trimmedPath);
                                // A name ending in "/" is a folder entry. ExtractToFile does not
                                // create parent folders, so a file's folder must already exist
                                // from an earlier folder entry.
                                if (trimmedPath.EndsWith("/"))
                                {
                                    Directory.CreateDirectory(destinationPath);
                                }
                                else
                                {
                                    sourceEntry.ExtractToFile(destinationPath, true);
                                }
                            }
                        }
                    }

                    // A false result is returned as it is: only an exception restores the backup,
                    // and after a false result the finally block deletes the backup.
                    var importResult = AddToDatabase(targetDir, productSet.Base, feedback);

                    return importResult;
                }
                catch (Exception ex)
                {
                    DrasavoLogger.LogError(ex, $"Error importing zip '{path}'. ");
                    feedback.Progress(0, "Failed import: please check original has restored");

                    // Runs only once the target and backup paths are known, that is, after the
                    // product file was read. The partial extraction is kept beside it as
                    // "-failed", and then the backup, if one was made, is moved back in place of
                    // the target folder, so no partial file stays beside it. The finally block is
                    // no longer given the backup, so it is kept if the restore fails.
                    if (targetDirBackup != null && targetDir != null)
                    {
                        // attempt to restore to the last 'known' working state
                        string backupDir = targetDirBackup;
                        targetDirBackup = null;
                        if (Directory.Exists(targetDir))
                        {
                            DirectoryCopy.Copy(targetDir, $"{targetDir}-failed");
                        }
                        if (Directory.Exists(backupDir))
                        {
                            if (Directory.Exists(targetDir))
                            {
                                Directory.Delete(targetDir, true);
                            }
                            Directory.Move(backupDir, targetDir);
                        }
                    }

                    return false;
                }
                finally
                {
                    // After success or a false result, the backup is no longer needed. After the
                    // catch block the variable is null, so the backup is either already moved back
                    // or kept.
                    if (targetDirBackup != null && Directory.Exists(targetDirBackup))
                    {
                        Directory.Delete(targetDirBackup, true);
                    }
                }
            }
        }

        /// <summary>
        /// Both paths are made full, and the base gets a trailing separator, so a sibling folder
        /// that shares a prefix does not pass. With base "/data/SET1/", the relative path
        /// "../SET1x/a" resolves to "/data/SET1x/a", which fails the ordinal StartsWith check and
        /// throws.
        /// </summary>
        private static string ResolveInsideDirectory(string baseDir, string relativePath)
        {
            string basePath = Path.GetFullPath(baseDir);
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                basePath += Path.DirectorySeparatorChar;
            }
            string fullPath = Path.GetFullPath(Path.Combine(basePath, relativePath));
            if (!fullPath.StartsWith(basePath, StringComparison.Ordinal))
            {
                throw new InvalidDataException($"Archive entry '{relativePath}' lies outside the target directory");
            }
            return fullPath;
        }

        /// <summary>
        /// Only InvalidDataException, which marks a stream that is not a zip, becomes null; other
        /// exceptions propagate to the caller.
        /// </summary>
        private static ZipArchive SafeOpenAsZip(Stream stream)
        {
            try
            {
                return new ZipArchive(stream, ZipArchiveMode.Read);
            }
            catch (InvalidDataException)
            {
                return null;
            }
        }

        /// <summary>
        /// Every name in CM93Files.Set must match the end of some entry name, ignoring case.
        /// Because the match is on the suffix, "XCM93_3._ID" would also satisfy "CM93_3._ID". An
        /// empty required set passes.
        /// </summary>
        private static bool VerifyContents(IEnumerable<string> contents)
        {
            foreach (var file in CM93Files.Set)
            {
                if (!contents.Any(s => s.EndsWith(file, StringComparison.InvariantCultureIgnoreCase)))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The catalogue, coverage and area files are read in that order. If any of them fails,
        /// false is returned before anything is registered. After that, each catalogue information
        /// cell becomes a discovery record. A single failing cell is logged and skipped, and the
        /// method still returns true after saving.
        /// </summary>
        private bool AddToDatabase(string exchangeSetDir, Product product, IProgressFeedback feedback)
        {
            var exchangeSet = new ExchangeSet(exchangeSetDir);
            Catalogue catalogue = ReadCatalogue(exchangeSet.CataloguePath, product, feedback);
            if (catalogue == null)
            {
                feedback.Progress(100, "Unable to read catalogue file");
                return false;
            }

            Dictionary<long, Shape[]> coverage = ReadCoverage(exchangeSet.CoveragePath, product, feedback);
            if (coverage == null)
            {
                feedback.Progress(100, "Unable to read coverage file");
                return false;
            }

            AreaSet areas = ReadAreas(exchangeSet.AreaPath, feedback);
            if (areas == null)
            {
                feedback.Progress(100, "Unable to read areas file");
                return false;
            }

            licenceManager.AddAreaSet(product.ExchangeSetName, areas);
            // The blob path is stored relative to cm93Root with forward slashes: root "/c" and
            // blob "/c/DATA_SETS/S1/B" give "DATA_SETS/S1/B".
            string blobPath = DbPath(exchangeSet.BlobPath);
            int n = 0;
            foreach (var entry in catalogue.Base.Entries)
            {
                // Entries skipped before the try never reach the finally block, so n counts fewer
                // items than Entries.Count. The percentage can therefore stay below 100 until the
                // closing "Import complete" call.
                if (entry.EntryType != EntryType.InformationCell)
                    continue;

                // A null usage passes this check. BuildDataDiscovery then throws on
                // IntendedUsage.Value, and the cell is logged as failed.
                if (entry.IntendedUsage > 6 || entry.IntendedUsage == 0)
                {
                    SkippedDbImport.Add(entry.FileName);
                    continue;
                }

                if (CM93CellManager.BANNED.Contains(entry.FileName))
                    {
                        SkippedDbImport.Add(entry.FileName);
                        continue;
                    }

                bool success = false;
                try
                {
                    var discovery = BuildDataDiscovery(entry, product, catalogue, coverage);
                    discovery.FilePath = blobPath;
                    dbManager.AddDiscoveryItem(discovery);
                    // Success means the record was added. An encrypted cell with no licence string
                    // is still added but left off board. The continue inside the try still runs
                    // the finally block, and MarkCellsAsLicensed can set the flag later.
                    success = true;
                    if (product.IsEncryptedDataset)
                    {
                        // Is encrypted, but not licenced, so don't mark as on-board yet
                        (string licence, var exception) = licenceManager.LicenceString(product.ExchangeSetName, discovery.CellName);
                        if (licence == null)
                            continue;
                    }
                    discovery.IsOnBoard = true;
                }
                catch (Exception ex)
                {
                    DrasavoLogger.LogError(ex, $"Failed to import {entry.FileName}");
                    continue;
                }
                finally
                {
                    // n is read before it is incremented. With 200 entries, the cell processed at
                    // n = 50 reports 100.0 * 50 / 200 = 25%.
                    double prog = 100.0 * n++ / catalogue.Base.Entries.Count;
                    feedback.Progress((int)prog, $"Cell {entry.FileName} {(success ? "was imported successfully" : "failed to import")}.");
                }
            }

            // Saved once after the loop, including when some cells failed.
            dbManager.Save();
            feedback.Progress(100, "Import complete");
            return true;
        }

        /// <summary>
        /// Returns null when decoding fails, after reporting the joined decoder errors at 100%
        /// progress.
        /// </summary>
        private static ProductSet ReadProduct(Stream productStream, IProgressFeedback feedback)
        {
            var decoder = new ProductDecoder();
            bool success = decoder.Decode(productStream);
            if (!success)
            {
                feedback.Progress(100, $"Product ID file failed to load: {string.Join(" / ", decoder.DecodeErrors)}");
            }
            return success ? decoder.Product : null;
        }

        private static Catalogue ReadCatalogue(string cataloguePath, Product product, IProgressFeedback feedback)
        {
            // The IDEA extractor decrypts only when the product marks the catalogue as encrypted;
            // otherwise the stream passes through for decoding.
            var extractor = Extractor.IDEAExtractor();
            using (var rawCatStream = FileOpener.Read(cataloguePath))
            using (var catStream = extractor.Extract(rawCatStream, product.IsEncryptedCatalogue, null))
            {
                var decoder = new CatalogueDecoder();
                bool success = decoder.Decode(catStream);
                if (!success)
                {
                    feedback.Progress(100, $"Catalogue failed to load: {string.Join(" / ", decoder.DecodeErrors)}");
                }
                return success ? decoder.Catalogue : null;
            }
        }

        private static AreaSet ReadAreas(string areasPath, IProgressFeedback feedback)
        {
            using (var rawStream = FileOpener.Read(areasPath))
            {
                var decoder = new AreaDecoder();
                bool success = decoder.Decode(rawStream);
                if (!success)
                {
                    feedback.Progress(100, $"Areas failed to load: {string.Join(" / ", decoder.DecodeErrors)}");
                }
                return success ? decoder.Areas : null;
            }
        }

        /// <summary>
        /// Returns the decoder's map from coverage offset to shapes, without any progress message
        /// of its own. The caller treats a null map as a failure.
        /// </summary>
        private static Dictionary<long, Shape[]> ReadCoverage(string coveragePath, Product product, IProgressFeedback feedback)
        {
            var extractor = Extractor.IDEAExtractor();
            using (var rawCovStream = FileOpener.Read(coveragePath))
            using (var covStream = extractor.Extract(rawCovStream, product.IsEncryptedCoverage, null))
            {
                var decoder = new CoverageDecoder();
                var covMap = decoder.Decode(covStream);
                return covMap;
            }
        }

        /// <summary>
        /// Maps one catalogue entry to a CM-93 discovery record. Missing issue, update and checked
        /// dates fall back to the current UTC time, and missing linked files to an empty array. The
        /// protection scheme is Decrypted, DongleId or IDEA according to the product flags.
        /// </summary>
        private static CM93DatasetDiscovery BuildDataDiscovery(
            BaseEntry entry,
            Product productInfo,
            Catalogue catalogue,
            Dictionary<long, Shape[]> coverage
        )
        {
            EncryptionScheme encScheme = EncryptionScheme.Decrypted;
            if (productInfo.IsEncryptedDataset)
            {
                encScheme = productInfo.IsEncryptedByDongleId ? EncryptionScheme.DongleId : EncryptionScheme.IDEA;
            }
            if (!catalogue.LinkedFiles.TryGetValue(entry.FileName, out var linked))
            {
                linked = new string[] { };
            }

            var discovery = new CM93DatasetDiscovery
            {
                EntryType = entry.EntryType,
                ProductSpecification = new S100_ProductSpecification
                {
                    Name = productInfo.ExchangeSetName,
                    ProductIdentifier = "CM93",
                    Version = "3"
                },
                FileName = entry.FileName,
                CellName = Path.GetFileNameWithoutExtension(entry.FileName),
                Volume = entry.Volume,
                FileStamp = entry.FileStamp,
                BlobSectionOffset = entry.BlobAddress,
                BlobSectionLength = entry.BlobFileLength,
                IntendedUsage = entry.IntendedUsage ?? 0,
                CompilationScale = entry.CompilationScale ?? 0,
                SourceType = entry.SourceType,
                ProducerCode = entry.ProducingAgency.ToString(),
                SourceProducingAgency = entry.SourceProducingAgency.ToString(),
                SourceIdentification = entry.SourceIdentification,

                DigitalSignatureValues = new List<S100_DigitalSignature>(),
                DigitalSignatureReference = "",

                EditionNumber = entry.Edition,
                IssueDate = entry.IssueDate ?? DateTime.UtcNow,
                UpdateApplicationDate = entry.UpdateApplicationDate ?? DateTime.UtcNow,
                UpdateNumber = entry.UpdateNumber,
                CompressionFlag = true,

                DataProtection = productInfo.IsEncryptedDataset,
                ProtectionScheme = encScheme.ToString(),

                LinkedFiles = linked,
                LastCheckedDate = entry.LastCheckedDate ?? DateTime.UtcNow,

                DisplayScale = entry.DisplayScale,
                Purpose = string.Empty
            };

            // The minimum scale uses the entry's own display scale when it is positive, and
            // otherwise the usage band's minimum; the maximum always comes from the band. The
            // optimum is their midpoint: a minimum of 50000 and a maximum of 10000 give (int)(0.5
            // * 60000) = 30000.
            double minScale = entry.DisplayScale > 0 ? entry.DisplayScale : Drasavo.Data.ENC.UsageBandInfo.MinScale((Drasavo.Data.ENC.UsageBand)entry.IntendedUsage.Value);
            double maxScale = Drasavo.Data.ENC.UsageBandInfo.MaxScale((Drasavo.Data.ENC.UsageBand)entry.IntendedUsage.Value);
            discovery.DataCoverage = new S100_DataCoverage
            {
                Bounds = new S100_Extent
                {
                    westBoundLongitude = entry.Wlon.Value,
                    eastBoundLongitude = entry.Elon.Value,
                    southBoundLatitude = entry.Slat.Value,
                    northBoundLatitude = entry.Nlat.Value
                },
                MaximumDisplayScale = (int)maxScale,
                MinimumDisplayScale = (int)minScale,
                OptimumDisplayScale = (int)(0.5 * (maxScale + minScale))
            };

            // Without coverage at the entry's offset, the bounding box becomes a closed ring of
            // (latitude, longitude) points. It goes south-west, north-west, north-east, south-east
            // and back to south-west, so the first and last points match.
            if (!coverage.TryGetValue(entry.CoverageFileOffset, out var shapes))
            {
                var extreme = new[] {
                    new GPoint(entry.Slat.Value, entry.Wlon.Value),
                    new GPoint(entry.Nlat.Value, entry.Wlon.Value),
                    new GPoint(entry.Nlat.Value, entry.Elon.Value),
                    new GPoint(entry.Slat.Value, entry.Elon.Value),
                    new GPoint(entry.Slat.Value, entry.Wlon.Value)
                };
                shapes = new[] { new Shape(ShapeType.polygon, extreme) };
            }

            // Only the first shape becomes the coverage line string; any further shapes are not
            // used.
            discovery.DataCoverage.LineString = shapes[0].GetLineString();
            return discovery;
        }

        private string DbPath(string exchangeSetDir)
        {
            return Path.GetRelativePath(cm93Root, exchangeSetDir).Replace('\\', '/');
        }

        /// <summary>
        /// Deletes every file in the licence folder named "&lt;Product&gt;.&lt;anything&gt;" except
        /// the one with the new set's standard name, so only the latest licence file for a product
        /// is kept.
        /// </summary>
        private void CleanOldLicences(LicenceSet newLicences)
        {
            foreach (var licenceFile in Directory.GetFiles(licencesDir, $"{newLicences.Product}.*"))
            {
                if (Path.GetFileName(licenceFile) != newLicences.StandardFileName())
                {
                    File.Delete(licenceFile);
                }
            }
        }

        /// <summary>
        /// Acts only when the database holds a "CM93" dictionary. Each licensed cell key that
        /// matches a record is set on board, and keys with no record are ignored. Nothing is saved
        /// here.
        /// </summary>
        private void MarkCellsAsLicensed(LicenceSet newLicences)
        {
            if (dbManager.S100DataDictionary.TryGetValue("CM93", out var cellManager))
            {
                foreach (var cell in newLicences.Licences)
                {
                    if (cellManager.TryGetValue(cell.Key, out var record))
                    {
                        ((CM93DatasetDiscovery)record).IsOnBoard = true;
                    }
                }
            }
        }
    }
}
