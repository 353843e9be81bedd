/*
 * Holds a position and a minimum depth for a route graph leg. A vessel can pass when its draft
 * does not exceed MinDepth, which defaults to 999.
 */
namespace Drasavo.Data.Navigation
{
    public class RouteGraphLeg : IRouteGraphLeg
    {
        public RouteGraphLeg(GeogPosition geogPosition)
        {
            GeogPosition = geogPosition;
        }

        public float MinDepth { get; set; } = 999f;

        public GeogPosition GeogPosition { get; set; }

        public bool VesselCanNavigate(IVesselInfo vessel)
        {
            return vessel.Draft <= MinDepth;
        }
    }
}
