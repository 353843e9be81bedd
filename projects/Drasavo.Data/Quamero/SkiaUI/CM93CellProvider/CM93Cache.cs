/*
 * Caches decoded CM93 chart cells by cell name, each entry holding an IHO model, a summary and any
 * client data. A model is built on first request, either by reading a standalone .C00 file or by
 * cutting the cell's section out of its exchange set's blob and decrypting it with a licence key.
 * Decoded dictionaries and product files are kept per path. Summaries come from the entry, then
 * from a .jeix file under the root, and only then from summarising a freshly built model. Reads
 * reset an entry's age; Clean ages every entry and evicts the oldest, saving changed summaries
 * first.
 */
using Drasavo.Data.ENC.SQLDB;
using Drasavo.Data.General;
using Drasavo.Data.IHO;
using Drasavo.Data.Utils;
using Quamero.Data.CM93.Data;
using Quamero.Data.CM93.Dictionary;
using Quamero.Data.CM93.Encryption;
using Quamero.Data.CM93.OEMProcesses;
using Quamero.Data.IHO.Model;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;


namespace Quamero.SkiaUI.CM93CellProvider
{
    public class CM93Cache : ICM93Cache, ICellDataModelLoader
    {
        /// <summary>
        /// Receives the file or cell name with an error text for each decode error and for each
        /// exception caught while building a model; when null, errors are not reported.
        /// </summary>
        public Action<string, string> OnError;

        private readonly OEMConfig config;

        public LicenceManager Licences { get; }

        private readonly string cm93Root;

        /// <summary>
        /// Keyed by CellName; entries are created by EnsureCacheEntry and removed only by Clean or
        /// Clear.
        /// </summary>
        private readonly ConcurrentDictionary<string, CM93CacheEntry> cacheEntries = new ConcurrentDictionary<string, CM93CacheEntry>();

        /// <summary>
        /// Decoded dictionaries keyed by dictionary path, filled by GetAttributeInfo; a failed
        /// decode is not stored, so it is tried again next time.
        /// </summary>
        private readonly Dictionary<string, AttributeInfo> attributeInfo = new Dictionary<string, AttributeInfo>();

        /// <summary>
        /// Decoded product files keyed by product path, filled by GetProduct in the same way.
        /// </summary>
        private readonly Dictionary<string, ProductSet> products = new Dictionary<string, ProductSet>();

        /// <summary>
        /// Guards the check-and-build of an entry's model in GetModel, so callers going through
        /// GetModel build a given model once.
        /// </summary>
        private readonly object _lock = new object();
        /// <summary>
        /// Entry count that Clean trims down to; zero or less turns off the size check, so Clean
        /// then evicts every entry whose age has passed zero.
        /// </summary>
        public int Capacity { get; set; }
        public CM93Cache(OEMConfig config, LicenceManager licences, string cm93Root)
        {
            this.config = config;
            Licences = licences;
            this.cm93Root = cm93Root;
        }

        /// <summary>
        /// The entry is created or marked in use before the lock is taken. A failed build still
        /// yields a model, possibly empty, and that model stays cached.
        /// </summary>
        public IHOENCDataModel GetModel(CM93CellInfo cellInfo)
        {
            var entry = EnsureCacheEntry(cellInfo);
            lock (_lock)
            {
                if (entry.IHOModel == null)
                {
                    entry.IHOModel = CreateModel(cellInfo);
                }
            }


            return entry.IHOModel;
        }

        /// <summary>
        /// Decode problems do not throw: exceptions are reported through OnError with the cell
        /// name, and the model is returned as far as it was built.
        /// </summary>
        public IHOENCDataModel CreateModel(CM93CellInfo cell)
        {
            var model = new IHOENCDataModel();
            try
            {
                // Standalone cells are read from the base file path as given, without cm93Root.
                // EndsWith is case-sensitive, so any other name, including a lowercase extension,
                // goes through the exchange set.
                if (cell.BaseFileName.EndsWith(".C00"))
                {
                    var path = Path.GetDirectoryName(cell.BaseFileName);
                    // The exchange set is the file's own folder, and it gives the location of the
                    // data dictionary.
                    var exchangeSet = new ExchangeSet(path);
                    var at = GetAttributeInfo(exchangeSet.DictionaryPath);
                    using (var file = Drasavo.Data.Utils.FileOpener.Read(cell.BaseFileName))
                    {
                        var dataSet = new Quamero.Data.CM93.Decoders.DataSetDecoder(at);
                        // Decode errors are reported one by one, but the partly decoded data set
                        // is still turned into a model.
                        if (!dataSet.Decode(file))
                        {
                            dataSet.DecodeErrors.ForEach(e =>
                            {
                                OnError?.Invoke(cell.BaseFileName, e);
                            });
                        }

                        model.CreateModel(dataSet.DataSet);
                    }
                }
                else
                {
                    // A null data set, which occurs when no licence key exists for an encrypted
                    // product, leaves the model empty.
                    var ds = DecodeFromExchangeSet(cell);
                    if (ds != null)
                    {
                        model.CreateModel(ds);
                    }
                }
            }
            catch (Exception exc)
            {
                OnError?.Invoke(cell.CellName, exc.ToString());
                new ExceptionHandler(exc);
            }

            return model;
        }

