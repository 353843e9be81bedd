using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Drasavo.Data.ENC.SQLDB;
using Drasavo.IO.Spatial;
using Drasavo.IO.SpatialIO;

namespace Drasavo.Data.ENC.FileOnlyDB
{

    /// <summary>
    /// Object responsible for finding ENC files using S-57 ENC assets stored in the ENC_ROOT directory
    /// </summary>
    public class ENCFileFinder : IENCFileFinder
    {
        private SpatialIndex index;
        /// <summary>
        /// Edition value meaning "use the highest numbered edition directory".
        /// </summary>
        const int cFindLatest = -1;
        const string cBaseExt = ".000";

        private string encRoot;
        private string indexPath;
        private string productsPath;
        private Dictionary<ulong, int> entryLookup;

        public ENCFileFinder(string volumeRoot, IQueryable<IS57ENC> encs)
        {
            ENCs = encs;

            if (volumeRoot == null)
            {
                throw new ArgumentNullException("encRoot");
            }

            //Initialise in case sub directories do not exist on the S57 media
            InitialiseDirectoryStructure(volumeRoot);

            if (!Directory.Exists(volumeRoot))
            {
                throw new DirectoryNotFoundException("Volume root not found");
            }

            if (!Directory.Exists(Path.Combine(volumeRoot, "INFO")))
            {
                throw new DirectoryNotFoundException("INFO directory not present");
            }

            if (!Directory.Exists(Path.Combine(volumeRoot, "ENC_ROOT")))
            {
                throw new DirectoryNotFoundException("ENC_ROOT directory not present");
            }

            encRoot = Path.Combine(volumeRoot, "ENC_ROOT");

            string indexFileName = "PRODUCTS.jsi";
            indexPath = Path.Combine(volumeRoot, "INFO", indexFileName);

            string productsFileName = "PRODUCTS.TXT";

            productsPath = Path.Combine(volumeRoot, "INFO", productsFileName);

            //Load information on entries in the immutable spatial index so we can deal with products that can
            //cross the dateline when an S-57 area feature is used to query bounds.
            if (File.Exists(indexPath))
            {
                if (!File.Exists(productsPath))
                {
                    File.Delete(indexPath);
                }
                else
                {
                    FileInfo indexFileInfo = new FileInfo(indexPath);
                    FileInfo productsFileInfo = new FileInfo(productsPath);

                    //Check the products file is actually newer
                    if (indexFileInfo.LastWriteTimeUtc < productsFileInfo.LastWriteTimeUtc)
                    {
                        // The rebuilt index is held in memory only; it is not written to indexPath
                        // here.
                        BuildIndex();
                    }
                    else
                    {
                        index = IndexIO.Read(indexPath);
                    }
                }
            }
            else
            {
                if (File.Exists(productsPath))
                {
                    BuildIndex();
                }
            }

            BuildEntryLookup();
        }

        public IQueryable<IS57ENC> ENCs { get; private set; }

        public int MinUsage { get; set; }

        public int MaxUsage { get; set; }

        private void BuildIndex()
        {
            //Load entry bounds
            var productsFile = new ProductsFile();

            if (productsFile.Load(this.productsPath) != S63ErrorCode.NoError)
            {
                throw new InvalidDataException("Products file could not be loaded");
            }

            // Entries are value slots filled in place by position, so the array size must match
            // the product count exactly.
            IndexEntry[] entries = new IndexEntry[productsFile.Products.Count];

            int i = 0;

            foreach (var product in productsFile.Products)
            {
                entries[i].id = IndexEntry.IDFromAscii(product.CellName);
                entries[i].bounds = product.ProductBounds.Clone();

                i++;
            }

            //Create the immutable entry index
            index = new SpatialIndex(entries);
        }

        private void BuildEntryLookup()
        {
            this.entryLookup = new Dictionary<ulong, int>();

            if (index != null)
            {
                for (int i = 0; i < index.Entries.Length; i++)
                {
                    // Maps cell id to its position in the index entries; a repeated id keeps the
                    // last position.
                    this.entryLookup[index.Entries[i].id] = i;
                }
            }
        }

        /// <summary>
        /// Look up ENC file-level metadata
        /// </summary>
        /// <param name="cellID"></param>
        /// <returns></returns>
        public IS57ENC LookUpENCEntity(long cellID)
        {
            return ENCs.FirstOrDefault(i => i.ID == cellID);
        }

        /// <summary>
        /// Load the latest ENC files identified by database id
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public S57Cell FindLatest(long id)
        {
            var i = LookUpENCEntity(id);

            if (i != null)
            {
                return FindLatest(i.CellName);
            }

            return null;
        }

