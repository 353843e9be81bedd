/*
 * Relative and Theoretical both equal (byte)'R', so they compare equal and cannot be told apart.
 */
namespace Drasavo.IO.NMEA.Instruments
{
    public enum DirectionReference
    {
        Relative = (byte)'R',
        Theoretical = (byte)'R',
        True = (byte)'T'
    }
}
