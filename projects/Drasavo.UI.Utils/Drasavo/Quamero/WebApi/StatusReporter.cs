/*
 * Builds periodic reports (ENC status, self-test, ship track samples, ENC access), stores each as
 * one reusable record per report type in the NMEA database's other-event history, and uploads the
 * pending ones through OEMClient. One loop runs as a state machine with a 10-minute pause per
 * step: WaitRunReport builds the track and access reports once the scheduled UTC hour arrives,
 * SendReports uploads them with retries, then Complete and Idle each take one step before waiting
 * again. A record's Status of 0 marks it pending and 1 marks it sent; each rebuild overwrites the
 * record and sets it back to 0. The constructor must run before the static RunNow has anything to
 * act on, and Startup starts the loop.
 */
#region Using Directives

using Drasavo.Data.API;
using Drasavo.IO.NMEA;
using Drasavo.IO.NMEA.DataModel;
using Drasavo.IO.NMEA.Instruments;
using Drasavo.UI.Utils;
using Drasavo.Web.Client;
using Drasavo.Data.ENC.SQLDB;
using Drasavo.Data.ENC.WebApiModel;
using Drasavo.Data.General;
using Drasavo.UI.Utils.HelperClasses;
using Drasavo.UI.Utils.SQLite;
using Quamero.SkiaUI.Reporting;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading;
using ENCAccessLog = Drasavo.Data.ENC.WebApiModel.ENCAccessLog;
#endregion

namespace Drasavo.Quamero.WebApi
{
    public class StatusReporter
    {
        #region fields

        /// <summary>
        /// Set by every constructor call, so the last instance built is the one RunNow reaches; it
        /// stays null until a StatusReporter exists.
        /// </summary>
        public static StatusReporter statusReporter;

        #endregion

        #region data-members

        private bool running;
        private bool immediateOverride;

        private Thread t;
        /// <summary>
        /// The UTC hour at or after which the next build-and-send may run. At -1 the hour check
        /// always passes, so a fresh loop sends on its first WaitRunReport step.
        /// </summary>
        private int nextScheduledHr = -1;
        /// <summary>
        /// Days of ship track to read. The sampling loop walks lookBack + 1 calendar days from the
        /// first fix, so 14 covers 15 days.
        /// </summary>
        private int lookBack = 14;
        /// <summary>
        /// Used as a divisor to space the extra track samples taken within each hour, on top of the
        /// hour's first fix.
        /// </summary>
        private int logTimesPerHr = 3;
        int lastDaySent;

        #endregion