        /// <summary>
        /// Other discovery types yield null. A new CellInfo is made on each call, but the cache
        /// keys on cell name, so repeated calls share one entry.
        /// </summary>
        public ICellDataModel GetModel(IDataSetDiscovery discoveryItem)
        {
            if (discoveryItem is CM93DatasetDiscovery dbItem)
            {
                var cell = new CM93CellInfo(dbItem);
                return GetModel(cell);
            }
            return null;
        }

        /// <summary>
        /// Returns only what is already summarised in memory or on disk; the cell is not decoded.
        /// </summary>
        public ICellStaticData GetStaticData(IDataSetDiscovery discoveryItem)
        {
            if (discoveryItem is CM93DatasetDiscovery dbItem)
            {
                var cell = new CM93CellInfo(dbItem);
                return GetSummaryIfPresent(cell).StaticData;
            }
            return null;
        }

        /// <summary>
        /// A valid in-memory summary is returned as is. Otherwise the entry gets a fresh Summary,
        /// loaded from the file under cm93Root when that file exists. The result may therefore be
        /// an empty summary that is not valid, but it is never null.
        /// </summary>
        public Summary GetSummaryIfPresent(CM93CellInfo cell)
        {
            var entry = EnsureCacheEntry(cell);
            if (Summary.IsValid(entry.Summary))
            {
                return entry.Summary;
            }

            entry.Summary = new Summary();
            var summaryPath = Path.Combine(cm93Root, cell.SummaryPath);
            if (File.Exists(summaryPath))
            {
                entry.Summary.Load(summaryPath);
                return entry.Summary;
            }
            return entry.Summary;
        }

        /// <summary>
        /// Decodes and summarises the cell when neither memory nor disk has a valid summary;
        /// SummariseCell also writes the new summary to disk.
        /// </summary>
        public Summary GetSummary(CM93CellInfo cell)
        {
            var res = GetSummaryIfPresent(cell);
            if (Summary.IsValid(res))
            {
                return res;
            }

            var entry = EnsureCacheEntry(cell);
            SummariseCell(entry, cell);
            return entry.Summary;
        }

        /// <summary>
        /// Drops all entries, dictionaries and products at once; unlike Clean, it does not export
        /// changed summaries.
        /// </summary>
        public void Clear()
        {
            cacheEntries.Clear();
            attributeInfo.Clear();
            products.Clear();
        }

        /// <summary>
        /// Adds one to every entry's age. An entry read since the last Clean goes from -1 to 0 and
        /// is kept; an entry idle for a whole pass reaches 1 and becomes a candidate. Example with
        /// Capacity 3 and five entries, four of them idle with ages 3, 1, 2 and 1: sorted oldest
        /// first as 3, 2, 1, 1, removing age 3 leaves four entries, removing age 2 leaves three,
        /// and the loop stops.
        /// </summary>
        public void Clean()
        {
            var sorted = new List<KeyValuePair<string, CM93CacheEntry>>();
            foreach (var kv in cacheEntries)
            {
                kv.Value.age++;
                if (kv.Value.age > 0)
                {
                    sorted.Add(kv);
                }
            }

            if (sorted.Count == 0)
            {
                return;
            }

            // Below capacity nothing is evicted, although every age has already been increased.
            if ((Capacity > 0) && (cacheEntries.Count < Capacity))
            {
                return;
            }

            sorted.Sort(CacheSorter);
            foreach (var kv in sorted)
            {
                // TryRemove skips an entry that is already gone; a valid summary that has changed
                // is written to disk before its entry is dropped.
                if (cacheEntries.TryRemove(kv.Key, out var entry) && Summary.IsValid(entry.Summary) && entry.Summary.IsChanged)
                {
                    ExportSummary(entry.Cell, entry.Summary);
                }

                // Checked after each removal, so at exactly Capacity one entry is evicted; without
                // a positive Capacity the loop removes every candidate.
                if ((Capacity > 0) && (cacheEntries.Count <= Capacity))
                {
                    break;
                }
            }

            sorted.Clear();
        }

