/*
 * Decodes one attribute value at a time from a binary stream into an IHOAttrValue whose value is
 * text. ReadAttribute sends NATSUR, IDMIN and IDMAX to OverrideAttribute first; every other
 * attribute is handled by the meta type that the attribute info gives it: numeric arrays, strings,
 * scaled numbers, times or dates. Strings are read at a lexical level, one for national text and
 * one for other text. An escape byte at the start of a string can switch that level, which moves
 * reading between the byte reader and the 2-byte reader. The only state that changes is
 * natsurOffset, which is worked out from the dictionary on the first NATSUR with several values
 * and kept for the life of the instance.
 */
namespace Quamero.Data.CM93.Decoding
{
    using Quamero.Data.IHO;
    using Quamero.Data.IHO.Data;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Text;
    using Dic = Quamero.Data.CM93.Dictionary;

    internal class AttributeReader
    {
        /// <summary>
        /// Escape marker at the start of a string: the byte that follows it gives the lexical level
        /// for the rest of the string.
        /// </summary>
        private const byte cStringEscape = 27;

        private readonly Dic.AttributeInfo attributeInfo;
        private readonly LexicalLevel lexicalLevelATTF;
        private readonly LexicalLevel lexicalLevelNATF;

        /// <summary>
        /// 0 means the offset is not yet known. It is worked out again on each multi-value NATSUR
        /// for as long as it stays 0.
        /// </summary>
        private int natsurOffset = 0;
        public AttributeReader(Dic.AttributeInfo attributeInfo, LexicalLevel lexicalLevelATTF, LexicalLevel lexicalLevelNATF)
        {
            this.attributeInfo = attributeInfo;
            this.lexicalLevelATTF = lexicalLevelATTF;
            this.lexicalLevelNATF = lexicalLevelNATF;
        }

        /// <summary>
        /// Reads exactly the bytes that belong to the attribute's type and returns the value as
        /// text. Blob types, and any meta type not handled here, return IHOAttrValue.Unset without
        /// reading from the stream.
        /// </summary>
        public IHOAttrValue ReadAttribute(IHOAttribute ihoAttr, BinaryReader reader)
        {
            // Special override of some attributes
            if (_overrides.Contains(ihoAttr))
            {
                var oValue = OverrideAttribute(reader, ihoAttr);

                return new IHOAttrValue(ihoAttr, oValue);
            }
            var type = this.attributeInfo.MetaType(ihoAttr);
            var value = IHOAttrValue.Unset;

            if (type == Dic.AttributeInfo.Array)
            {
                // The majority of value arrays
                var values = this.ReadNumericArray(reader, ihoAttr);

                // A count byte of 0 gives an empty string, not Unset.
                if (values.Length == 0)
                {
                    value = new IHOAttrValue(ihoAttr, "");
                }
                else
                {
                    // Unknown elements keep their place as empty text, so "1", "" and "3" join to
                    // "1,,3".
                    value = new IHOAttrValue(ihoAttr, String.Join(",", values));
                }
            }
            else if (type == Dic.AttributeInfo.String)
            {
                // It's a string attribute
                value = this.ReadStringAttribute(reader, ihoAttr);
            }
            else if (type == Dic.AttributeInfo.Numeric)
            {
                // The raw integer is divided by the reader's divisor. With a divisor of 100, raw
                // 1250 gives "12.5"; the invariant culture keeps '.' as the decimal point.
                var info = this.attributeInfo.NumericReader(ihoAttr);
                var raw = info.Decoder.Read(reader);

                // The unknown value is checked on the raw integer, before the division.
                if (info.IsUnknown(raw))
                {
                    value = new IHOAttrValue(ihoAttr, "");
                }
                else
                {
                    double dValue = (double)raw / info.Divisor;
                    value = new IHOAttrValue(ihoAttr, dValue.ToString(CultureInfo.InvariantCulture));
                }
            }
            else if (type == Dic.AttributeInfo.Time)
            {
                var dValue = DecodingHelper.ReadCM93Time(reader).ToTimeAttribute();
                value = new IHOAttrValue(ihoAttr, dValue);
            }
            else if (type == Dic.AttributeInfo.Date)
            {
                // Either a date, a time or a period. ignore zero values
                var dValue = "";
                // PERSTA and PEREND read the 4-byte date and format it as a period. TIMSTA and
                // TIMEND read the 7-byte date and time even though their meta type is Date. All
                // others read the 4-byte date.
                switch (ihoAttr)
                {
                    case IHOAttribute.PERSTA:
                    case IHOAttribute.PEREND:
                        dValue = DecodingHelper.ReadCM93Date(reader).ToPeriodAttribute();
                        break;
                    case IHOAttribute.TIMSTA:
                    case IHOAttribute.TIMEND:
                        dValue = DecodingHelper.ReadCM93Time(reader).ToTimeAttribute();
                        break;
                    default:
                        dValue = DecodingHelper.ReadCM93Date(reader).ToDateAttribute();
                        break;
                }
                value = new IHOAttrValue(ihoAttr, dValue);
            }
            else if (type == Dic.AttributeInfo.Blob)
            { /* ignore */ }

            return value;
        }

