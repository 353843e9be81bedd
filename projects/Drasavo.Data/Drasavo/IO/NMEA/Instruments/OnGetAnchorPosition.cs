/*
 * Callback that supplies a GeogPosition on request; it takes no arguments.
 */
using Drasavo.Data.Navigation;

namespace Drasavo.IO.NMEA.Instruments
{
    public delegate GeogPosition OnGetAnchorPosition();
}
