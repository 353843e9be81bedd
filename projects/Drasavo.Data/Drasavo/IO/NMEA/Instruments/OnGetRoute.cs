/*
 * Callback that supplies a Route on request, taking no arguments.
 */
using Drasavo.Data.Navigation;

namespace Drasavo.IO.NMEA.Instruments
{
    public delegate Route OnGetRoute();
}