        /// <summary>
        /// Exception to attribute processing.  In most cases these attributes contain
        /// special values that require extra thought on the decoding.
        /// </summary>
        /// <param name="reader">Stream</param>
        /// <param name="attr">Attribute</param>
        /// <returns>new value</returns>
        private string OverrideAttribute(BinaryReader reader, IHOAttribute attr)
        {
            // IDMIN and IDMAX are always decoded as unsigned 32-bit, whatever the dictionary says.
            // The unknown value 4294967295 becomes "", and any other value is written as plain
            // integer text. Attributes that are not in this switch get null.
            switch (attr)
            {
                case IHOAttribute.NATSUR:
                    return this.HandleNATSUR(reader);

                case IHOAttribute.IDMIN:
                case IHOAttribute.IDMAX:
                    var type = NumericAttr.U32;
                    var raw = type.Decoder.Read(reader);
                    return type.IsUnknown(raw) ? "" : "" + raw;
            }
            return null;
        }

        /// <summary>
        /// A single value is returned unchanged. With several values, any code above natsurOffset
        /// is shifted down by that offset. If any value was shifted, the values are joined with "/"
        /// instead of ",". Example: with an offset of 11, the values "4" and "13" become "4" and
        /// "2", which gives "4/2".
        /// </summary>
        private string HandleNATSUR(BinaryReader reader)
        {
            var values = this.ReadNumericArray(reader, IHOAttribute.NATSUR);
            if (values.Length == 0)
            {
                return "";
            }
            if (values.Length == 1)
            {
                return values[0] + "";
            }

            if (this.natsurOffset == 0)
            {
                // Looks in the dictionary's NATSUR value list. It takes the entry at index 1,
                // finds the first entry ending in "over " plus that text (case ignored), and keeps
                // that index minus one as the offset.
                var lookup = this.attributeInfo.GetAttributeValues(IHOAttribute.NATSUR);
                var over = lookup[1];
                var overValue = "over " + over;
                var overIndex = lookup.FindIndex(s => s.EndsWith(overValue, StringComparison.OrdinalIgnoreCase));
                this.natsurOffset = overIndex - 1;
            }

            var hasOver = false;
            var output = new List<string>();

            foreach (var v in values)
            {
                // Unknown (empty) entries pass through as they are and never count as shifted.
                if (v == "")
                {
                    output.Add(v);
                }
                else
                {
                    var x = long.Parse(v);
                    hasOver |= x > this.natsurOffset;
                    var value = x > this.natsurOffset ? x - this.natsurOffset : x;
                    output.Add(value + "");
                }
            }
            return String.Join(hasOver ? "/" : ",", output);
        }

        /// <summary>
        /// Reads one count byte (0 to 255), then that many values with the attribute's own decoder.
        /// Unknown values become "", and others are divided by the divisor and written in the
        /// invariant culture.
        /// </summary>
        private string[] ReadNumericArray(BinaryReader reader, IHOAttribute ihoAttr)
        {
            byte count = reader.ReadByte();

            if (count == 0)
            {
                return Array.Empty<string>();
            }

            var info = this.attributeInfo.NumericReader(ihoAttr);
            var result = new string[count];
            for (int x = 0; x < count; ++x)
            {
                var raw = info.Decoder.Read(reader);
                if (info.IsUnknown(raw))
                {
                    result[x] = "";
                }
                else
                {
                    var dValue = (double)raw / info.Divisor;
                    result[x] = dValue.ToString(CultureInfo.InvariantCulture);
                }
            }

            return result;
        }

