/*
 * Lists the states of a NavTex message; Unread is 0 and so is the default.
 */
namespace Drasavo.IO.NMEA
{
    public enum NavTexMessageStatus { Unread, Read, Keep, Suppressed }
}
