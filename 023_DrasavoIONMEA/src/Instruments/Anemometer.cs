using Quamero.Media.Columns;
using Quamero.Media.Utils;

namespace Drasavo.IO.NMEA.Instruments
{
    /// <summary>
    /// Receives raw message text for processing.
    /// </summary>
    public delegate void ProcessMessages(string messages);
}
