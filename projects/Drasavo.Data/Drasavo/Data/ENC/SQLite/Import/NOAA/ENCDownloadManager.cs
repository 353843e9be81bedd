/*
 * Keeps the local NOAA chart set current. The product catalogue XML is fetched again only when the
 * local copy is missing or is at least ten days older than the database timestamp. Each cell
 * download goes through ENCDownload, which fetches, unzips and reimports the catalogue; the cell
 * is then marked uncompiled and queued for SENC compilation. DoDownLoadAll walks every NOAA cell
 * and downloads those with a referenced file missing on disk, otherwise queuing cells not yet
 * compiled. AsyncDownloadAll runs the same loop on a new thread with no completion signal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.IO;
using Drasavo.Data.ENC.SQLDB;
using Drasavo.Data.DownLoad;
using System.ComponentModel;
using System.Globalization;
using Drasavo.Data.General;
using XMLtoSHP;
using Drasavo.IO.SHP;
namespace Drasavo.Data.ENC.SQLite.Import.NOAA
{
    /// <summary>
    /// ENC Download Manager.
    /// ENCDownloadManager will Retrieve a encProdCat.xml file from
    /// a NOAA web server.  The xml file contains historic ENC information.
    /// ENCDBLoader will then import the ENC catalogue into the SQLite database
    /// ENCDownLoader will then download all the relevant ENCs into the local directory
    /// for further processing.
    /// </summary>
    public class ENCDownloadManager
    {

        #region ' Fields '
        /// <summary>
        /// Shared catalogue reader; Preview, ReadLocal, WriteProductsTxt and UpdateImportHistory
        /// all work on whatever it last loaded.
        /// </summary>
        private ENCProdCatReader reader;
        private readonly IENCSQLDBManager dbManager;

        private string sourceBaseUrl;
        private string targetFolder;
        /// <summary>
        /// Exact format used to parse the catalogue header's date_valid value.
        /// </summary>
        public string csDateFormat = "yyyy-MM-dd";
        #endregion 
        #region ' Constructors '
        public ENCDownloadManager(string sourceBaseUrl, IENCSQLDBManager dbManager)
        {
            this.dbManager = dbManager;
            this.reader =new ENCProdCatReader(dbManager);
            this.sourceBaseUrl = sourceBaseUrl;
            this.targetFolder = dbManager.VolumeLoader.NOAAFolder;
        }


        #endregion 

        #region ' Events '

        public event ProgressChangedEventHandler ProgressChanged;

        public void NotifyProgressChanged(Object sender, ProgressChangedEventArgs e)
        {

            if (this.ProgressChanged != null)
            {
                ProgressChanged(sender, e);

            }
        }
        #endregion
        #region ' properties '

        public IENCSQLDBManager SQLLiteDBManager
        {
            get
            {
                return this.dbManager;
            }

        }

        public ENCProdCatReader ENCProdCatReader
        {
            get
            {
                return this.reader;
            }
        }


        #endregion 
        #region ' Public Methods '

        public void AsyncDownloadAll()
        {
            Thread downloadThread = new Thread(new ThreadStart(this.DoDownLoadAll));
            downloadThread.Start();
        }

        public void DownloadAll()
        {
            this.DoDownLoadAll();
        }

        /// <summary>
        /// True when there is no local catalogue. Otherwise the header's date_valid is compared
        /// with the database timestamp: a gap of 12 days gives true and 9 days gives false. An
        /// unparseable date leaves the result true.
        /// </summary>
        public bool XmlCatalogueRequiresUpdate()
        {

            bool requiresUpdate = true;
            String savePath3 = Path.Combine(this.targetFolder, String.Format(@"Catalogues\ENCProdCat.xml", ""));
            if (File.Exists(savePath3))
            {

                this.ENCProdCatReader.Preview(savePath3);
                DateTime dateValid;
                if (DateTime.TryParseExact(this.ENCProdCatReader.HeaderElement.Element("date_valid").Value, csDateFormat, null, DateTimeStyles.None, out dateValid))
                {
                    TimeSpan tsDuration = dbManager.TimeStamp.Subtract(dateValid);
                    requiresUpdate = tsDuration.Days >= 10;
                }
            }
            return requiresUpdate;
        }

        /// <summary>
        /// The products text is written from the reader even when no download happened, so it
        /// relies on the reader holding a catalogue, such as the file previewed during the check.
        /// </summary>
        public void OnlineUpdateCatalogueOnly()
        {
            if (XmlCatalogueRequiresUpdate())
            {
                this.DoDownLoadENCProdCat();
                this.UpdateImportHistory();
            }
            this.ENCProdCatReader.WriteProductsTxt();

        }

        /// <summary>
        /// Import history is written only after all cell downloads finish, and only when a fresh
        /// catalogue was fetched.
        /// </summary>
        public void OnLineUpdateAll()
        {
            bool updateImportHistory = false;
            if (XmlCatalogueRequiresUpdate())
            {
                this.DoDownLoadENCProdCat();
                updateImportHistory = true;

            }

            this.DoDownLoadAll();

            if (updateImportHistory)
            {
                this.UpdateImportHistory();

            }
        }

        /// <summary>
        /// Download from noaa website encProdCat Files
        /// </summary>
        public void OnLineUpdates(List<IS57ENC> encList)
        {
            this.OnlineUpdateCatalogueOnly();

            if (encList.Count > 0)
                this.DownloadENC(encList);

        }
        #endregion 
        #region ' Private Methods '
        /// <summary>
        /// Deletes any local copy first, so the download always replaces it, then loads the new
        /// file fully into the reader.
        /// </summary>
        private void DoDownLoadENCProdCat()
        {
            String sourceUrl = String.Empty;
            sourceUrl = String.Format("{0}/ENCProdCat.xml", this.sourceBaseUrl );
            String savePath3 = Path.Combine(this.targetFolder, String.Format(@"Catalogues\ENCProdCat.xml", ""));
            if (File.Exists (savePath3))
            {

                File.Delete(savePath3);
            }
            if (!File.Exists(savePath3))
            {
                HTTPFileDownLoader downLoader = new HTTPFileDownLoader(120);
                downLoader.GetFile(sourceUrl, savePath3);
                this.ENCProdCatReader.ReadLocal(savePath3);

            }
        }

        #region ' UpdateHistory '
        /// <summary>
        /// Records the catalogue's date_valid against a fixed history key. Nothing is recorded when
        /// the date does not parse, and any exception, such as a missing header element, goes to
        /// ExceptionHandler.
        /// </summary>
        public void UpdateImportHistory()
        {
            String fileName = @"NOAA\ENCProdCat.xml";

            try
            {
                DateTime dtV;
                if (DateTime.TryParseExact(this.ENCProdCatReader.HeaderElement.Element("date_valid").Value, "yyyy-MM-dd", null, DateTimeStyles.None, out dtV))
                {
                    dbManager.UpdateImportHistory(fileName, this.ENCProdCatReader.ProductType, dtV, null);


                }

            }
            catch (System.Exception ex)
            {
                ExceptionHandler handler = new ExceptionHandler(ex);
            }

        }
        #endregion

        /// <summary>
        /// Downloads every listed cell without checking the disk and reports progress before each
        /// one; an empty list yields a single zero-percent message instead.
        /// </summary>
        void DownloadENC(List<IS57ENC> downloadList)
        {
            int pct = 0;
            int iCount = 0;
            int total = downloadList.Count();
            foreach (IS57ENC enc in downloadList)
            {
                iCount++;
                pct = (iCount * 100) / total;
                String msg = String.Format("Checking {0} {1} of {2}  {3}% complete..", enc.CellName, iCount, total, pct);
                this.NotifyProgressChanged(this, new ProgressChangedEventArgs(pct, msg));
                this.DoDownENC(enc);

            }

            if (total == 0)
            {
                String msg = String.Format("No NOAA files to download..");
                this.NotifyProgressChanged(this, new ProgressChangedEventArgs(0, msg));

            }
        }

        /// <summary>
        /// Percentages use the count taken before the loop, e.g. cell 3 of 40 reports 7%. A failure
        /// on one cell is passed to ExceptionHandler and the loop moves on to the next.
        /// </summary>
        private void DoDownLoadAll()
        {
            int pct = 0;
            int iCount = 0;
            int total = this.dbManager.NOAA.Count(); 
            foreach (IS57ENC summaryEnc in this.dbManager.NOAA)
            {
                // Loads the full cell by ID because the enumerated item is a summary; its file
                // references are then filled in on this copy.
                IS57ENC enc = dbManager.GetENC(summaryEnc.ID);
                
                try
                {
                    iCount++;
                    pct = (iCount * 100) / total;
                    String msg = String.Format("Checking {0}  {1} of {2} {3}%complete..", enc.CellName, iCount, total, pct);
                    this.NotifyProgressChanged(this, new ProgressChangedEventArgs(pct, msg));
                    Boolean doCheck = true;

                    ((AbstractSQLDBManager)dbManager).GetFileReferences(enc);
                    
                    // doCheck ends true if any referenced file is missing, and also when the cell
                    // has no file references, since the loop body never runs.
                    foreach (IENCFileReference fileRef in enc.FileReferences.ToList())
                    {
                        if (File.Exists(Path.Combine(this.targetFolder, "ENC_ROOT", fileRef.FilePath)))
                        {
                            doCheck = false;
                        }
                        else
                        {
                            doCheck = true;
                            break;
                        }
                    }
                    if (doCheck)
                    {
                        this.DoDownENC(enc);
                    }
                    else
                    {
                        // All files are present, so only the compile state is checked, using the
                        // summary object.
                        if (!summaryEnc.IsCompiledToSENC)
                        {
                            this.AddToCompileQueue(summaryEnc);

                        }
                    }

                }
                catch (Exception ex)
                {
                    ExceptionHandler exceptionHandler = new ExceptionHandler(ex);
                }

            }
        }

        /// <summary>
        /// Queues the cell with the database manager's SENC compiler.
        /// </summary>
        private void AddToCompileQueue(IS57ENC enc)
        {
            var results = new List<S63ImportResult>();

            SQLLiteDBManager.SencCompiler.AddENCToCompileQueue(enc, results);
        }


        /// <summary>
        /// The ENCDownload constructor performs the download and import. Only if it returns
        /// normally is the compiled flag cleared on a freshly loaded copy and the cell queued;
        /// otherwise the exception goes to ExceptionHandler.
        /// </summary>
        private void DoDownENC(IS57ENC enc)
        {
            try
            {

                ENCDownload downLoader = new ENCDownload(this.sourceBaseUrl, this.targetFolder, enc, this.dbManager);

                this.dbManager.GetENC(enc.ID).IsCompiledToSENC = false;
                this.AddToCompileQueue(enc);
            }
            catch (System.Exception ex)
            {
                ExceptionHandler handler = new ExceptionHandler(ex);
            }
        }

        #endregion
    }
}
