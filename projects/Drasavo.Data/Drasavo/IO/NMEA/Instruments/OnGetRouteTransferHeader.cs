/*
 * Callback that supplies the IRouteTransferHeader for a route transfer.
 */
using Drasavo.Data.VoyagePlan;

namespace Drasavo.IO.NMEA.Instruments
{
    public delegate IRouteTransferHeader OnGetRouteTransferHeader();
}
