namespace Drasavo.IO.NMEA.Instruments
{
    /// <summary>
    /// A reading handed to a receiver's UpdateSensor (fix, heading, speed ...); each receiver
    /// takes the kinds it knows and ignores the rest.
    /// </summary>
    public interface ISensorReading
    {
    }
}