        /// <summary>
        /// Creates the entry if needed; returns null when nothing is attached or when the attached
        /// object is not a T.
        /// </summary>
        public T GetClientData<T>(CM93CellInfo cell)
            where T : class
        {
            var entry = EnsureCacheEntry(cell);
            return entry.clientData as T;
        }

        public void SetClientData<T>(CM93CellInfo cell, T clientData)
        {
            var entry = EnsureCacheEntry(cell);
            entry.clientData = clientData;
        }

        /// <summary>
        /// Looks up the entry without creating it or resetting its age; returns null when the cell
        /// is not cached or its model is not built yet.
        /// </summary>
        public IHOENCDataModel TestForModel(CM93CellInfo cell)
        {
            if (cacheEntries.TryGetValue(cell.CellName, out var entry))
            {
                return entry.IHOModel;
            }

            return null;
        }

        /// <summary>
        /// A fresh entry and a reused one both start at age InUse, which protects them from the
        /// next Clean.
        /// </summary>
        private CM93CacheEntry EnsureCacheEntry(CM93CellInfo cell)
        {
            if (cacheEntries.TryGetValue(cell.CellName, out var result))
            {
                result.MarkInUse();
            }
            else
            {
                result = new CM93CacheEntry { Cell = cell };
                cacheEntries[cell.CellName] = result;
            }

            return result;
        }

        /// <summary>
        /// Throws InvalidDataException when the product file does not decode.
        /// </summary>
        ProductSet GetProduct(string productPath)
        {
            if (!products.TryGetValue(productPath, out var p))
            {
                var decoder = new Quamero.Data.CM93.Decoders.ProductDecoder();
                using (var stream = Drasavo.Data.Utils.FileOpener.Read(productPath))
                {
                    if (!decoder.Decode(stream))
                    {
                        throw new InvalidDataException($"Invalid product file '{productPath}: {string.Join(" / ", decoder.DecodeErrors)}");
                    }

                    products[productPath] = p = decoder.Product;
                }
            }
            return p;
        }

        /// <summary>
        /// A dictionary is shared by every cell whose exchange set points at the same path.
        /// </summary>
        AttributeInfo GetAttributeInfo(string dictionaryPath)
        {
            if (!attributeInfo.TryGetValue(dictionaryPath, out var at))
            {
                var file = FindDataDictionary(dictionaryPath);
                var decoder = new Quamero.Data.CM93.Decoders.DataDictionaryDecoder();
                using (var stream = Drasavo.Data.Utils.FileOpener.Read(file))
                {
                    if (!decoder.Decode(stream))
                    {
                        throw new InvalidDataException($"Invalid dictionary file '{dictionaryPath}: {string.Join(" / ", decoder.DecodeErrors)}");
                    }

                    attributeInfo[dictionaryPath] = at = decoder.AttributeInfo;
                }
            }

            return at;
        }

        /// <summary>
        /// When the file is missing, falls back to CM93_3.DCT in the parent of the dictionary's
        /// folder; for example, a missing /charts/CM93/set/X.DCT gives /charts/CM93/CM93_3.DCT.
        /// Throws InvalidDataException when there is no folder, no parent or no such file.
        /// </summary>
        private static string FindDataDictionary(string dictionaryPath)
        {
            if (File.Exists(dictionaryPath))
            {
                return dictionaryPath;
            }

            // hope this works for all cases!
            var dir = Path.GetDirectoryName(dictionaryPath);
            if (dir == null)
            {
                throw new InvalidDataException($"Unable to find data dictionary for cell '{dictionaryPath}'");
            }

            var parentDir = Directory.GetParent(dir);
            if (parentDir == null)
            {
                throw new InvalidDataException($"Unable to find data dictionary for cell '{dictionaryPath}'");
            }

            var alternative = Path.Combine(parentDir.FullName, "CM93_3.DCT");
            if (!File.Exists(alternative))
            {
                throw new InvalidDataException($"Unable to find data dictionary for cell '{dictionaryPath}'");
            }

            return alternative;
        }

