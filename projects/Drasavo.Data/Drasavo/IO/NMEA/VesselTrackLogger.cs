/*
 * Periodically records vessel positions into the track history table. A repeating timer samples
 * the own ship's primary and secondary fixes plus moving ARPA and AIS targets, and passes each
 * sample to Track. Track skips a sample whose timestamp matches the vessel's last cached point and
 * queues the rest. The worker thread drains that queue into the database, yielding to
 * PerformanceTuner, and raises OnUpdate. The timer and worker threads share the last-point cache
 * and the queue, and the constructor seeds the cache from the database before the timer starts.
 */
using Drasavo.Data.General;
using Drasavo.Data.Navigation;
using Drasavo.IO.NMEA.DataModel;
using Drasavo.IO.NMEA.Instruments;
using Drasavo.Quamero;
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Timers;

namespace Drasavo.IO.NMEA
{
    /// <summary>
    /// One sampled position with its course, speed and source, used both as a queue entry and as
    /// the last known point for a vessel.
    /// </summary>
    public class TrackPoint
    {
        public string Vessel_ID
        {
            get;
            set;
        }

        public GeogPosition GeogPosition
        {
            get;
            set;
        }

        public DateTime TimeStamp
        {
            get;
            set;
        }

        public double Cog
        {
            get;
            set;
        }

        public double Sog
        {
            get;
            set;
        }

        public string Source
        {
            get;
            set;
        }
    }


    public class VesselTrackLogger : AbstractLogger
    {
        /// <summary>
        /// The Own Ship's Primrey Unique Identifier
        /// </summary>
        public const string csOwnShip = "Ownship";


        /// <summary>
        /// The Own Ship's Secondary Unique Identifier
        /// </summary>
        public const string csOwnShip2 = "Ownship2";

        private System.Timers.Timer ExecTimer;
        /// <summary>
        /// Milliseconds per minute, so intervals are given in minutes: 0.5 becomes a 30000 ms
        /// timer.
        /// </summary>
        private double MinutesToTick = 60 * 1000;

        public ConcurrentDictionary<string, TrackPoint> LastTrackPointDictionary
        {
            get;
            set;
        }

        /// <summary>
        /// Seeds the last-point cache for both own-ship IDs from the database before starting the
        /// timer, so the first Track call can already skip a repeated timestamp. The timer starts
        /// here and repeats; while the tracking flags are still false, ticks record nothing.
        /// </summary>
        public VesselTrackLogger(IDBManager db, double interval):base(db)
        {
            LastTrackPointDictionary = new ConcurrentDictionary<string, TrackPoint>();
            InitialiseLastTrackPoint(csOwnShip);
            InitialiseLastTrackPoint(csOwnShip2);
            //fire tracking logger event
            ExecTimer = new System.Timers.Timer(interval * MinutesToTick);
            ExecTimer.Elapsed += ExecTimer_Elapsed;
            ExecTimer.AutoReset = true;
            ExecTimer.Start();

        }
        private void InitialiseLastTrackPoint(string vesselID)
        {
            // Matches the vessel ID case-insensitively and takes the record with the latest
            // Time_Stamp. With no record nothing is cached, and a failing conversion is swallowed
            // the same way.
            ITrackHistory itrackHistory = DB.TrackHistory.Where(th => vesselID.Equals(th.Vessel_ID, StringComparison.OrdinalIgnoreCase)).OrderByDescending(th => th.Time_Stamp).FirstOrDefault();
            if (itrackHistory != null)
            {
                try
                {
                    TrackPoint tp = new TrackPoint();
                    tp.Vessel_ID = itrackHistory.Vessel_ID;
                    tp.TimeStamp = itrackHistory.Time_Stamp;
                    tp.GeogPosition = new GeogPosition((double)itrackHistory.Latitude, (double)itrackHistory.Longitude, true);
                    tp.Cog = itrackHistory.CoG;
                    tp.Sog = itrackHistory.SoG;
                    LastTrackPointDictionary[tp.Vessel_ID] = tp;
                }
                catch
                {
                }
            }

        }
        public OnLog OnLogPosition
        {
            get;
            set;
        }
        public void ResetTrackingInterval(double newInterval)
        {
            // Uses the same minute units as the constructor.
            ExecTimer.Interval = newInterval * MinutesToTick;
        }

        /// <summary>
        /// Filled by Track on the timer thread and drained by Log on the worker thread, which is
        /// why it is a concurrent queue.
        /// </summary>
        ConcurrentQueue< TrackPoint> messageQueue = new ConcurrentQueue< TrackPoint>();

        /// <summary>
        /// Worker thread
        /// </summary>
        public override void ThreadCycle()
        {
            // Runs until IsRunning turns false, draining the queue once per cycle and sleeping
            // SleepTicks in between.
            while (IsRunning)
            {
                Log();
                Thread.Sleep(SleepTicks);
            }
        }

