/*
 * Drives PRIMAR chart updates: decides whether the local XML catalogue is stale, downloads and
 * merges a fresh one through ENCProductCatalogReader, then asks the exchange service for cell
 * updates. A request is an XML payload from UpdateRequestBuilder sent by HTTP PUT; the response is
 * saved as a zip in the PRIMAR product folder and unpacked, and its PRODUCTS.TXT and CATALOG.031
 * are fed to an ENCDBLoader in that order. Cells the loader lists for authentication are marked
 * uncompiled and queued on the manager's SENC compiler. Most errors are passed to ExceptionHandler
 * instead of being thrown.
 */
using System;
using System.IO;
using System.Net;
using System.Linq;
using System.Data;
using System.Text;
using Drasavo.Data.Utils;
using Drasavo.Data.DownLoad;
using Drasavo.Data.ENC.SQLDB;
using Drasavo.Data.General;
using System.ComponentModel;
using System.Globalization;
using System.Collections.Generic;
using System.Threading;

namespace Drasavo.Data.ENC.SQLite.Import.Primar
{
    public class ENCDownloadManager
    {
        private readonly ENCDBLoader loader;
        private readonly string sourceBaseUrl;
        private readonly string targetFolder;
        private readonly string userPermit;
        private readonly string eccServiceUrl;
        public ENCDownloadManager(string sourceBaseUrl, string eccServiceUrl, IENCSQLDBManager dbManager, string userPermit)
        {
            DBManager = dbManager;
            Reader = new ENCProductCatalogReader(dbManager);
            this.sourceBaseUrl = sourceBaseUrl;
            this.eccServiceUrl = eccServiceUrl;
            // The folder is found by casting the PRIMAR product's ID to ProductTypeEnum, which
            // needs Reader, and through it a database lookup, to exist before this line.
            this.targetFolder = dbManager.VolumeLoader.GetProductFolder((ProductTypeEnum)Reader.ProductType.ID);
            this.userPermit = userPermit;
            loader = new ENCDBLoader(dbManager);
            // The loader is set to PRIMAR before any import runs through it.
            loader.ProductType = ProductTypeEnum.PRIMAR;
            loader.ProgressChanged += ProgressChanged;
        }
        public event ProgressChangedEventHandler ProgressChanged;
        public void NotifyProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (ProgressChanged != null)
            {
                ProgressChanged(sender, e);
            }
        }
        public ENCProductCatalogReader Reader { get; private set; }
        public IENCSQLDBManager DBManager { get; private set; }

       

        /// <summary>
        /// Returns true, meaning download again, unless Catalogue.xml exists and its root date
        /// attribute, in yyyyMMdd HH:mm form, is under 10 whole days older than the manager's
        /// timestamp: 9 days 23 hours gives Days 9 and false, exactly 10 days gives true. An
        /// unparsable date keeps true, while a missing attribute or a load error from Preview
        /// throws out of here.
        /// </summary>
        public bool XmlCatalogueRequiresUpdate()
        {
            bool result = true;
            string prodCatfile = Path.Combine(targetFolder, $@"Catalogues\Catalogue.xml");
            if(File.Exists(prodCatfile))
            {
                Reader.Preview(prodCatfile);
                DateTime date;
                if(DateTime.TryParseExact(Reader.Catalogue.Attribute("date").Value, "yyyyMMdd HH:mm", null, DateTimeStyles.None, out date))
                {
                    var range = DBManager.TimeStamp.Subtract(date);
                    result = (range.Days >= 10);
                }               
            }
            return result;
        }
        /// <summary>
        /// Only refreshes the catalogue and reloads the manager's state; no cell updates are
        /// requested.
        /// </summary>
        public void OnLineUpdateXMLCatlogueOnly()
        {
            if (XmlCatalogueRequiresUpdate())
            {
                DoDownLoadENCProdCat();
                DBManager.Refresh();
            }
        }
        /// <summary>
        /// The catalogue refresh is conditional, but the request for all permitted cells always
        /// runs; the import history is then stamped with the catalogue's own date.
        /// </summary>
        public void OnLineUpdateAll()
        {
            if(XmlCatalogueRequiresUpdate())
            {
                DoDownLoadENCProdCat();
            }
            DoDownLoadAll();
            string reference = "PRIMAR Online ";
            UpdateImportHistory(reference);
        }
        
