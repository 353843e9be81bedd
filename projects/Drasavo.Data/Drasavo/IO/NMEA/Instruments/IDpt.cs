/*
 * A depth in metres with its unit string and a settable TrafficLight.
 */
using System;

namespace Drasavo.IO.NMEA.Instruments
{
    public interface IDpt
    {
        double Meters { get; }
        String MetersUnits { get; }

        TrafficLight TrafficLight { get; set; }
    }
}
