/*
 * A target's ID, name, fix and vector, all read-only.
 */
using System;

namespace Drasavo.IO.NMEA.Instruments
{
    public interface ITarget
    {
        String ID { get; }
        IFix Fix { get; }
        IVesselVector Vector { get; }
        String Name { get; }
    }
}
