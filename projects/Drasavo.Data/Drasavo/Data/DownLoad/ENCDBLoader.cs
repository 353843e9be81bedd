/*
 * Keeps the ENC database for one product type in line with a products file and an S-57 catalogue,
 * working only through the injected database manager. Setting ProductType picks the product.
 * Product is fetched lazily and is cleared again on a type change or when the manager calls back
 * on refresh. ImportProducts matches listed products to existing cells by short name and updates
 * them, then adds new products, cancels those with base edition 0, and, for a full products file,
 * removes unlisted cells. ImportCatalog resets the authentication collections and then runs three
 * steps in a fixed order: insert missing base cells, update existing base-cell references, insert
 * file references. The later steps join against cells created by the earlier ones. All progress
 * goes through NotifyProgressChanged, which passes each message to the first available receiver.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using Drasavo.Data.ENC;
using Drasavo.Data.ENC.SQLDB;
using Drasavo.Data.General;
using Drasavo.Data.S57;
using Drasavo.IO.Spatial;

namespace Drasavo.Data.DownLoad
{
    public class ENCDBLoader
    {
		/// <summary>
		/// Backing field for ProductType; the setter also clears the cached product so the next
		/// read of Product fetches the matching one.
		/// </summary>
		private ProductTypeEnum productType;
		/// <summary>
		/// Cached product for the current type; null means Product queries the manager again on its
		/// next read.
		/// </summary>
		private IENCProduct product;
        /// <summary>
        /// Batch size for InsertENCFileReferences: SaveChanges is called after every 2500th
        /// processed mapping or record, and once more at the end of each loop.
        /// </summary>
        private const int saveMax = 2500;
        /// <summary>
        /// Progress is reported on every 10th item in most loops, so the event is not raised once
        /// per cell.
        /// </summary>
        private const int progressMax = 10;
        readonly IENCSQLDBManager sqlDBManager;

        /// <summary>
        /// Registered with the manager in the constructor; clearing the cache makes Product reload
        /// after a manager refresh.
        /// </summary>
        private void DoRefresh()
        {
            product = null;
        }

        #region public

        public ENCDBLoader(IENCSQLDBManager dbManager)
        {
            sqlDBManager = dbManager;
            // Binding here ties the cache invalidation to the manager for the whole life of this
            // loader.
            dbManager.BindRefreshCallBack(DoRefresh);
            ENCVolumeLoader = null;
            // Goes through the property setter, so the product cache starts empty as well.
            ProductType = ProductTypeEnum.UNDEFINED;
        }

        public ENCVolumeLoader ENCVolumeLoader { get; set; }
        

        public ProductTypeEnum ProductType
        {
            get
            {
                return productType;
            }

            set
            {
                productType = value;
                product = null;
            }
        }

        /// <summary>
        /// Lazily loaded on first read; ENCs and every import step filter by Product.ID, so
        /// ProductType must be set before importing.
        /// </summary>
        public IENCProduct Product
        {
            get
            {
                if (product == null)
                {
                    product = sqlDBManager.GetENCProduct(ProductType);
                }
                return product;
            }
        }
        
        /// <summary>
        /// Filled by AddAutheticatedUpdate; each cell maps to the catalogue records seen for it, in
        /// the order they were added. Null until ImportS57Catalog creates it, so
        /// AddAutheticatedUpdate needs a catalogue import to have started.
        /// </summary>
        public Dictionary<IS57ENC, List<CatalogRecord>> UpdatesToAuthenticate { get; private set; }

        /// <summary>
        /// Cells the manager reported as not needing an update; it is a list, so a cell can appear
        /// more than once.
        /// </summary>
        public List<IS57ENC> UpdatesToIgnore { get; private set; }

        /// <summary>
        /// Only cells whose product name is UNDEFINED or NOAA, or whose permit string is not blank,
        /// are considered; any other cell is dropped without a record. forceAuthentication clears
        /// IsCompiledToSENC before the manager is asked whether the cell needs an update.
        /// </summary>
        public void AddAutheticatedUpdate(IS57ENC enc, CatalogRecord record, bool forceAuthentication = false)
        {
            if (string.Equals(enc.Product.Name, ProductTypeEnum.UNDEFINED.ToString())
                || string.Equals(enc.Product.Name, ProductTypeEnum.NOAA.ToString())
                || (enc.Permit != null && !string.IsNullOrWhiteSpace(enc.Permit.PermitString)))
            {
                if (forceAuthentication)
                {
                    enc.IsCompiledToSENC = false;
                }
                if (sqlDBManager.ENCRequiresUpdate(enc))
                {
                    List<CatalogRecord> recordsForEnc;
                    // The first record for a cell creates its list; later records append, so a
                    // cell reached by several catalogue steps collects each of their records.
                    if (!UpdatesToAuthenticate.TryGetValue(enc, out recordsForEnc))
                    {
                        // This is the first time we are authenticating an update for this cell.
                        recordsForEnc = new List<CatalogRecord>();
                        UpdatesToAuthenticate.Add(enc, recordsForEnc);
                    }
                    recordsForEnc.Add(record);
                }
                else
                {
                    UpdatesToIgnore.Add(enc);
                }
            }
        }
        #endregion

        #region Event
    public event ProgressChangedEventHandler ProgressChanged;

    /// <summary>
    /// Only the first non-null receiver gets the event: own subscribers, otherwise the volume
    /// loader, otherwise the manager. For example, once anything subscribes to ProgressChanged, the
    /// volume loader no longer receives these messages.
    /// </summary>
    public void NotifyProgressChanged(object sender, ProgressChangedEventArgs e)
    {
        if (ProgressChanged != null)
        {
            ProgressChanged(sender, e);
        }
        else if(ENCVolumeLoader != null)
        {
            ENCVolumeLoader.NotifyProgressChanged(sender, e);
        }
        else if (sqlDBManager != null)
        {
            sqlDBManager.NotifyProgressChanged(sender, e);
        }
    }
    #endregion Event

    /// <summary>
    /// Reports a start message built from the parent directory and file name, then delegates; a
    /// missing file produces only that message, because ImportS57Products does nothing when the
    /// file does not exist.
    /// </summary>
    public void ImportProducts(string filePath, S63ImportSummary importSummry = null)
    {
        FileInfo info = new FileInfo(filePath);
        string message = string.Format("Importing from..{0} {1}", info.Directory.Name, info.Name);

        NotifyProgressChanged(this, new ProgressChangedEventArgs(0, message));

            // 1. Get all products from products.txt
            // 2. For each product insert cell as required in to the ENC table and update the
            // values for each entry.
            ImportS57Products(filePath, importSummry);
        }

        /// <summary>
        /// forceUpdate is passed to the base-cell and file-reference steps.
        /// </summary>
        public void ImportCatalog(S57CatalogReader reader, bool forceUpdate = false)
        {
            ImportS57Catalog(reader, forceUpdate);
        }

        /// <summary>
        /// Does nothing, not even a progress message, when the file does not exist.
        /// </summary>
        public void ImportCatalog(string filePath)
        {
            if (File.Exists(filePath))
            {
                FileInfo info = new FileInfo(filePath);
                string message = string.Format("Importing catalog from..{0} {1}", info.Directory.Name, info.Name);

                NotifyProgressChanged(this, new ProgressChangedEventArgs(0, message));
                S57CatalogReader reader = new S57CatalogReader();
                reader.ReadCatalogFile(filePath);
                ImportS57Catalog(reader);
                NotifyProgressChanged(this, new ProgressChangedEventArgs(0, string.Format("Importing catalog file {0} complete...", filePath)));
            }
        }

        public CDINFO CDInfoFile { get; set; }
        public ProductsFile ProductsFile { get; set; }
        /// <summary>
        /// Deferred query: every enumeration re-reads the manager's cells, so it reflects cells
        /// added since the last use.
        /// </summary>
        public IEnumerable<IS57ENC> ENCs => sqlDBManager.ENCs.Where(e => e.Product.ID == Product.ID);

        /// <summary>
        /// Works in four phases, each followed by SaveChanges: update matched cells, add unmatched
        /// products, cancel products with base edition 0, and (for full files) delete unlisted
        /// cells. An exception in any phase skips the rest, but earlier saved changes stay.
        /// </summary>
        private void ImportS57Products(string productsFilePath, S63ImportSummary importSummary = null)
        {
            if (File.Exists(productsFilePath))
            {
                try
                {
                    ProductsFile = new ProductsFile();
                    ProductsFile.Load(productsFilePath);

                     int count = 0;
                    int total = ProductsFile.Products.Count;
                    int pp = 0;

                    // Deferred, so each later join or Where over it re-queries the manager's
                    // current cells instead of using a snapshot.
                    var currentENCs = ENCs.Where(enc => enc.Product.ID == Product.ID);

                    // Inner join on short cell name: products without a cell drop out, and a
                    // product matching several cells yields one mapping per cell.
                    var matchingProducts =
                from product in ProductsFile.Products
                join enc in currentENCs on product.ShortCellName equals enc.CellName
                select new ProductMapping(product, enc);
                    var productsFound= matchingProducts.Count();


                    foreach (var productMapping in matchingProducts)
                    {
                        count++;
                        // Percentage of all listed products, e.g. the 25th of 200 gives 12.
                        pp = count * 100 / total;
                        if (count % progressMax == 0)
                        {
                            NotifyProgressChanged(this, new ProgressChangedEventArgs(pp,
                            $"Updating {productMapping.ENC.Product.Name} {productMapping.Product.CellName} from products.txt.."));

                        }

                        UpdateProductDetails(productMapping.Product, productMapping.ENC, importSummary);
                    }

                    NotifyProgressChanged(this, new ProgressChangedEventArgs(pp,
            $"Writing product references to ENC DB.."));
                    // Updated cells are saved before new products are added.
                    sqlDBManager.SaveChanges();

                    // Remaining ENC in ENCDB
                    var encsToAdd = from product in ProductsFile.Products
                                    join enc in currentENCs on product.ShortCellName equals enc.CellName
                                    select product;


                    // Except removes the matched products and also returns distinct items only,
                    // using the products' equality.
                    var toAdd = ProductsFile.Products.Except(encsToAdd);
                    var toAddCount = toAdd.Count();

                    // count continues from the update loop, so the percentage keeps rising across
                    // both phases.
                    foreach (Product p in toAdd)
                    {
                        count++;
                        pp = count * 100 / total;
                        NotifyProgressChanged(this, new ProgressChangedEventArgs(pp,
                    $"Adding new product reference {p.CellName}.."));

                        sqlDBManager.AddProduct(p, Product);

                    }

                    NotifyProgressChanged(this, new ProgressChangedEventArgs(pp,
                        $"Writing product references to ENC DB.."));
                    sqlDBManager.SaveChanges();

                    // Products with base edition 0 are the ones treated as cancelled below.
                    var deletedProducts = from product in ProductsFile.Products
                                          where product.BaseCellEdition == 0
                                          select product;

                    // The counters restart, so the cancellation phase reports its own 0–100
                    // progress.
                    total = deletedProducts.Count();
                    count = 0;
                    // File.CreateText overwrites any previous Cancel.log in the volume loader's
                    // database folder, so the log holds only this import's cancellations.
                    using (StreamWriter writer =
                        File.CreateText(Path.Combine(sqlDBManager.VolumeLoader.DatabaseFolder, "Cancel.log")))
                        foreach (var product in deletedProducts)
                        {
                            count++;
                            pp = count * 100 / total;

                            // Re-runs the matching query for each cancelled product to find its
                            // cell, if the product had one.
                            var match = matchingProducts.FirstOrDefault(pm => pm.Product == product);

                            if (match != null)
                            {
                                if (match.ENC != null)
                                {
                                    NotifyProgressChanged(this, new ProgressChangedEventArgs(pp,
                                        $"Cancelling cells and removing references..({count} of {total})."));
                                    // Deletes the cell row by its ID directly through SQL instead
                                    // of through the manager's change tracking.
                                    string sql = string.Format($"Delete from enc where ID = '{match.ENC.ID}' ");
                                    sqlDBManager.RunSQL(sql);
                                }
                            }

                            string cancellationString;
                            // Replacement cells, when listed, are named in the message so the user
                            // knows more permits are needed.
                            if (!string.IsNullOrWhiteSpace(product.CancelledCellReplacementsAsString))
                            {
                                cancellationString =
                                    $"{Product.Name} Cell {product.ShortCellName}  has been cancelled and has been replaced by cell(s), {product.CancelledCellReplacementsAsString}. Please contact your data supplier to obtain the additional ENC permits. ";
                            }
                            else
                                cancellationString = $"{Product.Name} Cell {product.ShortCellName}  has been cancelled";

                            // A failed log write is handled for that line only, and the summary
                            // entry is still added.
                            try
                            {
                                writer.WriteLine(cancellationString);
                            }
                            catch (Exception ex)
                            {
                                new ExceptionHandler(ex);
                            }

                            // Cancellations are recorded in the summary with NoError, as
                            // information rather than failures.
                            if (importSummary != null && importSummary.S63ImportResults != null)
                            {
                                importSummary.S63ImportResults.Add(new S63ImportResult(cancellationString, S63ErrorCode.NoError));
                            }
                        }

                    NotifyProgressChanged(this, new ProgressChangedEventArgs(pp,
                        $"Writing product references to ENC DB.."));
                    sqlDBManager.SaveChanges();

                    // Removal runs only when the file lists more than one product, so a
                    // single-product file never deletes cells.
                    if (ProductsFile.Products.Count > 1)
                    {
                        // A full products file is taken as the complete cell list: cells of this
                        // product not in it are deleted. The extra name added to the set is always
                        // kept.
                        if (ProductsFile.Type == Drasavo.Data.ENC.ProductType.Full)
                        {
                            HashSet<string> exludedCells = new HashSet<string>(ProductsFile.Products.Select(p => p.ShortCellName));
                            exludedCells.Add("GB800001");

                            var cellsToRemove = currentENCs.Where(p => !exludedCells.Contains(p.CellName));

                            foreach (var enc  in cellsToRemove)
                            {
                                // Single quotes in the cell name are doubled so the value stays
                                // inside the SQL string literal.
                                string sql = string.Format($"Delete from enc where cellname = '{enc.CellName?.Replace("'", "''")}' and productTypeID ={Product.ID} ");
                                sqlDBManager.RunSQL(sql);
                            }
                        }

                        
                    }

                    // Refresh after the direct SQL deletes so that later reads come from the
                    // database again.
                    sqlDBManager.Refresh();

                }
                catch (Exception ex)
                {
                    new ExceptionHandler(ex);
                }
            }
        }

        /// <summary>
        /// A cell is left unchanged when it has an edition, none of its edition, issue date, update
        /// number or update date is older than the product's, and its base-cell update number
        /// matches. The comparisons use nullable lifting, so a null cell field compares false and
        /// does not by itself force an update. For example, cell edition 3 update 5 against product
        /// edition 3 update 6 takes the update path.
        /// </summary>
        private void UpdateProductDetails(Product product, IS57ENC ienc, S63ImportSummary importSummary = null)
        {
           

                if (ienc.Edition.HasValue
                     && !(ienc.Edition < product.BaseCellEdition)
                     && !(ienc.IssueDate < product.BaseCellIssueDate)
                     && !(ienc.LastUpdateNumber < product.LatestUpdateNumber)
                     && !(ienc.LastUpdateDate < product.LatestUpdateIssueDate)
                      && ienc.BaseCellUpdateNumber == product.BaseCellUpdateNumber)
                {
                    importSummary?.CellsToIgnore.Add(ienc);
                }
                else
                {
                    // Same edition but an older base-cell update number: only the references the
                    // manager returns for this cell are removed. The cast requires the manager to
                    // be an AbstractSQLDBManager.
                    if (ienc.Edition == product.BaseCellEdition
                        && ienc.BaseCellUpdateNumber < product.BaseCellUpdateNumber)
                    {
                        // This is an update without a new edition so remove the orginal product file reference
                        var originalReferences = sqlDBManager.GetAllENCReferences(ienc.Product, ienc);
                         ((AbstractSQLDBManager)sqlDBManager).RemoveFileReferences(ienc, originalReferences);
                    }

                    // This can run after the branch above. For example, with the same edition and
                    // base-cell update 1 against 2, both branches run and all references are
                    // removed.
                    if (ienc.Edition < product.BaseCellEdition
                        || ienc.BaseCellUpdateNumber != product.BaseCellUpdateNumber)
                    {
                        // Remove file references because this is either a new cell
                        // or a new edition. They are not required in either event.
                        sqlDBManager.RemoveFileReferences(ienc);
                    }

                    // Product values replace the cell's, and the cell is listed for update in the
                    // summary.
                    CopyProductDetails(product, ienc);

                    importSummary?.CellsToUpdate.Add(ienc);
                }
            
        }

        /// <summary>
        /// Overwrites the cell's catalogue fields with the product's. The product's CellName must
        /// have at least eight characters, otherwise Substring throws.
        /// </summary>
        private void CopyProductDetails(Product product, IS57ENC ienc)
        {
            ienc.CellName = product.CellName.Substring(0, 8);
            ienc.Edition = product.BaseCellEdition;
            ienc.IssueDate = product.BaseCellIssueDate;
            ienc.LastUpdateDate = product.LatestUpdateIssueDate;
            ienc.LastUpdateNumber = product.LatestUpdateNumber;
            ienc.IsCompiledToSENC = false;
            // Bounds map left/top to TopLeft and right/bottom to BottomRight as (x, y).
            ienc.TopLeft = new GPoint(product.ProductBounds.left, product.ProductBounds.top);
            ienc.BottomRight = new GPoint(product.ProductBounds.right, product.ProductBounds.bottom);

            // The usage band comes from the third character. For example, "AB400123" gives 4; a
            // non-digit leaves the previous band.
            if (int.TryParse(product.CellName.Substring(2, 1), out int usageBand))
            {
                ienc.UsageBand = usageBand;
            }

            ienc.LastUpate = sqlDBManager.TimeStamp;
            ienc.IsCompressed = product.IsCompressed;
            ienc.IsEncrypted = product.IsEncrypted;
            ienc.FileSize = product.FileSizeKb;
            ienc.BaseCellUpdateNumber = product.BaseCellUpdateNumber;
            ienc.PreviousEditionLatestUpdateNuber = product.PreviousEditionLatestUpdateNuber;
            ienc.BaseCellLocation = product.BaseCellLocation;
            ienc.CancelledCellReplacements = product.CancelledCellReplacementsAsString;
        }
        #region DatabaseBind

        /// <summary>
        /// The three steps run in order, and each later step joins against cells the earlier ones
        /// inserted or updated. An exception skips the remaining steps and the final 100% message.
        /// </summary>
        private void ImportS57Catalog(S57CatalogReader reader, bool forceUpdate = false)
        {
            try
            {
                    // New collections on every catalogue import, so after an import they hold only
                    // that catalogue's results.
                    UpdatesToAuthenticate = new Dictionary<IS57ENC, List<CatalogRecord>>();
                    UpdatesToIgnore = new List<IS57ENC>();
                    InsertENCReferences(reader);
                    UpdateBaseCellReferences(reader, forceUpdate);
                    InsertENCFileReferences(reader, forceUpdate);
                    NotifyProgressChanged(this, new ProgressChangedEventArgs(100, string.Format("Writing catalog references to ENC DB...")));
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex);
            }
        }

        /// <summary>
        /// Handles catalogue records in three groups: those whose path already has a file
        /// reference, records without a reference whose cell exists, and all other records. Each
        /// group feeds AddAutheticatedUpdate.
        /// </summary>
        private void InsertENCFileReferences(S57CatalogReader reader, bool forceUpdate = false)
        {
            // At this point all the cells should have there base cell references set.
            // We can use the encs already loaded from the DB as we are not making any changes here

            int index;
            int pp;
            int total;
            IEnumerable<IS57ENC> encs = ENCs;
            try
            {
                // Deferred query over this product's existing file references.
                var fileReferences = sqlDBManager.ENCFileReferences.Where(r => r.ProductType.ID == Product.ID);

                // Catalogue records whose FilePath already has a reference; the next query pairs
                // them with cells by name.
                var catalogAndFileReferences = from record in reader.Dictionary.Values
                    join reference in fileReferences on record.FilePath equals reference.FilePath
                    select record;
                // First update all existing file references
                var mapper = from record in catalogAndFileReferences
                            join enc in encs on record.CellName equals enc.CellName
                            select new CatalogMapping(record, enc);

                fileReferences.Count();

                index = 0;
                total = mapper.Count();
                foreach (CatalogMapping mapping in mapper)
                {
                    index++;
                    pp = index*100/total;

                    // Existing references are authenticated with the caller's forceUpdate flag.
                    AddAutheticatedUpdate(mapping.ENC, mapping.CatalogRecord, forceUpdate);
                    NotifyProgressChanged(this, new ProgressChangedEventArgs(pp,
                        string.Format("Updating catalog references {0}% complete.", pp)));


                    // With forceUpdate, an existing reference is rebound to the matched cell by
                    // comparing its FilePath with the record's path.
                    if (forceUpdate)
                    {
                        // Re-runs the reference query to find the reference for this path and
                        // rebind it to the matched cell.
                        IENCFileReference reference = fileReferences.FirstOrDefault(r => r.FilePath == mapping.CatalogRecord.FilePath);
                        if(reference != null)
                        {
                            reference.ENC = mapping.ENC;
                        }
                    }
                }

                // Records without an existing file reference. recordsWithoutCell starts as a copy,
                // and records handled by the next loop are removed from it.
                var recordNotAdded = reader.Dictionary.Values.Except(catalogAndFileReferences).ToList();
               var recordsWithoutCell = new List<CatalogRecord>();
                recordsWithoutCell.AddRange(recordNotAdded);
              var existing = from record in recordNotAdded
                                           join enc in encs on record.CellName equals enc.CellName
                                           select new CatalogMapping(record, enc);
                            
                index = 0;
                // The total counts all records without a reference, not only those that match a
                // cell, so this loop's percentage can stop below 100.
                total = recordNotAdded.Count;
                foreach (CatalogMapping mapping in existing)
                {
                    index++;
                    pp = index * 100 / total;

                    // Records with an empty cell name get no reference here but are still
                    // authenticated below.
                    if (string.IsNullOrEmpty(mapping.CatalogRecord.CellName) == false)
                    {
                        sqlDBManager.AddEncFileReferenceFromCatalogueRecord(mapping.CatalogRecord, mapping.ENC);
                        recordsWithoutCell.Remove(mapping.CatalogRecord);
                        if (index%progressMax == 0)
                        {
                            NotifyProgressChanged(this, new ProgressChangedEventArgs(pp,
                                string.Format("Inserting catalog references {0}% complete.", pp)));
                        }
                    }

                    if (index%saveMax == 0)
                    {
                        NotifyProgressChanged(this, new ProgressChangedEventArgs(pp,
                            string.Format("Writing catalog references to ENC DB. {0}% complete...", pp)));
                        sqlDBManager.SaveChanges();
                    }
                    // Every record matched to an existing cell is authenticated with the force
                    // flag set, regardless of forceUpdate.
                    AddAutheticatedUpdate(mapping.ENC, mapping.CatalogRecord, true);
                  }

                // Saves the remaining batch before references for the leftover records are
                // created.
                sqlDBManager.SaveChanges();

                // Lastly add the remaining
                foreach (CatalogRecord record in recordsWithoutCell)
                {
                    // index continues from the previous loop, so progress and the 2500-item
                    // batching carry on across both loops.
                    index++;
                    pp = index * 100 / total;

                    if (string.IsNullOrEmpty(record.CellName) == false)
                    {
                        // The reference is created against the product rather than a known cell;
                        // it is authenticated, unforced, only if the manager attached a cell.
                        var reference = sqlDBManager.AddEncFileReferenceFromCatalogueRecord(record, Product);
                        if(reference != null)
                        {
                            if(reference.ENC != null)
                            {
                                AddAutheticatedUpdate(reference.ENC, record);
                            }
                        }
                        if (index % progressMax == 0)
                        {
                            NotifyProgressChanged(this, new ProgressChangedEventArgs(pp,
                                string.Format("Inserting catalog references {0}% complete.", pp)));
                        }
                    }

                    if (index % saveMax == 0)
                    {
                        NotifyProgressChanged(this, new ProgressChangedEventArgs(pp,
                            string.Format("Writing catalog references to ENC DB. {0}% complete...", pp)));
                        sqlDBManager.SaveChanges();
                    }

                }



                // The final save and refresh have their own handler, so a failure here is reported
                // separately from a failure in the loops.
                try
                {
                    NotifyProgressChanged(this, new ProgressChangedEventArgs(100,
                    string.Format("Saving catalog references to ENC DB...")));

                    sqlDBManager.SaveChanges();
                    sqlDBManager.Refresh();
                }
                catch (Exception ex)
                {
                    new ExceptionHandler(ex);
                }
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex);
            }


        }

        /// <summary>
        /// Inserts a cell for each base-cell record whose name matches no existing cell, and queues
        /// each new cell for forced authentication. The refresh at the end lets the later catalogue
        /// steps join against the new cells.
        /// </summary>
        private void InsertENCReferences(S57CatalogReader reader)
        {
            int index;
            int pp;
            int total;
            IEnumerable<IS57ENC> encs = ENCs;

            // First identify all the existing base cells
            var existingBaseCells = from record in reader.BaseCellDictionary.Values
                join enc in encs on record.CellName equals enc.CellName
                select record;

            // Except keeps the base-cell records that matched no cell.
            var todo = reader.BaseCellDictionary.Values.Except(existingBaseCells).ToList();


            index = 0;
            total = todo.Count;
            foreach (CatalogRecord record in todo)
            {
                index++;
                pp = index * 100 / total;

                if (index % progressMax == 0)
                {
                    NotifyProgressChanged(this, new ProgressChangedEventArgs(pp,
                        string.Format("Inserting base cell reference for {0} {1} % complete.",
                            record.FilePath, pp)));
                }

                IS57ENC enc = sqlDBManager.AddedENCFromCatalogueRecord(record, Product);
                // The reference date is taken from the volume's serial ENC publication date only
                // when a volume loader with one is set.
                if (ENCVolumeLoader != null && ENCVolumeLoader.SerialENC != null)
                {
                    enc.ReferenceDate = ENCVolumeLoader.SerialENC.PublicationDate;
                }
                AddAutheticatedUpdate(enc, record, true);
            }
            sqlDBManager.SaveChanges();
            sqlDBManager.Refresh();
        }

        /// <summary>
        /// For each base-cell record matching an existing cell: if the stored path differs or
        /// forceUpdate is set, the cell's file references are dropped, the new path and bounds are
        /// stored, compilation and geometry are reset, and fields from the record comment are
        /// applied.
        /// </summary>
        private void UpdateBaseCellReferences(S57CatalogReader reader, bool forceUpdate = false)
        {
            int index;
            int pp;
            int total;
            var enc2 = sqlDBManager.ENCs.Where(e => e.Product.ID == Product.ID);
            var existingBaseCells = from record in reader.BaseCellDictionary.Values
                join enc in enc2 on record.CellName equals enc.CellName
                select new CatalogMapping(record, enc);

            index = 0;
            total = existingBaseCells.Count();
            foreach (CatalogMapping mapping in existingBaseCells)
            {
                index++;
                pp = index * 100 / total;

                NotifyProgressChanged(this, new ProgressChangedEventArgs(pp,
                    string.Format("Updating base cell reference for {0} {1} % complete.",
                        mapping.CatalogRecord.FilePath, pp)));

               

                // The paths are compared ignoring case, so a change in case alone does not count
                // as a new base cell.
                if (!string.Equals(mapping.ENC.BaseCellFileReference, mapping.CatalogRecord.FilePath, StringComparison.OrdinalIgnoreCase) | forceUpdate)
                {
                    IS57ENC ienc = mapping.ENC;

                    // Remove file references because this is either a new cell
                    // or a new edition. They are not required in either event.
                    sqlDBManager.RemoveFileReferences(ienc);

                    mapping.ENC.BaseCellFileReference = mapping.CatalogRecord.FilePath;

                    // TopLeft is (west, north) and BottomRight is (east, south); all four
                    // catalogue bounds must have values, or Value throws.
                    ienc.TopLeft = new GPoint((double) mapping.CatalogRecord.Wlon.Value, (double) mapping.CatalogRecord.Nlat.Value);
                    ienc.BottomRight = new GPoint((double) mapping.CatalogRecord.Elon.Value, (double) mapping.CatalogRecord.Slat.Value);
                    ienc.CompiledToSENC = 0;
                    ienc.Geom = null;
                    UpdateRecord(mapping);
                }

                // FileName is filled from the manager whenever it is empty, whether or not the
                // reference changed.
                if (string.IsNullOrEmpty(mapping.ENC.FileName))
                {
                    mapping.ENC.FileName = sqlDBManager.GetBaseCellPath(mapping.ENC);
                }

                // Applied to every matched cell, not only to changed ones.
                if (ENCVolumeLoader != null && ENCVolumeLoader.SerialENC != null)
                {
                    mapping.ENC.ReferenceDate = ENCVolumeLoader.SerialENC.PublicationDate;
                }
                
            }
            sqlDBManager.SaveChanges();
            sqlDBManager.Refresh();
        }
        /// <summary>
        /// Parses KEY=value pairs split on ',' or ';' from the record comment and only ever raises
        /// edition, update number, update date and issue date. For example, "EDTN=4;UPDN=2" on a
        /// cell with edition 3 and update 5 gives edition 4 and keeps update 5. The comment must
        /// not be null, because the split happens outside the try.
        /// </summary>
        private void UpdateRecord(CatalogMapping mapping)
        {
            string comment = mapping.CatalogRecord.Comment;
            var parts = comment.Split(",;".ToCharArray());

            foreach (var part in parts)
            {
                try
                {
                    if (!string.IsNullOrEmpty(part))
                    {
                        // A part without '=' makes vals[1] throw; the catch logs the whole comment
                        // and moves on to the next part.
                        var vals = part.Split("=".ToCharArray());
                        int it;
                        DateTime dt;

                        if (string.Equals("EDTN", vals[0], StringComparison.OrdinalIgnoreCase) && int.TryParse(vals[1], out it))
                        {
                            // A null edition compares false here, so a missing value is never
                            // filled from the comment.
                            if (mapping.ENC.Edition < it)
                                mapping.ENC.Edition = it;
                        }

                        if (string.Equals("UPDN", vals[0], StringComparison.OrdinalIgnoreCase) && int.TryParse(vals[1], out it))
                        {
                            if (mapping.ENC.LastUpdateNumber < it)
                                mapping.ENC.LastUpdateNumber = Convert.ToInt32(vals[1]);
                        }

                        // Dates must be exactly eight digits in yyyyMMdd form; any other format
                        // leaves the field unchanged.
                        if (string.Equals("UADT", vals[0], StringComparison.OrdinalIgnoreCase) && DateTime.TryParseExact(vals[1],
                            "yyyyMMdd", null, DateTimeStyles.None, out dt))
                        {
                            if (mapping.ENC.LastUpdateDate < dt)
                            {
                                mapping.ENC.LastUpdateDate = dt;
                            }
                        }

                        if (string.Equals("ISDT", vals[0], StringComparison.OrdinalIgnoreCase) && DateTime.TryParseExact(vals[1],
                            "yyyyMMdd", null, DateTimeStyles.None, out dt))
                        {
                            if (mapping.ENC.IssueDate < dt)
                            {
                                mapping.ENC.IssueDate = dt;
                            }
                        }

                    }
                }
                catch
                {
                    new ExceptionHandler(
                        new Exception(string.Format("Failed to parse catalog record comment {0}", comment)));
                }
            }
        }

        #endregion DatabaseBind
    }
}
