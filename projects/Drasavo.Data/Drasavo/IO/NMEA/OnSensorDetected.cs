/*
 * Declares a callback type that is handed one NmeaSensor value and returns nothing.
 */
namespace Drasavo.IO.NMEA
{
    public delegate void OnSensorDetected(NmeaSensor nmeaSensor);
}
