/*
 * Keeps a local mirror of an AVCS chart distribution up to date by fetching catalogue, header and
 * chart files through an IDownloader. Catalogues and product lists are fed into the SQLite-backed
 * database through an ENCDBLoader. Catalogue updates start from the current week and probe the
 * server backwards for the newest week that has a PRODUCTS.TXT, then download that week's product
 * lists, nine AVCS disc catalogues, the AIO catalogue and shared header files. Chart updates take
 * a list of ENCs, fetch each one's referenced files one ENC at a time, and queue changed or
 * uncompiled cells with the SENC compiler. Files already present locally are mostly skipped,
 * progress text reaches clients through ProgressChanged, and many steps hand exceptions to
 * ExceptionHandler rather than stop.
 */
using Drasavo.Data.ENC;
using Drasavo.Data.ENC.SQLDB;
using Drasavo.Data.General;
using Drasavo.Data.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using XMLtoSHP;

namespace Drasavo.Data.DownLoad
{
    /// <summary>
    /// Class for controlling downloads from a source website to a folder on a hard drive.
    /// assumes the folder already mirrors the source website and so updates by comparing files in
    /// relevant folders. 
    /// </summary>
    /// <remarks>
    /// normal usage is done asynchronously - meaning that the client can carry on working without 
    /// waiting for the downloads to finish.
    /// to do this the client should register to receive the ProgressChanged event, which is
    /// fired as files are downloaded and imported to the SQLite database.
    /// for synchronous usage, for testing only, see the alternative 'DownloadAllPermitedFiles' method.
    /// </remarks>
    public class ENCDownLoadManager
    {
        /// <summary>
        /// Source of all remote files; every download and existence check in this class goes
        /// through it, either awaited or blocked on with Task.WaitAll or Result.
        /// </summary>
        private readonly IDownloader downloader;
        /// <summary>
        /// Local root of the mirror, taken from the volume loader's AVCS folder at construction;
        /// the INFO, ENC_ROOT, AIO and header-file paths are all built under it.
        /// </summary>
        internal string targetFolder;
        internal IENCSQLDBManager dbManager;
        /// <summary>
        /// Imports downloaded CATALOG.031 and PRODUCTS.TXT files into the database and supplies the
        /// product used when recording import history.
        /// </summary>
        private readonly ENCDBLoader loader;
        /// <summary>
        /// Used both as the remote file name under Catalogues and as the local file the zip is
        /// saved to before unzipping.
        /// </summary>
        private const string cZippedCatalogueFileName = "belritiaCatalogues.zip";

        public ENCDownLoadManager(IDownloader downLoader, 
            IENCSQLDBManager dbManager, 
            ProgressChangedEventHandler handler = null)
        {
            this.downloader = downLoader;
            // The mirror folder follows the database's volume loader, so DownloadProductsTxt's
            // copy to VolumeLoader.AVCSFolder lands in the same tree unless targetFolder is
            // changed later.
            this.targetFolder = dbManager.VolumeLoader.AVCSFolder;
            this.ProgressChanged = handler;
            this.dbManager = dbManager;
            this.loader = new ENCDBLoader(dbManager);
            this.loader.ProductType = ProductTypeEnum.AVCS;
            // Inside the class the event field holds its current delegate, so only the handler
            // passed in here receives loader progress; handlers added to ProgressChanged after
            // construction get this class's own messages but not the loader's. A null handler adds
            // nothing.
            this.loader.ProgressChanged += this.ProgressChanged;
            this.IsCDImage = false;
        }

        /// <summary>
        /// When true, the catalogue look-back treats a week as a base only once its CD_INFO.TXT
        /// reports nine volumes; when false, the first week with a PRODUCTS.TXT on the server is
        /// enough.
        /// </summary>
        public bool IsCDImage { get; set; }

        #region Events
        /// <summary>
        /// Event is fired after the progress of the copying of a zip package changes.
        /// </summary>
        /// <remarks>
        /// The ProgressChangedEventArgs ProgressPercentage property states how much progress has been completed, 
        /// expressed as an integer.The default is 0, and the maximum is 100, inclusive. The UserState property
        /// contains the path to the file being copied.
        /// </remarks>
        public event ProgressChangedEventHandler ProgressChanged;

        /// <summary>
        /// Raises ProgressChanged on the calling thread, so with AsyncDownloadAll handlers run on
        /// the worker thread and must marshal to a UI thread themselves. The null check keeps a
        /// manager with no subscribers from throwing.
        /// </summary>
        public void NotifyProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (this.ProgressChanged != null)
            {
                ProgressChanged(sender, e);
            }
        }

        #endregion

        /// <summary>
        /// Returns the SQLite manager object.
        /// </summary>
        public IENCSQLDBManager SQliteDBManager
        {
            get
            {
                return this.dbManager; 
            }
        }

        public ENCDBLoader ENCDBLoader
        {
            get
            {
                return this.loader;
            }
        }

