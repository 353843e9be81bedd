using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Xml.Linq;

using Drasavo.Data.ENC.WebApiModel;
using Drasavo.Data.General;
using Drasavo.Data.IHO;
using Drasavo.Data.S57;
using Drasavo.IO.SHP;
using Drasavo.IO.Spatial;

namespace Drasavo.Data.ENC.SQLDB
{
    /// <summary>
    /// The ENC catalogue behind IENCSQLDBManager: the store (SQLite, or the file system for
    /// FileOnlyDBManager) supplies the record sets and the writes; the queries, the cell lookups
    /// and the file reference handling built on them live here.
    /// </summary>
    public abstract class AbstractSQLDBManager : IENCSQLDBManager, IENCManualUpdater
    {
        #region Class Fields
        readonly List<Action> refreshCallbacks = new List<Action>();
        #endregion

        #region Constructors
        protected AbstractSQLDBManager(IFolderLookup volumeLoader)
        {
            VolumeLoader = volumeLoader;
            MinUsage = 0;
            MaxUsage = 9;
        }
        #endregion

        #region Store (implemented by the database or the file system)
        public abstract IQueryable<IImportHistory> GetImports();
        public abstract IQueryable<IENCProduct> GetProductTypes();
        public abstract IQueryable<IENCPermit> GetEncPermits();
        public abstract IQueryable<IS57ENC> GetEncs();
        public abstract IQueryable<IENCFileReference> GetEncFileReferences();
        public abstract IQueryable<IENCAccessLog> GetEncAccessLogs();
        public abstract List<IS57ENC> GetPermittedENC();
        public abstract long LookUpSencIndex(string cellName);
        public abstract void SaveChanges();
        public abstract int UpdateReferenceDate(IENCProduct pt, DateTime dateTime);
        public abstract void Add(IS57ENC enc);
        public abstract IS57ENC AddedENCFromCatalogueRecord(CatalogRecord insertRecord, IENCProduct productType);
        public abstract IENCFileReference AddEncFileReferenceFromCatalogueRecord(CatalogRecord record, IS57ENC ienc);
        public abstract IENCFileReference AddEncFileReferenceFromCatalogueRecord(CatalogRecord record, IENCProduct productType);
        public abstract IENCPermit AddPermit(Drasavo.Data.ENC.ENCPermit encPermit, IENCProduct pt);
        public abstract void AddProduct(Product product, IENCProduct pt);
        public abstract IS57ENC InsertNOAACatRecord(XElement cellElement);
        public abstract IS57ENC InsertPRIMARCatRecord(XElement cell);
        public abstract void UpdatePRIMARCatRecord(IS57ENC enc, XElement cellElement);
        public abstract void UpdatePermitDetails(IENCPermit isqlPermit, Drasavo.Data.ENC.ENCPermit permit);
        public abstract void UpdateNOAACatRecord(IS57ENC enc, XElement cellElement);
        public abstract void UpdateImportHistory(string reference, IENCProduct pt, DateTime dateTime, string comments = null);
        public abstract int RunSQL(string sql);
        public abstract void Refresh();
        public abstract void LogENCAccess(IS57ENC enc, ENCAccessType accessType);
        public abstract void Delete(IS57ENC enc, bool forceSave = false);
        public abstract IENCProduct GetENCProduct(ProductTypeEnum productType);
        public abstract void Deactivate(IENCPermit sqlPermit);
        public abstract void AddUpdate(S57Cell cell, string filePath, string volume);
        public abstract void AddBaseCell(ProductTypeEnum type, CatalogRecord baseRecord, string filePath, UsageBand usage);
        public abstract void UpdateSENCIndex(IS57ENC enc);
        public abstract void Delete(IImportHistory historyItem);

        /// <summary>
        /// Removes the given file references of a cell from the store.
        /// </summary>
        public virtual void RemoveFileReferences(IS57ENC enc, IEnumerable<IENCFileReference> references)
        {
        }

