/*
 * Adds fathom and foot depths, with unit strings, to IDpt's metre depth.
 */
using System;

namespace Drasavo.IO.NMEA.Instruments
{
    public interface IDBx : IDpt
    {
        double Fathoms { get; }
        String FatomUnits { get; }
        double Feet { get; }
        String FeetUnits { get; }
    }
}
