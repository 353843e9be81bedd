/*
 * Callback that returns a zone as a list of GPoint values.
 */
using System.Collections.Generic;

using Drasavo.IO.Spatial;

namespace Drasavo.IO.NMEA.Instruments
{
    public delegate List<GPoint> OnGetZone();
}
