/*
 * Keeps the ENC catalogue of one data folder in memory and mirrors it to a SQLite file. The
 * constructor creates the tables and seeds a row for every product type, then Load reads every
 * table into lists and links file references, permits and access logs to their cells. Most add and
 * delete calls only change those lists and queue DELETE statements; SaveChanges later runs the
 * queued deletes and rewrites every record in one transaction. UpdateImportHistory,
 * UpdateReferenceDate and LogENCAccess instead write their own rows at once through Write.
 * Refresh, RunSQL and the constructor all call Load, which discards unsaved changes and queued
 * deletes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

using Drasavo.Data.General;
using Drasavo.Data.S57;
using Drasavo.IO.Spatial;
using Microsoft.Data.Sqlite;

namespace Drasavo.Data.ENC.SQLDB
{
    /// <summary>
    /// The ENC catalogue in SQLite (&lt;DatabaseFolder&gt;/enc.db). The records are read into
    /// memory by Refresh; Add/Update calls change them there and SaveChanges writes them back in
    /// one transaction. The schema (SQLiteSchema) is created when the tables are missing.
    /// </summary>
    public class SQLiteDBManager : AbstractSQLDBManager
    {
        #region Class Fields
        /// <summary>
        /// Built once with pooling off, so each Open creates a new connection to the file and
        /// disposing it closes the file again.
        /// </summary>
        readonly string connectionString;
        /// <summary>
        /// The lists below are replaced, not cleared, by Load, so a queryable returned earlier by a
        /// Get method keeps enumerating the old list.
        /// </summary>
        List<ProductType> products = new List<ProductType>();
        List<ENC> encs = new List<ENC>();
        List<ENCFileReference> fileReferences = new List<ENCFileReference>();
        List<PermitRow> permits = new List<PermitRow>();
        List<ImportHistory> imports = new List<ImportHistory>();
        List<ENCAccessLog> accessLogs = new List<ENCAccessLog>();
        /// <summary>
        /// Maps a cell name to its ID in the SENC table; lookups ignore case, so two names
        /// differing only in case share one entry.
        /// </summary>
        Dictionary<string, long> sencIndex = new Dictionary<string, long>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Parallel to pendingDeleteParameters: entry i of one list is run with entry i of the
        /// other, so QueueDelete is the only place that adds to them.
        /// </summary>
        readonly List<string> pendingDeletes = new List<string>();
        readonly List<SqliteParameter[]> pendingDeleteParameters = new List<SqliteParameter[]>();

        /// <summary>
        /// A permit and its product, the row of the ENCPermit table.
        /// </summary>
        class PermitRow
        {
            /// <summary>
            /// The permit object handed out by GetEncPermits and linked to its cell.
            /// </summary>
            public ENCPermit Permit;
            /// <summary>
            /// Zero when the permit was added without a product; Delete(IENCProduct) removes rows
            /// by this value.
            /// </summary>
            public long ProductTypeID;
        }
        #endregion

        #region Constructors
        public SQLiteDBManager(IFolderLookup volumeLoader) : base(volumeLoader)
        {
            // Does nothing when the folder already exists; the folder must be there before SQLite
            // can create the file in it.
            Directory.CreateDirectory(volumeLoader.DatabaseFolder);
            DatabasePath = Path.Combine(volumeLoader.DatabaseFolder, "enc.db");
            connectionString = new SqliteConnectionStringBuilder() { DataSource = DatabasePath, Pooling = false }.ToString();
            // The schema must exist before Load queries the tables.
            CreateSchema();
            Load();
        }
        #endregion

        #region Class Properties
        public string DatabasePath { get; private set; }
        #endregion

        #region Store
        public override IQueryable<IImportHistory> GetImports() => imports.Cast<IImportHistory>().AsQueryable();
        public override IQueryable<IENCProduct> GetProductTypes() => products.Cast<IENCProduct>().AsQueryable();
        public override IQueryable<IENCPermit> GetEncPermits() => permits.Select(p => (IENCPermit)p.Permit).AsQueryable();
        public override IQueryable<IS57ENC> GetEncs() => encs.Cast<IS57ENC>().AsQueryable();
        public override IQueryable<IENCFileReference> GetEncFileReferences() => fileReferences.Cast<IENCFileReference>().AsQueryable();
        public override IQueryable<IENCAccessLog> GetEncAccessLogs() => accessLogs.Cast<IENCAccessLog>().AsQueryable();

        /// <summary>
        /// Filters the cells in memory on HasPermit, so the result reflects unsaved changes as
        /// well.
        /// </summary>
        public override List<IS57ENC> GetPermittedENC()
        {
            return encs.Where(e => e.HasPermit).Cast<IS57ENC>().ToList();
        }

        /// <summary>
        /// A null name is looked up as the empty string; -1 means the cell has no SENC entry.
        /// </summary>
        public override long LookUpSencIndex(string cellName)
        {
            long id;
            return sencIndex.TryGetValue(cellName ?? string.Empty, out id) ? id : -1;
        }

        /// <summary>
        /// Product rows carry the enum value as their ID, so this finds the row seeded by
        /// CreateSchema; null if that row is missing.
        /// </summary>
        public override IENCProduct GetENCProduct(ProductTypeEnum productType)
        {
            return products.FirstOrDefault(p => p.ID == (long)productType);
        }

        public override void Refresh()
        {
            Load();
            NotifyRefresh();
        }
        #endregion

        #region Adding and changing records
        /// <summary>
        /// A record whose ID is zero, negative or already used gets the next free one: with IDs 1,
        /// 2 and 5 in memory, a new record with ID 2 becomes 6.
        /// </summary>
        public override void Add(IS57ENC enc)
        {
            var record = (ENC)enc;
            if (record.ID <= 0 || encs.Any(e => e.ID == record.ID))
            {
                record.ID = NextID(encs.Select(e => e.ID));
            }
            record.IsNewRecord = true;
            // Lets the record resolve cell names through this manager's SENC index.
            record.LookUpSencIndex = LookUpSencIndex;
            encs.Add(record);
        }

        public override void AddProduct(Product product, IENCProduct pt)
        {
            // Cells are matched on the first eight characters of the product's cell name, so a
            // shorter name throws.
            var enc = (ENC)GetENC(product.CellName.Substring(0, 8), pt);
            if (enc == null)
            {
                // ID 0 makes Add assign the next free ID.
                enc = new ENC(product, SENCFolder, VolumeLoader.GetProductFolder((ProductTypeEnum)pt.ID), pt);
                enc.ID = 0;
                Add(enc);
            }
            else
            {
                // An existing cell keeps its ID and links and takes the product's edition, dates,
                // extent and flags.
                enc.Edition = product.BaseCellEdition;
                enc.IssueDate = product.BaseCellIssueDate;
                enc.LastUpdateDate = product.LatestUpdateIssueDate;
                enc.LastUpdateNumber = product.LatestUpdateNumber;
                enc.TopLeft = product.TopLeft;
                enc.BottomRight = product.BottomRight;
                enc.BaseCellLocation = product.BaseCellLocation;
                enc.BaseCellUpdateNumber = product.BaseCellUpdateNumber;
                enc.PreviousEditionLatestUpdateNuber = product.PreviousEditionLatestUpdateNuber;
                enc.IsCompressed = product.IsCompressed;
                enc.IsEncrypted = product.IsEncrypted;
                enc.FileSize = product.FileSizeKb;
            }
        }

        /// <summary>
        /// A new cell from a base cell entry of a catalogue; the EDTN, UPDN, UADT and ISDT values
        /// of its comment ("EDTN=2,UPDN=0,...") fill the edition and dates.
        /// </summary>
        public override IS57ENC AddedENCFromCatalogueRecord(CatalogRecord insertRecord, IENCProduct productType)
        {
            // Product folder comes from the product type's enum value.
            var enc = new ENC(SENCFolder, VolumeLoader.GetProductFolder((ProductTypeEnum)productType.ID), productType);
            enc.ID = 0;
            enc.CellName = insertRecord.CellName;
            enc.BaseCellFileReference = insertRecord.FilePath;
            enc.CompiledToSENC = 0;
            int usage;
            // The third character of the cell name, when it is a digit, is the usage band: a name
            // whose third character is 5 gives band 5; otherwise the band is left unset.
            if (enc.CellName.Length > 2 && int.TryParse(enc.CellName.Substring(2, 1), out usage))
            {
                enc.UsageBand = usage;
            }
            // Each corner is set only when both of its coordinates are present; the top left is
            // (west longitude, north latitude).
            if (insertRecord.Wlon.HasValue && insertRecord.Nlat.HasValue)
            {
                enc.TopLeft = new GPoint(insertRecord.Wlon.Value, insertRecord.Nlat.Value);
            }
            if (insertRecord.Elon.HasValue && insertRecord.Slat.HasValue)
            {
                enc.BottomRight = new GPoint(insertRecord.Elon.Value, insertRecord.Slat.Value);
            }
            // For "EDTN=2,UPDN=0" the edition and on-board edition become 2, and the last and base
            // cell update numbers become 0; keys not listed here and values that do not parse are
            // ignored.
            foreach (var pair in CommentValues(insertRecord.Comment))
            {
                int number;
                DateTime date;
                switch (pair.Key)
                {
                    case "EDTN":
                        if (int.TryParse(pair.Value, out number)) enc.Edition = enc.OnBoardEdition = number;
                        break;
                    case "UPDN":
                        if (int.TryParse(pair.Value, out number)) enc.LastUpdateNumber = enc.BaseCellUpdateNumber = number;
                        break;
                    case "ISDT":
                        if (TryParseDate(pair.Value, out date)) enc.IssueDate = enc.OnBoardIssueDate = date;
                        break;
                    case "UADT":
                        if (TryParseDate(pair.Value, out date)) enc.LastUpdateDate = date;
                        break;
                }
            }
            // FileName is set after Add has given the record its ID.
            Add(enc);
            enc.FileName = GetBaseCellPath(enc);
            return enc;
        }

        public override IENCFileReference AddEncFileReferenceFromCatalogueRecord(CatalogRecord record, IS57ENC ienc)
        {
            // The product overload creates the row and adds it to the list; this one ties it to
            // the cell both ways.
            var reference = (ENCFileReference)AddEncFileReferenceFromCatalogueRecord(record, ienc.Product);
            reference.ENC = ienc;
            reference.ENCID = ienc.ID;
            reference.DataServer = ienc.DataServer;
            ienc.Add(reference);
            return reference;
        }

        public override IENCFileReference AddEncFileReferenceFromCatalogueRecord(CatalogRecord record, IENCProduct productType)
        {
            // IDs come from the file references in memory, so unsaved references are counted too.
            var reference = new ENCFileReference()
            {
                ID = NextID(fileReferences.Select(r => r.ID)),
                ProductType = productType,
                CellName = record.CellName,
                FileName = record.FileName,
                FilePath = record.FilePath,
                Volume = record.Volume,
                Comment = record.Comment,
                CRC = record.CRC,
                NLat = (float?)record.Nlat,
                SLat = (float?)record.Slat,
                WLong = (float?)record.Wlon,
                ELong = (float?)record.Elon
            };
            fileReferences.Add(reference);
            return reference;
        }

        public override void RemoveFileReferences(IS57ENC enc, IEnumerable<IENCFileReference> references)
        {
            // A copy is iterated, so removing from the cell's own list, which may be the sequence
            // passed in, does not disturb the loop.
            foreach (var reference in references.ToList())
            {
                fileReferences.Remove(reference as ENCFileReference);
                var record = enc as ENC;
                record?.fileReferences?.Remove(reference);
                // The row is deleted by ID at the next SaveChanges; until then only the lists in
                // memory change.
                QueueDelete("DELETE FROM ENCFileReference WHERE ID = @id", new SqliteParameter("@id", reference.ID));
            }
        }

        public override IENCPermit AddPermit(Drasavo.Data.ENC.ENCPermit encPermit, IENCProduct pt)
        {
            // One permit per cell name, compared without case: adding a permit for a cell that has
            // one replaces it.
            var existing = permits.FirstOrDefault(p => string.Equals(p.Permit.CellName, encPermit.Cell, StringComparison.OrdinalIgnoreCase));
            if (existing != null)
            {
                permits.Remove(existing);
            }
            var permit = new ENCPermit(encPermit) { DataServer = encPermit.DataServer };
            // A null product is stored as product type 0.
            permits.Add(new PermitRow() { Permit = permit, ProductTypeID = pt != null ? pt.ID : 0 });
            // Sets the cross links only if a cell with the same name is in memory.
            Link(permit);
            return permit;
        }

        /// <summary>
        /// Changes only the object in memory; the permit row is written by the next SaveChanges.
        /// </summary>
        public override void UpdatePermitDetails(IENCPermit isqlPermit, Drasavo.Data.ENC.ENCPermit permit)
        {
            isqlPermit.PermitString = permit.PermitEntry;
            isqlPermit.DataServer = permit.DataServer;
        }

        public override void Deactivate(IENCPermit sqlPermit)
        {
            // Matched by reference, so only the exact permit object is removed.
            permits.RemoveAll(p => p.Permit == sqlPermit);
            var enc = encs.FirstOrDefault(e => e.Permit == sqlPermit);
            if (enc != null)
            {
                enc.Permit = null;
            }
            // The stored row is found by cell name; a null name is queued as the empty string and
            // matches no named row.
            QueueDelete("DELETE FROM ENCPermit WHERE CellName = @cell", new SqliteParameter("@cell", sqlPermit.CellName ?? string.Empty));
        }

        public override void UpdateImportHistory(string reference, IENCProduct pt, DateTime dateTime, string comments = null)
        {
            // Reuses the import returned by GetLatestImport for the reference and product, or
            // creates one with the next free ID.
            var history = (ImportHistory)GetLatestImport(reference, pt);
            if (history == null)
            {
                history = new ImportHistory() { ID = NextID(imports.Select(i => i.ID)), FileReference = reference, ProductType = pt };
                imports.Add(history);
            }
            history.IssueDate = dateTime;
            history.LastUpdate = TimeStamp;
            history.Comment = comments;
            // Written at once in its own transaction rather than waiting for SaveChanges.
            Write((connection, transaction) => SaveImportHistory(connection, transaction, history));
        }

        public override void Delete(IImportHistory historyItem)
        {
            imports.Remove(historyItem as ImportHistory);
            QueueDelete("DELETE FROM ImportHistory WHERE ID = @id", new SqliteParameter("@id", historyItem.ID));
        }

        /// <summary>
        /// Returns the number of cells in memory that belong to the product, not the number of
        /// database rows the UPDATE changed.
        /// </summary>
        public override int UpdateReferenceDate(IENCProduct pt, DateTime dateTime)
        {
            var product = products.FirstOrDefault(p => p.ID == pt.ID);
            if (product != null)
            {
                product.ReferenceDate = dateTime;
            }
            int count = 0;
            foreach (var enc in encs.Where(e => e.Product != null && e.Product.ID == pt.ID))
            {
                enc.ReferenceDate = dateTime;
                count++;
            }
            // Both tables are updated now, so the new date is stored even if SaveChanges is not
            // called.
            Write((connection, transaction) =>
            {
                Execute(connection, transaction, "UPDATE ProductType SET ReferenceDate = @date WHERE ID = @id", P("@date", dateTime), P("@id", pt.ID));
                Execute(connection, transaction, "UPDATE ENC SET ReferenceDate = @date WHERE ProductTypeID = @id", P("@date", dateTime), P("@id", pt.ID));
            });
            return count;
        }

        public override void LogENCAccess(IS57ENC enc, ENCAccessType accessType)
        {
            // One log per cell and access type: repeated accesses raise its count instead of
            // adding rows.
            var log = accessLogs.FirstOrDefault(a => a.ENCID == (int)enc.ID && a.AccessType == (int)accessType);
            if (log == null)
            {
                // The cell's long ID is stored as an int.
                log = new ENCAccessLog() { ID = NextID(accessLogs.Select(a => a.ID)), ENCID = (int)enc.ID, ENC = enc, AccessType = (int)accessType };
                accessLogs.Add(log);
            }
            log.AccessCount++;
            log.AccessDate = TimeStamp;
            log.LastUpdate = TimeStamp;
            // Only this log row is written, at once.
            Write((connection, transaction) => SaveAccessLog(connection, transaction, log));
        }

        public override void Delete(IS57ENC enc, bool forceSave = false)
        {
            // Drops the cell's file references before the cell itself.
            RemoveFileReferences(enc);
            encs.Remove(enc as ENC);
            // The SENC entry is removed by name as well as queued for deletion by ID, so
            // SaveChanges does not write the entry back.
            sencIndex.Remove(enc.CellName ?? string.Empty);
            QueueDelete("DELETE FROM ENC WHERE ID = @id", new SqliteParameter("@id", enc.ID));
            QueueDelete("DELETE FROM SENC WHERE ID = @id", new SqliteParameter("@id", enc.ID));
            // Without forceSave the rows stay in the database until the next SaveChanges, and a
            // Refresh before then brings the cell back.
            if (forceSave)
            {
                SaveChanges();
            }
        }

        public override void Delete(IENCProduct pt)
        {
            // A copy is iterated because each Delete removes the cell from the list.
            foreach (var enc in encs.Where(e => e.Product != null && e.Product.ID == pt.ID).ToList())
            {
                Delete(enc);
            }
            imports.RemoveAll(i => i.ProductType != null && i.ProductType.ID == pt.ID);
            // Permits and imports of the product are dropped from memory here and their rows
            // queued below.
            permits.RemoveAll(p => p.ProductTypeID == pt.ID);
            QueueDelete("DELETE FROM ImportHistory WHERE ProductTypeID = @pt", new SqliteParameter("@pt", pt.ID));
            QueueDelete("DELETE FROM ENCPermit WHERE ProductTypeID = @pt", new SqliteParameter("@pt", pt.ID));
        }

        /// <summary>
        /// A manual update file of a cell becomes one of its file references.
        /// </summary>
        public override void AddUpdate(S57Cell cell, string filePath, string volume)
        {
            // The reference takes the next free ID and the cell's product, and is linked to the
            // cell by ID and object.
            var reference = new ENCFileReference()
            {
                ID = NextID(fileReferences.Select(r => r.ID)),
                ProductType = cell.ENC.Product,
                ENC = cell.ENC,
                ENCID = cell.ENC.ID,
                CellName = cell.Name,
                FileName = Path.GetFileName(filePath),
                FilePath = filePath,
                Volume = volume
            };
            fileReferences.Add(reference);
            // UpdateBuilder.SaveUpdates clears the cell's references before adding its updates:
            // the stored ones (base cell and automatic updates) are linked to it again.
            foreach (var stored in GetAllENCReferences(cell.ENC.Product, cell.ENC))
            {
                cell.ENC.Add(stored);
            }
        }

        /// <summary>
        /// A base cell from a catalogue record: the given usage band and file path replace those
        /// derived from the name and the catalogue.
        /// </summary>
        public override void AddBaseCell(ProductTypeEnum type, CatalogRecord baseRecord, string filePath, UsageBand usage)
        {
            var enc = (ENC)AddedENCFromCatalogueRecord(baseRecord, GetENCProduct(type));
            enc.UsageBand = (int)usage;
            enc.FileName = filePath;
            // The reference's path is set to the same file path as the cell.
            AddEncFileReferenceFromCatalogueRecord(baseRecord, enc).FilePath = filePath;
        }

        public override void UpdateSENCIndex(IS57ENC enc)
        {
            // Adds or overwrites the entry; a null CellName throws, as Dictionary keys cannot be
            // null.
            sencIndex[enc.CellName] = enc.ID;
        }

        /// <summary>
        /// A NOAA catalogue cell (name, lname, edtn, updn, isdt, uadt).
        /// </summary>
        public override IS57ENC InsertNOAACatRecord(XElement cellElement)
        {
            // The cell is created under the NOAA folder and filled from the element before Add.
            return InsertCatalogueCell(VolumeLoader.NOAAFolder, ProductTypeEnum.NOAA, (string)cellElement.Element("name"),
                enc => UpdateNOAACatRecord(enc, cellElement));
        }

        public override void UpdateNOAACatRecord(IS57ENC enc, XElement cellElement)
        {
            UpdateFromCatalogueElement(enc, cellElement, "lname", "edtn", "updn", "isdt", "uadt");
        }

        /// <summary>
        /// A PRIMAR catalogue cell (dsnm, edtn, updn, isdt, uadt).
        /// </summary>
        public override IS57ENC InsertPRIMARCatRecord(XElement cell)
        {
            // The cell is created under the PRIMAR folder and filled from the element before Add.
            return InsertCatalogueCell(VolumeLoader.PRIMARFolder, ProductTypeEnum.PRIMAR, (string)cell.Element("dsnm"),
                enc => UpdatePRIMARCatRecord(enc, cell));
        }

        public override void UpdatePRIMARCatRecord(IS57ENC enc, XElement cellElement)
        {
            // The title comes from the title element.
            UpdateFromCatalogueElement(enc, cellElement, "title", "edtn", "updn", "isdt", "uadt");
        }

        /// <summary>
        /// A new cell of a catalogue product, filled by its catalogue's update before it is added.
        /// </summary>
        IS57ENC InsertCatalogueCell(string productFolder, ProductTypeEnum productType, string cellName, Action<IS57ENC> update)
        {
            var enc = new ENC(SENCFolder, productFolder, GetENCProduct(productType));
            enc.ID = 0;
            enc.CompiledToSENC = 0;
            enc.CellName = cellName;
            // The update runs before Add, so the record enters the list already filled.
            update(enc);
            Add(enc);
            return enc;
        }

        void UpdateFromCatalogueElement(IS57ENC enc, XElement element, string title, string edition, string update, string issue, string updateDate)
        {
            int number;
            DateTime date;
            // Missing elements cast to null strings, fail to parse and leave the values unchanged.
            if (element.Element(title) != null) enc.Title = (string)element.Element(title);
            if (int.TryParse((string)element.Element(edition), out number)) enc.Edition = number;
            if (int.TryParse((string)element.Element(update), out number)) enc.LastUpdateNumber = number;
            if (TryParseDate((string)element.Element(issue), out date)) enc.IssueDate = date;
            if (TryParseDate((string)element.Element(updateDate), out date)) enc.LastUpdateDate = date;
            int usage;
            // Same rule as for catalogue records: a digit in the third character of the name
            // becomes the usage band.
            if (enc.CellName != null && enc.CellName.Length > 2 && int.TryParse(enc.CellName.Substring(2, 1), out usage))
            {
                enc.UsageBand = usage;
            }
        }
        #endregion

        #region SQL
        /// <summary>
        /// Runs a statement on the database; the number of rows it changed, -1 on failure. The
        /// records in memory are saved first and read again afterwards, so they show its effect.
        /// </summary>
        public override int RunSQL(string sql)
        {
            // Stays -1 when the statement throws.
            int result = -1;
            // Pending changes are written first so the statement runs against the current records.
            SaveChanges();
            try
            {
                using (var connection = Open())
                using (var command = new SqliteCommand(sql, connection))
                {
                    result = command.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                // The exception is handed to ExceptionHandler and not rethrown; the lists are
                // still reloaded below.
                new ExceptionHandler(ex, sql);
            }
            // Reloading discards anything the statement made stale and also clears the queued
            // deletes.
            Load();
            return result;
        }

        /// <summary>
        /// Writes every record and the queued deletes in one transaction.
        /// </summary>
        public override void SaveChanges()
        {
            try
            {
                using (var connection = Open())
                using (var transaction = connection.BeginTransaction())
                {
                    // Queued deletes run first, so a record deleted and added again with the same
                    // ID is written back by the inserts below.
                    for (int i = 0; i < pendingDeletes.Count; i++)
                    {
                        Execute(connection, transaction, pendingDeletes[i], pendingDeleteParameters[i]);
                    }
                    // Only the reference date of each product is written; names are not changed.
                    foreach (var product in products)
                    {
                        Execute(connection, transaction, "UPDATE ProductType SET ReferenceDate = @date WHERE ID = @id",
                            P("@date", product.ReferenceDate), P("@id", product.ID));
                    }
                    foreach (var enc in encs)
                    {
                        // Each cell is rewritten with INSERT OR REPLACE, whether or not it
                        // changed.
                        SaveENC(connection, transaction, enc);
                    }
                    foreach (var reference in fileReferences)
                    {
                        SaveFileReference(connection, transaction, reference);
                    }
                    foreach (var row in permits)
                    {
                        // The permit's LastUpdate is set to TimeStamp at each save.
                        Execute(connection, transaction,
                            "INSERT OR REPLACE INTO ENCPermit (CellName, PermitString, ExpiryDate, DataServer, LastUpdate, ProductTypeID) VALUES (@cell, @permit, @expiry, @server, @update, @pt)",
                            P("@cell", row.Permit.CellName), P("@permit", row.Permit.PermitString), P("@expiry", row.Permit.ExpiryDate),
                            P("@server", row.Permit.DataServer), P("@update", TimeStamp), P("@pt", row.ProductTypeID));
                    }
                    foreach (var history in imports)
                    {
                        SaveImportHistory(connection, transaction, history);
                    }
                    foreach (var log in accessLogs)
                    {
                        SaveAccessLog(connection, transaction, log);
                    }
                    // Rewrites the whole SENC index from memory.
                    foreach (var entry in sencIndex)
                    {
                        Execute(connection, transaction, "INSERT OR REPLACE INTO SENC (CellName, ID) VALUES (@cell, @id)",
                            P("@cell", entry.Key), P("@id", entry.Value));
                    }
                    // If any statement throws, the transaction is disposed uncommitted and rolled
                    // back, and the queues and change flags below stay as they were, so a later
                    // SaveChanges tries again.
                    transaction.Commit();
                }
                // Cleared only after the commit, so a failed save keeps the deletes queued.
                pendingDeletes.Clear();
                pendingDeleteParameters.Clear();
                foreach (var enc in encs)
                {
                    // After a commit every cell counts as stored and unchanged.
                    enc.IsNewRecord = false;
                    enc.AcceptChanges();
                }
                foreach (var reference in fileReferences)
                {
                    reference.AcceptChanges();
                }
            }
            catch (Exception ex)
            {
                // The exception is not rethrown; callers continue as if the save returned.
                new ExceptionHandler(ex, "Saving the ENC database");
            }
        }

        /// <summary>
        /// Column order shared by SaveENC, the SELECT in Load and ReadENC's indexes; a column added
        /// here needs its value at the same place in SaveENC and a read at the same index in
        /// ReadENC.
        /// </summary>
        static readonly string[] encColumns =
        {
            "ID", "ProductTypeID", "CellName", "DataServer", "BaseCellFileReference", "Edition", "IssueDate",
            "OnBoardEdition", "OnBoardIssueDate", "LastUpdateDate", "LastUpdateNumber", "Title", "UsageBand",
            "NLat", "SLat", "ELong", "WLong", "Geom", "CompiledToSENC", "LastUpdateNumberApplied", "FileSize",
            "FileName", "S63Status", "S63Code", "ProducerCode", "ServiceLevel", "IsCompressed", "IsEncrypted",
            "BaseCellUpdateNumber", "PreviousEditionLatestUpdateNuber", "BaseCellLocation",
            "CancelledCellReplacements", "IssuingAuthority", "ReferenceDate"
        };

        void SaveENC(SqliteConnection connection, SqliteTransaction transaction, ENC enc)
        {
            // Must list values in exactly the order of encColumns, since the parameters are paired
            // by index.
            object[] values =
            {
                enc.ID, enc.Product?.ID, enc.CellName, enc.DataServer, enc.BaseCellFileReference, enc.Edition, enc.IssueDate,
                enc.OnBoardEdition, enc.OnBoardIssueDate, enc.LastUpdateDate, enc.LastUpdateNumber, enc.Title, enc.UsageBand,
                enc.NLat, enc.SLat, enc.ELong, enc.WLong, enc.Geom, enc.CompiledToSENC, enc.LastUpdateNumberApplied, enc.FileSize,
                enc.FileName, enc.S63Status, enc.S63Code, enc.ProducerCode, enc.ServiceLevel, enc.IsCompressed, enc.IsEncrypted,
                enc.BaseCellUpdateNumber, enc.PreviousEditionLatestUpdateNuber, enc.BaseCellLocation,
                enc.CancelledCellReplacements, enc.IssuingAuthority, enc.ReferenceDate
            };
            // Builds "INSERT OR REPLACE INTO ENC (ID, ProductTypeID, ...) VALUES (@ID,
            // @ProductTypeID, ...)" from the column list.
            string sql = string.Format("INSERT OR REPLACE INTO ENC ({0}) VALUES ({1})",
                string.Join(", ", encColumns), string.Join(", ", encColumns.Select(c => "@" + c)));
            Execute(connection, transaction, sql, encColumns.Select((c, i) => P("@" + c, values[i])).ToArray());
        }

        static void SaveImportHistory(SqliteConnection connection, SqliteTransaction transaction, ImportHistory history)
        {
            // A null product is written as NULL.
            Execute(connection, transaction,
                "INSERT OR REPLACE INTO ImportHistory (ID, ProductTypeID, IssueDate, LastUpdate, FileReference, Comment) VALUES (@id, @pt, @issue, @update, @ref, @comment)",
                P("@id", history.ID), P("@pt", history.ProductType?.ID), P("@issue", history.IssueDate),
                P("@update", history.LastUpdate), P("@ref", history.FileReference), P("@comment", history.Comment));
        }

        static void SaveAccessLog(SqliteConnection connection, SqliteTransaction transaction, ENCAccessLog log)
        {
            Execute(connection, transaction,
                "INSERT OR REPLACE INTO ENCAccessLog (ID, ENCID, AccessCount, AccessType, AccessDate, LastUpdate) VALUES (@id, @enc, @count, @type, @date, @update)",
                P("@id", log.ID), P("@enc", log.ENCID), P("@count", log.AccessCount), P("@type", log.AccessType),
                P("@date", log.AccessDate), P("@update", log.LastUpdate));
        }

        /// <summary>
        /// Writes the rows of a single change at once (import history, access log, reference
        /// dates), which callers do not follow with SaveChanges.
        /// </summary>
        void Write(Action<SqliteConnection, SqliteTransaction> write)
        {
            try
            {
                using (var connection = Open())
                using (var transaction = connection.BeginTransaction())
                {
                    // All rows written by the action are committed together, or none if it throws.
                    write(connection, transaction);
                    transaction.Commit();
                }
            }
            catch (Exception ex)
            {
                // Failures are handed to ExceptionHandler and not rethrown; the change stays in
                // memory and is written again by the next SaveChanges.
                new ExceptionHandler(ex, "Writing to the ENC database");
            }
        }

        void SaveFileReference(SqliteConnection connection, SqliteTransaction transaction, ENCFileReference r)
        {
            Execute(connection, transaction,
                "INSERT OR REPLACE INTO ENCFileReference (ID, ENCID, ProductTypeID, DataServer, CellName, Volume, FileName, FilePath, NLat, ELong, SLat, WLong, Comment, CompiledToSENC, CRC, FileSize, S63Code) " +
                "VALUES (@id, @enc, @pt, @server, @cell, @volume, @file, @path, @n, @e, @s, @w, @comment, @compiled, @crc, @size, @code)",
                P("@id", r.ID), P("@enc", r.ENC != null ? r.ENC.ID : r.ENCID), P("@pt", r.ProductType?.ID), P("@server", r.DataServer),
                P("@cell", r.CellName), P("@volume", r.Volume), P("@file", r.FileName), P("@path", r.FilePath),
                P("@n", r.NLat), P("@e", r.ELong), P("@s", r.SLat), P("@w", r.WLong), P("@comment", r.Comment),
                P("@compiled", r.CompiledToSENC), P("@crc", r.CRC), P("@size", r.FileSize), P("@code", r.S63Code));
        }
        #endregion

        #region Loading
        /// <summary>
        /// Reads every table into memory and links permits and file references to their cells.
        /// </summary>
        void Load()
        {
            // New lists replace the old ones, so unsaved records and queued deletes are dropped.
            products = new List<ProductType>();
            encs = new List<ENC>();
            fileReferences = new List<ENCFileReference>();
            permits = new List<PermitRow>();
            imports = new List<ImportHistory>();
            accessLogs = new List<ENCAccessLog>();
            sencIndex = new Dictionary<string, long>(StringComparer.OrdinalIgnoreCase);
            pendingDeletes.Clear();
            pendingDeleteParameters.Clear();
            // If a read throws, the lists keep the rows read so far and linking below still runs
            // on them.
            try
            {
                using (var connection = Open())
                {
                    Read(connection, "SELECT ID, Name, ReferenceDate FROM ProductType ORDER BY ID", r =>
                        products.Add(new ProductType((int)r.GetInt64(0), r.GetString(1)) { ReferenceDate = Date(r, 2) ?? new DateTime() }));

                    Read(connection, "SELECT " + string.Join(", ", encColumns) + " FROM ENC", r => encs.Add(ReadENC(r)));

                    Read(connection, "SELECT ID, ENCID, ProductTypeID, DataServer, CellName, Volume, FileName, FilePath, NLat, ELong, SLat, WLong, Comment, CompiledToSENC, CRC, FileSize, S63Code FROM ENCFileReference", r =>
                    {
                        var reference = new ENCFileReference()
                        {
                            ID = r.GetInt64(0), ENCID = Long(r, 1), ProductType = Product(Long(r, 2)), DataServer = Text(r, 3),
                            CellName = Text(r, 4), Volume = Text(r, 5), FileName = Text(r, 6), FilePath = Text(r, 7),
                            NLat = Float(r, 8), ELong = Float(r, 9), SLat = Float(r, 10), WLong = Float(r, 11), Comment = Text(r, 12),
                            CompiledToSENC = Int(r, 13), CRC = Text(r, 14), FileSize = Long(r, 15), S63Code = Int(r, 16)
                        };
                        // Marks the freshly read reference as unchanged.
                        reference.AcceptChanges();
                        fileReferences.Add(reference);
                    });

                    Read(connection, "SELECT CellName, PermitString, DataServer, ProductTypeID FROM ENCPermit", r =>
                    {
                        // The permit is rebuilt from its stored permit string; ExpiryDate and the
                        // CellName column are not read back.
                        var permit = new ENCPermit(new Drasavo.Data.ENC.ENCPermit(Text(r, 1))) { DataServer = Text(r, 2) };
                        permits.Add(new PermitRow() { Permit = permit, ProductTypeID = Long(r, 3) ?? 0 });
                    });

                    Read(connection, "SELECT ID, ProductTypeID, IssueDate, LastUpdate, FileReference, Comment FROM ImportHistory", r =>
                        imports.Add(new ImportHistory()
                        {
                            ID = r.GetInt64(0), ProductType = Product(Long(r, 1)), IssueDate = Date(r, 2),
                            LastUpdate = Date(r, 3) ?? new DateTime(), FileReference = Text(r, 4) ?? string.Empty, Comment = Text(r, 5)
                        }));

                    Read(connection, "SELECT ID, ENCID, AccessCount, AccessType, AccessDate, LastUpdate FROM ENCAccessLog", r =>
                        accessLogs.Add(new ENCAccessLog()
                        {
                            ID = r.GetInt64(0), ENCID = Int(r, 1) ?? 0, AccessCount = Int(r, 2) ?? 0, AccessType = Int(r, 3) ?? 0,
                            AccessDate = Date(r, 4) ?? new DateTime(), LastUpdate = Date(r, 5) ?? new DateTime()
                        }));

                    // Later rows with the same name, ignoring case, overwrite earlier ones.
                    Read(connection, "SELECT CellName, ID FROM SENC", r => sencIndex[r.GetString(0)] = r.GetInt64(1));
                }
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex, "Loading the ENC database");
            }

            foreach (var reference in fileReferences)
            {
                // References without an ENCID, or whose cell is gone, stay unlinked but remain in
                // the list.
                var enc = encs.FirstOrDefault(e => reference.ENCID.HasValue && e.ID == reference.ENCID.Value);
                if (enc != null)
                {
                    enc.Add(reference);
                }
            }
            foreach (var row in permits)
            {
                // Permits without a matching cell name stay unlinked.
                Link(row.Permit);
            }
            foreach (var log in accessLogs)
            {
                // Null when the log's cell is no longer in memory.
                log.ENC = encs.FirstOrDefault(e => e.ID == log.ENCID);
            }
        }

        ENC ReadENC(SqliteDataReader r)
        {
            // Reads by index in the order of encColumns; every record read gets
            // VolumeLoader.RootFolder as its folder.
            var enc = new ENC(SENCFolder, VolumeLoader.RootFolder, Product(Long(r, 1)));
            enc.ID = r.GetInt64(0);
            enc.CellName = Text(r, 2);
            enc.DataServer = Text(r, 3);
            enc.BaseCellFileReference = Text(r, 4);
            enc.Edition = Int(r, 5);
            enc.IssueDate = Date(r, 6);
            enc.OnBoardEdition = Int(r, 7);
            enc.OnBoardIssueDate = Date(r, 8);
            enc.LastUpdateDate = Date(r, 9);
            enc.LastUpdateNumber = Int(r, 10);
            enc.Title = Text(r, 11);
            enc.UsageBand = Int(r, 12);
            enc.NLat = Float(r, 13);
            enc.SLat = Float(r, 14);
            enc.ELong = Float(r, 15);
            enc.WLong = Float(r, 16);
            // The geometry column is read as raw bytes, or null.
            enc.Geom = r.IsDBNull(17) ? null : (byte[])r.GetValue(17);
            enc.CompiledToSENC = Int(r, 18);
            enc.LastUpdateNumberApplied = Int(r, 19);
            enc.FileSize = Long(r, 20);
            enc.FileName = Text(r, 21);
            enc.S63Status = Text(r, 22);
            enc.S63Code = Int(r, 23);
            enc.ProducerCode = Text(r, 24);
            enc.ServiceLevel = Int(r, 25);
            enc.IsCompressed = Bool(r, 26);
            enc.IsEncrypted = Bool(r, 27);
            enc.BaseCellUpdateNumber = Int(r, 28);
            enc.PreviousEditionLatestUpdateNuber = Int(r, 29);
            enc.BaseCellLocation = Text(r, 30);
            enc.CancelledCellReplacements = Text(r, 31);
            enc.IssuingAuthority = Int(r, 32);
            enc.ReferenceDate = Date(r, 33);
            // The record is marked as stored and unchanged, so only later edits count as changes.
            enc.LookUpSencIndex = LookUpSencIndex;
            enc.IsNewRecord = false;
            enc.AcceptChanges();
            return enc;
        }

        void Link(ENCPermit permit)
        {
            // The first cell whose name matches without case gets the permit.
            var enc = encs.FirstOrDefault(e => string.Equals(e.CellName, permit.CellName, StringComparison.OrdinalIgnoreCase));
            if (enc != null)
            {
                enc.Permit = permit;
                permit.ENC = enc;
            }
        }
        #endregion

        #region Helpers
        void CreateSchema()
        {
            using (var connection = Open())
            {
                // The statements come from SQLiteSchema and create the tables when they are
                // missing.
                foreach (var statement in SQLiteSchema.CreateStatements)
                {
                    using (var command = new SqliteCommand(statement, connection))
                    {
                        command.ExecuteNonQuery();
                    }
                }
                // Every ProductTypeEnum value gets a row whose ID is its number; INSERT OR IGNORE
                // leaves existing rows, and their reference dates, untouched.
                foreach (ProductTypeEnum type in Enum.GetValues(typeof(ProductTypeEnum)))
                {
                    using (var command = new SqliteCommand("INSERT OR IGNORE INTO ProductType (ID, Name) VALUES (@id, @name)", connection))
                    {
                        command.Parameters.AddWithValue("@id", (int)type);
                        command.Parameters.AddWithValue("@name", type.ToString());
                        command.ExecuteNonQuery();
                    }
                }
            }
        }

        /// <summary>
        /// The caller owns the open connection and must dispose it.
        /// </summary>
        SqliteConnection Open()
        {
            var connection = new SqliteConnection(connectionString);
            connection.Open();
            return connection;
        }

        /// <summary>
        /// Nothing runs until SaveChanges; Load clears the queue without running it.
        /// </summary>
        void QueueDelete(string sql, params SqliteParameter[] parameters)
        {
            pendingDeletes.Add(sql);
            pendingDeleteParameters.Add(parameters);
        }

        static void Execute(SqliteConnection connection, SqliteTransaction transaction, string sql, params SqliteParameter[] parameters)
        {
            using (var command = new SqliteCommand(sql, connection, transaction))
            {
                foreach (var parameter in parameters)
                {
                    // Fresh parameters are built from name and value, so the caller's parameter
                    // objects are never added to a command.
                    command.Parameters.Add(new SqliteParameter(parameter.ParameterName, parameter.Value));
                }
                command.ExecuteNonQuery();
            }
        }

        static void Read(SqliteConnection connection, string sql, Action<SqliteDataReader> onRow)
        {
            using (var command = new SqliteCommand(sql, connection))
            using (var reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    onRow(reader);
                }
            }
        }

        /// <summary>
        /// Dates are stored as invariant "yyyy-MM-dd HH:mm:ss" text, which Date parses back; a
        /// nullable DateTime with a value is boxed as DateTime and matches too.
        /// </summary>
        static SqliteParameter P(string name, object value)
        {
            if (value is DateTime date)
            {
                value = date.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            }
            // Null becomes DBNull so SQLite stores NULL.
            return new SqliteParameter(name, value ?? DBNull.Value);
        }

        /// <summary>
        /// Null for a null ID or an ID with no product row.
        /// </summary>
        IENCProduct Product(long? id)
        {
            return id.HasValue ? products.FirstOrDefault(p => p.ID == id.Value) : null;
        }

        /// <summary>
        /// One more than the largest ID: IDs 3 and 7 give 8, no IDs give 1.
        /// </summary>
        static long NextID(IEnumerable<long> ids)
        {
            return ids.DefaultIfEmpty(0).Max() + 1;
        }

        static string Text(SqliteDataReader r, int i) => r.IsDBNull(i) ? null : Convert.ToString(r.GetValue(i), CultureInfo.InvariantCulture);
        static int? Int(SqliteDataReader r, int i) => r.IsDBNull(i) ? (int?)null : Convert.ToInt32(r.GetValue(i), CultureInfo.InvariantCulture);
        static long? Long(SqliteDataReader r, int i) => r.IsDBNull(i) ? (long?)null : Convert.ToInt64(r.GetValue(i), CultureInfo.InvariantCulture);
        static float? Float(SqliteDataReader r, int i) => r.IsDBNull(i) ? (float?)null : Convert.ToSingle(r.GetValue(i), CultureInfo.InvariantCulture);
        /// <summary>
        /// Any non-zero integer reads as true.
        /// </summary>
        static bool? Bool(SqliteDataReader r, int i) => r.IsDBNull(i) ? (bool?)null : Convert.ToInt64(r.GetValue(i), CultureInfo.InvariantCulture) != 0;

        /// <summary>
        /// NULL or text that does not parse as a date gives null.
        /// </summary>
        static DateTime? Date(SqliteDataReader r, int i)
        {
            DateTime date;
            return !r.IsDBNull(i) && DateTime.TryParse(Convert.ToString(r.GetValue(i), CultureInfo.InvariantCulture), CultureInfo.InvariantCulture, DateTimeStyles.None, out date)
                ? date : (DateTime?)null;
        }

        /// <summary>
        /// Accepts only "20200101" or "2020-01-01" after trimming; null or other forms fail.
        /// </summary>
        static bool TryParseDate(string text, out DateTime date)
        {
            return DateTime.TryParseExact((text ?? string.Empty).Trim(), new[] { "yyyyMMdd", "yyyy-MM-dd" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out date);
        }

        /// <summary>
        /// "EDTN=2,UPDN=0;ISDT=20200101" as NAME/value pairs.
        /// </summary>
        static IEnumerable<KeyValuePair<string, string>> CommentValues(string comment)
        {
            // Parts are split on commas and semicolons; "edtn = 3" yields ("EDTN", "3").
            foreach (var part in (comment ?? string.Empty).Split(',', ';'))
            {
                int index = part.IndexOf('=');
                // Parts without '=' or starting with '=' are skipped; duplicate names are all
                // returned, so the last one applied wins.
                if (index > 0)
                {
                    yield return new KeyValuePair<string, string>(part.Substring(0, index).Trim().ToUpperInvariant(), part.Substring(index + 1).Trim());
                }
            }
        }
        #endregion
    }
}
