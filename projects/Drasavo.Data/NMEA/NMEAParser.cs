#region Using directives

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

#endregion

namespace NMEA
{
    /// <summary>
    /// Splits NMEA 0183 sentences into their header and fields, and builds sentences with their
    /// checksum. Fields stay text, except the latitude/longitude fields of the position sentences,
    /// which are turned from (d)ddmm.mmmm into signed-free decimal degrees so that the fix classes
    /// get degrees; the hemisphere letters stay in their own fields.
    /// </summary>
    public static class NMEAParser
    {
        // --- Position fields (index of latitude, index of longitude) per sentence

        private static readonly Dictionary<SentenceIdentifiers, int[]> positionFields = new Dictionary<SentenceIdentifiers, int[]>
        {
            { SentenceIdentifiers.GGA, new[] { 1, 3 } },
            { SentenceIdentifiers.GLL, new[] { 0, 2 } },
            { SentenceIdentifiers.GNS, new[] { 1, 3 } },
            { SentenceIdentifiers.RMC, new[] { 2, 4 } },
        };

        // --- Parsing

        /// <summary>
        /// Returns an NMEAStandardSentence, or an NMEAProprietarySentence for "$P..." headers; null
        /// when the text is not a sentence or its talker or sentence identifier is unknown. The
        /// checksum is not checked here (receivers check it first, when CRC checking is on).
        /// </summary>
        public static NMEASentence Parse(string sentence)
        {
            if (string.IsNullOrWhiteSpace(sentence))
            {
                return null;
            }
            string s = sentence.Trim();
            // A leading IEC 61162-450 tag block (\...\) is skipped.
            if (s.StartsWith("\\"))
            {
                int end = s.IndexOf('\\', 1);
                if (end < 0)
                {
                    return null;
                }
                s = s.Substring(end + 1);
            }
            if (s.Length < 2 || (s[0] != '$' && s[0] != '!'))
            {
                return null;
            }
            int star = s.IndexOf('*');
            string body = star >= 0 ? s.Substring(1, star - 1) : s.Substring(1);
            string[] fields = body.Split(',');
            string header = fields[0];
            object[] parameters = fields.Skip(1).Cast<object>().ToArray();

            if (header.Length >= 4 && header[0] == 'P')
            {
                ManufacturerCodes manufacturer;
                if (!Enum.TryParse(header.Substring(1, 3), out manufacturer))
                {
                    manufacturer = ManufacturerCodes.unknown;
                }
                return new NMEAProprietarySentence()
                {
                    Manufacturer = manufacturer,
                    SentenceIDString = header.Substring(4),
                    parameters = parameters
                };
            }

            if (header.Length != 5)
            {
                return null;
            }
            TalkerIdentifiers talker;
            SentenceIdentifiers id;
            if (!Enum.TryParse(header.Substring(0, 2), out talker) || !Enum.IsDefined(typeof(TalkerIdentifiers), talker)
                || !Enum.TryParse(header.Substring(2, 3), out id) || !Enum.IsDefined(typeof(SentenceIdentifiers), id)
                || char.IsDigit(header[0]) || char.IsDigit(header[2]))
            {
                return null;
            }
            int[] position;
            if (positionFields.TryGetValue(id, out position))
            {
                foreach (int i in position)
                {
                    if (i < parameters.Length)
                    {
                        parameters[i] = FromDegreesMinutes((string)parameters[i]);
                    }
                }
            }
            return new NMEAStandardSentence() { TalkerID = talker, SentenceID = id, parameters = parameters };
        }

        /// <summary>
        /// "4807.038" gives 48.1173 (degrees); text that is not a number is returned unchanged.
        /// </summary>
        private static object FromDegreesMinutes(string field)
        {
            double value;
            if (!double.TryParse(field, NumberStyles.Number, CultureInfo.InvariantCulture, out value))
            {
                return field;
            }
            double degrees = Math.Floor(value / 100.0);
            return degrees + (value - degrees * 100.0) / 60.0;
        }

        // --- Building

        /// <summary>
        /// Builds "$TTSSS,f1,f2,...*hh" followed by CR LF. Null gives an empty field, a DateTime
        /// gives hhmmss.ss, numbers use the invariant culture; a number in a position field of
        /// GGA/GLL/GNS/RMC is written as (d)ddmm.mmmm.
        /// </summary>
        public static string BuildSentence(TalkerIdentifiers talkerID, SentenceIdentifiers sentenceID, params object[] parameters)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(talkerID.ToString()).Append(sentenceID.ToString());
            int[] position;
            positionFields.TryGetValue(sentenceID, out position);
            if (parameters != null)
            {
                for (int i = 0; i < parameters.Length; i++)
                {
                    sb.Append(',');
                    object p = parameters[i];
                    if (position != null && position.Contains(i) && (p is double || p is float))
                    {
                        sb.Append(ToDegreesMinutes(Convert.ToDouble(p), i == position[1]));
                    }
                    else
                    {
                        sb.Append(FormatField(p));
                    }
                }
            }
            string body = sb.ToString();
            return string.Format("${0}*{1:X2}\r\n", body, GetCheckSum(body));
        }

        private static string FormatField(object p)
        {
            if (p == null)
            {
                return string.Empty;
            }
            if (p is DateTime)
            {
                return ((DateTime)p).ToString("HHmmss.ff", CultureInfo.InvariantCulture);
            }
            if (p is double || p is float || p is decimal)
            {
                return Convert.ToDouble(p).ToString("0.####", CultureInfo.InvariantCulture);
            }
            return Convert.ToString(p, CultureInfo.InvariantCulture);
        }

        private static string ToDegreesMinutes(double value, bool isLongitude)
        {
            value = Math.Abs(value);
            double degrees = Math.Floor(value);
            double minutes = (value - degrees) * 60.0;
            return degrees.ToString(isLongitude ? "000" : "00", CultureInfo.InvariantCulture)
                + minutes.ToString("00.0000", CultureInfo.InvariantCulture);
        }

        // --- Checksum

        /// <summary>
        /// XOR of the characters between the start delimiter ('$' or '!', skipped when present) and
        /// '*' (or the end of the text).
        /// </summary>
        public static byte GetCheckSum(string sentence)
        {
            byte checksum = 0;
            int start = sentence.Length > 0 && (sentence[0] == '$' || sentence[0] == '!') ? 1 : 0;
            for (int i = start; i < sentence.Length && sentence[i] != '*'; i++)
            {
                checksum ^= (byte)sentence[i];
            }
            return checksum;
        }
    }
}
