/*
 * Declares an internal scan-state enum and an event delegate taking a source and message.
 */
using System.IO.Compression;
using System.Runtime.CompilerServices;
using Drasavo.Data;

namespace Drasavo.Data.General
{
    enum AlphaNumericScanMode { SCAN_START, SCAN_NUMBER, SCAN_STRING, SCAN_FINISHED }

    public delegate void QuameroEventHandlerDelegate(string source, string message);

}
