/*
 * Holds the raw bytes of one field of an ISO 8211 record and offers cursor-style readers over
 * them. Decode fills the bytes using the length in the field's DirectoryEntry, and Encode writes
 * them back unchanged. The Get methods take the read position by reference and move it past what
 * they consume, so a caller parses a field by chaining calls on one offset variable. Fixed-width
 * readers advance by their width. The variable-length string readers stop at a unit terminator and
 * step over it.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;

using Drasavo.Data.General;

namespace Drasavo.Data.S57
{
    public class FieldArea
    {
        #region Class Fields
        /// <summary>
        /// These bytes mark the end of a unit and of a field. The UCS2 forms pair each with a zero
        /// byte so they match as two-byte little-endian characters.
        /// </summary>
        public static byte UnitTerminator = 0x1F;
        public static byte FieldTerminator = 0x1E;
        public static readonly byte[] UCS2UnitTerminator = new byte[] { UnitTerminator, 0 };
        public static readonly byte[] UCS2FieldTerminator = new byte[] { FieldTerminator, 0 };
        public static readonly Encoding ISO8859 = Encoding.GetEncoding("ISO8859-1");
        DirectoryEntry directoryEntry;
        protected byte[] data = { };
        #endregion

        #region Constructors
        public FieldArea(DirectoryEntry directoryEntry)
        {
            this.directoryEntry = directoryEntry;
        }

        /// <summary>
        /// Wraps bytes that are already encoded. The new DirectoryEntry gets only the length; its
        /// tag stays unset, and its position stays unset until the record encoder assigns one.
        /// </summary>
        public FieldArea(byte[] fieldData)
        {
            data = fieldData;
            directoryEntry = new DirectoryEntry();
            directoryEntry.FieldLength = fieldData.Length;
        }
        #endregion

        #region Class Properties
        public byte[] Data
        {
            get
            {
                return data;
            }
            set
            {
                data = value;
            }
        }

        public char[] GetCharData()
        {
            // Maps each byte to the char with the same code, which matches ISO 8859-1 text.
            char[] buffer = new char[data.Length];
            int i = 0;
            foreach (var item in data)
            {
                buffer[i] = (char)data[i];
                i++;
            }
            return buffer;
        }
        #endregion

        #region Class Methods
        public void Decode(BinaryReader streamReader)
        {
            int fieldLength = directoryEntry.FieldLength;
            Stream baseStream = streamReader.BaseStream;
            // Rejects a negative length before allocating the buffer. On seekable streams it also
            // rejects a length longer than the bytes left.
            if (fieldLength < 0 ||
                (baseStream.CanSeek && fieldLength > baseStream.Length - baseStream.Position))
            {
                throw new InvalidDataException("Field length exceeds available record data");
            }
            byte[] readBuffer = new byte[fieldLength];
            streamReader.Read(readBuffer, 0, fieldLength);
            data = readBuffer;
        }

        public void Encode(BinaryWriter streamWriter)
        {
            streamWriter.Write(this.Data, 0, this.Data.Length);
        }
        #endregion

        #region Parsing Aux Methods
        public DirectoryEntry DirectoryEntry
        {
            get
            {
                return directoryEntry;
            }
            set
            {
                directoryEntry = value;
            }
        }

        public bool GetVariableStringAsReal(ref int offset, ref double result)
        {
            // If a terminator is found, the offset moves past it even when the text is not a
            // number. The result is changed only on success, and an empty string fails.
            string str = GetVariableISO8859String(ref offset);
            double res = 0;
            // NumberStyles.Number accepts a sign, a decimal point and thousands separators but no
            // exponent, so 1.5E3 fails.
            if (double.TryParse(str, NumberStyles.Number, CultureInfo.InvariantCulture, out res))
            {
                result = res;
                return true;
            }
            return false;
        }

        public string GetISO8859String(ref int offset, int length)
        {
            // The offset is moved first and the read starts at its old value. Reading 3 bytes from
            // offset 10 returns bytes 10 to 12 and leaves offset at 13.
            offset += length;
            return ISO8859.GetString(Data, offset - length, length);
        }

        public string GetVariableISO8859String(ref int offset)
        {
            string retVal = string.Empty;
            int length = 0;
            try
            {
                int index = offset;
                // Counts bytes up to the 0x1F unit terminator. If the data ends first, an empty
                // string is returned and the offset is left unchanged.
                while (data[index] != UnitTerminator)
                {
                    length++;
                    index++;
                    if (index > data.Length - 1)
                    {
                        return retVal;
                    }
                }
                retVal = ISO8859.GetString(data, offset, length);
                // Also skips the terminator, so 3 bytes of text at offset 0 leave offset at 4.
                offset += length + 1;
            }
            catch (Exception e)
            {
                // An exception, such as a start offset past the end of the data, is passed to
                // ExceptionHandler, and the method then returns whatever retVal holds.
                new ExceptionHandler(e);
            }
            return retVal;
        }

        public string GetVariableUCS2String(ref int offset)
        {
            string retVal = string.Empty;
            int length = 0;
            int index = offset;
            try
            {
                // Looks for the byte pair 0x1F 0x00, stepping one byte at a time. The bytes before
                // it are decoded as UTF-16 little-endian, and the offset moves past both
                // terminator bytes.
                while (data[index] != UnitTerminator || data[index + 1] != 0x00)
                {
                    length += 1;
                    index += 1;
                    if (index > data.Length- 1)
                    {
                        return retVal;
                    }
                }
                retVal = Encoding.Unicode.GetString(data, offset, length);
                offset += length + 2;
            }
            catch (Exception e)
            {
                new ExceptionHandler(e);
            }
            return retVal;
        }

        public byte GetB11(ref int offset)
        {
            offset += 1;
            return data[offset - 1];
        }

        public ushort GetB12(ref int offset)
        {
            offset += 2;
            // BitConverter reads in the platform's byte order.
            return BitConverter.ToUInt16(data, offset - 2);
        }

        public uint GetB14(ref int offset)
        {
            offset += 4;
            return BitConverter.ToUInt32(data, offset - 4);
        }

        public int GetB24(ref int offset)
        {
            offset += 4;
            return BitConverter.ToInt32(data, offset - 4);
        }

        /// <summary>
        /// Reads an integer written as ASCII digits in a field
        /// of the given width.
        /// </summary>
        /// <param name="offset">Position to read from; advanced by the width.</param>
        /// <param name="width">Number of characters to read.</param>
        /// <returns>The parsed value, or 0 if it cannot be parsed.</returns>
        public int GetIntN(ref int offset, int width)
        {
            // Example: width 5 over the text 00042 returns 42 and advances offset by 5. The offset
            // advances by the width even when parsing fails.
            string intN = GetISO8859String(ref offset, width);
            int num = 0;
            int.TryParse(intN, out num);
            return num;
        }

        /// <summary>
        /// Parses with the invariant culture and a fixed width of 4 characters; unparsable text gives
        /// 0.
        /// </summary>
        public float GetReal4(ref int offset)
        {
            string intN = GetISO8859String(ref offset, 4);
            float num = 0;
            float.TryParse(intN, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out num);
            return num;
        }

        public ulong GetObjectIdentifier(int offset, int length)
        {
            // At most 8 bytes fit in a ulong. A length of 0 returns 0 without reading any data.
            if (length > 8 || length < 0)
            {
                throw new ArgumentOutOfRangeException("length", "length must be in range 0 to 8");
            }

            ulong retVal = 0;
            for (int i = offset; i < offset + length; i++)
            {
                // Bytes are combined most significant first, so 01 02 gives 0x0102, which is 258.
                retVal = (retVal << 8) | data[i];
            }
            return retVal;
        }

        public ulong GetObjectIdentifier(ref int offset, int length)
        {
            // Moves the caller's offset past the identifier, then reads from the old position.
            offset += length;
            return GetObjectIdentifier(offset - length, length);
        }
        #endregion

    }
}
