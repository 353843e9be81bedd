/*
 * Models one radar-tracked target, built from either a tracked-target (ITTM) message or a target
 * latitude/longitude (TLL) message, and exposes its identity, vector, position fix and TTM-based
 * range, bearing, CPA and TCPA as numbers and formatted strings. Position updates go through
 * AcceptFix, which rejects jumps from the last accepted fix and drops that fix after five
 * rejections in a row. The intercept course builds a dead-reckoned VesselTarget from the current
 * fix and vector and passes it, with own-ship data from the InstrumentPanel singleton, to
 * InterceptCourseCalculator. ArpaGPSFix shifts its position by the negated configured ARPA offsets
 * along the current heading when a heading is available.
 */
namespace Drasavo.IO.NMEA.Instruments
{
    using Drasavo.Data.Navigation;
    using NMEA;
    using System;

    /// <summary>
    /// ARPATarget
    /// </summary>
    public class ARPATarget : IARPATarget
    {
        /// <summary>
        /// ARPATarget
        /// </summary>
        /// <param name="arpaMsg">arpaMsg</param>
        public ARPATarget(ITTM arpaMsg)
        {
            // The TTM message is kept in Data, so Range, Bearing, CPA, TCPA and the formatted
            // strings read from it; no fix is set, so Fix and DR stay null and GetInterceptCourse
            // returns 0 until AcceptFix accepts one.
            this.ID = arpaMsg.TargetNumber.ToString();
            this.Name = arpaMsg.TargetName;
            this.Vector = new VesselVector() { Course = arpaMsg.TargetCourse, CourseType = arpaMsg.CourseUnits, Speed = arpaMsg.TargetSpeed, SpeedType = "kn" };
            this.IsAis = false;
            this.Data = arpaMsg;
            this.TimeStamp = DateTime.UtcNow;
        }

        /// <summary>
        /// </summary>

        public GeogPosition DR { get { return this.Fix == null ? null : this.Fix.GeogPosition; } }

        /// <summary>
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// ARPATarget
        /// </summary>
        /// <param name="arpaMsg">ARPA msg</param>
        public ARPATarget(TLL arpaMsg)
        {
            // Seeds lastFix straight from the message without AcceptFix's range and distance
            // checks; Data stays null, so every TTM-based getter returns 0, "" or "---", and
            // Vector gets only its SpeedType.
            this.ID = arpaMsg.TargetID;
            this.Vector = new VesselVector() { SpeedType = "kn" };
            this.lastFix = new Fix();
            this.lastFix.GeogPosition = new GeogPosition(arpaMsg.Latitude, arpaMsg.Longitude, true);
            this.lastFix.TimeStamp = DateTime.UtcNow;
            this.lastFix.FixSource = "ARPA";
            this.IsAis = false;
            this.TimeStamp = DateTime.UtcNow;
        }

        /// <summary>
        /// </summary>
        public bool IsAcquisition { get; set; }

        /// <summary>
        /// </summary>
        public string AcquisitionType { get; set; }

        /// <summary>
        /// Most recently accepted fix; null until the first acceptance and again after five
        /// rejections in a row.
        /// </summary>
        private IFix lastFix;
        /// <summary>
        /// Count of rejections in a row, raised in AcceptFix and reset to 0 on each accepted fix.
        /// </summary>
        private int errorCount;

        /// <summary>
        /// </summary>
        public DateTime TimeStamp { get; set; }

        /// <summary>
        /// </summary>
        public bool IsInterceptTarget { get; set; }

        /// <summary>
        /// </summary>
        public double InterceptCourse
        {
            get
            {
                // With no instrument panel the result is 0, which cannot be told apart from a real
                // course of 0.
                if (InstrumentPanel.TheInstrumentPanel == null) return 0;
                return this.GetInterceptCourse(InstrumentPanel.TheInstrumentPanel.GetOwnLatest());
            }
        }

        /// <summary>
        /// </summary>
        public string InterceptCourseFormatted
        {
            get
            {
                // The suffix is BearingType, so a course of 7.5 with units "T" gives "007.5T", and
                // a target whose Data is not a TTM gets no suffix.
                return string.Format("{0:000.0}{1}", InterceptCourse, BearingType);
            }
        }

