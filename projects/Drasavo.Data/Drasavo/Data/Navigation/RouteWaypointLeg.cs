/*
 * Presents the leg that ends at Start.NextRoutePoint. Most properties read and write that end
 * point's fields, so the leg itself stores only Start and the clearance and safety values at the
 * bottom. Every End-based member needs Start to be set and to have a following point; otherwise it
 * throws.
 */
namespace Drasavo.Data.Navigation
{
    public class RouteWaypointLeg : IRouteWaypointLeg
    {
        public RouteWaypointLeg()
        {
        }

        public RouteWaypointLeg(RoutePoint start)
        {
            Start = start;
        }

        public void SetStartRoutePoint(RoutePoint start)
        {
            Start = start;
        }

        [Newtonsoft.Json.JsonIgnore]
        public int StarboardXTDL
        {
            // The int cast drops any fraction of the stored limit, so 25.7 reads back as 25.
            get { return (int) End.CrossTrackLimitStbd; }
            set { End.CrossTrackLimitStbd = value; }
        }

        [Newtonsoft.Json.JsonIgnore]
        public int PortXTDL
        {
            get { return (int) End.CrossTrackLimitPort; }
            set { End.CrossTrackLimitPort = value; }
        }

        [Newtonsoft.Json.JsonIgnore]
        public WayPointLegGeometryType WayPointLegGeometryType
        {
            // The two enums are offset by one: a CalculationType value of 0 reads as geometry type
            // 1, and setting geometry type 1 stores 0.
            get { return (WayPointLegGeometryType) End.CalculationType + 1; }
            set { End.CalculationType = ((CalculationType) value) - 1; }
        }

        [Newtonsoft.Json.JsonIgnore]
        public double Draft
        {
            get { return End.ExpectedDraft; }
            set { End.ExpectedDraft = value; }
        }

        [Newtonsoft.Json.JsonIgnore]
        public string Note
        {
            get { return End.Text; }
            set { End.Text = value; }
        }

        [Newtonsoft.Json.JsonIgnore]
        public RoutePoint Start { get; private set; }

        [Newtonsoft.Json.JsonIgnore]
        public RoutePoint End
        {
            get { return Start.NextRoutePoint; }
        }

        [Newtonsoft.Json.JsonIgnore]
        public double DynamicUKC
        {
            get { return End.UnderKeelClearance; }
        }

        [Newtonsoft.Json.JsonIgnore]
        public double StaticUKC
        {
            // Total depth minus expected draft; for example, TotalDepth 12 and ExpectedDraft 8.5
            // give 3.5.
            get { return End.TotalDepth - End.ExpectedDraft; }
        }

        public int StarboardCL { get; set; }
        public int PortCL { get; set; }

        public double SafetyContour { get; set; }
        public double SafetyDepth { get; set; }
    }
}
