/*
 * None is 0, so it is the value of any unset field.
 */
namespace Drasavo.IO.NMEA.Instruments
{
    public enum AircraftType
    {
        None = 0x00,
        FixedWing = 0x01,
        Helicopter = 0x02
    }
}
