using System;
using Drasavo.Data.Utils;

namespace Drasavo.Data.General
{
    /// <summary>
    /// Writes a status or audit message to the application event log; with an exception the entry
    /// is an error. The entry goes to the program's log (DrasavoLogger).
    /// </summary>
    public class WindowsEventLog
    {
        // --- construction writes the entry

        public WindowsEventLog(string message) : this(null, message)
        {
        }

        public WindowsEventLog(Exception ex, string message)
        {
            if (ex == null)
                DrasavoLogger.LogInfo(message);
            else
                DrasavoLogger.LogError(ex, message);
        }
    }
}
