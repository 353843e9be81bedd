/*
 * Declares callbacks for sending ACK bytes and showing text, plus numbered syslog error codes.
 */
using Drasavo.Data.Query;
using Drasavo.Data.Utils;
using Drasavo.IO.NMEA.Exec;
using Newtonsoft.Json;
using System;

namespace Drasavo.IO.NMEA.IEC61162
{
    public delegate void OnSendACKMessage(Byte[] data);
    public delegate void OnShowText(string str);

    /// <summary>
    /// Codes start at 101, so default(SyslogError), which is 0, has no name.
    /// </summary>
    public enum SyslogError
    {
        SNFBufferOverflow = 101,
        DatagramHeaderError = 102,
        TagSentenceFormatError = 103,
        BinaryFileError = 104,
    }
}
