/*
 * Loads a chart product catalogue as XML, either from the web or from a file, into Catalogue. It
 * then walks each "cell" element, passing it to the database manager for insertion and reporting
 * percent progress through ProgressChanged. Preview only loads the file and writes nothing to the
 * database. Catalogue must be set by one of the read methods before HeaderElement or CellElements
 * are used.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Drasavo.Data.ENC.SQLDB;
using Drasavo.Data.General;

namespace Drasavo.Data.ENC.FileOnlyDB
{
    /// <summary>
    /// Wrapper for NOAA ENCProdCat.XML file
    /// </summary>
    public class ENCProdCatReader
    {
        /// <summary>
        /// Cached product record; stays null until ProductType is first read.
        /// </summary>
        IENCProduct productType;
        IENCSQLDBManager dbManager;

        public ENCProdCatReader(IENCSQLDBManager dbManager)
        {
            this.dbManager = dbManager;
        }

        public IENCProduct ProductType
        {
            get
            {
                // Lazy fetch: once the manager returns a record, later reads reuse it; a null
                // result makes the next read ask again.
                if (productType == null)
                {
                    productType = dbManager.GetENCProduct(ProductTypeEnum.NOAA);
                }
                return productType;
            }
        }

        /// <summary>
        /// Event handler to notifiy 'percent complete' for progress bar
        /// </summary>
        public event ProgressChangedEventHandler ProgressChanged;

        /// <summary>
        /// Raises the event only when a handler is attached, so reporting progress with no
        /// subscribers is harmless.
        /// </summary>
        public void NotifyProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (ProgressChanged != null)
            {
                ProgressChanged(sender, e);
            }
        }

        /// <summary>
        /// ENCProdCat.Xml from the web
        /// </summary>
        /// <remarks>
        /// http://www.charts.noaa.gov/ENCs/ENCProdCat.xml
        /// </remarks>
        public XElement Catalogue { get; set; }

        /// <summary>
        /// Header element
        /// </summary>
        public XElement HeaderElement
        {
            get
            {
                // Catalogue is null until ReadOnline, ReadLocal or Preview sets it, so reading
                // this earlier throws a NullReferenceException.
                return Catalogue.Element("Header");
            }
        }

        /// <summary>
        /// CellElements from the catalog
        /// </summary>
        public System.Collections.Generic.IEnumerable<XElement> CellElements
        {
            get
            {
                // Only direct children named exactly "cell" (case-sensitive) are returned; nested
                // or differently cased elements are skipped.
                return Catalogue.Elements("cell");
            }
        }

        /// <summary>
        /// Read from the NOAA Website
        /// </summary>
        public void ReadOnline()
        {
            Catalogue =
               XElement.Load("http://www.charts.noaa.gov/ENCs/ENCProdCat.xml");

            // Decoding inserts the records and saves in batches; the call below makes one more
            // save after decoding finishes.
            DecodeCatalogEntries();

            dbManager.SaveChanges();
        }

        /// <summary>
        /// Read from local file system to preview outside db updates
        /// </summary>
        /// <param name="strFlename">The file to load from</param>
        public void Preview(string strFlename)
        {
            FileStream fs = null;

            if (File.Exists(strFlename))
            {
                try
                {
                    // FileShare.ReadWrite lets the file be opened while another process still has
                    // it open for writing.
                    fs = new FileStream(strFlename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);

                    // With a null XmlResolver, external references such as DTDs are not fetched
                    // while parsing.
                    XmlReader reader = new XmlTextReader(fs) { XmlResolver = null };

                    Catalogue =
                            XElement.Load(reader);

                    reader.Close();
                }
                finally
                {
                    if (fs != null)
                    {
                        fs.Close();
                        fs.Dispose();
                        fs = null;
                    }
                }
            }
        }

        /// <summary>
        /// Read from local file system
        /// </summary>
        /// <param name="strFlename">The file to load from</param>
        public void ReadLocal(string strFlename)
        {
            FileStream fs = null;

            // A missing file does nothing: Catalogue keeps its old value and no records are
            // written.
            if (File.Exists(strFlename))
            {
                try
                {
                    fs = new FileStream(strFlename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);

                    XmlReader reader = new XmlTextReader(fs) { XmlResolver = null };

                    Catalogue =
                            XElement.Load(reader);

                    DecodeCatalogEntries();

                    dbManager.SaveChanges();

                    reader.Close();
                }
                finally
                {
                    if (fs != null)
                    {
                        fs.Close();
                        fs.Dispose();
                    }
                }
            }
        }

        private void DecodeCatalogEntries()
        {
            int i = 0;
            int percent = 0;
            // Used as the divisor for the percentage. With no cells the loop never runs, so there
            // is no division by zero.
            int count = CellElements.Count();
            var cells = CellElements.ToList();

            DBManager.Refresh();

            foreach (XElement cell in cells)
            {
                try
                {
                    i = i + 1;
                    // Integer percent; with 250 cells, cell 125 reports 50% and cell 250 reports
                    // 100%.
                    percent = (i * 100) / count;
                    string m = string.Format("Inserting NOAA Cells {0}% complete.. ", percent);
                    NotifyProgressChanged(this, new ProgressChangedEventArgs(percent, m));
                    dbManager.InsertNOAACatRecord(cell);

                    // Saves every 100 inserts. For 250 cells it saves after 100 and 200, and the
                    // save after the loop writes the last 50.
                    if (i % 100 == 0)
                    {
                        DBManager.SaveChanges();
                    }
                }
                catch (Exception ex)
                {
                    // A failing cell is passed to the exception handler and the loop continues; i
                    // has already advanced, so progress still reaches 100%.
                    new ExceptionHandler(ex);
                }
            }

            DBManager.SaveChanges();

            // Counts all cell elements, including any whose insert failed.
            string strMgs = string.Format("Import complete ..{0} records found", CellElements.Count());

            NotifyProgressChanged(this, new ProgressChangedEventArgs(0, strMgs));
        }


        private IENCSQLDBManager DBManager
        {
            get
            {
                return dbManager;
            }
        }

        public static class Conversion
        {
            private const string csNOAAProductCatDateFormat = "yyyy-MM-dd";

            public static DateTime ToDate(string inStr)
            {
                // Accepts only the exact year-month-day pattern under the invariant culture; any
                // other shape throws a FormatException.
                return DateTime.ParseExact(inStr, csNOAAProductCatDateFormat, CultureInfo.InvariantCulture);
            }
        }
    }
}
