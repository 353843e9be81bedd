/*
 * Declares float vessel dimensions and a route graph leg that holds a position and answers whether
 * a given vessel can navigate it.
 */
using Drasavo.IO.Spatial;
using Drasavo.Data.Utils;
using Drasavo.Data.ENC;

namespace Drasavo.Data.Navigation
{
    public interface IVesselInfo
    {
        float Length { get; set; }
        float Beam { get; set; }
        float Draft { get; set; }
    }

    public interface IRouteGraphLeg
    {
        GeogPosition GeogPosition { get; set; }
        bool VesselCanNavigate(IVesselInfo vessel);
    }

}