        /// <summary>
        /// Removes the product and its records; the file system store keeps them.
        /// </summary>
        public virtual void Delete(IENCProduct pt)
        {
        }

        /// <summary>
        /// True when the line may cross the cell; the bounds test here, a finer test in a store
        /// that keeps cell outlines.
        /// </summary>
        public virtual bool VerifyLineQuery(IS57ENC enc, IEnumerable<GPoint> line)
        {
            var points = line.ToList();
            var bounds = ENCQueryProximity > 0 ? enc.Bounds.GetExpandedByNauticalMiles(ENCQueryProximity) : enc.Bounds;
            for (int i = 0; i + 1 < points.Count; i++)
            {
                if (bounds.Intersects(points[i], points[i + 1]))
                {
                    return true;
                }
            }
            return points.Count == 1 && bounds.Contains(points[0]);
        }

        /// <summary>
        /// Nautical miles around each cell within which a line query counts the cell as crossed
        /// (PlanValidator sets it from the plan's route validation options for its cell search).
        /// </summary>
        public double ENCQueryProximity { get; set; }

        /// <summary>
        /// True when the leg from-to may cross the cell.
        /// </summary>
        public bool TestCellCrossing(IS57ENC enc, GPoint from, GPoint to)
        {
            return VerifyLineQuery(enc, new[] { from, to });
        }

        /// <summary>
        /// The usable cells the leg from-to may cross.
        /// </summary>
        public List<IS57ENC> FindCellByLine(GPoint from, GPoint to)
        {
            return UsableENCs().Where(e => TestCellCrossing(e, from, to)).ToList();
        }
        #endregion

        #region Class Properties
        public IFolderLookup VolumeLoader { get; set; }

        /// <summary>
        /// The data folders, under the name the update exchange code uses.
        /// </summary>
        public IFolderLookup FolderLookup => VolumeLoader;

        /// <summary>
        /// The cells this system holds.
        /// </summary>
        public List<IS57ENC> MyENCs => ENCs.ToList();

        public virtual string SENCFolder => Path.Combine(VolumeLoader.RootFolder, "SENC");

        public IQueryable<IENCProduct> ProductTypes => GetProductTypes();
        public IQueryable<IENCPermit> Permits => GetEncPermits();
        public IQueryable<IS57ENC> ENCs => GetEncs();
        public IQueryable<IENCFileReference> ENCFileReferences => GetEncFileReferences();
        public IQueryable<IENCAccessLog> ENCAccesLogs => GetEncAccessLogs();
        public IQueryable<IImportHistory> Imports => GetImports();
        public IQueryable<IS57ENC> AVCS => ENCs.Where(e => e.Product != null && e.Product.ID == (long)ProductTypeEnum.AVCS);
        public IQueryable<IS57ENC> PRIMAR => ENCs.Where(e => e.Product != null && e.Product.ID == (long)ProductTypeEnum.PRIMAR);
        public IQueryable<IS57ENC> NOAA => ENCs.Where(e => e.Product != null && e.Product.ID == (long)ProductTypeEnum.NOAA);

        public List<IS57ENC> PermittedENCs => GetPermittedENC();
        public List<IS57ENC> UnPermittedENCs => ENCs.AsEnumerable().Where(e => !e.HasPermit).ToList();

        /// <summary>
        /// The clock the permit and update checks use: UTC now unless a caller fixes it.
        /// </summary>
        public DateTime TimeStamp
        {
            get => timeStamp ?? DateTime.UtcNow;
            set => timeStamp = value;
        }
        DateTime? timeStamp;

        public ISencCompiler SencCompiler { get; set; }

        public int MinUsage { get; set; }
        public int MaxUsage { get; set; }

        public ICollection<Drasavo.Data.ENC.ENCPermit> ENC =>
            Permits.AsEnumerable().Where(p => !string.IsNullOrEmpty(p.PermitString))
                .Select(p => new Drasavo.Data.ENC.ENCPermit(p.PermitString)).ToList();
        #endregion