        /// <summary>
        /// Requests updates for the given cells only, while the request also carries every cell
        /// holding a PRIMAR permit; an empty list sends nothing, and any error is logged with a
        /// PRIMAR-specific message.
        /// </summary>
        public void OnLineUpdates(List<IS57ENC> encList)
        {
            try
            {
                if (encList.Count > 0)
                {
                    IENCProduct pt = DBManager.GetENCProduct(ProductTypeEnum.PRIMAR);
                    var allPermitedCells = DBManager.Permits.Where(enc => enc.ENC.Product.ID == pt.ID).Select(enc => enc.ENC);
                    string fileName = GetUpdatesForCells(allPermitedCells, encList);
                    if (!string.IsNullOrEmpty(fileName))
                    {
                        ImportUpdate(fileName);
                    }
                }
            }
            catch (Exception ex)
            {
                string message = string.Format("Error downloading PRIMAR updates. ERROR: {0} ", ex.Message);
                new ExceptionHandler(ex, message);
            }

        }


        /// <summary>
        /// Returns the saved zip's path, or an empty string when there are no cells to update or
        /// the PUT failed.
        /// </summary>
        public string GetUpdatesForCells(IEnumerable<IS57ENC> allPermitedCells, IEnumerable<IS57ENC> cellsToUpdate)
        {
            Stream responseStream = null;
            string result = String.Empty;
            // The zip path is returned only once a response has been written to it; otherwise the
            // result stays empty and callers skip the import.
            string zipPath = Path.Combine(targetFolder, "PrimarUpdate.zip");
            FileStream fs = null;

            try
            {
                // ToList enumerates the whole sequence, which may be a deferred database query,
                // just to test for entries.
                if (cellsToUpdate.ToList().Count > 0)
                {
                    UpdateRequestBuilder rbuilder = new UpdateRequestBuilder(DBManager, userPermit, allPermitedCells, cellsToUpdate);
                    string payLoad = rbuilder.BuildUpdateRequest();
                    // A failed PUT leaves responseStream null, which the check below relies on.
                    PutData(eccServiceUrl, payLoad, out responseStream);
                    if (responseStream != null)
                    {
                        using (responseStream)
                        {                          
                            fs = File.Create(zipPath);
                            int data;
                            // Copies the body in 2048-byte chunks until Read returns 0, then
                            // forces the data to disk before the path is set as the result.
                            byte[] buf = new byte[2048];
                            while ((data = responseStream.Read(buf, 0, buf.Length)) > 0)
                            {
                                fs.Write(buf, 0, data);
                            }
                            fs.Flush(true);
                            fs.Close();
                            fs.Dispose();
                            fs = null;
                            result = zipPath;
                        }
                    }
                }
            }
            finally
            {
                // Closes whatever is still open if the copy threw part-way; after a successful
                // copy fs is already null and only the response stream remains.
                if (fs != null)
                {
                    fs.Dispose();
                    fs.Close();
                }

                if (responseStream != null)
                {
                    responseStream.Flush();
                    responseStream.Close();
                    responseStream.Dispose();
                }
            }
            return result;
        }

        /// <summary>
        /// Waits five seconds, unpacks the archive, then imports the product list before the
        /// catalogue; each helper skips its file silently if the archive did not contain it.
        /// </summary>
        public void ImportUpdate(string fileName)
        {
            Thread.Sleep(5000);
            ZipController.UnzipOnly(fileName, "");
            string prodInfoPath = Path.Combine(targetFolder, "INFO", "PRODUCTS.TXT");
            ImportProducts(prodInfoPath);

            string catalogPath = Path.Combine(targetFolder, "ENC_ROOT", "CATALOG.031");
            ImportCalog(catalogPath);
        }




        /// <summary>
        /// Reports the file being read as a progress message at 0 percent.
        /// </summary>
        private void ReadMessege(string targetAddress)
        {
            string msg = string.Format("Reading {0}", targetAddress);
            NotifyProgressChanged(this, new ProgressChangedEventArgs(0, msg));
        }

        void ImportProducts(string strFilepath)
        {
            if (System.IO.File.Exists(strFilepath))
            {
                ReadMessege(strFilepath);
                loader.ImportProducts(strFilepath, null);
            }
        }

        /// <summary>
        /// After the catalogue import, each cell the loader lists for authentication is marked as
        /// not compiled and queued for SENC compilation with its own empty result list.
        /// </summary>
        void ImportCalog(string strFilepath)
        {
            if (System.IO.File.Exists(strFilepath))
            {
                ReadMessege(strFilepath);
                loader.ImportCatalog(strFilepath);
                foreach (IS57ENC enc in loader.UpdatesToAuthenticate.Keys)
                {
                    enc.IsCompiledToSENC = false;
                    List<S63ImportResult> results = new List<S63ImportResult>();
                    DBManager.SencCompiler.AddENCToCompileQueue(enc, results);
                }
            }
        }


