/*
 * Replays a recorded voyage step by step. Track, alarm and NMEA records are loaded from the live
 * database or from an archive. Own-ship points (Vessel_ID "Ownship") are split from target points
 * and sorted by time. A repeating timer calls ProcessStep, which moves an index through the
 * own-ship points and appends each next point to ReplayOwnshipTrack. Each step also copies the
 * target points and alarms timed between the previous and the next own-ship point into
 * ReplayTargetTrack and ReplayAlert. Jumping by timestamp, forward wind and rewind clear those
 * replay lists and restart from the new index, all under replayLock, with OnUpdate raised after
 * each step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Drasavo.IO.NMEA.DataModel;
using System.Runtime.Serialization.Json;
using Drasavo.IO.Spatial;
using System.Threading;
using Drasavo.IO.NMEA;

namespace Quamero.Sqlite
{
    public class TrackLogReplayManager: ITrackLogReplay
    {

        /// <summary>
        /// Position in OwnShipTrackHistory of the next point to replay; it runs from 0 up to Count,
        /// and Count means the end has been reached.
        /// </summary>
        private int ownShipIndex = 0;
        /// <summary>
        /// Keeps timer ticks and caller jumps from changing the index and replay lists at the same
        /// time; Monitor locks are re-entrant, so the jump methods can call ProcessStep while
        /// already holding it.
        /// </summary>
        private readonly object replayLock = new object();
        DateTime replayStartTimeStamp;
        /// <summary>
        /// Lazy caches split from TrackHistory; null means they are rebuilt on next access, which
        /// Reset and Initialise rely on after the source lists change.
        /// </summary>
        private List<ITrackHistory> ownShipTrackHistory;
        private List<ITrackHistory> targetTrackHistory;

        public TrackLogReplayManager(IDBManager dbManager, int msInterval = 6000)
        {
            WindSpeed = 60;
            DBManager = dbManager;
            TrackHistory = new List<ITrackHistory>();
            AlarmHistory = new List<IAlarmHistory>();
            NMEAHistory = new List<INMEAHistory>();
            // Tick period in milliseconds, 6000 by default; AutoReset keeps it firing until
            // ProcessStep reaches the end and disables it.
            ExecTimer = new System.Timers.Timer(msInterval);
            ExecTimer.Elapsed += ExecTimer_Elapsed; ;
            ExecTimer.AutoReset = true;
            ReplayOwnshipTrack = new List<ITrackHistory>();
            ReplayTargetTrack = new Dictionary<string, List<ITrackHistory>>();
            ReplayAlert = new List<IAlarmHistory>();
            ArchiveDBReader = new ArchiveDBReader(DBManager.Folder);
            Initialise(dbManager);

        }

        public string FileName { get; private set; }

        public Action OnUpdate { get; set; }

        public int OwnshipIndex
        {
            get { return ownShipIndex; }

        }
        public int Count => OwnShipTrackHistory.Count();


        public ITrackHistory NextTrackPoint
        {
            get
            {
                // Indices past the end return the last point, so once the end is reached the next
                // point equals LastTrackPoint and ProcessStep adds nothing.
                if (ownShipIndex <= 0) return FirstTrackPoint;
                if(ownShipIndex<OwnShipTrackHistory.Count) return OwnShipTrackHistory[ownShipIndex];
                else return OwnShipTrackHistory.LastOrDefault();
            }
        }
        public ITrackHistory LastTrackPoint => ReplayOwnshipTrack.LastOrDefault();
        public GBounds OwnShipTrackBounds { get; private set; }

        public bool IsRunning
        {
            get
            {
                return ExecTimer.Enabled;
            }
            set
            {
                ExecTimer.Enabled = value;
            }
        }

        public DateTime ReplayStartTimeStamp { get
            {
                return replayStartTimeStamp;
            }
            set
            {
              lock (replayLock)
              {
                replayStartTimeStamp = value;
                Initialise(DBManager);
                // The live database is searched first for the latest own-ship point at or before
                // the requested time.
                var last = OwnShipTrackHistory.Where(t => t.Time_Stamp <= replayStartTimeStamp).LastOrDefault();
                if (last != null) //Current DB
                {
                    ownShipIndex = OwnShipTrackHistory.IndexOf(last);
                    FileName= "Eventlog.db";
                }
                else // Archived DBs
                {
                    // With no match in the live data, the archive covering that time is loaded; if
                    // the archive holds no own-ship points at all, the live data is reloaded, and
                    // if it has points but none before the time the index stays at 0 as set by
                    // Initialise.
                    ArchiveDBReader.LoadFrom(replayStartTimeStamp);
                    Initialise(ArchiveDBReader);
                    FileName = ArchiveDBReader.FileName;
                    last = OwnShipTrackHistory.Where(t => t.Time_Stamp <= replayStartTimeStamp).LastOrDefault();
                    if (last != null)
                        ownShipIndex = OwnShipTrackHistory.IndexOf(last);
                    else if(OwnShipTrackHistory.Count<=0)
                    {
                        Initialise(DBManager);
                        FileName = "Eventlog.db";
                    }
                        
                }
                ProcessStep();
              }
            }

        }

        public void ForwardWind()
        {
            lock (replayLock)
            {
                Reset();
                // Example: index 100, WindSpeed 60 and Count 140 give 140, which ProcessStep shows
                // as the last point before stopping the timer. Reset has dropped the replayed
                // trail, so only the point at the new index is shown.
                if (ownShipIndex + WindSpeed < Count)
                    ownShipIndex += WindSpeed;
                else
                    ownShipIndex = Count;
                ProcessStep();
            }
        }


        public void Rewind()
        {
            lock (replayLock)
            {
                Reset();
                // Example: index 50 with WindSpeed 60 clamps to 0, the first own-ship point.
                if (ownShipIndex - WindSpeed > 0)
                    ownShipIndex -= WindSpeed;
                else
                    ownShipIndex = 0;
                ProcessStep();
            }
        }

        public void DoUpdate()
        {
            OnUpdate?.Invoke();
        }

        public void Reset()
        {
            // Nulling the caches makes the next read rebuild them from the current TrackHistory.
            ownShipTrackHistory = null;
            targetTrackHistory = null;
            ReplayOwnshipTrack.Clear();
            ReplayTargetTrack.Clear();
            ReplayAlert.Clear();
        }

        public void ClearLists()
        {
            TrackHistory.Clear();
            AlarmHistory.Clear();
            NMEAHistory.Clear();
            // TrackHistory is already empty here, so a null cache is rebuilt empty by the getter
            // and then cleared.
            OwnShipTrackHistory.Clear();
            TargetTrackHistory.Clear();
        }

        public void StartReplay()
        {
            ExecTimer.Start();
        }
        public void StopReplay()
        {
            ExecTimer.Stop();
        }
        private void Initialise(IEventHistory eventHistory)
        {
            TrackHistory.Clear();
            AlarmHistory.Clear();
            NMEAHistory.Clear();

            TrackHistory.AddRange(eventHistory.TrackHistory);
            // The cache must be nulled before ComputeTrackBounds, which reads OwnShipTrackHistory
            // and would otherwise measure the previous data.
            ownShipTrackHistory = null;
            ComputeTrackBounds();

            AlarmHistory.AddRange(eventHistory.AlarmHistory);
            NMEAHistory.AddRange(eventHistory.NMEAHistory);
            Reset();
            ownShipIndex = 0;
        }

        #region ITrackLogRepplay

        public List<ITrackHistory> ReplayOwnshipTrack { get; set; }
        public Dictionary<string,List<ITrackHistory>> ReplayTargetTrack { get; set; }
        public List<IAlarmHistory> ReplayAlert { get; set; }
        public int WindSpeed { get; set; }
        #endregion

        #region Properties
        IDBManager DBManager { get;  set; }
        ArchiveDBReader ArchiveDBReader { get; set; }

        List<ITrackHistory> OwnShipTrackHistory
        {
            get
            {
                if(ownShipTrackHistory==null)
                {
                    // Own-ship points are those whose Vessel_ID equals "Ownship"; every other
                    // record is treated as a target.
                    var ordered = from th in TrackHistory where th.Vessel_ID.Equals("Ownship") orderby th.Time_Stamp select th;
                    ownShipTrackHistory = ordered.ToList();
                }

                return ownShipTrackHistory;
            }
        }

       List<ITrackHistory> TargetTrackHistory
        {
            get
            {
                if (targetTrackHistory == null)
                {
                    var ordered = from th in TrackHistory where !th.Vessel_ID.Equals("Ownship") orderby th.Time_Stamp select th;
                    targetTrackHistory = ordered.ToList();
                }

                return targetTrackHistory;
            }

        }



        ITrackHistory FirstTrackPoint => OwnShipTrackHistory.FirstOrDefault();
        List<IAlarmHistory> AlarmHistory { get; }
        List<INMEAHistory> NMEAHistory { get; }
        List<ITrackHistory> TrackHistory { get; }
        System.Timers.Timer ExecTimer { get; set; }
        #endregion
        private void ExecTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // ProcessStep takes the lock itself; listeners are called outside it, so a listener
            // waiting on the UI thread cannot deadlock with a jump made there.
            ProcessStep();
            // IsRunning is false here only when ProcessStep has just reached the end, so listeners
            // get one more update after the timer stops.
            if (!IsRunning)
            {
                ExecTimer.Stop();
                DoUpdate();
            }
        }


        private void ComputeTrackBounds()
        {
            GBounds bounds = new GBounds();
            foreach (ITrackHistory app in OwnShipTrackHistory)
            {
                float lon = app.Longitude;
                // Wraps longitude into [0, 360) before extending the bounds; for example -10
                // becomes 350 and 370 becomes 10.
                while (lon >= 360.0)
                    lon -= 360.0f;
                while (lon < 0.0)
                    lon += 360.0f;
                bounds.Extend(lon, app.Latitude);
            }
            bounds.Minimise();

            OwnShipTrackBounds = bounds;
        }

        private void ProcessStep()
        {
            lock (replayLock)
            {
                // The first step after a reset only places the starting point, since there is no
                // earlier replayed point to bound a window for targets and alarms.
                if(LastTrackPoint==null && NextTrackPoint!=null)
                {
                    ReplayOwnshipTrack.Add(NextTrackPoint);
                }
                else if(LastTrackPoint!=null && LastTrackPoint!=NextTrackPoint)
                { 
                    // The window runs from the time of the last replayed own-ship point to that of
                    // the one about to be added, both ends inclusive; the `!=` check above
                    // compares references, so an unchanged point at the end adds nothing. Target
                    // points are grouped per Vessel_ID, creating a list the first time an ID
                    // appears.
                    foreach (var target in TargetTrackHistory.Where(t=>t.Time_Stamp >=LastTrackPoint.Time_Stamp && t.Time_Stamp <=NextTrackPoint.Time_Stamp))
                    {
                        List<ITrackHistory> targetReplay = null;
                        if(!ReplayTargetTrack.TryGetValue(target.Vessel_ID,out targetReplay))
                        {
                            targetReplay = new List<ITrackHistory>();
                            ReplayTargetTrack[target.Vessel_ID]=targetReplay;
                        }
                        targetReplay.Add(target);
                    }
                    var alarm = AlarmHistory.Where(a => a.RaisedTime >= LastTrackPoint.Time_Stamp && a.RaisedTime <= NextTrackPoint.Time_Stamp);
                    ReplayAlert.AddRange(alarm);
                    ReplayOwnshipTrack.Add(NextTrackPoint);//Last
                }
                // Trace: after a reset at index 0, the first point is added and the index becomes
                // 1; each tick then adds point [index] with its window. Once the index equals
                // Count, the timer is disabled instead of advancing.
                if (ownShipIndex < OwnShipTrackHistory.Count)
                    ownShipIndex += 1;
                else
                    IsRunning = false;
            }

            DoUpdate();
        }
    }
}
