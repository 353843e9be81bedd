using System;

namespace Drasavo.IO.NMEA.DataModel
{
    /// <summary>
    /// A logged object other than an alarm, sentence or track point (a NAVTEX message, a report
    /// ...): its type name, its XML and a status the owner sets.
    /// </summary>
    public class OtherEventHistory : IOtherEventHistory
    {
        public string ID { get; set; }
        public DateTime Log_Time { get; set; }
        public string ObjectType { get; set; }
        public int Status { get; set; }
        public DateTime Time_Stamp { get; set; }
        public string XML { get; set; }
    }

    /// <summary>
    /// Status of a new OtherEventHistory entry (0, read as "unread" by the title bar).
    /// </summary>
    public enum OtherLogEntryStatus
    {
        Unhandled = 0
    }
}
