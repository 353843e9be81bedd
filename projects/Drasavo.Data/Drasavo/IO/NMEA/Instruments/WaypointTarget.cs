/*
 * Presents a route point as a tracked target so it can be listed beside vessels. Its fix is the
 * waypoint itself and its vector is zero speed on course 0. Range and bearing are measured from
 * own ship's latest fix. The constructor computes them once, and Refresh must be called again as
 * own ship moves.
 */
using Drasavo.Data.Navigation;

namespace Drasavo.IO.NMEA.Instruments
{
    public class WaypointTarget : ITrackedTarget
    {
        private readonly RoutePoint wayPoint;
        private readonly ITargetHandler ownShipSource;
        public WaypointTarget(RoutePoint pt, ITargetHandler ownShipSource)
        {
            this.wayPoint = pt;
            this.ownShipSource = ownShipSource;
            // RoutePoint is used directly as the fix position; a null pt makes Fix's GeogPosition
            // setter throw ArgumentNullException.
            this.Fix = new Fix { GeogPosition = pt };
            this.Vector = new VesselVector() { Speed = 0.0, SpeedType = "kn", Course = 0.0 };

            Refresh();
        }

        
        public void Refresh()
        {
            // If there is no own-ship reading, or it lacks a fix or position, the chain yields
            // null and Range and Bearing fall back to 0.
            var ownship = ownShipSource.GetOwnLatest()?.Fix?.GeogPosition;
            if (ownship != null)
            {
                Range = ownship.GCDistTo(DR);
                Bearing = ownship.RLCourseTo(DR);
            }
            else
            {
                Range = 0.0;
                Bearing = 0.0;
            }
        }

        public bool IsLost { get; set; }
        public bool IsAis { get; set; }
        public object Data { get; set; }
        public bool IsSelected { get; set; }
        public bool IsDangerous { get; set; }
        public bool IsInterceptTarget { get; set; }
        public double Range { get; set; }
        public double Bearing { get; set; }
        public string BearingType { get { return "°"; } }
        public string BearingFormatted { get { return string.Format("{0:000.00} {1}", Bearing, BearingType); } }
        /// <summary>
        /// Example: a range of 3.456 shows as "03.46 NM".
        /// </summary>
        public string RangeFormated { get { return string.Format("{0:00.00} {1}", Range, "NM"); } }
        /// <summary>
        /// Shows the current range, the same as RangeFormated.
        /// </summary>
        public string CPAFormated { get { return string.Format("{0:00.00} {1}", Range, "NM"); } }
        /// <summary>
        /// This formats the target's zero speed under the kn unit.
        /// </summary>
        public string SpeedFormated { get { return string.Format("{0:00.00} {1}", 0.0, "kn"); } }
        /// <summary>
        /// DR is the waypoint itself, so Refresh measures to the fixed point.
        /// </summary>
        public GeogPosition DR { get { return wayPoint; } }
        public string ID { get { return $"Wayp {wayPoint.Number}"; } }
        /// <summary>
        /// Fix and Vector are set only in the constructor.
        /// </summary>
        public IFix Fix { get; private set; }
        public IVesselVector Vector { get; private set; }
        public string Name { get { return wayPoint.Name; } }
        public string Text { get { return wayPoint.Text; } }
    }
}