        public S57Cell FindLatest(string cellName)
        {
            return FindEdition(cellName, cFindLatest);
        }

        public S57Cell CreateS57Cell(IS57ENC ienc)
        {
            return FindLatest(ienc.CellName);
        }

        /// <summary>
        /// Find ENC file names by bounds using spatial index. This is used for S-57 area feature-related conformance in other libraries.
        /// </summary>
        /// <param name="bounds"></param>
        /// <returns></returns>
        public List<long> FindByBounds(GBounds bounds)
        {
            if (index == null)
            {
                throw new InvalidOperationException("Cannot search by bounds without index");
            }

            List<string> result = new List<string>();

            foreach (IndexEntry entry in index.Entries)
            {
                //Simple intersect test
                if (entry.bounds.Intersects(bounds))
                {
                    result.Add(entry.AsciiID);
                }
                else
                if (entry.bounds.IntersectsAcrossDateLine(bounds))
                {
                    result.Add(entry.AsciiID);
                }
            }

            // The index holds cell names; callers take the ids of the cell records.
            return ENCs.AsEnumerable().Where(e => result.Contains(e.CellName)).Select(e => e.ID).ToList();
        }

        /// <summary>
        /// The cells whose index bounds one of the line's legs crosses, cells of the preferred
        /// product type first.
        /// </summary>
        public List<long> IntersectsLine(IEnumerable<GPoint> points, int preferred)
        {
            var line = points.ToList();
            var names = new HashSet<string>();
            if (index != null)
            {
                foreach (IndexEntry entry in index.Entries)
                {
                    for (int i = 0; i + 1 < line.Count; i++)
                    {
                        if (entry.bounds.Intersects(line[i], line[i + 1]))
                        {
                            names.Add(entry.AsciiID);
                            break;
                        }
                    }
                }
            }
            return ENCs.AsEnumerable().Where(e => names.Contains(e.CellName))
                .OrderBy(e => e.Product != null && e.Product.ID == preferred ? 0 : 1)
                .Select(e => e.ID).ToList();
        }

        public GBounds BoundsOfCell(string cellName)
        {
            if (index == null)
            {
                throw new InvalidOperationException("Cannot query bounds without index");
            }

            ulong cellID = IndexEntry.IDFromAscii(cellName);

            // Throws KeyNotFoundException for a cell name not in the index.
            return index.Entries[entryLookup[cellID]].bounds;
        }

        /// <summary>
        /// Load S-57 objects from an S-57 ENC Edition and all updates in the specified directory.
        /// </summary>
        /// <param name="cellName"></param>
        /// <param name="edition"></param>
        /// <returns></returns>
        public S57Cell FindEdition(string cellName, int edition)
        {
            //Enter information on the base and updates that should apply from catalogue:
            S57Cell result = new S57Cell(ENCs.FirstOrDefault(i => string.Equals(i.CellName, cellName, StringComparison.OrdinalIgnoreCase)));
			
            try
            {
                // CellName is fully qualified name such as US552417
                //  This should be a sub-directory of CellName.Substring(0,2)
                string cellRoot = Path.Combine(this.encRoot, cellName.Substring(0, 2), cellName);

                if (!Directory.Exists(cellRoot))
                {
                    //Perhaps it is at the top-level.
                    cellRoot = Path.Combine(this.encRoot, cellName);

                    if (!Directory.Exists(cellRoot))
                    {
                        return null;
                    }
                }

                // Determine if Edition exists  if -1, then determine latest (highest numbered) edition directory 
                if (edition == cFindLatest)
                {
                    // With no numeric subdirectories the latest edition is taken as 0.
                    edition = NumericDirNames(cellRoot).Count > 0 ? NumericDirNames(cellRoot).Max() : 0;
                }

                // The path is built from the edition requested or worked out above; if that
                // directory is missing the cell root is used.
                string editionRoot = Path.Combine(cellRoot, edition.ToString());

                if (!Directory.Exists(editionRoot))
                {
                    editionRoot = cellRoot;

                    if (!Directory.Exists(editionRoot))
                    {
                        //No edition directory.
                        return null;
                    }
                }

                // Find all base and update directories that contain files.  Usually there are 1 or 2 such directories...
                // BaseAndUpdates is a list of directories (e.g 0,1,2) that have increasing integer values
                var BaseAndUpdates = FindBaseAndUpdateDirs(cellName, editionRoot);

                // No numeric update directories means files sit flat in the edition directory.
                if (BaseAndUpdates.Count == 0)
                {
                    return TryEditionDir(result, editionRoot) ? result : null;
                }

                //Create the base file path
                result.BaseFilePath = Path.Combine(editionRoot, BaseAndUpdates[0].ToString(), cellName) + cBaseExt;

                for (int i = 1; i < BaseAndUpdates.Count; i++)
                {
                    // Update extensions come from the directory number.
                    // Example: directories 0, 1, 2 give .000, .001, .002.
                    string updateFilePath = Path.Combine(editionRoot, BaseAndUpdates[i].ToString(), cellName) + "." + BaseAndUpdates[i].ToString("d3");

                    result.UpdatesToApply.Add(new S57Cell.UpdateToApply("Automatic", updateFilePath));
                }

                //Add the ancillary files in the directories
                foreach (var index in BaseAndUpdates)
                {
                    string directory = Path.Combine(editionRoot, index.ToString());

                    FindExtraFiles(result, directory);
                }
            }
            catch
            {
                return null;
            }

            return result;
        }

