/*
 * Parses one armoured AIS sentence into its header fields and a bit-packed payload, and builds
 * report objects over those bytes on demand. The string constructor runs Decode, which splits the
 * sentence and calls Unpack. Combine appends a later fragment's payload and unpacks the whole
 * payload again, so every fragment must be added in order before a report is read. Each report
 * property builds a new object over the current Data on every access. GetBits, GetSignedBits and
 * GetText are the shared bit readers the report classes use, and Encode does the armouring in
 * reverse.
 */
using System;
using System.Globalization;
using System.Text;

namespace Drasavo.IO.NMEA.AIS
{
    /// <summary>
    /// One AIVDM/AIVDO sentence: the fragment header fields and the 6-bit armoured payload,
    /// unpacked into bytes (most significant bit first) that the report classes read.
    /// "!AIVDM,2,1,3,B,payload,0*hh": fragment count 2, fragment number 1, sequential id 3,
    /// channel B, payload, fill bits 0.
    /// </summary>
    public class AISMsg
    {
        // --- Construction

        public AISMsg()
        {
            // The empty array means AISMsgType yields UnKnown and GetBits reads zeros when a
            // sentence never decodes.
            Data = new byte[0];
        }

        /// <summary>
        /// Decodes the sentence; IsValidMessage is false when the text is not a well formed AIS
        /// sentence.
        /// </summary>
        public AISMsg(string sentence) : this()
        {
            Decode(sentence);
        }

        // --- Header fields

        public AISMsgProtocol AISMsgProtocol { get; private set; } = AISMsgProtocol.UNKNOWN;
        public int FragmentCount { get; private set; }
        public int FragmentNumber { get; private set; }
        public int SequentialId { get; private set; }
        public string Channel { get; private set; }
        public string Payload { get; private set; } = string.Empty;
        public int FillBits { get; private set; }
        public bool IsValidMessage { get; private set; }
        public DateTime ReceivedAt { get; private set; } = DateTime.UtcNow;

        /// <summary>
        /// The unpacked payload bits, 8 to a byte.
        /// </summary>
        public byte[] Data { get; private set; }

        public AISMsgType AISMsgType
        {
            // The first six payload bits hold the message type, so shifting the first byte right
            // by two gives it. For example, a payload starting with '1' gives a byte from 0x04 to
            // 0x07, which is type 1.
            get { return Data.Length > 0 ? (AISMsgType)(Data[0] >> 2) : AISMsgType.UnKnown; }
        }

        // --- Reports (each reads the same payload bytes)

        public CommonNavigationalBlock CommonNavigationalBlock { get { return new CommonNavigationalBlock(Data); } }

        public BaseStationReport BaseStationReport
        {
            get
            {
                BaseStationReport report = new BaseStationReport();
                report.Decode(Data);
                return report;
            }
        }

        public VoyagerReport VoyagerReport
        {
            get
            {
                VoyagerReport report = new VoyagerReport();
                report.Decode(Data);
                return report;
            }
        }

        public StaticDataReport StaticDataReport
        {
            get
            {
                StaticDataReport report = new StaticDataReport();
                report.Decode(Data);
                return report;
            }
        }

        public SARAircraftPositionReport SAR
        {
            get
            {
                SARAircraftPositionReport report = new SARAircraftPositionReport();
                report.Decode(Data);
                return report;
            }
        }

        public AidToNavigatonReport AidToNavigatonReport { get { return new AidToNavigatonReport(Data); } }

        public PositionReportClassB PositionReportClassB { get { return new PositionReportClassB(Data); } }

        public PositionReportClassBExtended PositionReportClassBExtended { get { return new PositionReportClassBExtended(Data); } }

        public SafetyRelatedBroadcast SafetyRelatedBroadcast { get { return new SafetyRelatedBroadcast(Data, ReceivedAt); } }

        public SafetyRelatedMessage SafetyRelatedMessage { get { return new SafetyRelatedMessage(Data, ReceivedAt); } }

        // --- Decoding

        private void Decode(string sentence)
        {
            IsValidMessage = false;
            if (string.IsNullOrEmpty(sentence))
            {
                return;
            }
            try
            {
                string s = sentence.Trim();
                int start = s.IndexOf('!');
                if (start < 0)
                {
                    return;
                }
                // Text before '!' and from '*' onwards is removed, leaving the comma-separated
                // fields, for example AIVDM,1,1,,A,payload,0.
                s = s.Substring(start + 1);
                int star = s.IndexOf('*');
                if (star >= 0)
                {
                    s = s.Substring(0, star);
                }
                string[] fields = s.Split(',');
                if (fields.Length < 7)
                {
                    return;
                }
                AISMsgProtocol protocol;
                if (!Enum.TryParse(fields[0], out protocol) || protocol == AISMsgProtocol.UNKNOWN)
                {
                    return;
                }
                AISMsgProtocol = protocol;
                int count, number, sequence, fill;
                // Fragment count and fragment number must be whole numbers of at least 1. The
                // sequential id and fill bits are optional: an empty or bad value leaves them 0,
                // because TryParse sets its output to 0 when it fails.
                if (!int.TryParse(fields[1], out count) || !int.TryParse(fields[2], out number) || count < 1 || number < 1)
                {
                    return;
                }
                int.TryParse(fields[3], out sequence);
                int.TryParse(fields[6], out fill);
                FragmentCount = count;
                FragmentNumber = number;
                SequentialId = sequence;
                Channel = fields[4];
                Payload = fields[5];
                FillBits = fill;
                Data = Unpack(Payload, FillBits);
                // A sentence whose header fields are all valid still counts as invalid when its
                // payload is empty.
                IsValidMessage = Payload.Length > 0;
            }
            catch (Exception)
            {
                // Any exception during parsing marks the message invalid instead of leaving the
                // constructor. Fields set before the failure keep their values.
                IsValidMessage = false;
            }
        }