        #region Events
        public event ProgressChangedEventHandler ProgressChanged;

        public void NotifyProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            ProgressChanged?.Invoke(sender, e);
        }

        public void BindRefreshCallBack(Action onRefresh)
        {
            if (onRefresh != null && !refreshCallbacks.Contains(onRefresh))
            {
                refreshCallbacks.Add(onRefresh);
            }
        }

        /// <summary>
        /// Tells the bound callers (loaders caching products) that the records were reloaded.
        /// </summary>
        protected void NotifyRefresh()
        {
            foreach (var callback in refreshCallbacks.ToList())
            {
                callback();
            }
        }

        public virtual void ClearLookups()
        {
        }
        #endregion

        #region Queries
        public IQueryable<IS57ENC> GetDBView(UsageBand view)
        {
            return ENCs.Where(e => e.UsageBand == (int)view);
        }

        public IQueryable<IENCAccessLog> GetUsage(int lookBackDays)
        {
            DateTime from = TimeStamp.AddDays(-lookBackDays);
            return ENCAccesLogs.Where(a => a.AccessDate >= from);
        }

        /// <summary>
        /// The highest edition of each cell name of the product.
        /// </summary>
        public IQueryable<IS57ENC> GetLatestENCs(IENCProduct pt)
        {
            return ENCs.AsEnumerable().Where(e => e.Product != null && e.Product.ID == pt.ID)
                .GroupBy(e => e.CellName)
                .Select(g => g.OrderByDescending(e => e.Edition ?? 0).First())
                .AsQueryable();
        }

        public IS57ENC GetAVCSByName(string strName)
        {
            return AVCS.FirstOrDefault(e => e.CellName == strName);
        }

        public IS57ENC GetENC(string strName, IENCProduct pt)
        {
            return ENCs.FirstOrDefault(e => e.CellName == strName && e.Product != null && e.Product.ID == pt.ID);
        }

        public IS57ENC GetENC(long id)
        {
            return ENCs.FirstOrDefault(e => e.ID == id);
        }

        public IS57ENC LookUpENCEntity(long cellID)
        {
            return GetENC(cellID);
        }

        /// <summary>
        /// A cell needs an update when the catalogue lists a newer edition or update than the one
        /// on board.
        /// </summary>
        public bool ENCRequiresUpdate(IS57ENC enc)
        {
            return (enc.Edition ?? 0) != (enc.OnBoardEdition ?? 0)
                || (enc.LastUpdateNumber ?? 0) > (enc.LastUpdateNumberApplied ?? 0);
        }

        public DateTime GetTimeStamp()
        {
            return TimeStamp;
        }

        /// <summary>
        /// The absolute path of the cell's base file: product folder, ENC_ROOT and the catalogue
        /// path (with '\' separators).
        /// </summary>
        public string GetBaseCellPath(IS57ENC enc)
        {
            if (string.IsNullOrEmpty(enc.BaseCellFileReference))
            {
                return enc.FileName;
            }
            return Path.Combine(ProductRoot(enc.Product), ToLocalPath(enc.BaseCellFileReference));
        }

        public IImportHistory GetLatestImport(string reference, IENCProduct pt)
        {
            return Imports.AsEnumerable()
                .Where(i => string.Equals(i.FileReference, reference, StringComparison.OrdinalIgnoreCase)
                            && (pt == null || (i.ProductType != null && i.ProductType.ID == pt.ID)))
                .OrderByDescending(i => i.LastUpdate)
                .FirstOrDefault();
        }

        /// <summary>
        /// Candidates sorted so that cells of the preferred product come first, then by usage
        /// band, largest scale first.
        /// </summary>
        public List<IS57ENC> CellPreferredProductSelector(List<IS57ENC> candidates, ProductTypeEnum pt = ProductTypeEnum.AVCS)
        {
            return candidates
                .OrderBy(e => e.Product != null && e.Product.ID == (long)pt ? 0 : 1)
                .ThenByDescending(e => e.UsageBand ?? 0)
                .ToList();
        }

