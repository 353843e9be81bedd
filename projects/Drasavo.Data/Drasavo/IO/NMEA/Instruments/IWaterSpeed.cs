
/*
 * A water speed in knots with its type string and TrafficLight.
 */
namespace Drasavo.IO.NMEA.Instruments
{
    public interface IWaterSpeed : ISensorReading
    {
        double WaterSpeedKnots { get; set; }
        string WaterSpeedType { get; set; }

        TrafficLight TrafficLight { get; set; }
    }
}