        /// <summary>
        /// Method for using when ENCDownLoadManager needs to run in a different Thread.
        /// </summary>
        /// <remarks>
        /// In this mode the client can follow progress through the ProgressChanged event.
        /// </remarks>
        public void AsyncDownloadAll()
        {
            // The thread is started and not joined, so the call returns at once; a new Thread is a
            // foreground thread by default and keeps the process alive until the downloads finish.
            var t = new Thread(new ThreadStart(DoDownloadAllPermitedFiles));
            t.Start();
        }

        /// <summary>
        /// Method for using when ENCDownLoadManager needs to run in the main process thread.
        /// </summary>
        /// <remarks>
        /// Should not be used for actual use as the downloader will take control of execution until
        /// the process has completed.
        /// Useful during development to determine that the manager works as expected since the process
        /// does not return control to the caller until completion. Edge and error conditions may occur
        /// though, with this method, since the Client does not have to implement Events.
        /// </remarks>
        public void DownloadAllPermitedFiles()
        {
            this.DoDownloadAllPermitedFiles();
        }

        /// <summary>
        /// Unlike the permitted variant, fetches every AVCS cell held in the database, whether
        /// licensed or not.
        /// </summary>
        public void DownloadAllAVCSFiles()
        {
            this.DoDownloadAllAVCSFiles();
        }

        /// <summary>
        /// Will only permit those ENCs that have a valid license code.
        /// </summary>
        public void OnlineUpdateAllPermitted()
        {
            // Runs the catalogue update to completion before the chart download starts.
            this.OnlineUpdateLatestCatalogueFilesOnly();
            this.DownloadAllPermitedFiles();
        }

        public void OnlineUpdateAll()
        {
            this.OnlineUpdateLatestCatalogueFilesOnly();
            this.DownloadAllAVCSFiles();
        }

        /// <summary>
        /// Refreshes AVCS and AIO catalogues, then downloads only the given cells; an empty list
        /// skips the chart step, and a null list throws.
        /// </summary>
        public void OnlineUpdates(List<IS57ENC> encList)
        {
            this.OnlineUpdateLatestCatalogueFilesOnly(false);
            if(encList.Count > 0)
            {
                this.DownloadENC(encList);
            }
        }

        /// <summary>
        /// Fetches files for one cell name without touching catalogues, so it relies on the file
        /// references already in the database.
        /// </summary>
        public void OnLineUpdateAVCSCellOnly(string cellName)
        {
            this.DoDownloadAllAVCSCellFiles(cellName);
        }

        public virtual void OnlineUpdateLatestCatalogueFilesOnly(bool aioOnly = false)
        {
            // The week is computed from UTC time, so the chosen week does not depend on the local
            // time zone.
            var now = DateTime.UtcNow;
            int year = now.Year;
            int week = TimeFunctions.GetWeek(now);
            if(week == 0)   // first week of year
            {
                year--;
                week = Constants.NumberOfWeeksInYear;    // last week of previous year
            }

            try
            {
                // When every local catalogue file for this week is present, the else branch only
                // re-copies PRODUCTS.TXT and refreshes header files; any missing file triggers the
                // server look-back.
                if(this.CatalogueFilesRequired(year, week))
                {
                    int precedingYear = 0;
                    int precedingWeek = 0;
                    int lastDownloadedWeekYear = 0;
                    int lastDownloadedWeekWeek = 0;
                    bool productsTxtExists = false;
                    bool layer0Decompiled = false;

                    // Year and week are packed into one counter so stepping back crosses year
                    // boundaries: with N weeks a year, year Y week 1 becomes Y*N+1, and one step
                    // back gives Y*N, whose remainder 0 is mapped below to year Y-1 week N.
                    int currentYearWeek = year * Constants.NumberOfWeeksInYear;
                    currentYearWeek += week;
                    // Probes at most LookBackWeeks weeks, beginning with the current one and
                    // moving to older weeks.
                    for(int i=currentYearWeek;i> currentYearWeek - Constants.LookBackWeeks;i--)
                    {
                        // Once a PRODUCTS.TXT is found, precedingYear and precedingWeek stop
                        // changing, so they keep the newest week the server has.
                        if(productsTxtExists == false)
                        {
                            // Year Y week N packs to Y*N+N, which divides back to year Y+1 with
                            // remainder 0; the correction below returns it to year Y week N.
                            precedingYear = i / Constants.NumberOfWeeksInYear;
                            precedingWeek = i % Constants.NumberOfWeeksInYear;
                            if (precedingWeek == 0)
                            {
                                precedingYear--;
                                precedingWeek = Constants.NumberOfWeeksInYear;    // last week of previous year
                            }

                            if(this.ProductsTxtExists(precedingYear, precedingWeek) == true)
                            {
                                productsTxtExists = true;
                            }
                        }
                        // Tracks the week being examined on this pass; in CD-image mode the loop
                        // can run past the newest products week, so this may end up older than
                        // precedingWeek.
                        lastDownloadedWeekYear = i / Constants.NumberOfWeeksInYear;
                        lastDownloadedWeekWeek = i % Constants.NumberOfWeeksInYear;
                        if (lastDownloadedWeekWeek == 0)
                        {
                            lastDownloadedWeekYear--;
                            lastDownloadedWeekWeek = Constants.NumberOfWeeksInYear;    // last week of previous year
                        }
                        if(this.IsCDImage)
                        {
                            // CheckCDInfoIsBase downloads that week's CD_INFO.TXT if it is not
                            // already local, so each week examined here may add a file to the
                            // mirror.
                            if(CheckCDInfoIsBase(lastDownloadedWeekYear, lastDownloadedWeekWeek))
                            {
                                layer0Decompiled = true;
                                break;
                            }
                        }
                        else
                        {
                            // Outside CD-image mode the base is simply the first week with a
                            // PRODUCTS.TXT, so the loop stops there and both week trackers hold
                            // the same week.
                            layer0Decompiled = productsTxtExists;
                            if(layer0Decompiled)
                            {
                                break;
                            }
                        }
                    }
                    // A separate base week is fetched first, and only when its week number differs
                    // from the newest week's; the newest week is then fetched by the call below.
                    // For example, newest products in week W and a base in week W-2 update W-2,
                    // then W.
                    if(productsTxtExists && layer0Decompiled)
                    {
                        // base layer is available
                        if(precedingWeek != lastDownloadedWeekWeek)
                        {
                            OnlineUpdate(lastDownloadedWeekYear, lastDownloadedWeekWeek, aioOnly);
                        }
                    }
                    else
                    {
                        // With no products week found within the look-back, the update falls back
                        // to the current year and week.
                        precedingWeek = week;
                        precedingYear = year;
                    }
                    OnlineUpdate(precedingYear, precedingWeek, aioOnly);
                }
                else
                {
                    this.DownloadProductsTxt(year, week);
                    this.DownloadHeaderFiles(year, week);
                }
            }
            catch(Exception e)
            {
                // The exception is handed to ExceptionHandler and not rethrown, so a failed update
                // returns normally to the caller.
                ExceptionHandler h = new ExceptionHandler(e);
            }
            finally
            {
                // Runs whether or not the update failed, so the database manager is refreshed
                // after every attempt.
                this.SQliteDBManager.Refresh();
            }
        }

