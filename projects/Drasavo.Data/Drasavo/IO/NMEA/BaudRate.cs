/*
 * Lists serial line speeds; each member's value equals its rate, so casting to int yields bits per
 * second.
 */
namespace Drasavo.IO.NMEA
{
    public enum BaudRate
    {
        BaudRate4800 = 4800,
        BaudRate9600 = 9600,
        BaudRate14400 = 14400,
        BaudRate19200 = 19200,
        BaudRate28800 = 28800,
        BaudRate38400 = 38400,
        BaudRate57600 = 57600,
        BaudRate115200 = 115200
    }
}
