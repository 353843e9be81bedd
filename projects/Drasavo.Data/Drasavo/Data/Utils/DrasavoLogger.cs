using System;
using System.Diagnostics;
using System.Text.RegularExpressions;

namespace Drasavo.Data.Utils
{
    /// <summary>
    /// The program's log. Messages are message templates: each "{name}" placeholder takes the next
    /// argument in turn (as Microsoft.Extensions.Logging does). Entries go to the Trace listeners.
    /// </summary>
    public static class DrasavoLogger
    {
        private static readonly Regex placeholder = new Regex(@"\{[^{}]+\}");

        // --- information

        public static void LogInformation(string msg, params object[] args)
        {
            Trace.TraceInformation(Format(msg, args));
        }

        public static void LogInfo(string msg)
        {
            Trace.TraceInformation(msg);
        }

        // --- errors

        public static void LogError(Exception ex, string msg, params object[] args)
        {
            string text = Format(msg, args);
            Trace.TraceError(ex == null ? text : (text.Length > 0 ? text + ": " : "") + ex.ToString());
        }

        public static void LogErrMSg(string msg, params object[] args)
        {
            Trace.TraceError(Format(msg, args));
        }

        // --- template formatting

        private static string Format(string msg, object[] args)
        {
            if (msg == null) return string.Empty;
            if (args == null || args.Length == 0) return msg;
            int i = 0;
            return placeholder.Replace(msg, m => i < args.Length ? Convert.ToString(args[i++]) : m.Value);
        }
    }
}