        /// <summary>
        /// Logs if there is a need to
        /// </summary>
        private void Log()
        {
            // Writes queued points one by one until the queue is empty. User interaction breaks
            // out of the loop and leaves the rest for the next cycle. When logging is not allowed,
            // the loop sleeps through PerformanceTuner and tries again without leaving. OnUpdate
            // fires once per drain only if at least one point was written, and any exception it
            // throws is swallowed.
            if (messageQueue.Count > 0)
            {

            TrackPoint msg;
                bool dataChanged = false;
                while (messageQueue.Count > 0)
                {

                    if (PerformanceTuner.IsUserInteracting)
                    {
                        break;
                    }
                    if (PerformanceTuner.CanLog && messageQueue.TryDequeue(out msg))
                    {
                        WriteDB(msg);
                        dataChanged = true;

                    }
                    else
                    {
                        PerformanceTuner.Sleep("Vessel Track Logger");
                    }
                }
                try
                {
                    if (dataChanged)
                    {
                        if (OnUpdate != null)
                            OnUpdate();
                    }
                }
                catch
                {
                }


            }
        }


        /// <summary>
        /// Timer callback that samples every enabled source and passes each sample to Track; it
        /// runs on a timer thread alongside the worker.
        /// </summary>
        public void ExecTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // IsTrackingOwnVessel gates own-ship logging; ARPA and AIS targets are gated by
            // their own tracking flags.
            if (IsTrackingOwnVessel)
            {
                IFix iFixOwnShip = InstrumentPanel.TheInstrumentPanel.LastFix;
                if (iFixOwnShip != null)
                {
                    IVesselVector iVv = InstrumentPanel.TheInstrumentPanel.VesselVector;
                    // After the primary fix is tracked, OnLogPosition receives its position and
                    // the manual fixing device is reinitialised; the secondary fix triggers
                    // neither.
                    Track(VesselTrackLogger.csOwnShip, iFixOwnShip.GeogPosition, iFixOwnShip.TimeStamp, iVv.Course, iVv.Speed, iFixOwnShip.FixSource);
                    if (OnLogPosition != null)
                        OnLogPosition(iFixOwnShip.GeogPosition);
                    InstrumentPanel.TheInstrumentPanel.ManualFixingDevice.Initialise();
                }
                IFix iFixOwnShip2 = InstrumentPanel.TheInstrumentPanel.LastFixSecondary;
                if (iFixOwnShip2 != null)
                {
                    IVesselVector iVv = InstrumentPanel.TheInstrumentPanel.VesselVector2;
                    Track(VesselTrackLogger.csOwnShip2, iFixOwnShip2.GeogPosition, iFixOwnShip2.TimeStamp, iVv.Course, iVv.Speed, iFixOwnShip2.FixSource);
                }

            }
            try
            {

                if (IsTrackingARPATargets && InstrumentPanel.TheInstrumentPanel.ARPAReceiver != null && InstrumentPanel.TheInstrumentPanel.ARPAReceiver.ARPATracker != null)
                {
                    // Takes a snapshot with ToList so the loop does not enumerate the tracker's
                    // live collection. Only moving targets (speed above 0) are tracked, under IDs
                    // such as "ARPA 7".
                    var t = InstrumentPanel.TheInstrumentPanel.ARPAReceiver.ARPATracker.Targets.ToList();
                    if (t != null)
                    {


                        foreach (ITrackedTarget target in t)
                        {
                            string id = string.Format("ARPA {0}", target.ID);
                            if (target.Vector.Speed > 0)
                            {
                                Track(id, target.Fix.GeogPosition, target.Fix.TimeStamp, target.Vector.Course, target.Vector.Speed);
                            }

                        }
                    }

                }
                if (IsTrackingAISTargets && InstrumentPanel.TheInstrumentPanel.AISReceiver != null && InstrumentPanel.TheInstrumentPanel.AISReceiver.AISTracker != null)
                {
                    var trackList = InstrumentPanel.TheInstrumentPanel.AISReceiver.AISTracker.TrackList;
                    if (trackList != null)
                    {


                        foreach (IAISTarget target in trackList)
                        {


                            string id = string.Format("AIS {0}", target.MMSI);
                            // Sleeping and stationary AIS targets are skipped; IDs take the form
                            // "AIS " followed by the MMSI.
                            if (!target.IsSleeping && target.Vector.Speed > 0)
                            {

                                Track(id, target.Fix.GeogPosition, target.Fix.TimeStamp, target.Vector.Course, target.Vector.Speed);
                            }

                        }
                    }
                }
            }
            catch (Exception x)
            {
                // Failures in the ARPA or AIS part go to ExceptionHandler; the own-ship part sits
                // outside this try.
                ExceptionHandler eh = new ExceptionHandler(x);
            }
        }

