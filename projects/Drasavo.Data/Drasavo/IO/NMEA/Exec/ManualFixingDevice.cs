/*
 * Estimates the own ship's position by dead reckoning from a single starting fix. Initialise runs
 * from the constructor and takes that start from the logbook delegate or the vessel track logger,
 * whichever is newer, storing position, course, speed and time in fields. Each timer tick calls
 * Process, which marks the device running once a start exists and then raises OnUpdate. Reading DR
 * moves the start position along the stored course by speed times the hours elapsed since the
 * start. While running, IsRunningDRMode raises or clears a PositionFail warning, and the CoG and
 * SoG setters change the course and speed used by later DR reads.
 */
using System;
using System.Timers;
using Drasavo.IO.NMEA.Instruments;
using Drasavo.IO.NMEA.AlarmHandling;
using Drasavo.IO.Spatial;
using Drasavo.Data.Navigation;
using Drasavo.Quamero;

namespace Drasavo.IO.NMEA.Exec
{
    public class ManualFixingDevice : AbstractExecDevice
    {
        /// <summary>
        /// One Fix instance is reused and changed in place by every DR read, so every caller of DR
        /// receives this same object.
        /// </summary>
        private Fix current = new Fix();
        private bool isRunningDRMode;

        /// <summary>
        /// Sets up the vector before Initialise so the device has a White vector from construction
        /// onwards.
        /// </summary>
        public ManualFixingDevice(IFixHandler handler, IAlertMonitor monitor = null)
            :base(6000, "Position", monitor)
        {
            FixHandler = handler;
            CurrentVector = new VesselVector();
            CurrentVector.TrafficLight = TrafficLight.White;
            Initialise();
        }

        public IFixHandler FixHandler { get; private set; }

        public override void ExecTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            Process();
        }

        public bool IsRunningDRMode
        {
            get
            {
                return isRunningDRMode;
            }
            set
            {
                // Writes are ignored while the device is not running. Writing false while running
                // clears the PositionFail alert every time, even if the mode was already off.
                if (IsRunning)
                {
                    if (value != isRunningDRMode)
                    {
                        isRunningDRMode = value;
                        if (isRunningDRMode)
                        {
                            SetWarning(AlertType.PositionFail, Name, "No fix. In DR Mode");
                        }
                    }
                    if (!isRunningDRMode)
                    {
                        ResetAlert(AlertType.PositionFail, Name);
                    }
                }
            }
        }

        private void Process()
        {
            // IsRunning only becomes true here, once Initialise has found a start; nothing in this
            // class sets it back.
            if (canCalcDR)
            {
                IsRunning = true;
            }

            // OnUpdate is raised on every tick, whether or not a start exists.
            if (OnUpdate != null)
            {
                OnUpdate();
            }
        }

        /// <summary>
        /// Speed times elapsed hours gives the distance. For example, 6 kn after 30 minutes gives 6
        /// × 0.5 = 3, which is passed to RLDestination with the stored course.
        /// </summary>
        private IFix GetDR()
        {
            if (canCalcDR)
            {
                CurrentVector.Course = dCog;
                CurrentVector.CourseType = "° (true)";

                CurrentVector.Speed = dSog;
                CurrentVector.SpeedType = "kn";

                current.TimeStamp = DateTime.UtcNow;
                // Elapsed time is measured from the start fix's timestamp, not from the previous
                // DR read.
                TimeSpan t = current.TimeStamp.Subtract(lastFix.TimeStamp);
                double elapsedHours = t.TotalHours;
                // A start timestamp in the future, or a zero or negative speed, leaves the
                // position at the start point.
                if (elapsedHours > 0 && CurrentVector.Speed > 0)
                {
                    double distance = CurrentVector.Speed * elapsedHours;
                    current.GeogPosition =
                        GeogPosition.RLDestination(lastFix.GeogPosition, CurrentVector.Course, distance);
                    current.FixSource = "DR";
                    current.TrafficLight = TrafficLight.White;
                }
                else
                {
                    current.GeogPosition = lastFix.GeogPosition;
                    current.FixSource = "DR";
                    current.TrafficLight = TrafficLight.White;
                }

                return current;
            }

            // Returns null until a start has been loaded.
            return null;
        }

