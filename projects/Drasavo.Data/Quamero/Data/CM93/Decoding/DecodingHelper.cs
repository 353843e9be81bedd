/*
 * Extension methods on BinaryReader for CM93 records: peeking, fixed-width and zero-terminated
 * strings, and packed dates and times. It also turns raw bytes into text by lexical level: Lex0
 * and Lex1 use ISO 8859-1, UCS2 uses little-endian UTF-16, and Lex10 uses a byte-by-byte map. The
 * attribute reader depends on DecodeCM93String, ReadCM93Date and ReadCM93Time.
 */
namespace Quamero.Data.CM93.Decoding
{
    using Quamero.Data.IHO;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Text;

    public static class DecodingHelper
    {
        #region Reader helpers

        /// <summary>
        /// Single-byte decoder used for Lex0 and Lex1, so every byte maps to exactly one character.
        /// </summary>
        private static readonly Encoding ISO8859_1 = Encoding.GetEncoding("ISO8859-1");

        /// <summary>
        /// Lex10 map for bytes 0xB0 and above, from each byte to a UTF-16 code unit. A byte that is
        /// not in this table decodes as '?'.
        /// </summary>
        private static readonly Dictionary<byte, ushort> lexical10Lookup = new Dictionary<byte, ushort> {
            { 0xb0, 0x0404 },
            { 0xb1, 0x0454 },
            { 0xb2, 0x0407 },
            { 0xb3, 0x0457 },
            { 0xb4, 0x0490 },
            { 0xb5, 0x0491 },
            { 0xb6, 0x100 },
            { 0xb7, 0x146 },
            { 0xb8, 0x406 },
            { 0xb9, 0x456 },
            { 0xbb, 0x402 },
            { 0xbc, 0x409 },
            { 0xbd, 0x40a },
            { 0xbe, 0x40b },
            { 0xbf, 0x40f },
            { 0xc0, 0xfc },
            { 0xc1, 0xe4 },
            { 0xc2, 0xc4 },
            { 0xc3, 0xf6 },
            { 0xc4, 0xd6 },
            { 0xc5, 0xdc },
            { 0xc6, 0x101 },
            { 0xc7, 0xf5 },
            { 0xc8, 0xd5 },
            { 0xc9, 0x408 },
            { 0xca, 0x458 },
            { 0xcb, 0x452 },
            { 0xcc, 0x459 },
            { 0xcd, 0x45a },
            { 0xce, 0x45b },
            { 0xcf, 0x45f },
            { 0xd0, 0x160 },
            { 0xd2, 0x10d },
            { 0xd3, 0x10c },
            { 0xd6, 0x123 },
            { 0xd7, 0x12a },
            { 0xd8, 0x12b },
            { 0xdd, 0x16b },
            { 0xde, 0x16a },
            { 0xe0, 0x440 },
            { 0xe1, 0x441 },
            { 0xe2, 0x442 },
            { 0xe3, 0x443 },
            { 0xe4, 0x444 },
            { 0xe5, 0x445 },
            { 0xe6, 0x446 },
            { 0xe7, 0x447 },
            { 0xe8, 0x448 },
            { 0xe9, 0x449 },
            { 0xea, 0x44a },
            { 0xeb, 0x44b },
            { 0xec, 0x44c },
            { 0xed, 0x44d },
            { 0xee, 0x44e },
            { 0xef, 0x44f },
            { 0xf0, 0x112 },
            { 0xf1, 0x113 },
            { 0xf2, 0x122 },
            { 0xf3, 0x137 },
            { 0xf4, 0x136 },
            { 0xf5, 0x13c },
            { 0xf6, 0x13b },
            { 0xf7, 0x17e },
            { 0xf8, 0x17d },
            { 0xf9, 0xa7 },
            { 0xfa, 0xb0 },
            { 0xfb, 0x451 },
            { 0xfc, 0x145 },
            { 0xfd, 0x161 },
            { 0xfe, 0x401 },
        };

        /// <summary>
        /// Needs a seekable base stream, because it resets the position after the read.
        /// </summary>
        public static byte PeekByte(this BinaryReader reader)
        {
            var p = reader.BaseStream.Position;
            var v = reader.ReadByte();
            reader.BaseStream.Position = p;
            return v;
        }