        private void InitialiseDirectoryStructure(string volumeRoot)
        {
            if (!Directory.Exists(volumeRoot))
            {
                Directory.CreateDirectory(volumeRoot);
            }

            if (!Directory.Exists(Path.Combine(volumeRoot, "INFO")))
            {
                Directory.CreateDirectory(Path.Combine(volumeRoot, "INFO"));
            }

            if (!Directory.Exists(Path.Combine(volumeRoot, "ENC_ROOT")))
            {
                Directory.CreateDirectory(Path.Combine(volumeRoot, "ENC_ROOT"));
            }
        }

        /// <summary>
        /// Return the sorted numbers of the sub-directories whose names are numeric.
        /// </summary>
        /// <param name="directory"></param>
        /// <returns></returns>
        private List<int> NumericDirNames(string directory)
        {
            int ignored;
            List<int> result = new List<int>((from dir in
                                                 (from folder in Directory.GetDirectories(directory) select new { folder, dirName = Path.GetFileName(folder) })
                                              where int.TryParse(dir.dirName, out ignored)
                                              select int.Parse(dir.dirName)));

            result.Sort();

            return result;
        }

        /// <summary>
        /// From an edition directory, find the list of directories which in which update files exist, i.e from 0 to N
        /// </summary>
        /// <param name="cellName"></param>
        /// <param name="editionDir"></param>
        /// <returns></returns>
        private List<int> FindBaseAndUpdateDirs(string cellName, string editionDir)
        {
            var dirs = NumericDirNames(editionDir);
            string baseFileName = cellName + cBaseExt;

            //fetch Cell files
            List<int> result = new List<int>();

            //Work backwards to find candidate directories then check they contain data. Add in backt-to-front order to ensure order
            //of application correct.
            if (dirs.Count > 0)
            {
                // Walks downward from the highest numbered directory and stops at the first one
                // with a base file, so the list starts with the latest base and runs in
                // application order.
                for (int i = dirs[dirs.Count - 1]; i >= 0; i--)
                {
                    string directory = Path.Combine(editionDir, i.ToString());

                    if (Directory.Exists(directory))
                    {
                        result.Insert(0, i);

                        if (Directory.GetFiles(directory, "*.000").Length > 0)
                        {
                            break;
                        }
                    }
                }
            }

            return result;
        }

        private void FindExtraFiles(S57Cell cell, string directory)
        {
            var files = Directory.GetFiles(directory);

            foreach (var file in files)
            {
                // Files whose extension is not numeric are ancillary; numbered base and update
                // files are excluded.
                if (!int.TryParse(Path.GetExtension(file).TrimStart('.'), out int result))
                {
                    cell.Extras.Add(file);
                }
            }
        }

        private bool TryEditionDir(S57Cell cell, string editionDir)
        {
            string baseFilePath = Path.Combine(editionDir, cell.Name + cBaseExt);

            //Look for base file specifically
            if (!File.Exists(baseFilePath))
            {
                return false;
            }

            cell.BaseFilePath = baseFilePath;

            // Stops at the first missing numbered file, up to .999; the files found are
            // added to the updates list.
            for (int i = 1; i < 1000; i++)
            {
                string filepath = Path.Combine(editionDir, cell.Name + "." + i.ToString("d3"));

                if (!File.Exists(filepath))
                {
                    break;
                }

                cell.UpdatesToApply.Add(new S57Cell.UpdateToApply("Automatic", filepath));
            }

            FindExtraFiles(cell, editionDir);

            return true;
        }
    }
}