        private Fix lastFix;
        private GPoint pt;
        private double dCog;
        private double dSog;
        /// <summary>
        /// Becomes true once either source supplied a start; DR and Process both depend on it.
        /// </summary>
        private Boolean canCalcDR;
        private DateTime timeStamp;

        /// <summary>
        /// Returns null when no logbook delegate is set; with no logbook entry the track point alone
        /// is the start point.
        /// </summary>
        public IFix Initialise()
        {
            if (InstrumentPanel.OnGetLogbookItem != null)
            {
                if (InstrumentPanel.OnGetLogbookItem != null)
                {
                    var newFix = InstrumentPanel.OnGetLogbookItem();

                    if (newFix != null)
                    {
                        pt = new GPoint(newFix.Position.Longitude, newFix.Position.Latitude);
                        dCog = newFix.CoG;
                        dSog = newFix.SoG;
                        timeStamp = newFix.DateTime.ToUniversalTime();
                        canCalcDR = true;
                    }

                    // Priority: the logbook entry is taken first. A track point replaces it only
                    // if its timestamp is strictly later; with equal times the logbook entry
                    // stays. The logbook time is converted to UTC, while the track time is used as
                    // stored.
                    if (InstrumentPanel.TheInstrumentPanel.VesselTrackLogger != null)
                    {
                        var lastTrack = InstrumentPanel.TheInstrumentPanel.VesselTrackLogger.LastTrackPoint(VesselTrackLogger.csOwnShip);
                        if (lastTrack != null && newFix == null)
                        {
                            pt = new GPoint(lastTrack.GeogPosition.Longitude, lastTrack.GeogPosition.Latitude);
                            dCog = lastTrack.Cog;
                            dSog = lastTrack.Sog;
                            timeStamp = lastTrack.TimeStamp;
                            canCalcDR = true;
                        }
                        else if (lastTrack != null && newFix != null)
                        {
                            if (lastTrack.TimeStamp > timeStamp)
                            {
                                pt = new GPoint(lastTrack.GeogPosition.Longitude, lastTrack.GeogPosition.Latitude);
                                dCog = lastTrack.Cog;
                                dSog = lastTrack.Sog;
                                timeStamp = lastTrack.TimeStamp;
                                canCalcDR = true;
                            }
                        }
                    }

                    // The ManualFix constructor stamps the current time, so the next line restores
                    // the start's own time, which GetDR needs to measure elapsed time.
                    lastFix = new ManualFix(pt);
                    lastFix.TimeStamp = timeStamp;
                }

                return lastFix;
            }

            return null;
        }

        /// <summary>
        /// Reloads from the logbook only and ignores the track logger. If the logbook returns
        /// nothing, lastFix is rebuilt from the point and time loaded earlier.
        /// </summary>
        public void InitialiseFromManualFix()
        {
            if (InstrumentPanel.OnGetLogbookItem != null)
            {
                var newFix = InstrumentPanel.OnGetLogbookItem.Invoke();
                if (newFix != null)
                {
                    pt = new GPoint(newFix.Position.Longitude, newFix.Position.Latitude);
                    dCog = newFix.CoG;
                    dSog = newFix.SoG;
                    timeStamp = newFix.DateTime.ToUniversalTime();
                    canCalcDR = true;
                }

                lastFix = new ManualFix(pt);
                lastFix.TimeStamp = timeStamp;
            }
        }

        public Boolean IsRunning { get; private set; }

        /// <summary>
        /// Every read recomputes the position and updates CurrentVector and the shared fix.
        /// </summary>
        public IFix DR
        {
            get
            {
                return GetDR();
            }
        }

        public IVesselVector CurrentVector { get; set; }

        /// <summary>
        /// The new value reaches CurrentVector only on the next DR read.
        /// </summary>
        public double CoG
        {
            get
            {
                return dCog;
            }
            set
            {
                dCog = value;
            }
        }


        public double SoG
        {
            get
            {
                return dSog;
            }
            set
            {
                dSog = value;
            }
        }
    }





    /// <summary>
    /// Wraps a point as a fix with source "Manual", a White light and the current UTC time.
    /// </summary>
    public class ManualFix : Fix
    {
        public ManualFix(GPoint pt)
        {
            GeogPosition = new GeogPosition(pt);
            TimeStamp = DateTime.UtcNow;
            FixSource = "Manual";
            TrafficLight = TrafficLight.White;
        }
    }
}
