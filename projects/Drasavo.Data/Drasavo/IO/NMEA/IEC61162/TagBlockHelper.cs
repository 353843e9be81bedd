using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Drasavo.IO.NMEA.IEC61162
{
    /// <summary>
    /// IEC 61162-450 sentence datagrams: "UdPbC\0" header, then a tag block
    /// "\s:SRCxxx,d:DSTxxx,n:123*hh\" in front of the NMEA sentence. Encode builds one, TryDecode
    /// and Decode split one into its parts.
    /// </summary>
    public class TagBlockHelper
    {
        // --- Constants

        public const string Header = "UdPbC\0";

        /// <summary>
        /// Source used by the simulator, so its sentences are not taken for our own output.
        /// </summary>
        public static string SimSourceID = "SI0001";

        /// <summary>
        /// Line count (n:) shared by every sender of this process, 1 to 999.
        /// </summary>
        private static int lineCount = 0;
        private static readonly object lineLock = new object();

        // --- Decoded parts

        public string Raw { get; private set; }
        public string TagOnly { get; private set; }
        public string NMEA { get; private set; }
        public string SourceID { get; private set; }
        public string DestinationID { get; private set; }
        public string Group { get; private set; }
        public int LineCount { get; private set; }
        public bool IsTagValid { get; private set; }

        // --- Encoding

        public string Encode(string nmea)
        {
            return Encode(nmea, true, "", "");
        }

        /// <summary>
        /// With withHeader the "UdPbC\0" header comes first. An empty destination or group is left
        /// out of the tag block.
        /// </summary>
        public string Encode(string nmea, bool withHeader, string destination = "", string group = "")
        {
            return Build(Constants.SrcID, nmea, withHeader, destination, group, true);
        }

        /// <summary>
        /// For sentences made on this station from another sensor's data: source only, no line count.
        /// </summary>
        public string EncodeLocal(string nmea, bool withHeader)
        {
            return Build(Constants.SrcID, nmea, withHeader, "", "", false);
        }

        public string SimEncode(string nmea, bool withHeader, string destination = "", string group = "")
        {
            return Build(SimSourceID, nmea, withHeader, destination, group, true);
        }

        private string Build(string source, string nmea, bool withHeader, string destination, string group, bool withLineCount)
        {
            List<string> parts = new List<string>();
            if (!string.IsNullOrEmpty(group))
            {
                parts.Add("g:" + group);
            }
            parts.Add("s:" + (string.IsNullOrEmpty(source) ? Constants.NoIDentifier : source));
            if (!string.IsNullOrEmpty(destination))
            {
                parts.Add("d:" + destination);
            }
            if (withLineCount)
            {
                lock (lineLock)
                {
                    lineCount = lineCount >= 999 ? 1 : lineCount + 1;
                    parts.Add("n:" + lineCount.ToString(CultureInfo.InvariantCulture));
                }
            }
            string tag = string.Join(",", parts);
            string sentence = (nmea ?? string.Empty).TrimEnd('\r', '\n');
            return string.Format("{0}\\{1}*{2:X2}\\{3}\r\n", withHeader ? Header : "", tag, global::NMEA.NMEAParser.GetCheckSum(tag), sentence);
        }

        // --- Decoding

        /// <summary>
        /// Splits the datagram; true when a tag block with a correct checksum is found and, if it
        /// names a destination, the destination is srcID. Counts the errors in IEC450Counters.
        /// </summary>
        public bool TryDecode(string msg, string srcID)
        {
            if (!Decode(msg))
            {
                return false;
            }
            if (!string.IsNullOrEmpty(DestinationID) && !string.IsNullOrEmpty(srcID) && DestinationID != srcID)
            {
                return false;
            }
            IEC450Counters.IncSuccessCount();
            return true;
        }

        /// <summary>
        /// Splits the datagram into its parts; NMEA gets the sentence even when the tag block is
        /// missing or bad, IsTagValid says whether the tag block was good.
        /// </summary>
        public bool Decode(string msg)
        {
            IsTagValid = false;
            Raw = msg;
            NMEA = string.Empty;
            TagOnly = string.Empty;
            if (string.IsNullOrEmpty(msg))
            {
                return false;
            }
            try
            {
                string text = msg.StartsWith(Header) ? msg.Substring(Header.Length) : msg;
                text = text.TrimStart('\0');
                int first = text.IndexOf('\\');
                int second = first >= 0 ? text.IndexOf('\\', first + 1) : -1;
                if (first < 0 || second < 0)
                {
                    NMEA = text;
                    IEC450Counters.IncTagFrameError();
                    return false;
                }
                TagOnly = text.Substring(first, second - first + 1);
                NMEA = text.Substring(second + 1);
                string tag = text.Substring(first + 1, second - first - 1);
                int star = tag.IndexOf('*');
                if (star < 0)
                {
                    IEC450Counters.IncTagSyntaxError();
                    return false;
                }
                string body = tag.Substring(0, star);
                int checkSum;
                if (!int.TryParse(tag.Substring(star + 1), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out checkSum)
                    || checkSum != global::NMEA.NMEAParser.GetCheckSum(body))
                {
                    IEC450Counters.IncTagCheckSumError();
                    return false;
                }
                foreach (string part in body.Split(','))
                {
                    if (part.Length < 2 || part[1] != ':')
                    {
                        IEC450Counters.IncTagSyntaxError();
                        return false;
                    }
                    string value = part.Substring(2);
                    switch (part[0])
                    {
                        case 's': SourceID = value; break;
                        case 'd': DestinationID = value; break;
                        case 'g': Group = value; break;
                        case 'n':
                            int n;
                            int.TryParse(value, out n);
                            LineCount = n;
                            break;
                    }
                }
                IsTagValid = !string.IsNullOrEmpty(SourceID);
                return IsTagValid;
            }
            catch (Exception ex)
            {
                IEC450Counters.IncTagBlockFormatError(ex);
                return false;
            }
        }
    }
}
