/*
 * Holds shared source and destination identifier settings and a fixed placeholder identifier
 * string.
 */
namespace Drasavo.IO.NMEA.IEC61162
{
    public class Constants
    {
        public static string SrcID { get; set; }
        public static string DestID { get; set; }

        # region Private Members

        public static string NoIDentifier = "XXXXXX";

        # endregion Private Members

    }

}
