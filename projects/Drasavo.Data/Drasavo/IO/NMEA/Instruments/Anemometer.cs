
/*
 * Declares a callback that takes the messages as one string.
 */
namespace Drasavo.IO.NMEA.Instruments
{
    public delegate void ProcessMessages(string messages);
}
