/*
 * Coordinates a vessel's online chart services. It runs a background loop that periodically sends
 * the own-ship position and the AIS targets as track logs. It also runs a multi-step update that
 * fetches and imports permit files, then downloads chart cells from either the Quamero server or
 * ADDS. Each step reports through ProgressChanged, using ProgressChangedEventArgs that carry a
 * ProgressMessages object. Cleanup deletes stale cells and catalogue files and sets a flag, so the
 * next GetUpdates re-imports PERMIT.TXT from the AVCS folder and refreshes the database.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Diagnostics;
using System.IO.Compression;
using System.ComponentModel;

using System.Net;
using System.Text.RegularExpressions;
using System.Net.NetworkInformation;
using System.Net.Http.Json;
using Drasavo.IO.NMEA.Instruments;
using Drasavo.Data.ENC.SQLDB;
using Drasavo.Data.ENC.OEMProcesses;
using Drasavo.Quamero;
using Drasavo.Data.DownLoad;
using Quamero.ADDS.Connector;
using Drasavo.Data.Utils;
using Drasavo.Data.General;
using Quamero.Ends.WebClient.Model;
using Quamero.Data.DataModel;
using Drasavo.Data.ENC;
using Drasavo.Data.Navigation;

namespace Quamero.Ends.WebClient
{
    /// <summary>
    /// Creating an instance starts tracking at once, and the loop keeps going until Shutdown is
    /// called. All server calls go through one shared WebClient and use the machine GUID as the
    /// key.
    /// </summary>
    public class EndsManager
    {
        /// <summary>
        /// When true, the cell step uses the ADDS download manager and is labelled ADDS. Otherwise
        /// the Quamero server is used.
        /// </summary>
        public bool UseADDS = false;
        /// <summary>
        /// Condition of the tracking loop. InitialiseTracking sets it and Shutdown clears it.
        /// </summary>
        bool tracking;
        /// <summary>
        /// Minimum gap in minutes between two recorded fixes. With the default of 6, a fix is taken
        /// only when its timestamp is at least 6 minutes after the last fix handled.
        /// </summary>
        public int TrackEveryMinutes { get; set; } = 6;
        /// <summary>
        /// Set by Cleanup. GetUpdates then re-imports PERMIT.TXT from the AVCS folder, refreshes
        /// the database and clears the flag.
        /// </summary>
        bool ReImportPermitFlag = false;
        private Dictionary<string, DateTime> permitFilelastModified = new Dictionary<string, DateTime>();
        /// <summary>
        /// Base address for the permit listing and the Quamero downloader, and it is appended to
        /// logged update errors. Its path ends in /vesseldata, which DownloadPermitsFromServer
        /// strips from listed links so the segment is not repeated.
        /// </summary>
        public string VesselDataUri = "https://data.vessel-updates.example/vesseldata";
        Drasavo.Data.ENC.SQLDB.IENCSQLDBManager dbManger;
        /// <summary>
        /// Reassigned from InstrumentPanel.TheInstrumentPanel on every tracking pass.
        /// </summary>
        IFixHandler onfix;      
        // ENDS keeps the tracked positions this long (TrackLog itself defaults to 180 days).
        const int TrackTimeToLiveDays = 60;
        /// <summary>
        /// InitialiseTracking is called without awaiting it. An async method runs synchronously up
        /// to its first await, so the first tracking pass runs inside this constructor. That pass
        /// waits up to 3 seconds for its task before the loop first yields.
        /// </summary>
        public EndsManager(IENCSQLDBManager dbManger)
        {
            this.dbManger = dbManger;

            this.onfix = onfix;

            InitialiseTracking();
        }

        /// <summary>
        /// Passes the OnProgressChanged delegate as it stands right now. A handler assigned later
        /// is not seen by this manager.
        /// </summary>
        public ENCDownLoadManager CreateQuameroDownloadManager()
        {

            return new ENCDownLoadManager(new HttpDownloader(VesselDataUri), this.SQLiteDBManager, OnProgressChanged);

        }
        /// <summary>
        /// Asks the server for ADDS connection keys for this machine before building the manager,
        /// so every call makes a request. The WebClient is created here if needed, the same way the
        /// WebClient property does it.
        /// </summary>
        public ENCDownLoadManager CreateADDSDownloadManager()
        {
            if (_webClient == null)
                _webClient = new WebClient();

            Dictionary<string, string> addskey = this._webClient.GetAddsConnectionKeys(Drasavo.Data.ENC.OEMProcesses.MachineInfo.MachineGUID);

            return new AddsDownloadManager(new HttpDownloader(VesselDataUri), this.SQLiteDBManager, "IHO.CRT", false, addskey);
        }

        public String MachineID
        {
            get { return Drasavo.Data.ENC.OEMProcesses.MachineInfo.MachineGUID; }

        }

        /// <summary>
        /// Licence text returned by the server for this machine's GUID.
        /// </summary>
        public string GetLicence()
        {
            return this.WebClient.GetLicence(this.MachineID);
        }

        /// <summary>
        /// User permit returned by the server for this machine's GUID.
        /// </summary>
        public string GetUPN()
        {
            return this.WebClient.GetUserPermit(this.MachineID);
        }

        public IENCSQLDBManager SQLiteDBManager
        {
            get { return dbManger; }
        }

        WebClient _webClient;
        /// <summary>
        /// Creates the WebClient on first access and reuses that instance for all later calls.
        /// </summary>
        public WebClient WebClient
        {
            get
            {
                if (_webClient == null)
                    _webClient = new WebClient();

                return _webClient;
            }
        }

        /// <summary>
        /// Asks the server whether this machine may update as an ends-client. Callers in this class
        /// block on its Result.
        /// </summary>
        public async Task<bool> IsLicenced()
        {
            return await this.WebClient.GetCanUpdate(this.MachineID, "ends-client");
        }

        /// <summary>
        /// Target that ProgressChanged forwards to. While it is null, progress reports are dropped.
        /// </summary>
        public ProgressChangedEventHandler OnProgressChanged { get; set; }

        public void ProgressChanged(Object sender, ProgressChangedEventArgs args)
        {
            if (OnProgressChanged != null)
                OnProgressChanged(sender, args);
        }
        /// <summary>
        /// Returns completed steps as a whole percentage of all steps, truncated. The step count is
        /// held as a double so the division is not integer division. Example: 3 steps with 1 done
        /// gives 1/3.0*100 = 33.3, returned as 33; 2 done gives 66; 3 done gives 100. Zero
        /// completed steps returns 0 directly.
        /// </summary>
        private int GetProgressPercentage(int updateStepCount, int completedStepsCount)
        {

            if (completedStepsCount == 0)
                return 0;

            double completedSteps;

            completedSteps = updateStepCount;

            return (int)((completedStepsCount / completedSteps) * 100);
        }
        /// <summary>
        /// Only clears the loop flag. The loop stops after its current pass and its 6-second delay.
        /// </summary>
        public void Shutdown()
        {
            tracking = false;
        }

        /// <summary>
        /// Every 6 seconds, runs one tracking pass on a pool thread and waits at most 3 seconds for
        /// it. A pass records a fix only when all of these hold: tracking is enabled in the
        /// protection scheme, a latest fix exists, and that fix is at least TrackEveryMinutes past
        /// lastTimestamp. lastTimestamp starts at the current UTC time, so the first record comes
        /// one interval after start. Exceptions that surface from the wait go to ExceptionHandler,
        /// and the loop keeps running.
        /// </summary>
        private async Task InitialiseTracking()
        {
            tracking = true;

            DateTime lastTimestamp = DateTime.UtcNow;

            while (tracking)
            {

                try
                {
                    Task.Run(() =>
                    {
                        onfix = InstrumentPanel.TheInstrumentPanel;

                        if (onfix != null && Drasavo.Data.ENC.OEMProcesses.S63ProtectionScheme.GetOptionIsEnabled(Option.TrackingOptionAllowed))
                        {

                            var currentFix = onfix.GetLatest();

                            // Example with the default of 6: if the last fix handled was at 10:00,
                            // a fix at 10:05 is skipped and a fix at 10:06 is taken.
                            if (currentFix != null && currentFix.TimeStamp >= lastTimestamp.AddMinutes(this.TrackEveryMinutes))
                            {
                                if (!(currentFix.FixSource.ToUpper().Contains("DR")))//When DR dont track.
                                {
                                    float cog = 0, speed = 0;
                                    if (InstrumentPanel.TheInstrumentPanel != null)
                                    {
                                        var vessel = InstrumentPanel.TheInstrumentPanel.VesselVector;
                                        cog = (float)vessel.Course;
                                        speed = (float)vessel.Speed;
                                    }
                                    var tracked = new List<Quamero.Data.DataModel.TrackLog>();

                                    // The last argument is TrackTimeToLiveDays converted to
                                    // minutes, so 60 days becomes 86400.
                                    var log = new Quamero.Data.DataModel.TrackLog(MachineID, (float)currentFix.GeogPosition.Latitude, (float)currentFix.GeogPosition.Longitude, cog, speed, "Quamero Vessel Tracking", (long)TimeSpan.FromDays(TrackTimeToLiveDays).TotalMinutes);

                                    tracked.Add(log);

                                    if (InstrumentPanel.TheInstrumentPanel.AISReceiver != null)
                                    {
                                        // Adds one entry per displayed AIS target, keyed by its
                                        // MMSI and stamped with the target's own fix time. The
                                        // initializer sets no time to live on these entries.
                                        foreach (IAISTarget target in InstrumentPanel.TheInstrumentPanel.AISReceiver.AISTracker.DisplayList)
                                        {
                                            var shiplog = new Quamero.Data.DataModel.TrackLog()
                                            {
                                                Key = target.MMSI.ToString(),
                                                TimeStamp = target.Fix.TimeStamp,
                                                CoG = (float)target.Vector.Course,
                                                SoG = (float)target.Vector.Speed,
                                                Latitude = (float)target.Fix.GeogPosition.Latitude,
                                                Longitude = (float)target.Fix.GeogPosition.Longitude,
                                                Source = "Quamero AIS Tracking"
                                            };

                                            tracked.Add(shiplog);
                                        }

                                    }

                                    // Sends the own-ship entry first, then the AIS targets, with
                                    // one PutTrackLog call per entry.
                                    foreach (var track in tracked)
                                        this.WebClient?.PutTrackLog(track).WaitAsync(new TimeSpan(1000));//when the Internet is up this will process.
                                }
                                // Advances even when the fix was skipped as dead reckoning, so the
                                // next interval is counted from this fix.
                                lastTimestamp = currentFix.TimeStamp;
                            }

                        }



                    }).Wait(3000);


                }
                catch (Exception ex)
                {
                    new ExceptionHandler(ex);
                }
                // Pause between passes. A Shutdown call takes effect only after this delay ends.
                await Task.Delay(6000);

            }

        }

        /// <summary>
        /// Blocks on the system lookup to get the vessel's IMO number, then requests that vessel's
        /// track logs for the given number of days (3 by default).
        /// </summary>
        public List<List<TrackLog>> GetTrackHistory(int days = 3)
        {
            var system = this.WebClient.GetENCSytem(this.MachineID).Result;

            return this.WebClient.GetTrackLog(system.IMONumber, days);


        }
        #region AIO
        /// <summary>
        /// Runs up to three reported steps: permits, then chart cells, then a weather step that is
        /// only reported when tracking is enabled. With no network interface, only an "Unable to
        /// connect" message is sent. Errors in the permit step are logged and the run continues.
        /// Errors in the cell step reach the outer catch, which reports "Update Failed" at 0
        /// percent.
        /// </summary>
        public void GetUpdates(Route route = null, bool downloadPermits = true)
        {
            if (permitFilelastModified != null)
                permitFilelastModified.Clear();

            if (NetworkInterface.GetIsNetworkAvailable())
            {
                try
                {
                    // With 3 steps, step 1 reports 33 percent, step 2 reports 66, and the final
                    // message reports 100.
                    var updateStepCount = 3;
                    var progressPercent = 0;
                    var nextStepCount = 1;


                    // IsLicenced is only queried when downloadPermits is true, and reading its
                    // Result blocks this thread.
                    if (downloadPermits && IsLicenced().Result)
                    {

                        try
                        {

                            progressPercent = GetProgressPercentage(updateStepCount, nextStepCount);
                            ProgressChanged(this, new ProgressChangedEventArgs(progressPercent, new ProgressMessages(string.Format("Step {0} of {1} - Permit Updates", nextStepCount.ToString(), updateStepCount.ToString()), "Checking for permits")));

                            var permitfiles = DownloadPermitsFromServer();

                            ProgressChanged(this, new ProgressChangedEventArgs(progressPercent, new ProgressMessages(string.Format("Step {0} of {1} - Permit Updates", nextStepCount.ToString(), updateStepCount.ToString()), "Installing permits")));

                            // Stops at the first file from which ImportPermitFile reports any
                            // successful import. Files after it are not imported.
                            foreach (var file in permitfiles)
                            {
                                if (ImportPermitFile(file)) break;
                            }
                        }
                        catch (Exception ex)
                        {
                            new ExceptionHandler(ex);
                        }

                    }
                    else
                        Trace.TraceInformation("No Licence");

                    nextStepCount++;


                    // Runs whether or not the permit step ran, so an earlier Cleanup is always
                    // followed by a permit re-import and a database refresh here.
                    if (ReImportPermitFlag)
                    {
                        var permitFIleToLoad = Path.Combine(SQLiteDBManager.VolumeLoader.AVCSFolder, "PERMIT.TXT");
                        ImportPermitFile(permitFIleToLoad);
                        SQLiteDBManager.Refresh();
                        ReImportPermitFlag = false;
                    }

                    try
                    {


                        progressPercent = GetProgressPercentage(updateStepCount, nextStepCount);


                        string UpdateServer = UseADDS ? "ADDS" : "Quamero";

                        ProgressChanged(this, new ProgressChangedEventArgs(progressPercent, new ProgressMessages(string.Format("Step {0} of {1} - {2}", nextStepCount.ToString(), updateStepCount.ToString(), UpdateServer), "Checking For AVCS Updates.")));

                        // The AIO cell is fetched first, and only when UseADDS is set. Then either
                        // the cells along the route or all permitted cells are requested. Those
                        // two calls start background tasks, so this step can finish before their
                        // downloads do.
                        DownLoadAIOS57Only();
                        if (route != null)
                            DownloadVoyageOnlyS57(route);
                        else
                            DownloadPermittedS57();


                    }
                    catch (Exception)
                    {
                        // Passed on, so the user is told the update failed and the error is
                        // logged below instead of the run reporting completion.
                        throw;

                    }
                    nextStepCount++;
                    //Weather Übersicht
                    if (S63ProtectionScheme.GetOptionIsEnabled(Option.TrackingOptionAllowed))
                    {
                        // This step only sends a progress message; nothing is downloaded here.
                        progressPercent = GetProgressPercentage(updateStepCount, nextStepCount);

                        ProgressChanged(this, new ProgressChangedEventArgs(progressPercent, new ProgressMessages(string.Format("Step {0} of {1} - Quamero ", nextStepCount.ToString(), updateStepCount.ToString()), "Checking For Weather Updates.")));

                        nextStepCount++;
                    }
                    // After the cell step the counter is 3. If the weather step ran it becomes 4,
                    // and Math.Min brings it back to 3, so the final message always reads "Step 3
                    // of 3" at 100 percent.
                    nextStepCount = Math.Min(nextStepCount, updateStepCount);
                    progressPercent = GetProgressPercentage(updateStepCount, nextStepCount);

                    ProgressChanged(this, new ProgressChangedEventArgs(progressPercent, new ProgressMessages(string.Format("Step {0} of {1}", nextStepCount.ToString(), updateStepCount.ToString()), "Processing Complete")));
                }
                catch (Exception ex)
                {
                    // Appends the inner exception's message when there is one, so a wrapped error
                    // also shows its cause.
                    string msg = "Online Updates: " + ex.Message;

                    if (ex.InnerException != null)
                        msg += " " + ex.InnerException.Message;

                    ProgressChanged(this, new ProgressChangedEventArgs(0, new ProgressMessages("Update Failed " + msg, string.Format("Error: {0}", ex.Message))));

                    msg += " URL: " + VesselDataUri;

                    new ExceptionHandler(ex, msg);
                }
            }
            else
                ProgressChanged(this, new ProgressChangedEventArgs(0, "Unable to connect to Internet."));
        }

        /// <summary>
        /// Downloads every permit file linked from this machine's listing page into
        /// RootFolder/Permits and returns the paths of PERMIT.TXT files to import. Any failure is
        /// logged, and whatever was gathered up to that point is returned.
        /// </summary>
        private List<String> DownloadPermitsFromServer()
        {
            var files = new List<String>();
            try
            {

                // The listing is requested at VesselDataUri/Permits/ followed by the machine GUID.
                // A response other than 200 OK yields no files.
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(VesselDataUri + "/Permits/" + MachineInfo.MachineGUID);
                HttpWebResponse webResponse = (HttpWebResponse)request.GetResponse();
                if (webResponse.StatusCode == HttpStatusCode.OK)
                {
                    StreamReader reader = new StreamReader(webResponse.GetResponseStream());

                    StringBuilder htmlString = new StringBuilder();
                    // Reads the whole response body in 256-character chunks.
                    char[] buffer = new char[256];
                    int count = reader.Read(buffer, 0, 256);
                    while (count > 0)
                    {
                        htmlString.Append(buffer, 0, count);
                        count = reader.Read(buffer, 0, 256);
                    }
                    reader.Close();
                    webResponse.Close();



                    // Finds href attributes, whether quoted or unquoted.
                    Regex hrefRg = new Regex(@"href\s*=\s*(?:[""'](?<1>[^""']*)[""']|(?<1>\S+))", RegexOptions.IgnoreCase | RegexOptions.Multiline);
                    MatchCollection hrefMatches = hrefRg.Matches(htmlString.ToString());

                    HTTPFileDownLoader httpDownLoader = new HTTPFileDownLoader(120);


                    foreach (var match in hrefMatches)
                    {
                        // Takes the first quoted text inside the match, quotes included. An
                        // unquoted href gives an empty string, which the '/' check below rejects.
                        var link = Regex.Match(((Match)match).Value, "([\"\"'](?<url>.*?)[\"\"'])", RegexOptions.IgnoreCase | RegexOptions.Multiline).Value;

                        link = link.Replace("\"", "");



                        // Keeps site-relative links that do not end in '/', which skips directory
                        // links. Example: "/vesseldata/Permits/abc/p.zip" becomes VesselDataUri +
                        // "/Permits/abc/p.zip".
                        if (link.StartsWith("/") && !link.EndsWith("/"))
                        {
                            var remoteFile = VesselDataUri + link.Replace("/vesseldata", "");

                            // Every file is saved directly in RootFolder/Permits under its own
                            // file name, so two links with the same name write to the same path.
                            var toFile = Path.Combine(SQLiteDBManager.VolumeLoader.RootFolder, "Permits", Path.GetFileName(remoteFile));

                            httpDownLoader.GetFile(remoteFile, toFile);

                            if (Path.GetExtension(toFile) == ".zip")
                            {


                                // Unzips into the same Permits folder, then collects each
                                // PERMIT.TXT found recursively there and under its "AVCS Products"
                                // subfolder. This includes files left by earlier downloads.
                                Drasavo.Data.Utils.ZipController.UnzipOnly(toFile, Path.Combine(SQLiteDBManager.VolumeLoader.RootFolder, "Permits"));

                                var firstFolder = Path.Combine(Path.GetDirectoryName(toFile));

                                if (Directory.Exists(firstFolder))
                                {
                                    var permitfiles = Directory.GetFiles(firstFolder, "PERMIT.TXT", SearchOption.AllDirectories);
                                    foreach (var file in permitfiles)
                                    {
                                        files.Add(file);
                                    }

                                }

                                firstFolder = Path.Combine(Path.GetDirectoryName(toFile), "AVCS Products");

                                if (Directory.Exists(firstFolder))
                                {
                                    var permitfiles = Directory.GetFiles(firstFolder, "PERMIT.TXT", SearchOption.AllDirectories);
                                    foreach (var file in permitfiles)
                                    {
                                        files.Add(file);
                                    }

                                }
                            }
                            else if (Path.GetFileName(toFile).Equals("PERMIT.TXT", StringComparison.OrdinalIgnoreCase))
                            {
                                files.Add(toFile);
                            }


                        }
                    }
                }

            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex);
            }
            return files;

        }

        /// <summary>
        /// Runs OnlineUpdateAllPermitted on a pool thread and does not wait for it. The
        /// continuation is empty, so the caller returns at once.
        /// </summary>
        private void DownloadPermittedS57()
        {
            if (IsLicenced().Result)
            {
                ENCDownLoadManager downloadManager;
                if (UseADDS)
                    downloadManager = this.CreateADDSDownloadManager();
                else
                    downloadManager = this.CreateQuameroDownloadManager();

                Task.Run(() =>
                {
                    downloadManager.OnlineUpdateAllPermitted();

                }).ContinueWith((Task a) =>
                {

                });
            }
        }

        /// <summary>
        /// Does nothing unless UseADDS is set. In that case it still uses the Quamero manager: it
        /// forwards progress from the manager and its loader, fetches only the latest catalogue
        /// files, then updates one named AVCS cell.
        /// </summary>
        private void DownLoadAIOS57Only()
        {
            if (UseADDS)
            {
                ENCDownLoadManager downloadManager;
                downloadManager = this.CreateQuameroDownloadManager();
                downloadManager.ProgressChanged += (o, e) => ProgressChanged(o, e);
                downloadManager.ENCDBLoader.ProgressChanged += (o, e) => ProgressChanged(o, e);
                downloadManager.OnlineUpdateLatestCatalogueFilesOnly(true);

                downloadManager.OnLineUpdateAVCSCellOnly("GB800001");




            }
        }

        /// <summary>
        /// Splits the route into legs between consecutive points, asks the database which cells
        /// each leg crosses, and requests updates for those cells. This only happens when the
        /// database manager is an AbstractSQLDBManager and the route has more than one point. The
        /// work runs on a pool thread that the caller does not wait for.
        /// </summary>
        private void DownloadVoyageOnlyS57(Route route)
        {
            ENCDownLoadManager downloadManager;
            if (UseADDS)
                downloadManager = this.CreateADDSDownloadManager();
            else
                downloadManager = this.CreateQuameroDownloadManager();

            Task.Run(() =>
            {
                if (route.Count > 1)
                    for (int i = 1; i < route.RoutePoints.Count; i++)
                    {
                        if (this.SQLiteDBManager is AbstractSQLDBManager)
                        {
                            var from = ((GeogPosition)route[i - 1]).Point;

                            var to = ((GeogPosition)route[i]).Point;

                            var cellList = (SQLiteDBManager as AbstractSQLDBManager).FindCellByLine(from, to);

                            downloadManager.OnlineUpdates(cellList);
                        }
                    }


                ;

            }).ContinueWith((Task a) =>
            {
                ;
            });
        }



        #endregion


        /// <summary>
        /// Builds a volume loader that uses the certificate at RootFolder/DigitalCertficate/IHO.CRT
        /// and imports the given permit file. Returns true when the loader's success list for the
        /// result is not empty.
        /// </summary>
        private bool ImportPermitFile(string fileName)
        {

            var errorReturned = false;
            {
                var s63RootPath = System.IO.Path.Combine(SQLiteDBManager.VolumeLoader.RootFolder, "DigitalCertficate", "IHO.CRT");

                ENCVolumeLoader up = new ENCVolumeLoader(SQLiteDBManager.VolumeLoader, SQLiteDBManager, s63RootPath, false);

                var result = up.ImportPermits(fileName, true, false);


                if (up.GetSuccessList(result).Count() > 0)
                    errorReturned = true;

            }
            return errorReturned;
        }

        /// <summary>
        /// Collects cells to delete under six rules: expired permits; on-board cells whose edition
        /// differs from the on-board edition; on-board cells whose last update number differs from
        /// the one applied; permitted cells not on board; and both inland product types when not on
        /// board. A cell that meets several rules appears once per rule.
        /// </summary>
        public void Cleanup()
        {
            var removelist = this.SQLiteDBManager.ENCs.Where(x => x.Permit.IsExpired).ToList();

            var expiredupdates = this.SQLiteDBManager.ENCs.Where(x => x.IsOnBoard && x.Edition != x.OnBoardEdition).ToList();

            removelist.AddRange(expiredupdates);

            var oldupdates = this.SQLiteDBManager.ENCs.Where(x => x.IsOnBoard && x.LastUpdateNumber != x.LastUpdateNumberApplied).ToList();

            removelist.AddRange(oldupdates);

            var noupdates = this.SQLiteDBManager.ENCs.Where(x => x.HasPermit && x.IsOnBoard != true).ToList();

            removelist.AddRange(noupdates);

            noupdates = this.SQLiteDBManager.ENCs.Where(x => x.Product.ID == (long)ProductOptions.InlandNoUpdate && x.IsOnBoard != true).ToList();

            removelist.AddRange(noupdates);

            noupdates = this.SQLiteDBManager.ENCs.Where(x => x.Product.ID == (long)ProductOptions.InlandWithUpdate && x.IsOnBoard != true).ToList();

            removelist.AddRange(noupdates);



            foreach (var cell in removelist)
            {
                this.SQLiteDBManager.Delete(cell, true);
            }

            string update = "update enc set S63Code = 0  where S63Code = 27";
            this.SQLiteDBManager.RunSQL(update);

            // A missing folder yields no files, so the flag below is still set.
            var INFOProducts = GetFilesIfFolderExists(Path.Combine(SQLiteDBManager.VolumeLoader.AVCSFolder, "INFO"), "PRODUCTS.TXT");

            var AIOSProducts = GetFilesIfFolderExists(Path.Combine(SQLiteDBManager.VolumeLoader.AVCSFolder, "AIO"), "PRODUCTS.TXT");

            var AVCSProducts = GetFilesIfFolderExists(Path.Combine(SQLiteDBManager.VolumeLoader.AVCSFolder, "ENC_ROOT", "AVCS"), "CATALOG.031");

            var AIOSCatalogs = GetFilesIfFolderExists(Path.Combine(SQLiteDBManager.VolumeLoader.AVCSFolder, "ENC_ROOT", "AIO"), "CATALOG.031");

            var AIOSPermit = Path.Combine(SQLiteDBManager.VolumeLoader.AVCSFolder, "PERMIT.TXT");

            // Deletes the PRODUCTS.TXT and CATALOG.031 files found under the INFO, AIO and
            // ENC_ROOT folders. A failed delete is logged, and the remaining files are still
            // tried.
            var fileTodelete = new List<string>();

            fileTodelete.AddRange(INFOProducts);
            fileTodelete.AddRange(AIOSProducts);
            fileTodelete.AddRange(AVCSProducts);
            fileTodelete.AddRange(AIOSCatalogs);

            foreach (var file in fileTodelete)
            {
                try
                {

                    System.IO.File.Delete(file);
                }
                catch (Exception ex)
                {
                    new ExceptionHandler(ex);
                }
            }

            // Set even when some deletes failed.
            ReImportPermitFlag = true;
        }

        /// <summary>
        /// Searches subfolders too.
        /// </summary>
        private static string[] GetFilesIfFolderExists(string folder, string pattern)
        {
            if (!Directory.Exists(folder))
                return new string[0];

            return Directory.GetFiles(folder, pattern, SearchOption.AllDirectories);
        }



    }


    /// <summary>
    /// Carried as the UserState of progress events. It holds a step heading such as "Step 1 of 3 -
    /// Permit Updates" and a detail line such as "Checking for permits". The no-network report
    /// passes a plain string instead of this type.
    /// </summary>
    public class ProgressMessages
    {

        public ProgressMessages(string stepMessage, string progressMessage)
        {

            CurrentStepMessage = stepMessage;
            CurrentProgressMessage = progressMessage;

        }

        public string CurrentStepMessage { get; set; }
        public string CurrentProgressMessage { get; set; }




    }


}