        /// <summary>
        /// Always consumes byteCount bytes, padding included, and throws if the stream has fewer.
        /// Only the bytes before the first zero are decoded: "AB" followed by two zero bytes, with
        /// a count of 4, gives "AB".
        /// </summary>
        public static string ReadNullPaddedString(this BinaryReader reader, int byteCount)
        {
            var buffer = reader.ReadBytes(byteCount);

            if (buffer.Length < byteCount)
            {
                throw new InvalidDataException($"Insufficient data in stream. Found {buffer.Length}, wanted {byteCount}");
            }

            int realLength = 0;
            foreach (var b in buffer)
            {
                if (b == 0) { break; }
                realLength++;
            }

            return DecodeCM93String(LexicalLevel.Lex1, buffer, realLength);
        }

        /// <summary>
        /// Consumes the zero terminator too. ReadByte throws if the stream ends before a zero is
        /// found.
        /// </summary>
        public static string ReadNullTerminatedString(this BinaryReader reader)
        {
            var buffer = new List<byte>();
            var item = reader.ReadByte();
            while (item > 0)
            {
                buffer.Add(item);
                item = reader.ReadByte();
            }

            return DecodeCM93String(LexicalLevel.Lex1, buffer.ToArray());
        }

        #endregion

        #region Numeric reader helpers

        /// <summary>
        /// The date is a 4-byte integer holding year*10000 + month*100 + day. The fields are not
        /// checked: raw 12345 gives year 1, month 23, day 45.
        /// </summary>
        public static CM93Date ReadCM93Date(this BinaryReader reader)
        {
            var raw = reader.ReadInt32();
            if (raw == 0)
            {
                return new CM93Date(0, 0, 0);
            }

            var year = raw / 10000;
            var month = (raw % 10000) / 100;
            var day = (raw % 100);

            return new CM93Date(year, month, day);
        }

        /// <summary>
        /// A second 4-byte layout: a 2-byte year, then one byte each for month and day.
        /// </summary>
        public static CM93Date ReadCM93Date_2(this BinaryReader reader)
        {
            var year = reader.ReadUInt16();
            var month = reader.ReadByte();
            var day = reader.ReadByte();

            return new CM93Date(year, month, day);
        }

        /// <summary>
        /// Takes 7 bytes in all: the packed 4-byte date, then one byte each for hours, minutes and
        /// seconds.
        /// </summary>
        public static CM93Time ReadCM93Time(this BinaryReader reader)
        {
            var d = ReadCM93Date(reader);
            var hh = reader.ReadByte();
            var mm = reader.ReadByte();
            var ss = reader.ReadByte();

            return new CM93Time(d.Year, d.Month, d.Day, hh, mm, ss);
        }

        #endregion

        #region Lexical decoders

        /// <summary>
        /// A negative count means the whole array. Lex10 always decodes the whole array and ignores
        /// count. A level that is not listed returns placeholder text instead of throwing.
        /// </summary>
        public static string DecodeCM93String(LexicalLevel level, byte[] bytes, int count = -1)
        {
            count = count < 0 ? bytes.Length : count;

            switch (level)
            {
                case LexicalLevel.Lex0:
                case LexicalLevel.Lex1:
                    return ISO8859_1.GetString(bytes, 0, count);

                case LexicalLevel.UCS2:
                    return Encoding.Unicode.GetString(bytes, 0, count);

                case LexicalLevel.Lex10:
                    return DecodeLex10String(bytes, -1);
            }
            return "* unreadble value *";
        }

        /// <summary>
        /// Bytes up to 127 are copied as ASCII. Bytes 0x80 to 0xAF are shifted by 0x390 into 0x410
        /// to 0x43F, so 0x80 becomes U+0410. Higher bytes go through the lookup table.
        /// </summary>
        public static string DecodeLex10String(byte[] bytes, int count = -1)
        {
            var output = new List<char>();
            foreach (var b in bytes)
            {
                if (b <= 127)
                {
                    output.Add((char)b);
                }
                else if (b <= 0xaf)
                {
                    // Cyrillic char at 0x410 to 0x43F
                    char greek = (char)(b + 0x390);
                    output.Add(greek);
                }
                else
                {
                    ushort value;
                    if (!lexical10Lookup.TryGetValue(b, out value))
                    {
                        value = 0x3f; // question mark
                    }
                    output.Add((char)value);
                }
            }
            return new string(output.ToArray());

        }

        #endregion

        /// <summary>
        /// Moves the stream forward to start + required if it is behind that point, and never moves
        /// it back. Because of [Conditional("DEBUG")], calls to this method are removed from
        /// non-DEBUG builds.
        /// </summary>
        [Conditional("DEBUG")]
        public static void SkipUntil(this BinaryReader reader, long start, long required, bool assertInDebug = true)
        {
            var used = reader.BaseStream.Position;
            var delta = (start + required) - used;
            if (delta > 0)
            {
                reader.BaseStream.Position = (start + required);
            }
        }
    }
}
