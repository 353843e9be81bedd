/*
 * One received NMEA line with its source port and tag block. Split breaks it on commas; SleepTicks
 * is the router loop's pause in ms.
 */
namespace Drasavo.IO.NMEA
{
    public class PortMessage
    {
        public static int SleepTicks = 1000;

        public string Port { get; set; }
        public string Message { get; set; }
        public string[] Split
        {
            get { return Message.Split(",".ToCharArray()); }
        }

        public IEC61162.TagBlockHelper TagBlock { get; set; }
    }
}