        /// <summary>
        /// Takes an on-demand own-ship sample with the same timestamp check as a timer tick.
        /// Returns the tracked fix, or null when own-ship tracking is off or there is no fix.
        /// OnUpdate fires in both cases, before the worker has written the point.
        /// </summary>
        public IFix LogOwnShipTimeStamp()
        {
            IFix iFix = null;
            if (IsTrackingOwnVessel && InstrumentPanel.TheInstrumentPanel.LastFix != null)
            {

                iFix = InstrumentPanel.TheInstrumentPanel.LastFix;
                IVesselVector iVv = InstrumentPanel.TheInstrumentPanel.VesselVector;
                Track(VesselTrackLogger.csOwnShip, iFix.GeogPosition, iFix.TimeStamp, iVv.Course, iVv.Speed, iFix.FixSource);
            }
            if (OnUpdate != null)
                OnUpdate();
            return iFix;
        }

        private void WriteDB(TrackPoint msg)
        {
            try
            {
                // Values narrow to float for storage. Log_Time records when the row was built,
                // while Time_Stamp keeps the fix time. If the insert fails, the error goes to
                // ExceptionHandler and that point is lost.
                ITrackHistory trackTable = new TrackHistory();
                trackTable.Vessel_ID = msg.Vessel_ID;
                trackTable.Latitude = (float)msg.GeogPosition.Latitude;
                trackTable.Longitude = (float)msg.GeogPosition.Longitude;
                trackTable.CoG = (float)msg.Cog;
                trackTable.SoG = (float)msg.Sog;
                trackTable.Log_Time = System.DateTime.UtcNow; // we are using UTC time so dont forget to use utc time when querying
                trackTable.Time_Stamp = msg.TimeStamp;
                trackTable.Source = msg.Source;
                DB.AddToTrackHistories(trackTable);
            }
            catch (Exception x)
            {
                ExceptionHandler eh = new ExceptionHandler(x);
            }
        }

        /// <summary>
        /// Ignored unless the logger is running. A point whose timestamp equals the vessel's last
        /// cached one is not queued, so two ticks that see the same unchanged fix store one row;
        /// the cache entry is replaced either way.
        /// </summary>
        public void Track(string vesselID, GeogPosition geogPosition, DateTime timeStamp, double cog, double sog, string source = "")
        {
            if (IsRunning)
            {
                TrackPoint msg = new TrackPoint();
                msg.Vessel_ID = vesselID;
                msg.GeogPosition = geogPosition;
                msg.TimeStamp = timeStamp;
                msg.Cog = cog;
                msg.Sog = sog;
                msg.Source = source;

                bool isAlreadyStored = false;
                if (LastTrackPointDictionary.ContainsKey(vesselID) && LastTrackPointDictionary[vesselID].TimeStamp == msg.TimeStamp)
                {
                    isAlreadyStored = true;
                }

                LastTrackPointDictionary[msg.Vessel_ID] = msg;
                if (!isAlreadyStored)
                {
                    messageQueue.Enqueue(msg);
                }
            }
        }

        public TrackPoint LastTrackPoint(string vesselID)
        {
            // On the first request for an ID, loads the latest stored point from the database;
            // returns null if none exists.
            if (!LastTrackPointDictionary.ContainsKey(vesselID))
            {
                InitialiseLastTrackPoint(vesselID);
            }

            TrackPoint tp = null;
            LastTrackPointDictionary.TryGetValue(vesselID, out tp);
            return tp;
        }

        public override void ShutDown()
        {
            // Stops and disposes the timer first so no new samples arrive, then discards queued
            // points without writing them and clears the cache. The sleep gives the worker one
            // SleepTicks period before the thread reference is dropped.
            ExecTimer.Stop();
            ExecTimer.Dispose();
            base.ShutDown();
            messageQueue = new ConcurrentQueue<TrackPoint>();
            LastTrackPointDictionary.Clear();
            System.Threading.Thread.Sleep(SleepTicks);
            thread = null;
        }

        /// <summary>
        /// Invoked after the worker writes points and by LogOwnShipTimeStamp.
        /// </summary>
        public Action OnUpdate
        {
            get;
            set;
        }

        /// <summary>
        /// The flags start false; ExecTimer_Elapsed reads them on every tick, so a change takes
        /// effect at the next interval.
        /// </summary>
        public bool IsTrackingOwnVessel
        {
            get;
            set;
        }

        public bool IsTrackingAISTargets
        {
            get;
            set;
        }

        public bool IsTrackingARPATargets
        {
            get;
            set;
        }
    }
}