        /// <summary>
        /// Appends the payload of the next fragment of the same message.
        /// </summary>
        public void Combine(AISMsg next)
        {
            // The payload text is joined and then unpacked from the start, so bits keep their
            // positions across the fragment boundary. The fill bits and fragment number follow the
            // latest fragment.
            Payload += next.Payload;
            FillBits = next.FillBits;
            FragmentNumber = next.FragmentNumber;
            Data = Unpack(Payload, FillBits);
        }

        private static byte[] Unpack(string payload, int fillBits)
        {
            int bits = payload.Length * 6;
            // Each character gives six bits, rounded up to whole bytes: 28 characters give 168
            // bits and 21 bytes. Unused low bits of the last byte stay 0.
            byte[] data = new byte[(bits + 7) / 8];
            for (int i = 0; i < payload.Length; i++)
            {
                // After both subtractions, characters '0' to 'W' map to 0 to 39, and '`' to 'w'
                // map to 40 to 63. For example, 'w' is 119 - 48 = 71, and minus 8 gives 63.
                int value = payload[i] - 48;
                if (value > 40)
                {
                    value -= 8;
                }
                for (int b = 0; b < 6; b++)
                {
                    if ((value & (0x20 >> b)) != 0)
                    {
                        int bit = i * 6 + b;
                        // Bit b of character i lands at absolute bit i*6+b and is stored most
                        // significant bit first within its byte.
                        data[bit / 8] |= (byte)(0x80 >> (bit % 8));
                    }
                }
            }
            return data;
        }

        /// <summary>
        /// Armours the bytes as a single-fragment "!AIVDM,1,1,,A,...,fill*hh" sentence with CR LF.
        /// </summary>
        public string Encode(byte[] data)
        {
            int bits = data.Length * 8;
            // The character count is the bit count rounded up to a multiple of six, and the
            // surplus becomes the fill field: 2 bytes are 16 bits, which gives 3 characters and
            // fill 2.
            int chars = (bits + 5) / 6;
            StringBuilder payload = new StringBuilder();
            for (int i = 0; i < chars; i++)
            {
                int value = (int)GetBits(data, i * 6, 6);
                // Reverses the mapping in Unpack: 0 to 39 become '0' to 'W', and 40 to 63 become
                // '`' to 'w'.
                payload.Append((char)(value < 40 ? value + 48 : value + 56));
            }
            string body = string.Format(CultureInfo.InvariantCulture, "AIVDM,1,1,,A,{0},{1}", payload, chars * 6 - bits);
            // The checksum is computed over the body alone, without the leading '!', and is
            // written as two hex digits after '*'.
            return string.Format("!{0}*{1:X2}\r\n", body, Decoder.GetCheckSum(body));
        }

        // --- Bit helpers

        /// <summary>
        /// AIS 6-bit text: 0-31 are '@', 'A'..'_', 32-63 are ' '..'?'.
        /// </summary>
        public static char Decode6BitChar(int value)
        {
            return (char)(value < 32 ? value + 64 : value);
        }

        /// <summary>
        /// Unsigned field of length bits from bit start; bits past the end read as 0.
        /// </summary>
        internal static long GetBits(byte[] data, int start, int length)
        {
            long value = 0;
            for (int i = start; i < start + length; i++)
            {
                value <<= 1;
                // Bits past the end of data read as 0, so reports can ask for fields that a short
                // message lacks. For example, start 8 and length 4 over { 0x00, 0xA0 } give 1010,
                // which is 10.
                if (i / 8 < data.Length && (data[i / 8] & (0x80 >> (i % 8))) != 0)
                {
                    value |= 1;
                }
            }
            return value;
        }

        internal static long GetSignedBits(byte[] data, int start, int length)
        {
            long value = GetBits(data, start, length);
            // Two's complement: when the top bit of the field is set, 2^length is subtracted, so a
            // 4-bit 1111 (15) becomes -1.
            if ((value & (1L << (length - 1))) != 0)
            {
                value -= 1L << length;
            }
            return value;
        }

        internal static string GetText(byte[] data, int start, int chars)
        {
            StringBuilder sb = new StringBuilder();
            // The loop stops early when a full six-bit character no longer fits in the data, so
            // the text can be shorter than chars.
            for (int i = 0; i < chars && start + i * 6 + 6 <= data.Length * 8; i++)
            {
                sb.Append(Decode6BitChar((int)GetBits(data, start + i * 6, 6)));
            }
            return sb.ToString();
        }
    }
}
