/*
 * Models a simulated target for tracking displays: course COG, speed SOG, settable range and
 * bearing with formatted strings, a dead-reckoned position DR, and CPA/TCPA against own ship.
 * CalculateTCPA solves for the time of least separation from relative east/north velocities.
 * CalculateCPA projects both vessels that far along their courses and measures the gap between
 * them. GetCPA and GetTCPA wrap this target's DR, COG and SOG in a VesselTarget for those calls.
 * The CPA and TCPA properties fetch own ship from InstrumentPanel.TheInstrumentPanel and give 0
 * without it.
 */
namespace Drasavo.IO.NMEA.Simulation
{
    using Drasavo.Data.Navigation;
    using Drasavo.IO.NMEA.Instruments;
    using Drasavo.IO.Spatial;
    using System;

	/// <summary>
	/// Simulated tracked target
	/// </summary>
	public class SimulatedTrackedTarget : ITrackedTarget
    {
		/// <summary>
		/// Multiplying degrees by this gives radians, e.g. 180 becomes π.
		/// </summary>
		private const double Deg2Rad = Math.PI / 180.0;

		/// <summary>
		/// Last result of GetRange, returned unchanged when its inputs are missing or the distance
		/// call throws; 0 before any success.
		/// </summary>
		private double rng;
		/// <summary>
		/// The same role for GetBearing.
		/// </summary>
		private double brg;

		#region Implementation of ITarget

		/// <summary>
		/// Indicates whether the tracked target has been lost from tracking
		/// </summary>
		public bool IsLost { get; set; }

		/// <summary>
		/// Indicates whether the tracked target has originated from AIS targets
		/// </summary>
		public bool IsAis { get; set; }

        /// <summary>
        /// Optional arbitrary data attached to target
        /// </summary>
        public object Data { get; set; }

        /// <summary>
        /// Indicates whether the tracked target is selected for interception
        /// </summary>
        public bool IsSelected { get; set; }

        /// <summary>
        /// Indicates whether the tracked target is within calculated danger zone
        /// </summary>
        public bool IsDangerous { get; set; }
        #endregion

        public double COG { get; set; }

        public double SOG { get; set; }

        /// <summary>
        /// Plain stored values, separate from what GetRange and GetBearing compute into rng and
        /// brg.
        /// </summary>
        public double Range { get; set; }

        public double Bearing { get; set; }

        public string BearingType
        {
            get
            {
                return "°T";
            }
        }

        public string BearingFormatted
        {
            get
            {
                // Three integer digits and one decimal, e.g. 5.27 gives 005.3°T.
                return String.Format("{0:000.0}{1}", Bearing, BearingType);
            }
        }

        public string RangeFormated { get; set; }

        public string CPAFormated { get; set; }
        public string SpeedFormated { get; set; }

        public string ID
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        public IFix Fix
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        public IVesselVector Vector
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        public string Name { get; set; }

        public GeogPosition DR
		{
			get
			{
			    if (Fix.GeogPosition != null)
			    {
                    // Elapsed hours times SOG is the distance run since the fix, e.g. SOG 12 over
                    // 30 minutes gives 6. That distance is laid off along COG as a rhumb line.
                    TimeSpan elapsed = DateTime.UtcNow - Fix.TimeStamp;
                    double distance = SOG * elapsed.TotalHours;

                    return Fix.GeogPosition.RLDestination(COG, distance);
			        
			    }
			    // Without a fix position there is nothing to dead-reckon from.
			    return null;
			}
		}

        public double CalculateTCPA(ITarget t1, ITarget t2)
        {
            double TCPA = 0;
            if (t1 != null && t1.Fix != null && t2 != null && t2.Fix != null)
            {
                try
                {
                    // Course and speed become an east (x, sine) and north (y, cosine) velocity;
                    // course 90 at speed 10 gives (10, 0).
                    double y = Math.Cos(t1.Vector.Course * Deg2Rad) * t1.Vector.Speed;
                    double x = Math.Sin(t1.Vector.Course * Deg2Rad) * t1.Vector.Speed;
                    GPoint v0 = new GPoint(x, y);
                    y = Math.Cos(t2.Vector.Course * Deg2Rad) * t2.Vector.Speed;
                    x = Math.Sin(t2.Vector.Course * Deg2Rad) * t2.Vector.Speed;
                    GPoint v1 = new GPoint(x, y);
                    // Velocity of t1 relative to t2.
                    GPoint v01 = v0 - v1;
                    double v01Sqr = (v01.x * v01.x + v01.y * v01.y);
                    // A near-zero relative speed means the separation never changes, so 0 is
                    // returned rather than dividing by almost nothing.
                    if (v01Sqr < 0.00000001)
                        return 0;

                    // Wrapped into -180..180 so that a pair straddling the antimeridian takes the
                    // short way, e.g. 179 minus -179 = 358 becomes -2.
                    double dlon = t1.Fix.GeogPosition.Longitude - t2.Fix.GeogPosition.Longitude;
                    if (dlon > 180)
                        dlon -= 360;
                    else if (dlon < -180)
                        dlon += 360;
                    // East-west separation, taken as the great-circle distance over |dlon| along
                    // t1's latitude; it is negative when t1 lies west of t2.
                    x = t1.Fix.GeogPosition.GCDistTo(new GeogPosition(t1.Fix.GeogPosition.Latitude, t1.Fix.GeogPosition.Longitude + dlon));
                    if (dlon < 0)
                        x *= -1;
                    // North-south separation in minutes of latitude, 60 per degree.
                    y = (t1.Fix.GeogPosition.Latitude - t2.Fix.GeogPosition.Latitude) * 60.0;
                    GPoint ptd10 = new GPoint(x, y);
                    // Minimises |d + v·t| over t, giving t = -(d·v)/|v|². Example: t1 on the
                    // equator heading 0 at speed 10 and t2 stationary 0.5 degrees north give d =
                    // (0, -30) and v = (0, 10), so t = 300/100 = 3. A negative t means the closest
                    // point is already past, and any exception leaves 0.
                    TCPA = -1 * (ptd10.x * v01.x + ptd10.y * v01.y) / (v01Sqr);
                }
                catch { }
            }
            return TCPA;
        }

