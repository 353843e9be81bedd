// Stand-in for the SyslogNet.Client package (not served by the registry): the message, severity,
// RFC 5424 serializer and UDP sender that SysLogInterface (023) calls, and nothing more.
using System;

namespace SyslogNet.Client
{
    public enum Severity
    {
        Emergency = 0,
        Alert = 1,
        Critical = 2,
        Error = 3,
        Warning = 4,
        Notice = 5,
        Informational = 6,
        Debug = 7
    }

    public enum Facility
    {
        UserLevelMessages = 1
    }

    public class SyslogMessage
    {
        public SyslogMessage(Severity severity, string appName, string message)
        {
            Severity = severity;
            AppName = appName;
            Message = message;
            DateTimeOffset = System.DateTimeOffset.Now;
            HostName = Environment.MachineName;
        }

        public Facility Facility { get; } = Facility.UserLevelMessages;
        public Severity Severity { get; }
        public string AppName { get; }
        public string Message { get; }
        public string HostName { get; }
        public DateTimeOffset DateTimeOffset { get; }
    }
}