        public List<IENCFileReference> GetAllENCReferences(IENCProduct pt, IS57ENC enc)
        {
            return ENCFileReferences.AsEnumerable()
                .Where(r => ((r.ENCID.HasValue && r.ENCID.Value == enc.ID) || string.Equals(r.CellName, enc.CellName))
                            && (pt == null || r.ProductType == null || r.ProductType.ID == pt.ID))
                .ToList();
        }

        public List<IENCFileReference> GetAllENCReferences(IENCProduct pt, string fileName)
        {
            return ENCFileReferences.AsEnumerable()
                .Where(r => string.Equals(r.FileName, fileName, StringComparison.OrdinalIgnoreCase)
                            && (pt == null || r.ProductType == null || r.ProductType.ID == pt.ID))
                .ToList();
        }

        public List<IENCFileReference> GetFileReferences(IS57ENC enc)
        {
            return GetAllENCReferences(enc.Product, enc);
        }

        public void RemoveFileReferences(IS57ENC enc)
        {
            RemoveFileReferences(enc, GetAllENCReferences(enc.Product, enc));
        }

        public ENCCollection GetENCSWeb()
        {
            var collection = new ENCCollection();
            foreach (var enc in ENCs.ToList())
            {
                var web = new Drasavo.Data.ENC.WebApiModel.ENC()
                {
                    ProductType = enc.Product != null ? enc.Product.Name : string.Empty,
                    ShortName = enc.CellName,
                    Edition = enc.Edition ?? 0,
                    UpdatedTo = enc.LastUpdateNumberApplied ?? 0,
                    S63ErrorCode = enc.S63Code ?? 0,
                    UpdateStatus = ((ENCOnBoardStatus)enc.OnBoardStatus).ToString(),
                    ReferenceDate = enc.ReferenceDate ?? DateTime.MinValue
                };
                if (enc.Permit != null && enc.Permit.ExpiryDate.HasValue)
                {
                    web.ExpiryDate = enc.Permit.ExpiryDate.Value;
                }
                collection.Add(web);
            }
            return collection;
        }
        #endregion

        #region Cells
        /// <summary>
        /// The cell with its base file and the update files (.001 onwards) of its file references
        /// that exist on disk, in update order; each manual update (UpdateBuilder's .003m001)
        /// follows the automatic update it was made on.
        /// </summary>
        public S57Cell CreateS57Cell(IS57ENC enc)
        {
            if (enc == null)
            {
                return null;
            }
            var cell = new S57Cell(enc);
            cell.BaseFilePath = GetBaseCellPath(enc) ?? string.Empty;
            string root = ProductRoot(enc.Product);
            var updates = GetAllENCReferences(enc.Product, enc)
                .Select(r => new { Reference = r, Number = UpdateNumberOf(r.FileName ?? r.FilePath), Manual = ManualNumberOf(r.FileName ?? r.FilePath) })
                .Where(u => u.Number > 0 || u.Manual > 0)
                .OrderBy(u => u.Number).ThenBy(u => u.Manual);
            foreach (var update in updates)
            {
                string path = Path.IsPathRooted(update.Reference.FilePath)
                    ? update.Reference.FilePath
                    : Path.Combine(root, ToLocalPath(update.Reference.FilePath));
                if (update.Manual > 0)
                {
                    cell.AddManualUpdate(path, update.Manual);
                }
                else
                {
                    cell.AddAutomaticUpdate(path, update.Number);
                }
            }
            return cell;
        }

        public virtual S57Cell FindLatest(long id)
        {
            return CreateS57Cell(GetENC(id));
        }

        public List<long> FindByBounds(GBounds bounds)
        {
            return UsableENCs().Where(e => e.Bounds.Intersects(bounds)).Select(e => e.ID).ToList();
        }

