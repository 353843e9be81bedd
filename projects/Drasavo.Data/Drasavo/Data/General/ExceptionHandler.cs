using System;
using Drasavo.Data.Utils;

namespace Drasavo.Data.General
{
    /// <summary>
    /// Handles an exception that the caller has caught: the exception, with the caller's note when
    /// given, is written to the log and the caller carries on.
    /// </summary>
    public class ExceptionHandler
    {
        // --- construction reports the exception

        public ExceptionHandler(Exception ex) : this(ex, null)
        {
        }

        public ExceptionHandler(Exception ex, string message)
        {
            DrasavoLogger.LogError(ex, message ?? string.Empty);
        }
    }
}