        /// <summary>
        /// </summary>
        /// <param name="interceptor"></param>
        /// <returns></returns>
        public double GetInterceptCourse(ITarget interceptor)
        {
            // Without a fix there is no position to dead-reckon from, so 0 is returned.
            if (this.Fix == null) return 0;
            return InterceptCourseCalculator.GetInterceptCourse(this.GetTargetAsDr(), interceptor);
        }

        /// <summary>
        /// Is fix within threshold Limit
        /// </summary>
        /// <param name="fix"></param>
        /// <returns></returns>
        public bool AcceptFix(IFix fix)
        {
            // Latitude bounds are exclusive (exactly ±90 fails) while longitude bounds are
            // inclusive; an out-of-range fix is never stored and leaves errorCount unchanged, and
            // the result only reports whether any rejections are pending.
            if (fix.GeogPosition.Latitude <= -90 || fix.GeogPosition.Latitude >= 90 ||
                    fix.GeogPosition.Longitude < -180 || fix.GeogPosition.Longitude > 180)
            {
                return this.errorCount == 0;
            }
            // Covers both a target that never had a fix and one whose fix was dropped after five
            // rejections, so the next in-range fix is taken without a distance check.
            if (this.lastFix == null)
            {
                // The caller's fix object itself is stored, and its FixSource and TimeStamp are
                // overwritten.
                this.lastFix = fix;
                this.lastFix.FixSource = "ARPA";
                this.lastFix.TimeStamp = DateTime.UtcNow;
                this.TimeStamp = this.lastFix.TimeStamp;
                this.errorCount = 0;
                return true;
            }
            // Accepts a fix less than 10 (in GCDistTo's units) from the last one and clears the
            // rejection count.
            if (this.lastFix.GeogPosition.GCDistTo(fix.GeogPosition) < 10)
            {
                this.lastFix = fix;
                this.lastFix.FixSource = "ARPA";
                this.lastFix.TimeStamp = DateTime.UtcNow;
                this.TimeStamp = this.lastFix.TimeStamp;
                this.errorCount = 0;
                return true;
            }
            else
            {
                // Example: four far-off fixes each return false and keep the old fix; the fifth
                // also returns false but clears lastFix, so the sixth in-range fix is accepted at
                // the null check.
                this.errorCount++; // Reject
                if (this.errorCount >= 5)
                {
                    // errorCount is not reset here, so until the next acceptance an out-of-range
                    // fix also returns false.
                    this.lastFix = null;
                }
                return false;
            }
        }

        /// <summary>
        /// </summary>
        public string ID { get; set; }

        /// <summary>
        /// </summary>
        public IFix Fix
        {
            get
            {
                return this.lastFix;
            }
        }

        /// <summary>
        /// </summary>
        public IVesselVector Vector { get; set; }

        /// <summary>
        /// </summary>
        public bool IsLost { get; set; }

        /// <summary>
        /// </summary>
        public bool IsAis { get; set; }

        /// <summary>
        /// </summary>
        public bool IsSelected { get; set; }

        /// <summary>
        /// </summary>
        public bool IsDangerous { get; set; }

        /// <summary>
        /// </summary>
        public object Data { get; set; }

        /// <summary>
        /// </summary>
        public double Range
        {
            get
            {
                // Range, Bearing, CPA and TCPA all come from the stored TTM and fall back to 0 for
                // any other Data, including the null left by the TLL constructor.
                if (!(this.Data is TTM))
                {
                    return 0;
                }

                return ((TTM)this.Data).TargetDistance;
            }
        }

        /// <summary>
        /// </summary>
        public double Bearing
        {
            get
            {
                if (!(this.Data is TTM))
                {
                    return 0;
                }

                return ((TTM)this.Data).BearingFromOwnShip;
            }
        }

        /// <summary>
        /// </summary>
        public string BearingType
        {
            get
            {
                // The empty fallback makes BearingFormatted and InterceptCourseFormatted print a
                // bare number with no unit.
                if (!(this.Data is TTM))
                {
                    return "";
                }

                return ((TTM)this.Data).BearingUnits;
            }
        }

        /// <summary>
        /// </summary>
        public string BearingFormatted
        {
            get
            {
                // Example: a bearing of 7.5 with units "T" gives "007.5°T"; without a TTM this
                // gives "000.0°".
                return string.Format("{0:000.0}°{1}", Bearing, BearingType);
            }
        }

