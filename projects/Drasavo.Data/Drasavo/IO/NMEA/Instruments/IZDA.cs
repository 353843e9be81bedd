/*
 * Holds a single settable DateTime.
 */
using Drasavo.Data.Query;
using System;

namespace Drasavo.IO.NMEA.Instruments
{
    public interface IZDA
    {
        DateTime DateTime { get; set; }
    }
}
