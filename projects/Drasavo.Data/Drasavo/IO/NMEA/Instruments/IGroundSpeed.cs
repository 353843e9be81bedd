/*
 * A ground speed in knots plus a settable TrafficLight.
 */
namespace Drasavo.IO.NMEA.Instruments
{
    public interface IGroundSpeed
    {
        double GroundSpeedKnots { get; set; }
        TrafficLight TrafficLight { get; set; }
    }
}