        /// <summary>
        /// Downloads version 2 of the catalogue as Catalogues\Catalogue.zip, unpacks it and expects
        /// Catalogue.xml beside it, which ReadLocal then merges into the database; any failure is
        /// logged with a PRIMAR catalogue message.
        /// </summary>
        private void DoDownLoadENCProdCat()
        {
            try
            {
                string sourceAddress = string.Empty;
                sourceAddress = $@"{sourceBaseUrl}/catalogue.ctl?version=2";
                string zipTargetFileName = Path.Combine(targetFolder, @"Catalogues\Catalogue.zip");
                HTTPFileDownLoader loader = new HTTPFileDownLoader(120);
                loader.GetFile(sourceAddress, zipTargetFileName);
                ZipController.UnzipOnly(zipTargetFileName, "");
                string targetFile = Path.ChangeExtension(zipTargetFileName, ".xml");
                ReadMessege(targetFile);
                if (System.IO.File.Exists(targetFile))
                {
                    Reader.ReadLocal(targetFile);
                }
            }
            catch (Exception ex)
            {
                string message = string.Format("Error downloading PRIMAR catalogue: {0}", ex.Message);
                new ExceptionHandler(ex, message);
            }
        }

        /// <summary>
        /// Sends one request in which the PRIMAR-permitted cells serve as both the permit set and
        /// the cells to update, so updates are asked for every permitted cell.
        /// </summary>
        private void DoDownLoadAll()
        {
            try
            {
                IENCProduct pt = DBManager.GetENCProduct(ProductTypeEnum.PRIMAR);
                var allPermitedCells = DBManager.PermittedENCs.Where(e => e.Product.ID == pt.ID);
                string fileName = GetUpdatesForCells(allPermitedCells, allPermitedCells);
                if (!string.IsNullOrEmpty(fileName))
                {
                    ImportUpdate(fileName);
                }
            }
            catch (Exception ex)
            {
                string message = string.Format("Error downloading PRIMAR updates. ERROR: {0} ", ex.Message);
                new ExceptionHandler(ex, message);
            }

        }

        /// <summary>
        /// Records the import only when the catalogue date parses; a null Catalogue or a missing
        /// attribute throws and is logged.
        /// </summary>
        private void UpdateImportHistory(string reference)
        {
            try
            {
                DateTime date;
                if(DateTime.TryParseExact(Reader.Catalogue.Attribute("date").Value, "yyyyMMdd HH:mm", null, DateTimeStyles.None, out date))
                {
                    DBManager.UpdateImportHistory(reference, Reader.ProductType, date, null);
                }
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex);
            }
        }

        /// <summary>
        /// Serialises the payload to JSON and returns its UTF-8 byte count; the string "ab" becomes
        /// "\"ab\"", four bytes.
        /// </summary>
        private long GetSize(Object Payload)
        {
            using (Stream stream = new MemoryStream())
            {
                byte[] bytes = new UTF8Encoding().GetBytes(Newtonsoft.Json.JsonConvert.SerializeObject(Payload));
                stream.Write(bytes, 0, bytes.Length);
                return stream.Length;
            }

        }

        /// <summary>
        /// Logs the URL and payload length, then PUTs the payload as text/xml with a Content-Length
        /// equal to its UTF-8 byte count. On success it returns true and hands back the response
        /// stream, which the caller must close; on any error it logs, returns false and leaves the
        /// stream null.
        /// </summary>
        private bool PutData(string sURL, string sData, out Stream responseStream)
        {
            new WindowsEventLog((Exception)null, "PRIMAR Payload and URL:" + sURL + ", Payload length:" + (sData == null ? 0 : sData.Length));
            responseStream = null;
            string resp = "";
            try
            {
                // A null payload makes GetBytes throw ArgumentNullException, which the catch turns
                // into a false result.
                byte[] byteArray = new UTF8Encoding().GetBytes(sData);
                HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(sURL);

                webRequest.Method = @"PUT";
                webRequest.ContentType = @"text/xml";
                webRequest.ContentLength = byteArray.Length;

                Stream dataStream = webRequest.GetRequestStream();
                dataStream.Write(byteArray, 0, byteArray.Length);
                dataStream.Close();

                // GetResponse throws WebException for error status codes, so for those failures
                // resp is still empty in the logged message.
                HttpWebResponse webResponse = (HttpWebResponse)webRequest.GetResponse();
                resp = webResponse.StatusCode + " " + webResponse.StatusDescription;
                responseStream = webResponse.GetResponseStream();
            }
            catch (Exception e)
            {
                string message = string.Format("Error gettting PRIMAR update: Response: {0},  ERROR {1}", resp, e.Message + " Stack Trace:" + e.StackTrace);
                new ExceptionHandler(e, message);
                return false;
            }
            return true;
        }
    }
}
