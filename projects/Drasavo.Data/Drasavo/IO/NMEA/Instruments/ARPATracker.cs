/*
 * Keeps the radar (ARPA) targets reported by TTM and TLL sentences in a dictionary keyed by target
 * number, and turns their state into alerts. The Track overloads create or update entries. When a
 * fix handler is given, a TTM target's position is derived from the latest own-ship fix.
 * ProcessTargets drops targets not refreshed within the lost-target time, raises or resets CPA
 * alarms, moves simulated targets and checks the target count against the configured maximum. Each
 * method here that reads or changes the dictionary locks it first.
 */
using Drasavo.Data;
using Drasavo.Data.Navigation;
using Drasavo.IO.NMEA.Simulation;
using System;
using System.Collections.Generic;
using System.Linq;
namespace Drasavo.IO.NMEA.Instruments
{
    public class ARPATracker : AbstractTracker, ITargetTracker
    {
        /// <summary>
        /// Public, but every access in this class locks the dictionary itself, so outside code
        /// touching it must do the same.
        /// </summary>
        public Dictionary<string, IARPATarget> TargetDictionary = new Dictionary<string, IARPATarget>();


        public ARPATracker(string name, AlarmHandling.IAlertMonitor monitor, IFixHandler getFix = null) : 
            base(getFix, name, monitor)
        {
        }

        public override int GetPriority()
        {
            return InstrumentPanel.TheInstrumentPanel.RouterConfig.ArpaAlarmPriority;
        }

        public bool IsTracking { get; set; }

        /// <summary>
        /// Falls back to 60 seconds when no instrument panel or router configuration exists.
        /// </summary>
        public int TargetsLostSeconds
        {
            get
            {
                if(InstrumentPanel.TheInstrumentPanel != null && InstrumentPanel.TheInstrumentPanel.RouterConfig != null)
                {
                    return InstrumentPanel.TheInstrumentPanel.RouterConfig.ARPATargetLostSeconds;
                }
                return 60;
            }
        }

        public IEnumerable<IARPATarget> Targets
        {
            get
            {
                // The values are copied to a list inside the lock, so enumeration later works on a
                // snapshot.
                IEnumerable<IARPATarget> t = null;
                lock (TargetDictionary)
                {
                    t = (from a in TargetDictionary.Values
                        select a).ToList();
                }

                return t;
            }
        }

        public IEnumerable<ITrackedTarget> TrackedTargets => Targets;

        /// <summary>
        /// Iterates over a copy of the values, so targets can be removed from the dictionary inside
        /// the loop. A real target older than TargetsLostSeconds is removed after its alerts are
        /// acknowledged. The exception is when ARPALostTargetEnabled is set: then a target closer
        /// than ARPALostTargetRange is kept. A fresh target has its lost alert reset and IsLost
        /// cleared.
        /// </summary>
        public void ProcessTargets(DateTime timeStamp)
        {
            lock (TargetDictionary)
            {
                foreach (IARPATarget t1 in TargetDictionary.Values.ToList())
                {
                    if(t1 is ARPATarget)
                    {
                        ARPATarget t = (ARPATarget)t1;
                        TimeSpan x = (timeStamp - t.TimeStamp);
                        if (x.TotalSeconds > TargetsLostSeconds)
                        {
                            if(!(InstrumentPanel.TheInstrumentPanel.RouterConfig.ARPALostTargetEnabled && t.Range < InstrumentPanel.TheInstrumentPanel.RouterConfig.ARPALostTargetRange))
                            {
                                AcknowledgeAlert(GetObjectId(t));
                                string x1 = GetObjectId(t);
                                TargetDictionary.Remove(x1);
                            }                            
                        }
                        else
                        {
                            ResetAlert(AlarmHandling.AlertType.TargetLost, GetObjectId(t));
                            t.IsLost = false;
                        }

                        // The CPA check runs for every real target using its IsDangerous flag, and
                        // the alarm carries the target as its data.
                        if (t.IsDangerous)
                        {
                            SetAlarm(AlarmHandling.AlertType.CPA, GetObjectId(t)).Data = t;
                        }
                        else
                        {
                            ResetAlert(AlarmHandling.AlertType.CPA, GetObjectId(t));
                        }
                    }
                    else if(t1 is SimulatedArpaTarget)
                    {
                        SimulatedArpaTarget t = (SimulatedArpaTarget)t1;
                        // Each pass advances a simulated target along a rhumb line by six seconds
                        // of travel. At speed 12 the step is 12 × 6 / 3600 = 0.02 distance units
                        // along its course.
                        t.Fix.GeogPosition = GeogPosition.RLDestination(t.Fix.GeogPosition, t.Vector.Course, t.Vector.Speed * (6.00 / (60.0 * 60.00)));
                    } 
                }

                // The count includes simulated targets. With a maximum of 40, more than 38 targets
                // raises the caution, and more than 40 also raises a category A warning.
                if (this.Targets.Count() > InstrumentPanel.TheInstrumentPanel.RouterConfig.ARPAMaxActiveTargetCount * 0.95)
                {
                    SetCaution(AlarmHandling.AlertType.MaxApproachARPA);       
                }
                else
                {
                    ResetAlert(AlarmHandling.AlertType.MaxApproachARPA);
                }

                if (this.Targets.Count() > InstrumentPanel.TheInstrumentPanel.RouterConfig.ARPAMaxActiveTargetCount)
                {
                    SetWarning(AlarmHandling.AlertType.MaxExceededARPA).IsCategoryA = true;
                }
                else
                {
                    ResetAlert(AlarmHandling.AlertType.MaxExceededARPA);
                }
            }
        }

