using SyslogNet.Client.Serialization;

namespace Drasavo.IO.NMEA.AlarmHandling
{
    /// <summary>
    /// The RFC 5424 form in which SysLogInterface reports the IEC 61162-450 counters.
    /// </summary>
    public class QuameroSysLog5424Serialiser : SyslogRfc5424MessageSerializer
    {
    }
}