        /// <summary>
        /// True when any expected local file for the week is missing: the INFO PRODUCTS.TXT, the
        /// AIO catalogue, or any of the nine AVCS disc catalogues 01 to 09 under disk count 09.
        /// Checking stops at the first missing file.
        /// </summary>
        public bool CatalogueFilesRequired(int year, int week)
        {
            bool rv = false;
            if (!File.Exists(Path.Combine(this.targetFolder, "INFO", year.ToString(), week.ToString(), "PRODUCTS.TXT")))
            {
                rv = true;
            }
            else if (this.AioCatalogueFilesRequired(year, week) == true)
            {
                rv = true;
            }
            else if (CatalogueFilesRequired(year, week, "09", "01"))
            {
                rv = true;
            }
            else if (CatalogueFilesRequired(year, week, "09", "02"))
            {
                rv = true;
            }
            else if (CatalogueFilesRequired(year, week, "09", "03"))
            {
                rv = true;
            }
            else if (CatalogueFilesRequired(year, week, "09", "04"))
            {
                rv = true;
            }
            else if (CatalogueFilesRequired(year, week, "09", "05"))
            {
                rv = true;
            }
            else if (CatalogueFilesRequired(year, week, "09", "06"))
            {
                rv = true;
            }
            else if (CatalogueFilesRequired(year, week, "09", "07"))
            {
                rv = true;
            }
            else if (CatalogueFilesRequired(year, week, "09", "08"))
            {
                rv = true;
            }
            else if (CatalogueFilesRequired(year, week, "09", "09"))
            {
                rv = true;
            }

            return rv;
        }

        /// <summary>
        /// Checks the same local ENC_ROOT/AVCS/year/week/diskCount/disk/CATALOG.031 path that
        /// DownloadCatalog031 writes.
        /// </summary>
        public bool CatalogueFilesRequired(int year, int week, string diskCount, string disk)
        {
            return !File.Exists(Path.Combine(this.targetFolder, "ENC_ROOT", "AVCS", year.ToString(), week.ToString(), diskCount, disk, "CATALOG.031"));
        }

        public bool AioCatalogueFilesRequired(int year, int week)
        {
            return !File.Exists(Path.Combine(this.targetFolder, "ENC_ROOT", "AIO", year.ToString(), week.ToString(), "CATALOG.031"));
        }

