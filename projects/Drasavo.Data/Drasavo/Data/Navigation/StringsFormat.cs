/*
 * Shared constants: date-time patterns and a cross-track distance of 3000.
 */
namespace Drasavo.Data.Navigation
{
    public class StringFormats
    {
        public const string TimeStamp = "dd-MMM-yyyy HH:mm:ss";
        public const string DateStamp = "dd-MMM-yyyy";
    }

    public class Limits
    {
        public const double CrossTrack = 3000;
    }
}
