/*
 * Adds readers on top of the shared field bytes for an 8-byte integer, 8-character decimal text,
 * and UTF-8 strings of fixed or terminator-bounded length. Each reader takes the current position
 * by reference and moves it past what it consumed, so successive calls walk through a field in
 * order.
 */
using Drasavo.Data.S57;
using System;
using System.Globalization;
using System.Text;

namespace Quamero.Data.S101
{
    public class S101FieldArea:FieldArea
    {
        public S101FieldArea(FieldArea fieldArea) : base(fieldArea.Data) { DirectoryEntry = fieldArea.DirectoryEntry; }
        private S101FieldArea(byte[] fieldData): base(fieldData) { }

        /// <summary>
        /// Uses BitConverter, so the bytes are read in the running machine's byte order.
        /// </summary>
        public long GetB48(ref int offset)
        {
            offset += 8;
            return BitConverter.ToInt64(data, offset - 8);
        }

        /// <summary>
        /// Returns 0 when the text does not parse, for example blank padding; the offset still
        /// advances by 8.
        /// </summary>
        public float GetReal8(ref int offset)
        {
            string value = GetUTF8String(ref offset, 8);
            float real8 = 0;
            float.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out real8);
            return real8;
        }

        /// <summary>
        /// True while index is before the last byte; for a 10-byte field, indexes 0 to 8 qualify.
        /// </summary>
        public bool NotEndOfField(int index)
        {
            return index < data.Length-1;
        }
        public string GetUTF8String(ref int offset,int length)
        {
            offset += length;
            return Encoding.UTF8.GetString(data, offset - length, length);
        }
        /// <summary>
        /// Returns the text before the unit terminator and moves the offset past the terminator.
        /// For example, the bytes A, B, terminator give "AB" and move the offset by 3. If no
        /// terminator appears before the end, it returns an empty string and leaves the offset
        /// unchanged.
        /// </summary>
        public string GetVariableUTF8String(ref int offset)
        {
            string value = string.Empty;
            int length = 0;
            try
            {
                int newOffset = offset;
                while (data[newOffset] != FieldArea.UnitTerminator)
                {
                    length++;
                    newOffset++;
                    if (newOffset > data.Length - 1)
                    {
                        return value;
                    }
                }
                value = Encoding.UTF8.GetString(data, offset, length);
                offset += (length+1);
            }
            catch(Exception error)
            {
                // A start offset beyond the data lands here; the error goes to the shared handler
                // and an empty string is returned.
                new Drasavo.Data.General.ExceptionHandler(error);
            }
            
            return value;
        }
    }
}