        public List<long> IntersectsLine(IEnumerable<GPoint> points, int preferred)
        {
            var line = points.ToList();
            var found = UsableENCs().Where(e => VerifyLineQuery(e, line)).ToList();
            return CellPreferredProductSelector(found, (ProductTypeEnum)preferred).Select(e => e.ID).ToList();
        }

        public List<IS57ENC> FindPermittedCellByPoint(GPoint pt)
        {
            return PermittedENCs.Where(e => TestCellContains(e, pt)).ToList();
        }

        public List<IS57ENC> FindUnPermittedCellByPoint(GPoint pt)
        {
            return UnPermittedENCs.Where(e => TestCellContains(e, pt)).ToList();
        }

        public Drasavo.Data.ENC.ENCPermit FindPermit(string cellName)
        {
            var permit = Permits.AsEnumerable().FirstOrDefault(p => string.Equals(p.CellName, cellName, StringComparison.OrdinalIgnoreCase));
            return permit != null && !string.IsNullOrEmpty(permit.PermitString) ? new Drasavo.Data.ENC.ENCPermit(permit.PermitString) : null;
        }

        /// <summary>
        /// True when the point lies in the cell: in one of its outlines when it has any, else in
        /// its bounds.
        /// </summary>
        public bool TestCellContains(IS57ENC enc, GPoint point)
        {
            if (!enc.Bounds.Contains(point))
            {
                return false;
            }
            var shapes = GetShapes(enc);
            if (shapes.Count == 0)
            {
                return true;
            }
            return shapes.Any(s => ShapeContains(s, point));
        }

        IEnumerable<IS57ENC> UsableENCs()
        {
            return ENCs.AsEnumerable().Where(e => (e.UsageBand ?? 0) >= MinUsage && (e.UsageBand ?? 0) <= MaxUsage);
        }
        #endregion