        /// <summary>
        /// Refreshes the XML catalogue only when it is at least ten whole days older than the
        /// database timestamp; the zip is downloaded into the Catalogues folder, unzipped in place,
        /// and the XML is parsed into the database.
        /// </summary>
        public void OnlineUpateXMLCatalogue()
        {
            var rootFolder = this.dbManager.VolumeLoader.RootFolder;
            string catalogueFile = Path.Combine(rootFolder, "Catalogues", "avcs_catalogue.xml");

            // check whether the catalogue is up to date
            var x = new AVCSXMLReaderSlim(catalogueFile);
            // TimeSpan.Days truncates toward zero, so a database stamp 9 days 23 hours after the
            // catalogue gives 9 and skips the download, and a catalogue newer than the database
            // gives a negative value and also skips it.
            TimeSpan ts = this.SQliteDBManager.TimeStamp.Subtract(x.CatalogueTimeStamp);
            if(ts.Days < 10)
            {
                return;
            }

            // current file must be too old, download a new one
            string zippedFile = Path.Combine(rootFolder, "Catalogues", cZippedCatalogueFileName);
            // The progress message is sent before the blocking download, so the client sees which
            // file is being fetched.
            DownloadMessage(zippedFile);

            string source = string.Format("Catalogues/{0}", cZippedCatalogueFileName);
            Task[] tasks = new Task[]
            {
                this.downloader.DownloadFile(source, zippedFile),
            };
            Task.WaitAll(tasks);
            string rootOutput = Path.Combine(rootFolder, "Catalogues");
            // The import below reads catalogueFile, the same path checked above, so it sees
            // whatever the unzip wrote into the Catalogues folder.
            ZipController.UnzipOnly(zippedFile, rootOutput);

            var adm = new AVCSImportManager(this.dbManager);
            adm.ParseAVCSCatalogue(catalogueFile);
        }

        /// <summary>
        /// Fetches one week's data in a fixed order: AVCS PRODUCTS.TXT, nine AVCS disc catalogues,
        /// AIO PRODUCTS.TXT, the AIO catalogue, header files, then import history. With aioOnly the
        /// AVCS products, disc catalogues and history are skipped.
        /// </summary>
        public void OnlineUpdate(int year, int week, bool aioOnly = false)
        {
            // Stays empty when aioOnly is set; history is not recorded in that case, so the empty
            // path is never read.
            string productsTxtPath = string.Empty;

            if (!aioOnly)
            {
                productsTxtPath = this.DownloadProductsTxt(year, week);

                this.DownloadCatalog031(year, week, "09", "01");
                this.DownloadCatalog031(year, week, "09", "02");
                this.DownloadCatalog031(year, week, "09", "03");
                this.DownloadCatalog031(year, week, "09", "04");
                this.DownloadCatalog031(year, week, "09", "05");
                this.DownloadCatalog031(year, week, "09", "06");
                this.DownloadCatalog031(year, week, "09", "07");
                this.DownloadCatalog031(year, week, "09", "08");
                this.DownloadCatalog031(year, week, "09", "09");
            }

            // now do AIO
            this.DownloadAIOProductsTxt(year, week);

            // The AIO catalogue is always taken from disk count 01, disk 01.
            this.DownloadAIOCatalog031(year, week, "01", "01");

            this.DownloadHeaderFiles(year, week);

            if (!aioOnly)
            {
                // History is written after all catalogues, using the DATE from the PRODUCTS.TXT
                // fetched at the start of this call.
                this.UpdateImportHistory(productsTxtPath, year, week);
            }
        }

        private void UpdateImportHistory(string strProductsFilePath, int year, int week)
        {
            // Produces labels such as "Online update year Y week W" for the import-history entry.
            string label = string.Format("Online update year {0} week {1}", year, week);
            UpdateImportHistory(strProductsFilePath, label);
        }

        /// <summary>
        /// Downloads the week's PRODUCTS.TXT into INFO/year/week only when absent and imports it
        /// then; in both branches it copies the file over INFO/PRODUCTS.TXT, so that file follows
        /// the week most recently handled. Returns the week path even when the download failed, and
        /// UpdateImportHistory checks that it exists before reading it.
        /// </summary>
        public string DownloadProductsTxt(int year, int week)
        {
            string address = @"AVCS/INFO";

            address = string.Format("{0}/{1}/{2}/PRODUCTS.TXT", address, year, week);
            string targetAddress = Path.Combine(this.targetFolder, "INFO", year.ToString(), week.ToString(), "PRODUCTS.TXT");

            try
            {
                if (!File.Exists(targetAddress))
                {
                    DownloadMessage(targetAddress);

                    Task[] tasks = new Task[]
                    {
                        this.downloader.DownloadFile(address, targetAddress),
                    };
                    Task.WaitAll(tasks);

                    this.ImportProducts(targetAddress);

                    string outputTarget = Path.Combine(this.SQliteDBManager.VolumeLoader.AVCSFolder, "INFO", "PRODUCTS.TXT");
                    if (File.Exists(outputTarget))
                    {
                        var fi = new FileInfo(outputTarget);
                        // File.Copy with overwrite fails on a read-only destination, so the flag
                        // is cleared first.
                        if (fi.IsReadOnly)
                        {
                            fi.IsReadOnly = false;
                        }
                    }
                    File.Copy(targetAddress, outputTarget, true);
                }
                else
                {
                    // This week's file was downloaded and imported on an earlier run, so it is
                    // only copied here, not imported again.
                    string outputTarget = Path.Combine(this.SQliteDBManager.VolumeLoader.AVCSFolder, "INFO", "PRODUCTS.TXT");
                    File.Copy(targetAddress, outputTarget, true);
                }
            }
            catch(Exception e)
            {
                ExceptionHandler h = new ExceptionHandler(e);
            }

            return targetAddress;
        }