        /// <summary>
        /// Returns null when GetClearContent finds no licence key; decode failures throw, and
        /// CreateModel catches them.
        /// </summary>
        private BaseDataSet DecodeFromExchangeSet(CM93CellInfo cell)
        {
            // The base file is the set's C01X01.DAT (CM93Importer stores its path), so the set is
            // its folder, as for a .C00 cell in CreateModel.
            var expSet = new ExchangeSet(Path.GetDirectoryName(Path.Combine(cm93Root, cell.BaseFileName)));
            var at = GetAttributeInfo(expSet.DictionaryPath);
            Stream contents = GetClearContent(expSet, cell);
            if (contents == null)
            {
                return null;
            }

            var decoder = new Quamero.Data.CM93.Decoders.DataSetDecoder(at);
            if (!decoder.Decode(contents))
            {
                throw new Exception($"Failed to decode cell {cell.BaseFileName}://{cell.CellName}: {string.Join(" / ", decoder.DecodeErrors)}");
            }

            return decoder.DataSet;
        }

        /// <summary>
        /// Only cells whose model has features get a summary; otherwise entry.Summary keeps its
        /// earlier value. The summary is stamped with the discovery's edition and update numbers
        /// and saved before it is cached. If summarising or saving throws, the entry still receives
        /// the summary object that exists at that point.
        /// </summary>
        private void SummariseCell(CM93CacheEntry entry, CM93CellInfo cell)
        {
            var cellModel = GetModel(cell);
            if ((cellModel != null) && (cellModel.Features.Count > 0))
            {
                var summary = new Summary();
                try
                {
                    var swSummarise = new Stopwatch();
                    swSummarise.Start();
                    summary = cellModel.Summarise(null);
                    swSummarise.Stop();
                    summary.TargetEdition = cell.Discovery.EditionNumber;
                    summary.LastUpdate = cell.Discovery.UpdateNumber;
                    ExportSummary(cell, summary);
                }
                catch (Exception exc)
                {
                    new ExceptionHandler(exc);
                }

                entry.Summary = summary;
            }
        }

        /// <summary>
        /// Cuts the cell's byte range out of the exchange set's blob. Unencrypted products get a
        /// copy of those bytes, because the section and the extractor are disposed on return; the
        /// copy requires GetSection to return a MemoryStream.
        /// </summary>
        private Stream GetClearContent(ExchangeSet set, CM93CellInfo cell)
        {
            using (var extractor = new Quamero.Data.CM93.Decoding.BlobExtractor(Drasavo.Data.Utils.FileOpener.Read(set.BlobPath)))
            {
                using (var encryptedContent = extractor.GetSection(cell.BlobOffset, cell.BlobLength))
                {
                    var product = GetProduct(set.ProductPath).Base;
                    if (!product.IsEncryptedDataset)
                    {
                        return new MemoryStream(((MemoryStream)encryptedContent).ToArray());
                    }

                    (var cnumStr, var area) = Licences.LicenceString(product.ExchangeSetName, cell.CellName);
                    // The licence lookup uses the exchange-set name and the cell name; a null key
                    // string means the cell has no licence.
                    if (cnumStr == null)
                    {
                        // do not have a key, give up
                        return null;
                    }

                    IDecryptor key;
                    // Without an area, the decryptor is built for the single cell; with one, it is
                    // built from the licensed area's code.
                    if (area == null)
                    {
                        key = new CellDecryptor(config.SystemId, set.BaseDir, cell.CellName, cnumStr);
                    }
                    else
                    {
                        key = new AreaDecryptor(config.SystemId, set.BaseDir, cell.CellName, cnumStr, area.Code);
                    }

                    var ex = new Extractor(key);
                    return ex.Extract(encryptedContent, true, true);
                }
            }
        }

        /// <summary>
        /// Creates the SUMMARIES folder on the first save.
        /// </summary>
        private void ExportSummary(CM93CellInfo cell, Summary summary)
        {
            var summaryPath = Path.Combine(cm93Root, cell.SummaryPath);

            var outputDir = Path.GetDirectoryName(summaryPath);
            if (!Directory.Exists(outputDir))
            {
                Directory.CreateDirectory(outputDir);
            }

            summary.Save(summaryPath);
        }

        /// <summary>
        /// Sorts by age in descending order, so the entries idle longest are evicted first.
        /// </summary>
        private static int CacheSorter(KeyValuePair<string, CM93CacheEntry> left, KeyValuePair<string, CM93CacheEntry> right)
        {
            return -left.Value.age.CompareTo(right.Value.age);
        }
    }
}