        #region SENC
        /// <summary>
        /// Deletes the compiled SENC files of the cell (&lt;SENC folder&gt;/&lt;cell&gt;.*).
        /// </summary>
        public void DeleteSenc(string cellName)
        {
            try
            {
                if (Directory.Exists(SENCFolder))
                {
                    foreach (var file in Directory.GetFiles(SENCFolder, cellName + ".*"))
                    {
                        File.Delete(file);
                    }
                }
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex);
            }
        }

        /// <summary>
        /// Writes the cell's SENC and summary through a Cache over this database's folders (the
        /// HW_ID and root folder the display's Cache takes), with the decode results in results,
        /// then marks the cell compiled and records the SENC index. With deleteManualUpdates its
        /// manual update files are dropped first.
        /// </summary>
        public void UpdateJeix(IS57ENC enc, List<S63ImportResult> results = null, bool deleteManualUpdates = false)
        {
            try
            {
                var cell = CreateS57Cell(enc);
                if (deleteManualUpdates)
                {
                    cell?.DeleteManualUpdates();
                }
                var cache = new Cache(new S63Value(VolumeLoader.HWID), VolumeLoader.RootFolder);
                cache.GetModel(cell, results);
                cache.SummariseCell(cell);
                enc.CompiledToSENC = 1;
                UpdateSENCIndex(enc);
                SaveChanges();
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex);
                results?.Add(new S63ImportResult(string.Format("SENC index for {0}", enc.CellName), S63ErrorCode.Unknown));
            }
        }
        /// <summary>
        /// Records in the SENC index every cell marked compiled whose SENC file exists.
        /// </summary>
        public void UpdateALLJeix()
        {
            foreach (var enc in ENCs.ToList())
            {
                if (enc.CompiledToSENC == 1 && File.Exists(Path.Combine(SENCFolder, enc.CellName + ".senc")))
                {
                    UpdateSENCIndex(enc);
                }
            }
            SaveChanges();
        }
        #endregion

        #region Geometry
        /// <summary>
        /// Sets the cell's coverage outlines; Geom keeps them as shapefile polygon records, so they
        /// are stored with the cell at the next save.
        /// </summary>
        public void UpdateGeomNoSave(IS57ENC enc, IEnumerable<Shape> shapes)
        {
            enc.Shapes = shapes?.ToList();
            if (enc.Shapes == null || enc.Shapes.Count == 0)
            {
                enc.Geom = null;
                return;
            }
            using (var stream = new MemoryStream())
            {
                new ShapeFileWriter(stream, enc.Shapes, ShapeType.Polygon);
                enc.Geom = stream.ToArray();
            }
        }

        /// <summary>
        /// The outlines of the cell's coverage, read from Geom the first time; empty when none
        /// are known.
        /// </summary>
        public static List<Shape> GetShapes(IS57ENC enc)
        {
            if (enc == null)
            {
                return new List<Shape>();
            }
            if (enc.Shapes == null && enc.Geom != null && enc.Geom.Length > 0)
            {
                try
                {
                    enc.Shapes = new ShapeFileReader(new MemoryStream(enc.Geom)).Shapes;
                }
                catch (Exception ex)
                {
                    new ExceptionHandler(ex, "Reading the coverage of " + enc.CellName);
                }
            }
            return enc.Shapes ?? new List<Shape>();
        }

        /// <summary>
        /// The cell's outlines, or its bounds as one rectangle when it has none.
        /// </summary>
        public static List<Shape> GetShapesOrBounds(IS57ENC enc)
        {
            var shapes = GetShapes(enc);
            if (shapes.Count > 0)
            {
                return shapes;
            }
            var b = enc.Bounds;
            var ring = new[]
            {
                new GPoint(b.left, b.top), new GPoint(b.right, b.top), new GPoint(b.right, b.bottom),
                new GPoint(b.left, b.bottom), new GPoint(b.left, b.top)
            };
            return new List<Shape>() { new Shape(ShapeType.Polygon, new[] { ring }) };
        }

        /// <summary>
        /// Even-odd ray test over all rings of the shape.
        /// </summary>
        static bool ShapeContains(Shape shape, GPoint point)
        {
            bool inside = false;
            foreach (var ring in shape.AllParts())
            {
                for (int i = 0, j = ring.Length - 1; i < ring.Length; j = i++)
                {
                    if ((ring[i].y > point.y) != (ring[j].y > point.y) &&
                        point.x < (ring[j].x - ring[i].x) * (point.y - ring[i].y) / (ring[j].y - ring[i].y) + ring[i].x)
                    {
                        inside = !inside;
                    }
                }
            }
            return inside;
        }
        #endregion

        #region Helpers
        /// <summary>
        /// &lt;product folder&gt;/ENC_ROOT
        /// </summary>
        protected string ProductRoot(IENCProduct product)
        {
            var type = product != null ? (ProductTypeEnum)product.ID : ProductTypeEnum.AVCS;
            return Path.Combine(VolumeLoader.GetProductFolder(type), Constants.ENCRoot);
        }

        /// <summary>
        /// Catalogue paths use '\'; on this system they become local paths.
        /// </summary>
        protected static string ToLocalPath(string path)
        {
            return (path ?? string.Empty).Replace('\\', Path.DirectorySeparatorChar).Replace('/', Path.DirectorySeparatorChar);
        }

        /// <summary>
        /// "GB100001.003" and the manual update "GB100001.003m001" give 3; names without a numeric
        /// extension give -1.
        /// </summary>
        protected static int UpdateNumberOf(string fileName)
        {
            int number;
            string extension = Path.GetExtension(fileName ?? string.Empty).TrimStart('.').Split('m')[0];
            return extension.Length == 3 && int.TryParse(extension, out number) ? number : -1;
        }

        /// <summary>
        /// "GB100001.003m002" gives 2; a name that is no manual update gives 0.
        /// </summary>
        protected static int ManualNumberOf(string fileName)
        {
            int number;
            string[] parts = Path.GetExtension(fileName ?? string.Empty).Split('m');
            return parts.Length == 2 && int.TryParse(parts[1], out number) ? number : 0;
        }
        #endregion
    }
}