        /// <summary>
        /// Asks the server, not the local folder, whether the week's PRODUCTS.TXT exists.
        /// </summary>
        public bool ProductsTxtExists(int year, int week)
        {
            string address = @"AVCS/INFO";

            address = string.Format("{0}/{1}/{2}/PRODUCTS.TXT", address, year, week);

            return this.CheckFileExists(address);
        }

        public bool CheckFileExists(string url)
        {
            // Blocks on the downloader's task with Result, so the caller's thread waits for the
            // server, and a failing check surfaces as an AggregateException.
            return this.downloader.FileExists(url).Result;
        }

        /// <summary>
        /// Saved under the volume loader's AVCS folder in AIO/year/week and imported only when
        /// newly downloaded; with no try block here, a failure propagates to the caller.
        /// </summary>
        public void DownloadAIOProductsTxt(int year, int week)
        {
            string address = @"AVCS/AIO";

            address = string.Format("{0}/{1}/{2}/PRODUCTS.TXT", address, year, week);
            string targetAddress = Path.Combine(this.SQliteDBManager.VolumeLoader.AVCSFolder, "AIO", year.ToString(), week.ToString(), "PRODUCTS.TXT");

            if (!File.Exists(targetAddress))
            {
                DownloadMessage(targetAddress);

                Task[] tasks = new Task[]
                {
                    this.downloader.DownloadFile(address, targetAddress),
                };
                Task.WaitAll(tasks);

                this.ImportProducts(targetAddress);
            }

        }

        /// <summary>
        /// Reports progress 0 with the parent folder and file name, so
        /// ENC_ROOT/AVCS/Y/W/09/03/CATALOG.031 shows as "Reading 03 CATALOG.031".
        /// </summary>
        private void DownloadMessage(string targetAddress)
        {
            FileInfo fi = new FileInfo(targetAddress);
            string userState = string.Format("Reading {0} {1}", fi.Directory.Name, fi.Name);
            this.NotifyProgressChanged(this, new ProgressChangedEventArgs(0, userState));
        }

        /// <summary>
        /// Produces the same text as DownloadMessage, but is called just before a file is imported
        /// rather than fetched.
        /// </summary>
        private void ReadMessage(string targetAddress)
        {
            FileInfo fi = new FileInfo(targetAddress);
            string userState = string.Format("Reading {0} {1}", fi.Directory.Name, fi.Name);
            this.NotifyProgressChanged(this, new ProgressChangedEventArgs(0, userState));
        }

        /// <summary>
        /// The remote folder is AVCS/ENC_ROOT/AVCS/year/week/diskCount/disk, mirrored locally under
        /// ENC_ROOT. The catalogue is imported only when it was absent before this call, so
        /// rerunning a week does not import it again.
        /// </summary>
        public void DownloadCatalog031(int year, int week, string diskCount, string RCdisk)
        {
            try
            {
                string address = string.Format("{0}/{1}/AVCS/{2}/{3}/{4}/{5}", "AVCS", "ENC_ROOT", year, week, diskCount, RCdisk);
                string targetAddress = Path.Combine(this.targetFolder, "ENC_ROOT", "AVCS", year.ToString(), week.ToString(), diskCount, RCdisk, "CATALOG.031");

                if (!File.Exists(targetAddress))
                {
                    DownloadMessage(targetAddress);

                    string source = string.Format("{0}/{1}", address, "CATALOG.031");
                    Task[] tasks = new Task[]
                    {
                        this.downloader.DownloadFile(source, targetAddress),
                    };
                    Task.WaitAll(tasks);
                    this.ImportCatalog(targetAddress);
                }

                // README.TXT is fetched for the mirror but not imported; because both downloads
                // share one try block, a failure on the catalogue also skips the readme.
                targetAddress = Path.Combine(this.targetFolder, "ENC_ROOT", "AVCS", year.ToString(), week.ToString(), diskCount, RCdisk, "README.TXT");
                if (!File.Exists(targetAddress))
                {
                    string source = string.Format("{0}/{1}", address, "README.TXT");
                    DownloadMessage(targetAddress);

                    Task[] tasks = new Task[]
                    {
                        this.downloader.DownloadFile(source, targetAddress),
                    };
                    Task.WaitAll(tasks);
                }
            }
            catch(Exception e)
            {
                ExceptionHandler h = new ExceptionHandler(e);
            }
        }

