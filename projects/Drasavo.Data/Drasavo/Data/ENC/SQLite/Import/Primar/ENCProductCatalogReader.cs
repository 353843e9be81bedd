/*
 * Loads a PRIMAR catalogue XML whose root holds an enc element of cell entries and merges those
 * entries into the manager's PRIMAR records. Preview only sets Catalogue, while ReadLocal also
 * runs DecodeCatalogEntries, which updates records whose cell name equals an entry's dsnm value
 * and inserts the rest. Changes are committed through Save every 500 counted entries and after
 * each pass, with progress sent through ProgressChanged. The PRIMAR product row is fetched once
 * and cached in ProductType.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using Drasavo.Data.ENC.SQLDB;
using Drasavo.Data.General;
using static Drasavo.Data.ENC.SQLDB.ProductTypeEnum;
using static Drasavo.Data.General.WindowsEventLog;
using static Drasavo.Data.General.ExceptionHandler;
using static Drasavo.Data.ENC.SQLDB.CellPermitTypeEnum;

namespace Drasavo.Data.ENC.SQLite.Import.Primar
{
    public class ENCProductCatalogReader
    {       
        IENCProduct productType = null;
       
        public ENCProductCatalogReader(IENCSQLDBManager dbManager)
        {
            DBManager = dbManager;
        }

        public IENCProduct ProductType
        {
            get
            {
                if (productType == null)
                {
                    productType = DBManager.GetENCProduct(ProductTypeEnum.PRIMAR);
                }
                return productType;
            }
        }

        public event ProgressChangedEventHandler ProgressChanged;
        public void NotifyProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (ProgressChanged != null)
            {
                ProgressChanged(sender, e);
            }
        }
        public XElement Catalogue { get; set; }
        /// <summary>
        /// Both properties dereference Catalogue, so they throw until a load has run, and
        /// CellElements also throws when the root has no enc child.
        /// </summary>
        public XElement ENCElement
        {
            get
            {
                return Catalogue.Element("enc");
            }

        }
        public IEnumerable<XElement> CellElements
        {
            get
            {
                return ENCElement.Elements("cell");
            }
            
        }
        public IENCSQLDBManager DBManager { get; private set; }
        /// <summary>
        /// FileMode.Open on its own requests read and write access, so a read-only or locked file
        /// throws, and nothing here catches it. A missing file leaves Catalogue as it was.
        /// </summary>
        public void Preview(string strFlename)
        {
            FileStream fileStream = null;
            if (File.Exists(strFlename))
            {
                fileStream = new FileStream(strFlename, FileMode.Open);
                try
                {
                    XmlReader r = new XmlTextReader(fileStream) { XmlResolver = null };
                    Catalogue = XElement.Load(r);
                    r.Close();
                    
                }
                finally
                {
                    if (fileStream != null)
                    {
                        fileStream.Close();
                        fileStream.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Loads as Preview does, then decodes into the database; errors from opening or parsing
        /// reach the caller, and DecodeCatalogEntries makes its own commits.
        /// </summary>
        public void ReadLocal(string strFlename)
        {
            if (File.Exists(strFlename))
            {

                using (FileStream fileStream = new FileStream(strFlename, FileMode.Open))
                {
                    XmlReader r = new XmlTextReader(fileStream) { XmlResolver = null };
                    Catalogue = XElement.Load(r);
                }
                DecodeCatalogEntries();
            }
        }

        /// <summary>
        /// Reports a 0% "Saving changes" message, then commits; a failed commit is logged so
        /// decoding carries on.
        /// </summary>
        void Save()
        {
            try
            {
                string msg = string.Format("Saving changes");
                NotifyProgressChanged(this, new ProgressChangedEventArgs(0, msg));
                DBManager.SaveChanges();
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex);
            }
        }

        /// <summary>
        /// Two passes share one counter: matched entries are updated and the rest inserted, so with
        /// 2000 entries and 1500 matches the inserts report 75% to 100%.
        /// </summary>
        void DecodeCatalogEntries()
        {
            int count = 0;
            int percentage = 0;
            int noOfItems = CellElements.Count();

            List<XElement> els = CellElements.ToList();
            try
            {
                // An entry with no dsnm element makes .Value throw, which ends this pass through
                // the catch below.
                var matches = from element in CellElements
                              join primar in DBManager.PRIMAR
                              on element.Element("dsnm").Value equals primar.CellName
                              select new { primar, element };

                foreach (var match in matches)
                {
                    count++;
                    percentage = (count * 100) / noOfItems;
                    string message = string.Format("Updating PRIMAR Catalogue {0}% complete.. ", percentage);
                    // Dropping the matched entry from els keeps it out of the insert pass; an
                    // exception from an update ends the whole loop, and entries not yet reached
                    // remain in els.
                    els.Remove(match.element);
                    DBManager.UpdatePRIMARCatRecord(match.primar, match.element);
                    if (count % 500 == 0)
                    {
                        Save();
                    }

                }
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex);
            }
            Save();
            // Each insert has its own try, so one bad entry is logged and the rest are still
            // inserted.
            foreach (XElement el in els)
            {
                try
                {
                    count++;
                    percentage = (count * 100) / noOfItems;
                    string message = string.Format("Inserting PRIMAR Catalogue {0}% complete.. ", percentage);
                    NotifyProgressChanged(this, new ProgressChangedEventArgs(percentage, message));
                    DBManager.InsertPRIMARCatRecord(el);
                    if (count % 500 == 0)
                    {
                        Save();
                    }
                }
                catch (Exception ex)
                {
                    new ExceptionHandler(ex);
                }

            }

            Save();

            // Counts every cell element again, whether or not it was stored without error.
            string lastMsg = string.Format("Import complete ..{0} records found", CellElements.Count());

            NotifyProgressChanged(this, new ProgressChangedEventArgs(0, lastMsg));
        }
    }
}
