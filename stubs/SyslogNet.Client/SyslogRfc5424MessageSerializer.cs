// Stand-in for the SyslogNet.Client package: RFC 5424 text form of a message.
using System.Globalization;
using System.Text;

namespace SyslogNet.Client.Serialization
{
    public interface ISyslogMessageSerializer
    {
        byte[] Serialize(SyslogMessage message);
    }

    /// <summary>
    /// "&lt;PRI&gt;1 TIMESTAMP HOSTNAME APP-NAME - - - MSG", PRI = facility * 8 + severity.
    /// </summary>
    public class SyslogRfc5424MessageSerializer : ISyslogMessageSerializer
    {
        public virtual byte[] Serialize(SyslogMessage message)
        {
            int priority = (int)message.Facility * 8 + (int)message.Severity;
            string text = string.Format(CultureInfo.InvariantCulture, "<{0}>1 {1} {2} {3} - - - {4}",
                priority,
                message.DateTimeOffset.ToString("yyyy-MM-ddTHH:mm:ss.ffffffzzz", CultureInfo.InvariantCulture),
                string.IsNullOrEmpty(message.HostName) ? "-" : message.HostName,
                string.IsNullOrEmpty(message.AppName) ? "-" : message.AppName.Replace(' ', '_'),
                message.Message);
            return Encoding.UTF8.GetBytes(text);
        }
    }
}
