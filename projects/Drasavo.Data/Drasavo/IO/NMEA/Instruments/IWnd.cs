/*
 * An angle and speed with units and a TrafficLight; Reference is nullable, so a reading may lack
 * one.
 */
using System;

namespace Drasavo.IO.NMEA.Instruments
{
    public interface IWnd
    {
        double Angle { get; }
        double Speed { get; }
        String Units { get; }
        DirectionReference? Reference{ get; }
        TrafficLight TrafficLight { get; set; }
    }
}
