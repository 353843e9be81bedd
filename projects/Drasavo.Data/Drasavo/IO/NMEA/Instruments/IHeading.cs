
/*
 * A heading reading with its type string and TrafficLight, extending ISensorReading.
 */
namespace Drasavo.IO.NMEA.Instruments
{
    public interface IHeading : ISensorReading
    {
        double Reading{ get; set; }
        string ReadingType{ get; set; }

        TrafficLight TrafficLight { get; set; }
    }
}