        /// <summary>
        /// Uses the same layout as DownloadCatalog031 but under AIO; it posts no progress message
        /// and has no try block, so failures propagate out of OnlineUpdate.
        /// </summary>
        public void DownloadAIOCatalog031(int year, int week, string diskCount, string RCdisk)
        {
            string address = string.Format("{0}/{1}/AIO/{2}/{3}/{4}/{5}", "AVCS", "ENC_ROOT", year, week, diskCount, RCdisk);
            string targetAddress = Path.Combine(this.targetFolder, "ENC_ROOT", "AIO", year.ToString(), week.ToString(), diskCount, RCdisk, "CATALOG.031");

            if (!File.Exists(targetAddress))
            {
                string source = string.Format("{0}/{1}", address, "CATALOG.031");
                Task[] tasks = new Task[]
                {
                    this.downloader.DownloadFile(source, targetAddress),
                };
                Task.WaitAll(tasks);
                this.ImportCatalog(targetAddress);
            }

            targetAddress = Path.Combine(this.targetFolder, "ENC_ROOT", "AIO", year.ToString(), week.ToString(), diskCount, RCdisk, "README.TXT");
            if (!File.Exists(targetAddress))
            {
                string source = string.Format("{0}/{1}", address, "README.TXT");
                Task[] tasks = new Task[]
                {
                    this.downloader.DownloadFile(source, targetAddress),
                };
                Task.WaitAll(tasks);
            }
        }

        private void ImportCatalog(string strFilepath)
        {
            // Skips the import when the file is absent after the download attempt.
            if (File.Exists(strFilepath))
            {
                this.ReadMessage(strFilepath);
                this.loader.ImportCatalog(strFilepath);
            }
        }

        private void ImportProducts(string strFilepath)
        {
            if (File.Exists(strFilepath))
            {
                this.ReadMessage(strFilepath);
                this.loader.ImportProducts(strFilepath, null);
            }
        }