        public double CalculateCPA(ITarget t1, ITarget t2)
        {
            double dCPA = 0;
            if (t1 != null && t1.Fix != null && t2 != null && t2.Fix != null)
            {
                try
                {
                    GeogPosition.DLong(t1.Fix.GeogPosition.Longitude, t2.Fix.GeogPosition.Longitude);
                    // TCPA times each speed gives the distance each vessel runs. The CPA is the
                    // great-circle gap between the two projected positions; with TCPA 0 it is
                    // their present distance.
                    double TCPA = CalculateTCPA(t1, t2);
                    GeogPosition p1b = t1.Fix.GeogPosition.RLDestination(t1.Vector.Course, TCPA * (t1.Vector.Speed));
                    GeogPosition p2b = t2.Fix.GeogPosition.RLDestination(t2.Vector.Course, TCPA * (t2.Vector.Speed));
                    dCPA = p1b.GCDistTo(p2b);
                }
                catch { }
            }
            return dCPA;
        }

        public IFixHandler GetFix { get; private set; }

        public double CPA
        {
            get
            {
                // Without an instrument panel there is no own ship, so CPA reads 0.
                if (InstrumentPanel.TheInstrumentPanel == null)
                {
                    return 0;
                }

                ITarget ownShipFix = InstrumentPanel.TheInstrumentPanel.GetOwnLatest();
                return GetCPA(ownShipFix);
            }
        }

        /// <summary>
        /// Passes own ship as t1 and this target as t2. Swapping the pair gives the same TCPA and
        /// CPA, because d and v both change sign.
        /// </summary>
        public double GetCPA(ITarget target)
        {
            VesselTarget targetValue = new VesselTarget();
            
            targetValue.Fix = new Fix();
            targetValue.Fix.GeogPosition = this.DR;
            targetValue.Vector = new VesselVector();
            targetValue.Vector.Course = this.COG;
            targetValue.Vector.Speed = this.SOG;
            return CalculateCPA(target, targetValue);
        }

        public double TCPA
        {
            get
            {
                if (InstrumentPanel.TheInstrumentPanel == null)
                {
                    return 0;
                }

                return GetTCPA(InstrumentPanel.TheInstrumentPanel.GetOwnLatest());
            }
        }

        public string TCPAFormated
        {
            get
            {
                // TCPA is already in minutes, e.g. 180 gives '180.00 mins'.
                return String.Format("{0:0.00} {1}", TCPA, "mins");
            }
        }

        public bool IsInterceptTarget
        {
            get
            {
                throw new NotSupportedException();
            }

            set
            {
                throw new NotSupportedException();
            }
        }

        public double GetTCPA(ITarget target)
        {
            VesselTarget targetValue = new VesselTarget();
            targetValue.Fix = new Fix();
            targetValue.Fix.GeogPosition = this.DR;

            targetValue.Vector = new VesselVector();
            targetValue.Vector.Course = this.COG;
            targetValue.Vector.Speed = this.SOG;

            // Converts hours to minutes when speeds are per hour, so the 3 from the example above
            // becomes 180.
            return CalculateTCPA(target, targetValue) * 60;
        }


        /// <summary>
        /// Calculates the length of the vector between own position and the bearing position
        /// </summary>
        /// <returns>The range</returns>
        public double GetRange()
		{
			// GetFix must be set and DR available; otherwise, or when there is no latest own fix,
			// the previous rng is returned.
			if (GetFix != null && Fix != null && DR != null)
			{
				IFix own = GetFix.GetLatest();

				if (own != null)
				{
					try
					{
						rng = own.GeogPosition.GCDistTo(DR);
					}
					catch {}
				}
			}

			return rng;
		}

		/// <summary>
		/// Calculates the bearing of own position to the bearing position along a great circle
		/// </summary>
		/// <returns>The bearing</returns>
		public double GetBearing()
		{
			if (GetFix != null && Fix != null && DR != null)
			{
				IFix own = GetFix.GetLatest();

				if (own != null)
				{
					try
					{
						// A rhumb-line course, computed by RLCourseTo; the previous brg stays when
						// inputs are missing or the call throws.
						brg = own.GeogPosition.RLCourseTo(DR);
					}
					catch {}
				}
			}

			return brg;
		}
	}
}