        /// <summary>
        /// </summary>
        public string RangeFormated
        {
            get
            {
                if (this.Data is TTM)
                {
                    // The unit label follows the TTM's UnitType: Metric gives km, Statute gives
                    // mi, and any other value gives NM; a range of 3.456 in NM formats as "03.46
                    // NM".
                    switch (((TTM)this.Data).UnitType)
                    {
                        case UnitType.Metric:
                            return string.Format("{0:00.00} {1}", this.Range, "km");

                        case UnitType.Statute:
                            return string.Format("{0:00.00} {1}", this.Range, "mi");

                        default:
                            return string.Format("{0:00.00} {1}", this.Range, "NM");
                    }
                }

                return "---";
            }
        }

        /// <summary>
        /// </summary>
        public string CPAFormated
        {
            get
            {
                if (this.Data is TTM)
                {
                    // Uses the same unit mapping as RangeFormated, applied to the CPA value.
                    switch (((TTM)this.Data).UnitType)
                    {
                        case UnitType.Metric:
                            return string.Format("{0:00.00} {1}", this.CPA, "km");

                        case UnitType.Statute:
                            return string.Format("{0:00.00} {1}", this.CPA, "mi");

                        default:
                            return string.Format("{0:00.00} {1}", this.CPA, "NM");
                    }
                }

                return "---";
            }
        }

        /// <summary>
        /// Speed followed by its units
        /// </summary>
        public string SpeedFormated
        {
            get
            {
                if (this.Data is TTM)
                {
                    // The label comes from UnitType, not from Vector.SpeedType, which both
                    // constructors set to "kn"; the number is Vector.Speed as received.
                    switch (((TTM)this.Data).UnitType)
                    {
                        case UnitType.Metric:
                            return string.Format("{0:00.00} {1}", this.Vector.Speed, "km/h");

                        case UnitType.Statute:
                            return string.Format("{0:00.00} {1}", this.Vector.Speed, "mph");

                        default:
                            return string.Format("{0:00.00} {1}", this.Vector.Speed, "kn");
                    }
                }

                return "---";
            }
        }

        /// <summary>
        /// </summary>
        public double CPA
        {
            get
            {
                if (!(this.Data is TTM))
                {
                    return 0;
                }

                return ((TTM)this.Data).CPA;
            }
        }

        /// <summary>
        /// </summary>
        public double TCPA
        {
            get
            {
                if (!(this.Data is TTM))
                {
                    return 0;
                }

                return ((TTM)this.Data).TCPA;
            }
        }

        /// <summary>
        /// Get Basic Target Object from Current Object
        /// </summary>
        /// <returns>Target</returns>
        private VesselTarget GetTargetAsDr()
        {
            // The target's own course is used here, with the vector speed, to form the
            // dead-reckoned target for the intercept calculation.
            VesselTarget target = new VesselTarget();
            // New Fix and VesselVector objects are created, so the calculator never holds this
            // target's own Vector instance; only Course and Speed are copied into it.
            target.Name = Convert.ToString(this.ID);
            target.Fix = new Fix();
            target.Fix.GeogPosition = this.DR;
            target.Vector = new VesselVector();
            target.Vector.Course = this.Vector.Course;
            target.Vector.Speed = this.Vector.Speed;
            return target;
        }
    }

    /// <summary>
    /// </summary>
    public class ArpaGPSFix : Fix
    {
        /// <summary>
        /// </summary>
        public ArpaGPSFix()
            : base()
        {
        }

        /// <summary>
        /// </summary>
        /// <value>
        /// </value>
        public GeogPosition GeogPositionOffSet
        {
            get
            {
                // With a heading, the position is moved by the negated ArpaOffsetX and ArpaOffsetY
                // through GetShiftedPosition; without one, the unshifted position is returned.
                if (InstrumentPanel.IsHeadingAvailable)
                {
                    return base.GetShiftedPosition(InstrumentPanel.TheInstrumentPanel.HeadingReceiver.Heading.Reading, InstrumentPanel.TheInstrumentPanel.RouterConfig.ArpaOffsetX * -1, InstrumentPanel.TheInstrumentPanel.RouterConfig.ArpaOffsetY * -1);
                }
                else
                {
                    return this.GeogPosition;
                }
            }
        }
    }
}