        /// <summary>
        /// Reads the DATE of a PRODUCTS.TXT and records it both as an import-history entry under
        /// the label and as the reference date for the loader's product. A missing file does
        /// nothing, and the empty catch ignores any load or database failure, so the caller gets no
        /// sign that history was not written.
        /// </summary>
        public void UpdateImportHistory(string productsFilePath, string label)
        {
            if (File.Exists(productsFilePath))
            {
                try
                {
                    ProductsFile productsTxt = new ProductsFile();
                    productsTxt.Load(productsFilePath);

                    if ((label != null) && (productsTxt != null))
                    {
                        this.SQliteDBManager.UpdateImportHistory(label, this.loader.Product, productsTxt.DATE, null);
                        this.SQliteDBManager.UpdateReferenceDate(this.loader.Product, productsTxt.DATE);
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Selects the permitted ENCs that belong to the AVCS product and downloads them in order;
        /// the method is virtual, so a subclass can replace the selection or the whole run.
        /// </summary>
        public virtual void DoDownloadAllPermitedFiles()
        {
            IENCProduct p = SQliteDBManager.GetENCProduct(ProductTypeEnum.AVCS);
            var downloadList = SQliteDBManager.PermittedENCs.Where(e => e.Product.ID == p.ID);
            var count = downloadList.Count();
            List<IS57ENC> list = downloadList.ToList();
            this.DownloadENC(list);
        }

        private void DoDownloadAllAVCSFiles()
        {
            IENCProduct p = SQliteDBManager.GetENCProduct(ProductTypeEnum.AVCS);
            var downloadList = SQliteDBManager.AVCS.Where(e => (e.Product.ID == p.ID));
            List<IS57ENC> list = downloadList.ToList<IS57ENC>();
            this.DownloadENC(list);
        }

        private void DoDownloadAllAVCSCellFiles(string cellName)
        {
            IENCProduct p = SQliteDBManager.GetENCProduct(ProductTypeEnum.AVCS);
            // Matches by exact cell name within the AVCS product; an unknown name gives an empty
            // list, which DownloadENC reports as "No permitted files found..".
            var downloadList = SQliteDBManager.AVCS.Where(e => (e.Product.ID == p.ID) && (e.CellName == cellName));
            List<IS57ENC> list = downloadList.ToList<IS57ENC>();
            this.DownloadENC(list);
        }

        /// <summary>
        /// Handles ENCs one at a time: the caller blocks on each DoDownENC task before the next
        /// starts, so cells are downloaded one after another.
        /// </summary>
        public virtual void DownloadENC(List<IS57ENC> downloadList)
        {
            int percentComplete = 0;
            int encCount = 0;
            int totalENCcount = downloadList.Count();
            foreach(IS57ENC enc in downloadList)
            {
                encCount++;
                
                // Progress is sent every third ENC and for the last one; with 10 ENCs it goes out
                // at 3 (30%), 6 (60%), 9 (90%) and 10 (100%).
                if(encCount % 3 == 0 || encCount == totalENCcount)
                {
                    // Integer percentage; inside the loop totalENCcount is at least encCount and
                    // never zero.
                    percentComplete = (encCount * 100) / totalENCcount;
                    string userState = string.Format("Checking {0} {1} of {2}  {3}% complete..", enc.CellName, encCount, totalENCcount, percentComplete);
                    this.NotifyProgressChanged(this, new ProgressChangedEventArgs(percentComplete, userState));
                }

                Task[] tasks = new Task[]
                {
                    this.DoDownENC(enc),
                };
                Task.WaitAll(tasks);
            }
            // An empty list skips the loop, so this message is the only progress sent.
            if(totalENCcount == 0)
            {
                string userState = string.Format("No permitted files found..");
                this.NotifyProgressChanged(this, new ProgressChangedEventArgs(0, userState));

            }
        }

        /// <summary>
        /// A week counts as a base when its CD_INFO.TXT parses and reports 9 volumes, the same
        /// count as the nine disc folders 01 to 09 used for AVCS catalogues.
        /// </summary>
        private bool CheckCDInfoIsBase(int year, int week)
        {
            bool rv = false;
            int volumeCount = 0;
            string label;
            if(GetCDInfo(year, week, out volumeCount, out label))
            {
                rv = (volumeCount == 9);
            }
            return rv;
        }

        /// <summary>
        /// Downloads the week's CD_INFO.TXT into INFO/year/week if absent, then parses each line:
        /// the label is the text before the first space, and the volume count is the two characters
        /// at index 3 and 4. Returns true if any line parsed.
        /// </summary>
        private bool GetCDInfo(int year, int week, out int iVolumeCount, out string label)
        {
            bool rv = false;

            iVolumeCount = 0;
            label = string.Empty;
            string sourceAddress = string.Empty;
            string targetAddress = string.Empty;
            sourceAddress = @"AVCS/INFO";
            sourceAddress = string.Format("{0}/{1}/{2}/{3}", sourceAddress, year, week, "CD_INFO.TXT");
            targetAddress = this.targetFolder + string.Format("\\INFO\\{0}\\{1}\\{2}", year, week, "CD_INFO.TXT");

            if(!File.Exists(targetAddress))
            {
                Task[] tasks = new Task[]
                {
                    this.downloader.DownloadFile(sourceAddress, targetAddress),
                };
                Task.WaitAll(tasks);
            }

            if(File.Exists(targetAddress))
            {
                var lines = File.ReadAllLines(targetAddress);
                // Each line overwrites the label and count, so the last line that parses wins. A
                // line too short or non-numeric at those positions goes to ExceptionHandler and
                // leaves the earlier values. For example, a line with "09" at index 3 gives a
                // count of 9.
                foreach(var l in lines)
                {
                    try
                    {
                        label = l.Split(" ".ToCharArray())[0];
                        string sub = l.Substring(3, 2);
                        iVolumeCount = Convert.ToInt32(sub);
                        rv = true;
                    }
                    catch(Exception e)
                    {
                        ExceptionHandler h = new ExceptionHandler(e);
                    }
                }
            }
            return rv;
        }

        /// <summary>
        /// Each header file has its own try block, so one failed download does not stop the rest.
        /// </summary>
        private void DownloadHeaderFiles(int year, int week)
        {
            Task task;

            // Always overwrite as there may be more new compilations
            try
            {
                string sourceAddress = string.Format("{0}/AIO/{1}/{2}/{3}", "AVCS", year, week, "CD_INFO.TXT");
                string targetAddress = Path.Combine(this.targetFolder, "AIO", year.ToString(), week.ToString(), "CD_INFO.TXT");
                if(!File.Exists(targetAddress))
                {
                    DownloadMessage(targetAddress);

                    task = this.downloader.DownloadFile(sourceAddress, targetAddress);
                    Task.WaitAll(task);
                }
            }
            catch(Exception e)
            {
                ExceptionHandler h = new ExceptionHandler(e);
            }

            try
            {
                // SERIAL.ENC and SERIAL.AIO are requested on every call, without the existence
                // check used for CD_INFO.TXT.
                string sourceAddress = string.Format("{0}/{1}", "AVCS", "SERIAL.ENC");
                string targetAddress = Path.Combine(this.targetFolder, "SERIAL.ENC");
                DownloadMessage(targetAddress);

                task = this.downloader.DownloadFile(sourceAddress, targetAddress);
                Task.WaitAll(task);
            }
            catch(Exception e)
            {
                ExceptionHandler h = new ExceptionHandler(e);
            }

            try
            {
                string sourceAddress = string.Format("{0}/{1}", "AVCS", "SERIAL.AIO");
                string targetAddress = Path.Combine(this.targetFolder, "SERIAL.AIO");
                DownloadMessage(targetAddress);

                task = this.downloader.DownloadFile(sourceAddress, targetAddress);
                Task.WaitAll(task);
            }
            catch(Exception e)
            {
                ExceptionHandler h = new ExceptionHandler(e);
            }

            try
            {
                string sourceAddress = string.Format("{0}/{1}", "AVCS", "PRIMAR.CRT");
                // The server's PRIMAR.CRT is saved under the local name IHO.CRT, and only when no
                // IHO.CRT exists; the next block requests IHO.CRT to the same target on every
                // call.
                string targetAddress = Path.Combine(this.targetFolder, "IHO.CRT");

                if(!File.Exists(targetAddress))
                {
                    DownloadMessage(targetAddress);

                    task = this.downloader.DownloadFile(sourceAddress, targetAddress);
                    Task.WaitAll(task);
                }
            }
            catch(Exception e)
            {
                ExceptionHandler h = new ExceptionHandler(e);
            }

            try
            {
                string sourceAddress = string.Format("{0}/{1}", "AVCS", "IHO.CRT");
                string targetAddress = Path.Combine(this.targetFolder, "IHO.CRT");
                DownloadMessage(targetAddress);

                task = this.downloader.DownloadFile(sourceAddress, targetAddress);
                Task.WaitAll(task);
            }
            catch(Exception e)
            {
                ExceptionHandler h = new ExceptionHandler(e);
            }

            try
            {
                // IHO.PUB is requested on every call.
                string sourceAddress = string.Format("{0}/{1}", "AVCS", "IHO.PUB");
                string targetAddress = Path.Combine(this.targetFolder, "IHO.PUB");
                DownloadMessage(targetAddress);

                task = this.downloader.DownloadFile(sourceAddress, targetAddress);
                Task.WaitAll(task);
            }
            catch(Exception e)
            {
                ExceptionHandler h = new ExceptionHandler(e);
            }
        }

        /// <summary>
        /// Loads the cell's file references into enc.FileReferences through the concrete
        /// AbstractSQLDBManager and downloads the missing ones. It queues the cell for SENC
        /// compilation when a file was new or the cell is not yet compiled. A dbManager of another
        /// type makes the cast throw, which the catch passes to ExceptionHandler.
        /// </summary>
        private async Task DoDownENC(IS57ENC enc)
        {
            try
            {
                if(enc != null)
                {
                    ((AbstractSQLDBManager)this.dbManager).GetFileReferences(enc);
                    // New files mean the compiled SENC no longer matches, so the flag is cleared
                    // before queueing.
                    if(await DownloadFileReferences(enc.FileReferences))
                    {
                        enc.IsCompiledToSENC = false;
                        AddToCompileQueue(enc);
                    }
                    else
                    {
                        if(enc.IsCompiledToSENC == false)
                        {
                            AddToCompileQueue(enc);
                        }
                    }

                    // The filter is the cell name joined with its edition by the platform
                    // separator, so cell C edition 3 gives C\3 on Windows; it is matched as a
                    // substring of stored file paths.
                    var filter = Path.Combine(enc.CellName, enc.Edition.ToString());

                    var encProductReferences = SQliteDBManager.ENCFileReferences.Where(encref => (encref.FilePath.Contains(filter)) && (encref.ProductType.ID == enc.Product.ID));

                    // Fetches other files of the same product whose path contains the cell/edition
                    // folder; the result does not affect compilation queueing.
                    await DownloadFileReferences(encProductReferences);
                }
            }
            catch(Exception e)
            {
                ExceptionHandler h = new ExceptionHandler(e);
            }
        }

        /// <summary>
        /// Returns true only when at least one file was actually downloaded; files already present
        /// and an empty sequence both give false. Downloads run one after another.
        /// </summary>
        private async Task<bool> DownloadFileReferences(IEnumerable<IENCFileReference> references)
        {
            int downloaded = 0;
            string encRoot = Path.Combine(this.targetFolder, "ENC_ROOT");
            foreach(IENCFileReference fr in references)
            {
                string targetAddress = Path.Combine(encRoot, fr.FilePath);

                // A FilePath such as ..\..\x resolves outside ENC_ROOT and is skipped without
                // downloading.
                if(!IsInsideFolder(encRoot, targetAddress))
                {
                    continue;
                }

                if(!File.Exists(targetAddress))
                {
                    // Stored paths use backslashes, and the remote address needs forward slashes.
                    string sourceAddress = string.Format("{0}/{1}/{2}", "AVCS", "ENC_ROOT", fr.FilePath.Replace('\\', '/'));
                    await this.downloader.DownloadFile(sourceAddress, targetAddress);
                    downloaded++;
                }
            }
            return downloaded > 0;
        }

        private static bool IsInsideFolder(string baseFolder, string path)
        {
            // The trailing separator stops a sibling such as ENC_ROOT2 from matching the ENC_ROOT
            // prefix; a null or empty base is treated as the current directory.
            string root = Path.GetFullPath(string.IsNullOrEmpty(baseFolder) ? "." : baseFolder)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string full = Path.GetFullPath(path);
            // The comparison ignores case, as Windows file paths do.
            return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        public void AddToCompileQueue(IS57ENC enc)
        {
            List<S63ImportResult> results = new List<S63ImportResult>();
            // Each call passes a new, empty results list to the compile queue.
            this.SQliteDBManager.SencCompiler.AddENCToCompileQueue(enc, results);
        }
    }
}