        /// <summary>
        /// Reads positions only through the static InstrumentPanel, so it returns an empty list
        /// whenever that panel or its AlarmPanel is null. If an exception occurs partway through,
        /// the positions added before it are still returned.
        /// </summary>
        public static IQueryable<VesselTrack> GetShipTrack(string shipID, int days)
        {
            List<VesselTrack> shipTrack = new List<VesselTrack>();

            try
            {
                if (InstrumentPanel.TheInstrumentPanel != null && InstrumentPanel.TheInstrumentPanel.AlarmPanel != null)
                {
                    foreach (ITrackHistory th in InstrumentPanel.TheInstrumentPanel.AlarmPanel.DB.GetShipTrack(shipID, days))
                    {
                        // ToUpper makes this a case-insensitive filter: any source containing "DR"
                        // (for example "dr" or "GPS-DR") is dropped from the track.
                        if (th.Source.ToUpper().Contains("DR") == false)
                        {
                            VesselTrack geoPosition = new VesselTrack();
                            geoPosition.Name = th.Vessel_ID;

                            geoPosition.Latitude = th.Latitude;
                            geoPosition.Longitude = th.Longitude;
                            geoPosition.Cog = th.CoG;
                            geoPosition.Sog = th.SoG;
                            geoPosition.DateTime = th.Log_Time;

                            // Converts the day count to whole minutes; for example, a
                            // TimeToLiveDays of 2 gives 2880.
                            geoPosition.TimeToLiveMins = (long)Math.Round(new TimeSpan(VesselTrack.TimeToLiveDays, 0, 0, 0).TotalMinutes);
                            geoPosition.Source = "Quamero Vessel Tracking";

                            shipTrack.Add(geoPosition);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are handed to ExceptionHandler rather than rethrown, so callers always
                // receive a list.
                new ExceptionHandler(ex);
            }

            return shipTrack.AsQueryable();
        }

        public static void RunNow()
        {
            if (statusReporter != null)
            {
                statusReporter.RunImmediately();
            }
        }

        #region ctor

        /// <summary>
        /// The self-test report is written during construction, so it is stored even if Startup is
        /// never called.
        /// </summary>
        public StatusReporter(IDBManager nmeaDBManager, IENCSQLDBManager dbManager)
        {
            this.DBManager = dbManager;
            this.NMEADBManager = nmeaDBManager;

            statusReporter = this;

            this.LogSelfTestReport();
        }

        #endregion

        #region services

        public StatusReporterStatus StatusReporterStatus { get; set; }

        /// <summary>
        /// The null check on t prevents a second thread while one is recorded. The thread only
        /// starts the async loop, and the loop then runs on past its first await.
        /// </summary>
        public void Startup()
        {
            if (this.t == null)
            {
                this.t = new Thread(ThreadCycle);
                this.t.Start();
            }
        }

        /// <summary>
        /// Clearing running does not stop the loop at once. The loop checks the flag only after its
        /// current delay, which can last up to 10 minutes.
        /// </summary>
        public void ShutDown()
        {
            this.running = false;
            this.t = null;
        }

        /// <summary>
        /// RunENCStatusReport runs outside the try, so an exception it throws reaches the caller.
        /// </summary>
        public void LogENCStatusReport()
        {
            ENCStatusReport encStatus = ENCStatusReport.RunENCStatusReport();

            try
            {
                IOtherEventHistory log = this.NMEADBManager.OtherEventHistory.Where(x => x.ObjectType == typeof(ENCStatusReport).FullName).FirstOrDefault();

                // Each report type keeps one record, found by the type's full name. Type.ToString
                // matches FullName for these non-generic types, so a record created here is found
                // again by the lookup above.
                if (log == null)
                {
                    log = new OtherEventHistory();
                    log.ID = Guid.NewGuid().ToString();
                    log.ObjectType = typeof(ENCStatusReport).ToString();
                }

                // With a null report the record is still written. An existing record is saved
                // unchanged, and a new one is inserted without XML.
                if (encStatus != null)
                {
                    log.XML = encStatus.AsString();
                    log.Status = 0;
                    log.Time_Stamp = DateTime.UtcNow;
                }

                this.UpdateInsert(log);
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex);
            }
        }

        public void LogSelfTestReport()
        {
            try
            {
                List<SystemTest> st = new ReportHelper().GetSelfTestItems();
                SelfTestReport str = new SelfTestReport();
                str.Items = st;

                IOtherEventHistory log = this.NMEADBManager.OtherEventHistory.Where(x => x.ObjectType == typeof(SelfTestReport).FullName).FirstOrDefault();

                if (log == null)
                {
                    log = new OtherEventHistory();
                    log.ID = Guid.NewGuid().ToString();
                    log.ObjectType = typeof(SelfTestReport).ToString();
                }

                // Rebuilding overwrites the previous XML and resets Status to 0, so an already
                // sent self-test becomes pending again.
                log.XML = str.AsString();
                log.Status = 0;
                log.Time_Stamp = DateTime.UtcNow;

                this.UpdateInsert(log);
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex);
            }
        }

        /// <summary>
        /// async void: the caller cannot await it, and an exception escaping the loop is not seen
        /// by the caller. When the loop is already running it only flags an immediate run, which
        /// takes effect once that loop's current delay ends.
        /// </summary>
        public async void RunImmediately()
        {
            if (this.running)
            {
                this.immediateOverride = true;
                return;
            }

            await TryRunAndSendSatusReportsAsync(true);
        }

        /// <summary>
        /// Returns an empty list when DBManager is null or the query fails. Entries whose ENC is
        /// null are skipped.
        /// </summary>
        public List<ENCAccessLog> GetENCAccessLog(int days)
        {
            List<ENCAccessLog> rc = new List<ENCAccessLog>();

            try
            {
                if (this.DBManager != null)
                {
                    foreach (IENCAccessLog a in this.DBManager.GetUsage(days))
                    {
                        if (a.ENC != null)
                        {
                            ENCAccessLog l = new ENCAccessLog();

                            l.ProductType = a.ENC.ProducerCode;
                            l.ShortName = a.ENC.CellName;

                            // Fields whose nullable source has no value keep their default in the
                            // log entry.
                            if (a.ENC.OnBoardEdition.HasValue)
                            {
                                l.Edition = a.ENC.OnBoardEdition.Value;
                            }

                            if (a.ENC.LastUpdateNumberApplied.HasValue)
                            {
                                l.UpdatedTo = a.ENC.LastUpdateNumberApplied.Value;
                            }

                            l.AccesDate = a.AccessDate;

                            l.AccessType = a.AccessType;

                            // The null-conditional check means a missing Permit is treated the
                            // same as a missing expiry date.
                            if (a.ENC.Permit?.ExpiryDate.HasValue == true)
                            {
                                l.ExpiryDate = a.ENC.Permit.ExpiryDate.Value;
                            }

                            if (a.ENC.S63Code.HasValue)
                            {
                                l.S63ErrorCode = a.ENC.S63Code.Value;
                            }

                            rc.Add(l);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex);
            }

            return rc;
        }

        /// <summary>
        /// Samples the own-ship track to at most a few fixes per hour and stores them as the
        /// TrackLogReport record. Nothing is written when there are no fixes.
        /// </summary>
        private void LogTrackLogReport()
        {
            HashSet<VesselTrack> tl = new HashSet<VesselTrack>();

            IQueryable<VesselTrack> shipTrack = StatusReporter.GetShipTrack("ownship", this.lookBack);

            List<VesselTrack> shipPositionReports = shipTrack.OrderBy(t => t.DateTime).ToList();

            VesselTrack st = shipPositionReports.FirstOrDefault();

            if (st != null)
            {
                // Days are stepped from the earliest fix, not from today, and j runs from 0
                // through lookBack inclusive.
                for (int j = 0; j <= this.lookBack; j++)
                {
                    DateTime dayFilter = st.DateTime.AddDays(j);

                    // Matching compares only month and day, so fixes from the same date in another
                    // year fall into the same bucket.
                    List<VesselTrack> dayStTracks = shipPositionReports.Where(t => t.DateTime.Month == dayFilter.Month && t.DateTime.Day == dayFilter.Day).OrderBy(t => t.DateTime).ToList();

                    if (dayStTracks.Count > 0)
                    {
                        for (int hr = 0; hr < 24; hr++)
                        {
                            try
                            {
                                List<VesselTrack> dayAtHr = dayStTracks.Where(t => t.DateTime.Hour == hr).OrderBy(t => t.DateTime).ToList();

                                if (dayAtHr.Count > 0)
                                {
                                    // The first fix of the hour is always kept, even when the
                                    // spacing computed below is zero.
                                    VesselTrack hrStTrack = dayAtHr.FirstOrDefault(); // First of the hour
                                    if (hrStTrack != null)
                                    {
                                        if (!tl.Contains(hrStTrack))
                                        {
                                            tl.Add(hrStTrack);
                                        }
                                    }

                                    // Integer spacing between the kept fixes. With 30 fixes, 30 /
                                    // 3 = 10 keeps indexes 0, 10 and 20. With 7 fixes the spacing
                                    // is 2, which keeps 0, 2, 4 and 6. With 2 fixes the spacing is
                                    // 0, so only the first fix is kept.
                                    int interalTrackEvents = dayAtHr.Count / logTimesPerHr;

                                    if (interalTrackEvents > 0)
                                    {
                                        // Starting at k = 1 avoids adding index 0 a second time.
                                        // The Contains check skips any fix already in the set.
                                        for (int k = 1; k < dayAtHr.Count; k++)
                                        {
                                            if (k % interalTrackEvents == 0)
                                            {
                                                hrStTrack = dayAtHr[k];
                                                if (!tl.Contains(hrStTrack))
                                                {
                                                    tl.Add(hrStTrack);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                new ExceptionHandler(ex);
                            }
                        }
                    }
                }
            }

            if (tl.Count > 0)
            {
                TrackLogReport trackLogReport = new TrackLogReport();
                trackLogReport.TrackCollection = new TrackCollection(tl);

                IOtherEventHistory log = this.NMEADBManager.OtherEventHistory.Where(x => x.ObjectType == typeof(TrackLogReport).FullName).FirstOrDefault();

                if (log == null)
                {
                    log = new OtherEventHistory();
                    log.ID = Guid.NewGuid().ToString();
                    log.ObjectType = typeof(TrackLogReport).ToString();
                }

                log.XML = trackLogReport.AsString();
                log.Status = 0;
                log.Time_Stamp = DateTime.UtcNow;

                this.UpdateInsert(log);
            }
        }

        private void LogENCAccessReport()
        {
            // Covers a fixed 28-day window, independent of lookBack. Nothing is written when no
            // access entries are found.
            int lastDays = 28;

            List<ENCAccessLog> accessL = this.GetENCAccessLog(lastDays);

            if (accessL.Count > 0)
            {
                ENCAccessReport accessReport = new ENCAccessReport();
                accessReport.ENCAccessLogCollection = new ENCAccessLogCollection(accessL);

                IOtherEventHistory log = this.NMEADBManager.OtherEventHistory.Where(x => x.ObjectType == typeof(ENCAccessReport).FullName).FirstOrDefault();

                if (log == null)
                {
                    log = new OtherEventHistory();
                    log.ID = Guid.NewGuid().ToString();
                    log.ObjectType = typeof(ENCAccessReport).ToString();
                }

                log.XML = accessReport.AsString();
                log.Status = 0;
                log.Time_Stamp = DateTime.UtcNow;

                this.UpdateInsert(log);
            }
        }

        /// <summary>
        /// Returns true when no network is reported, because rc starts true and nothing is
        /// attempted. The loop then treats that step as a successful send.
        /// </summary>
        private async System.Threading.Tasks.Task<bool> SendReports()
        {
            bool rc = true;

            if (NetworkInterface.GetIsNetworkAvailable())
            {
                try
                {
                    OEMClient sr = new OEMClient(AppConfig.Current.OEMWebAPI, OEMClient.DefaultUserName, OEMClient.DefaultPassword, AppConfig.Current.RootDataFolder);

                    // Only pending records (Status 0) are selected. They are sent in this order:
                    // ENC status, track log, ENC access, then self-test.
                    List<IOtherEventHistory> rl = this.NMEADBManager.OtherEventHistory.Where(x => x.ObjectType == typeof(ENCStatusReport).FullName && x.Status == 0).ToList();
                    List<IOtherEventHistory> tl = this.NMEADBManager.OtherEventHistory.Where(x => x.ObjectType == typeof(TrackLogReport).FullName && x.Status == 0).ToList();
                    List<IOtherEventHistory> acl = this.NMEADBManager.OtherEventHistory.Where(x => x.ObjectType == typeof(ENCAccessReport).FullName && x.Status == 0).ToList();
                    IEnumerable<IOtherEventHistory> stl = this.NMEADBManager.OtherEventHistory.Where(x => x.ObjectType == typeof(SelfTestReport).FullName && x.Status == 0);

                    // The self-test query stays a lazy IEnumerable until AddRange enumerates it
                    // here.
                    rl.AddRange(tl); // Concat lists
                    rl.AddRange(acl);
                    rl.AddRange(stl);

                    // Each record is sent even after an earlier one fails. rc ends up reflecting
                    // only the last record sent; for example, a failure followed by a success
                    // returns true.
                    foreach (OtherEventHistory i in rl)
                    {
                        var response = await sr.SendReport(i);

                        // A successful record is marked sent (Status 1), time-stamped and saved
                        // right away, so a later retry resends only the records that failed.
                        if (response != null && response.IsSuccessStatusCode)
                        {
                            i.Status = 1;
                            i.Time_Stamp = DateTime.UtcNow;
                            this.UpdateInsert(i);
                            rc = true;
                        }
                        else
                        {
                            rc = false;
                        }
                    }

                    // The voyage plan is sent only when the last report succeeded, and its result
                    // becomes the return value.
                    if (rc == true)
                    {
                        rc = await sr.SendVoyagePlan();
                    }
                }
                catch (Exception ex)
                {
                    // Adds up to two levels of inner exception messages to the log text. After an
                    // exception, rc keeps whatever value it had before the throw.
                    string retryMsg = "Status Reporter - Send Reports " + ex.Message;

                    if (ex.InnerException != null)
                    {
                        retryMsg += " " + ex.InnerException.Message;
                    }

                    if (ex.InnerException != null && ex.InnerException.InnerException != null)
                    {
                        retryMsg += " " + ex.InnerException.InnerException.Message;
                    }

                    new ExceptionHandler(ex, retryMsg);
                }
            }

            return rc;
        }

        /// <summary>
        /// Tries an update first, and inserts only when the update reports zero affected rows.
        /// Callers rely on this so each report type keeps a single record.
        /// </summary>
        private void UpdateInsert(IOtherEventHistory item)
        {
            if (this.NMEADBManager.UpdateOtherEventHistory(item) == 0)
            {
                this.NMEADBManager.AddToOtherEventHistory(item);
            }
        }

        #endregion

        #region thread

        /// <summary>
        /// async void: any exception that escapes the loop cannot be observed by the thread that
        /// started it.
        /// </summary>
        private async void ThreadCycle()
        {
            await TryRunAndSendSatusReportsAsync();
        }

        /// <summary>
        /// Sets running and the override flag on entry. A call from RunImmediately while stopped
        /// therefore starts a loop that keeps going until ShutDown, not a single run.
        /// </summary>
        private async System.Threading.Tasks.Task TryRunAndSendSatusReportsAsync(bool immediately = false)
        {
            this.running = true;
            int retryCount = 0;

            this.immediateOverride = immediately;
            this.StatusReporterStatus = StatusReporterStatus.Intialise;

            do
            {
                // After a send in hour 23, nextScheduledHr becomes 24, which no hour can reach.
                // The next step that runs in UTC hour 0 resets it to -1 and refreshes the
                // self-test report.
                if (nextScheduledHr >= 24)
                {
                    if (DateTime.UtcNow.Hour == 0)
                    {
                        nextScheduledHr = -1;
                        new WindowsEventLog("Status reporter: Day roll over");
                        this.LogSelfTestReport();
                    }
                }

                // While an immediate run is pending, this is reapplied on every step, so the hour
                // check in WaitRunReport passes right away.
                if (immediateOverride)
                {
                    lastDaySent = 0;
                    nextScheduledHr = -1;
                }

                // Every state change takes one full step, so with normal delays a completed cycle
                // spends about 20 minutes in Complete and Idle before it waits for the next hour.
                if (this.StatusReporterStatus == StatusReporterStatus.Intialise)
                {
                    this.StatusReporterStatus = StatusReporterStatus.WaitRunReport;
                }
                else if (this.StatusReporterStatus == StatusReporterStatus.SendReports)
                {
                    bool result = await SendReports();

                    new WindowsEventLog($"Status Reporter: SendReports Result = {result}");

                    if(result)
                    {
                        this.StatusReporterStatus = StatusReporterStatus.Complete;
                        retryCount = 0;
                        immediateOverride = false;
                        lastDaySent = DateTime.UtcNow.DayOfYear;
                        nextScheduledHr = DateTime.UtcNow.Hour + 1;
                    }
                    else if (retryCount >= 3)
                    {
                        this.StatusReporterStatus = StatusReporterStatus.Complete;
                        retryCount = 0;
                        immediateOverride = false;
                        nextScheduledHr = DateTime.UtcNow.Hour + 1;

                        new WindowsEventLog($"Status Reporter: retry >= 3, nextScheduledHr={nextScheduledHr}");
                    }
                    else
                    {
                        // A failure below the limit keeps the state at SendReports, so the next
                        // step retries the send without rebuilding the reports.
                        retryCount++;
                    }
                }
                else if (this.StatusReporterStatus == StatusReporterStatus.Complete)
                {
                    this.StatusReporterStatus = StatusReporterStatus.Idle;
                }
                else  if (this.StatusReporterStatus == StatusReporterStatus.Idle)
                {
                    this.StatusReporterStatus = StatusReporterStatus.WaitRunReport;
                }
                else 
                {
                    // Any state not handled above, in practice WaitRunReport, lands here.
                    // Exceptions from building the reports are logged and do not stop the move to
                    // SendReports, so the older pending records are still sent.
                    if (DateTime.UtcNow.Hour >= nextScheduledHr)
                    {
                        new WindowsEventLog($"Status Reporter: Processing track log. Hour now: {DateTime.UtcNow.Hour} , nextScheduledHr={nextScheduledHr}");

                        try
                        {
                            LogTrackLogReport();

                            LogENCAccessReport();
                        }
                        catch(Exception ex)
                        {
                            new ExceptionHandler(ex, "Expection during Status Reporter; hour > nextScheduledHr");
                        }

                        this.StatusReporterStatus = StatusReporterStatus.SendReports;
                    }
                }

                // The override flag stays set through retries, so an immediate run retries every
                // half second until it succeeds or gives up.
                if (immediateOverride)
                {
                    await System.Threading.Tasks.Task.Delay(500);
                }
                else
                {
                    await System.Threading.Tasks.Task.Delay(600 * 1000); // 10 Min
                }
            } while (this.running);
        }

        #endregion

        #region private

        /// <summary>
        /// StreamWriter buffers its writes, so the Flush is needed before the stream holds the
        /// text. Rewinding to position 0 lets ReadFromStream read from the start instead of from
        /// the end.
        /// </summary>
        private void LoadFromString(string xml, AbstractXMLSerialisable item)
        {
            MemoryStream ms = new MemoryStream();

            using (ms)
            {
                StreamWriter sw = new StreamWriter(ms);
                sw.Write(xml);
                sw.Flush();

                ms.Position = 0;

                item.ReadFromStream(ms);
            }
        }

        #endregion

        #region properties

        /// <summary>
        /// Source of the ENC usage data used by GetENCAccessLog. When it is null, the access report
        /// is skipped.
        /// </summary>
        private IENCSQLDBManager DBManager { get; set; }
        /// <summary>
        /// Holds the other-event history records used by every report and send step. The
        /// constructor assumes it is non-null.
        /// </summary>
        private IDBManager NMEADBManager { get; set; }

        #endregion
    }
}