        /// <summary>
        /// Updates the vector and raw data of a known target, or creates a new target from the
        /// sentence. Then, when the fix handler has a latest fix, it places the target using
        /// own-ship position, bearing and distance.
        /// </summary>
        public void Track(ITTM ttm)
        {
            lock(TargetDictionary)
            {
                string id = GetObjectId(ttm);
                if (TargetDictionary.TryGetValue(id, out IARPATarget t))
                {
                    t.Vector.Course = ttm.TargetCourse;
                    t.Vector.Speed = ttm.TargetSpeed;
                    t.Vector.CourseType = ttm.CourseUnits;
                    t.Data = ttm;
                }
                else
                {
                    t = new ARPATarget(ttm);
                    TargetDictionary[t.ID] = t;
                }

                if (GetFix != null)
                {
                    IFix latest = GetFix.GetLatest();
                    if(latest != null)
                    {
                        ArpaGPSFix af = new ArpaGPSFix();
                        bool hasPosition = true;
                        // Bearing units starting with "R" are relative to the bow and need a
                        // heading: heading 350 plus relative bearing 20 normalizes to 10 degrees
                        // true. Without a heading, no position is set. Other bearings are used as
                        // given.
                        if (ttm.BearingUnits.StartsWith("R"))
                        {
                            if (InstrumentPanel.IsHeadingAvailable)
                            {
                                double degree = GeogPosition.NormalizeAngle360(InstrumentPanel.TheInstrumentPanel.HeadingReceiver.Heading.Reading + ttm.BearingFromOwnShip);
                                af.GeogPosition = GeogPosition.RLDestination(latest.GeogPosition, degree, ttm.TargetDistance);
                            }
                            else
                            {
                                hasPosition = false;
                            }
                        }
                        else
                        {
                            af.GeogPosition = GeogPosition.RLDestination(latest.GeogPosition, ttm.BearingFromOwnShip, ttm.TargetDistance);
                        }


                        // Only an ARPATarget accepts the fix, and only when a position was
                        // computed. The fix takes the offset position from ArpaGPSFix.
                        Fix f = new Fix();
                        if (hasPosition)
                        {
                            f.GeogPosition = af.GeogPositionOffSet;
                        }
                        if(hasPosition && t is ARPATarget)
                        {
                            ((ARPATarget)t).AcceptFix(f);
                        }
                        
                    }
                }
                // The status flags come from substrings of the status text, so they are refreshed
                // on every sentence, whether the target is new or known.
                t.IsLost = ttm.TargetStatus.Contains("Lost");
                t.IsAcquisition = ttm.TargetStatus.Contains("Query");
                t.AcquisitionType = ttm.AcquisitionType;
                IsTracking = true;
            }
        }

        /// <summary>
        /// A known target's fix position is updated in place, or created when missing, and
        /// timestamped with the current time. A target without a fix object keeps no position, and
        /// exceptions in this step are swallowed.
        /// </summary>
        public void Track(TLL tll)
        {           
            lock (TargetDictionary)
            {                
                string id = GetObjectId(tll);
                if (TargetDictionary.TryGetValue(id, out IARPATarget t))
                {
                    try
                    {
                        if (t.Fix != null)
                        {
                            if (t.Fix.GeogPosition == null)
                            {
                                t.Fix.GeogPosition = new GeogPosition(tll.Latitude, tll.Longitude, true);
                            }
                            else
                            {
                                t.Fix.GeogPosition.Latitude = tll.Latitude;
                                t.Fix.GeogPosition.Longitude = tll.Longitude;
                            }

                            t.Fix.TimeStamp = DateTime.UtcNow;
                        }
                    }
                    catch
                    { }
                }
                else
                {
                    t = new ARPATarget(tll);
                    TargetDictionary[t.ID] = t;
                }

                t.IsLost = tll.TargetStatus.Contains("Lost");
                t.IsAcquisition = tll.TargetStatus.Contains("Query");


                IsTracking = true;
            }
        }

        /// <summary>
        /// Acts only on an alert in the Set state and only while the alarm panel exists, logging it
        /// as acknowledged. If the alert's data is an ARPATarget already flagged lost, that target
        /// is also removed.
        /// </summary>
        public override void AcknowledgeAlert(string alarmKey)
        {
            AlarmHandling.Alert a = null;
            if (AlarmDictionary.TryGetValue(alarmKey, out a))
            {
                if (a.Status == AlarmHandling.AlertStatus.Set)
                {
                    if (AlarmHandling.AlarmPanel.TheAlarmPanel != null)
                    {
                        AlarmHandling.AlarmPanel.TheAlarmPanel.LogStatusChange(a, AlarmHandling.AlertStatus.Acknowledged);

                        if(a.Data is ARPATarget)
                        {
                            ARPATarget t = (ARPATarget)(a.Data);
                            string id1 = GetObjectId(t);
                            if (t.IsLost)
                            {
                                // The lock is reentrant, so ProcessTargets can call this while
                                // already holding it.
                                lock (TargetDictionary)
                                {
                                    TargetDictionary.Remove(id1);
                                }
                            }
                        }
                    }
                }
            }            
        }

        /// <summary>
        /// Lookups key on the target number as text, so target 7 is looked up as "7".
        /// </summary>
        private string GetObjectId(ITTM ttm)
        {
            return ttm.TargetNumber.ToString();
        }

        private string GetObjectId(TLL tll)
        {
            return tll.TargetNumber.ToString();
        }

        private string GetObjectId(ARPATarget t)
        {
            return t.ID;
        }
    }
}