        /// <summary>
        /// Chooses how to read the string from the attribute's text type: a raw byte pair, the
        /// national lexical level, or the general one.
        /// </summary>
        private IHOAttrValue ReadStringAttribute(BinaryReader reader, IHOAttribute attr)
        {
            var scType = this.attributeInfo.TextAttribute(attr);

            byte[] buffer;
            // The magic key for CHARS = 0 is crazy
            // and unique for CMEFlags and INOTE
            if (scType == Dic.AttributeInfo.StringType.CharPair)
            {
                // pair of bytes, first is 0-3, second is 0-255
                buffer = reader.ReadBytes(2);
                // A 0,0 pair means no value. Any other pair is decoded as UTF-8 text of those two
                // bytes.
                if (buffer[0] == 0 && buffer[1] == 0)
                {
                    return new IHOAttrValue(attr, "");
                }

                var sUnknown = Encoding.UTF8.GetString(buffer);
                return new IHOAttrValue(attr, sUnknown);
            }

            // National text uses the NATF level; all other text types use the ATTF level.
            var usedLevel = (scType == Dic.AttributeInfo.StringType.National)
                             ? this.lexicalLevelNATF
                             : this.lexicalLevelATTF;

            var value = ReadStringAttribute(reader, usedLevel);

            if (value.Length == 0)
            {
                return new IHOAttrValue(attr, "");
            }
            return new IHOAttrValue(attr, value);
        }

        /// <summary>
        /// Both paths honour an escape at the first position only.
        /// </summary>
        internal static string ReadStringAttribute(BinaryReader reader, LexicalLevel lexicalLevel)
        {
            if (lexicalLevel == LexicalLevel.UCS2)
            {
                return ReadUCS2StringAttribute(reader, true);
            }
            return ReadByteStringAttribute(reader, lexicalLevel, true);
        }

        /// <summary>
        /// Reads single bytes up to and including a zero terminator. A first byte of 0 gives "". If
        /// escapes are on and the first byte is 27, the next byte becomes the level, and neither
        /// byte is stored. Example: 27, L, 'A', 'B', 0 decodes "AB" at level L.
        /// </summary>
        private static string ReadByteStringAttribute(BinaryReader reader, LexicalLevel lexicalLevel, bool processEscape)
        {
            byte item = reader.ReadByte();
            if (item == 0)
            {
                return "";
            }

            var buffer = new List<byte>();

            // if the first character is an escape, change level and do not
            // record the change
            if (processEscape && item == cStringEscape)
            {
                lexicalLevel = (LexicalLevel)reader.ReadByte();
            }
            else
            {
                buffer.Add(item);
            }

            // After a switch to UCS2, the rest of the string is read as 2-byte units with escapes
            // off.
            if (lexicalLevel == LexicalLevel.UCS2)
            {
                return ReadUCS2StringAttribute(reader, false);
            }

            item = reader.ReadByte();
            while (item > 0)
            {
                buffer.Add(item);
                item = reader.ReadByte();
            }

            // Read the rest of the string
            return DecodingHelper.DecodeCM93String(lexicalLevel, buffer.ToArray());
        }

        /// <summary>
        /// Reads 2-byte units until a 0,0 pair, which is consumed but not stored. A leading 0,0
        /// gives "".
        /// </summary>
        private static string ReadUCS2StringAttribute(BinaryReader reader, bool processEscape)
        {
            // read a pair to see if we have text
            var buffer = new List<byte>();
            var first = reader.ReadByte();
            var second = reader.ReadByte();
            if (first == 0 && second == 0)
            {
                return "";
            }

            // if the first character is an escape, sod the UCS2 and do a byte level read
            if (processEscape && first == cStringEscape)
            {
                // capture the level
                if (second != cStringEscape)
                {
                    var lexicalLevel = (LexicalLevel)second;
                    // Escapes are off, so a 27 later in the string is kept as text.
                    return ReadByteStringAttribute(reader, lexicalLevel, false);
                }

                buffer.Add(second);
                buffer.Add(reader.ReadByte());
            }
            else
            {
                buffer.Add(first);
                buffer.Add(second);
            }

            var next = reader.ReadBytes(2);

            while (next[0] > 0 || next[1] > 0)
            {
                buffer.AddRange(next);
                next = reader.ReadBytes(2);
            }

            // reading the string is then easy...
            return DecodingHelper.DecodeCM93String(LexicalLevel.UCS2, buffer.ToArray());
        }

        [Conditional("DEBUG")]
        private void dump(string s)
        {
        }

        /// <summary>
        /// Must match the cases in OverrideAttribute; an attribute listed here but missing from the
        /// switch would get a null value.
        /// </summary>
        private static readonly HashSet<IHOAttribute> _overrides = new HashSet<IHOAttribute>
        {
            IHOAttribute.NATSUR, IHOAttribute.IDMIN, IHOAttribute.IDMAX
        };
    }
}
