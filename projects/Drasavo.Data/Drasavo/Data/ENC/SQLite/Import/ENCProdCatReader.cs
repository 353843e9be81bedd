/*
 * Loads a NOAA ENC product catalogue XML from the network, from a local file or for preview only,
 * and merges its cell entries into the NOAA records held by the injected database manager.
 * DecodeCatalogEntries joins each top-level cell element to an existing record by name and updates
 * it, then inserts the leftover elements, stamping each with the header's valid date. The loaded
 * XML is kept in Catalogue, so HeaderElement and CellElements work only after a load method has
 * set it. ReadOnline also writes a PRODUCTS.TXT listing of every NOAA cell into the product
 * folder's INFO directory.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Collections.Generic;
using Drasavo.Data.ENC.SQLDB;
using Drasavo.Data.General;
using static Drasavo.Data.ENC.SQLDB.ProductTypeEnum;
using static Drasavo.Data.General.WindowsEventLog;
using static Drasavo.Data.General.ExceptionHandler;
using static Drasavo.Data.ENC.SQLDB.CellPermitTypeEnum;

namespace Drasavo.Data.ENC.SQLite.Import
{
    public class ENCProdCatReader
    {
        IENCProduct productType = null;

        IENCSQLDBManager dbManager;
        public ENCProdCatReader(IENCSQLDBManager dbManager)
        {
            this.dbManager=dbManager;
        }

        /// <summary>
        /// Looks up the NOAA product through the manager on first read and caches it, so later
        /// reads make no further database call.
        /// </summary>
        public IENCProduct ProductType
        {
            get
            {
                if (productType == null)
                {
                    productType = dbManager.GetENCProduct(ProductTypeEnum.NOAA);
                }
                return productType;
            }
        }
        public event System.ComponentModel.ProgressChangedEventHandler ProgressChanged;
        /// <summary>
        /// Raises ProgressChanged only when at least one handler is attached, passing sender and
        /// arguments through unchanged.
        /// </summary>
        public void NotifyProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            if (ProgressChanged != null)
            {
                ProgressChanged(sender, e);
            }
        }

        /// <summary>
        /// Root element of the last loaded catalogue; it is null until a load succeeds, and the two
        /// properties below dereference it, so they throw NullReferenceException before then.
        /// </summary>
        public XElement Catalogue { get; set; }

        public XElement HeaderElement
        {
            get
            {
                return Catalogue.Element("Header");
            }
        }
        public IEnumerable<XElement> CellElements
        {
            get
            {
                return Catalogue.Elements("cell");
            }
        }

        /// <summary>
        /// Downloads the catalogue, merges it into the database, commits, then regenerates
        /// PRODUCTS.TXT from the updated records; errors from the load or from the date parse in
        /// DecodeCatalogEntries are not caught here and reach the caller.
        /// </summary>
        public void ReadOnline()
        {
            Catalogue = XElement.Load("http://www.charts.noaa.gov/ENCs/ENCProdCat.xml");
            DecodeCatalogEntries();
            dbManager.SaveChanges();
            WriteProductsTxt();
        }

        /// <summary>
        /// Writes a product list for all NOAA cells under the NOAA product folder's INFO subfolder,
        /// creating that folder first; File.Create replaces any existing file.
        /// </summary>
        public void WriteProductsTxt()
        {
          string dirPath =  Path.Combine(dbManager.VolumeLoader.GetProductFolder(ProductTypeEnum.NOAA), "INFO");
            if (!Directory.Exists(dirPath))
                Directory.CreateDirectory(dirPath);
          string pathStr = Path.Combine(dbManager.VolumeLoader.GetProductFolder(ProductTypeEnum.NOAA), "INFO", "PRODUCTS.TXT");
            
            try
            {
                using (FileStream fs = File.Create(pathStr))
                {
                    using (var writer = new StreamWriter(fs))
                    {
                        // The header time is UTC, written as year, month, day then hours, minutes
                        // and seconds; the next line writes three more header lines through
                        // embedded CRLF breaks.
                        DateTime now = DateTime.UtcNow;
                        writer.WriteLine(":DATE " + now.ToString("yyyyMMdd HH:mm:ss"));
                        writer.WriteLine(":VERSION 1\r\n:CONTENT PARTIAL\r\n:ENC");

                        foreach (var enc in DBManager.NOAA)
                        {

                            // Each nullable field is read through .Value, so a cell lacking any of
                            // them throws InvalidOperationException and stops the loop; the catch
                            // logs it, and disposing the writer keeps the lines already written.
                            Product p = new Product {
                                CellName = enc.CellName,
                                BaseCellEdition = enc.Edition.Value,
                                BaseCellIssueDate = enc.IssueDate.Value,
                                LatestUpdateNumber = enc.LastUpdateNumber.Value,
                                LatestUpdateIssueDate = enc.LastUpdateDate.Value,
                                ELong = enc.ELong.Value,
                                NLat = enc.NLat.Value,
                                SLat = enc.SLat.Value,
                                WLong = enc.WLong.Value
                            };
                            string line = p.EncodeEN();
                            writer.WriteLine(line);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex);
                
            }
        }

        /// <summary>
        /// Loads the catalogue into Catalogue without touching the database, opening the file
        /// read-only with shared read/write access. A missing file leaves Catalogue unchanged, and
        /// load errors are logged, not thrown.
        /// </summary>
        public void Preview(string fileName)
        {
            if (File.Exists(fileName))
            {
                try
                {
                    using (FileStream fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        // With XmlResolver cleared, external resources referenced by the file are
                        // not fetched during parsing.
                        XmlReader r = new XmlTextReader(fileStream) { XmlResolver = null };
                        Catalogue = XElement.Load(r);   
                    }
                }
                catch(Exception ex)
                {
                    new ExceptionHandler(ex);
                }
            }
        }
        /// <summary>
        /// Same load as Preview, followed by the merge, a commit and, once the file is closed, a
        /// refresh of the manager; a failure at any of these steps is logged and ends the import.
        /// </summary>
        public void ReadLocal(string strFlename)
        {
            if (File.Exists(strFlename))
            {

                try
                {
                    using (FileStream fileStream = new FileStream(strFlename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        XmlReader r = new XmlTextReader(fileStream) { XmlResolver = null };
                        Catalogue = XElement.Load(r);
                        DecodeCatalogEntries();
                        dbManager.SaveChanges();
                    }
                    dbManager.Refresh();
                }
                catch (Exception ex)
                {
                    new ExceptionHandler(ex);
                }
            }
        }

        /// <summary>
        /// Walks the catalogue cells in two passes, first those whose name matches a stored NOAA
        /// record, then the rest as inserts. One counter spans both passes, so with 1000 cells and
        /// 600 matches the inserts report 60% to 100% by integer division.
        /// </summary>
        void DecodeCatalogEntries()
        {
            int count = 0;
            int percentage = 0;
            int noOfItems = CellElements.Count();
            List<XElement> els = CellElements.ToList();
            // Parsed before the try, so a missing Header or date_valid element, or a date in
            // another format, throws straight out of this method.
            var refDate = Conversion.ToDate(HeaderElement.Element("date_valid").Value);

            try
            {
                // A catalogue cell with no stored record yields nothing here and stays in els for
                // the insert pass; a name shared by several records yields one pair per record.
                var matches = CellElements.Join(DBManager.NOAA,
                    xelment => xelment.Element("name").Value,
                    e => e.CellName,
                    (xelment, e) => new { e, xelment });

                foreach (var match in matches)
                {
                    count++;
                    percentage = (count * 100) / noOfItems;
                    string message = string.Format("Updating NOAA Catalogue {0}% complete.. ", percentage);
                    // Removing the matched element from els is what keeps it out of the insert
                    // pass.
                    els.Remove(match.xelment);
                    try
                    {
                        DBManager.UpdateNOAACatRecord(match.e, match.xelment);
                        match.e.ReferenceDate = refDate;
                    }
                    catch (Exception ex)
                    {
                        new ExceptionHandler(ex);
                    }
                    // Commits every 100 counted cells, and once more after the loop for the
                    // remainder.
                    if (count % 100 == 0)
                    {
                        DBManager.SaveChanges();
                    }
                }                
            }
            catch(Exception ex)
            {
                new ExceptionHandler(ex);
            }
            DBManager.SaveChanges();
            foreach (var el in els)
            {
                try
                {
                    count++;
                    percentage = (count * 100) / noOfItems;
                    string message = string.Format("Inserting NOAA Cells {0}% complete.. ", percentage);
                    NotifyProgressChanged(this, new System.ComponentModel.ProgressChangedEventArgs(percentage, message));
                    // The inserted record is stamped with the same reference date as the updated
                    // ones.
                    IS57ENC enc = dbManager.InsertNOAACatRecord(el);
                    enc.ReferenceDate = refDate;
                    if (count % 100 == 0)
                    {
                        DBManager.SaveChanges();
                    }
                }
                catch (Exception ex)
                {
                    new ExceptionHandler(ex);
                }

            }
            DBManager.SaveChanges();

            // Re-reads all cell elements, so the count covers every cell in the catalogue, not
            // only those stored without error; progress is sent as 0 with this message.
            string lastMsg = string.Format("Import complete ..{0} records found", CellElements.Count());

            NotifyProgressChanged(this, new System.ComponentModel.ProgressChangedEventArgs(0, lastMsg));

        }

        public static class Conversion
        {
            /// <summary>
            /// Catalogue dates are a four-digit year, month and day separated by hyphens, parsed
            /// with the invariant culture; any other shape makes ParseExact throw FormatException.
            /// </summary>
            const string csNOAAProductCatDateFormat = "yyyy-MM-dd";
            public static DateTime ToDate(string inStr)
            {
                return DateTime.ParseExact(inStr, csNOAAProductCatDateFormat, System.Globalization.CultureInfo.InvariantCulture);
            }

        }


        /// <summary>
        /// Another name for the injected manager; both reach the same instance.
        /// </summary>
        private IENCSQLDBManager DBManager
        {
            get
            {
                return dbManager;
            }
        }


    }   
}
