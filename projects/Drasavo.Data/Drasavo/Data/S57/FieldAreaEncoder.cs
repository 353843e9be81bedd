using System;
using System.Globalization;
using System.IO;
using System.Text;

using Quamero.Data.IHO;

namespace Drasavo.Data.S57
{
    /// <summary>
    /// Builds the bytes of one field in the order the Add methods are called, the reverse of the
    /// FieldArea readers, and closes it with a field terminator in ToField.
    /// </summary>
    public class FieldAreaEncoder : IDisposable
    {
        #region Class Fields
        MemoryStream stream = new MemoryStream();

        #endregion

        #region Class Methods
        // --- binary subfields (little-endian, as FieldArea reads them)
        public void AddB11(byte value)
        {
            stream.WriteByte(value);
        }

        public void AddB12(ushort value)
        {
            AddBytes(BitConverter.GetBytes(value));
        }

        public void AddB14(uint value)
        {
            AddBytes(BitConverter.GetBytes(value));
        }

        public void AddB24(int value)
        {
            AddBytes(BitConverter.GetBytes(value));
        }

        /// <summary>
        /// Writes the low bytes of the identifier big-endian, the order GetObjectIdentifier reads.
        /// </summary>
        public void AddObjectIdentifier(ulong value, int length)
        {
            if (length > 8 || length < 0)
            {
                throw new ArgumentOutOfRangeException("length", "length must be in range 0 to 8");
            }
            for (int i = length - 1; i >= 0; i--)
            {
                stream.WriteByte((byte)(value >> (8 * i)));
            }
        }

        public void AddBytes(byte[] bytes)
        {
            stream.Write(bytes, 0, bytes.Length);
        }

        // --- character subfields
        /// <summary>
        /// One ASCII digit, e.g. 1 becomes '1'.
        /// </summary>
        public void AddI1(int value)
        {
            AddIn(value, 1);
        }

        /// <summary>
        /// ASCII digits zero-padded to the width, e.g. 42 with width 5 becomes "00042".
        /// </summary>
        public void AddIn(int value, int width)
        {
            AddISO8859String(value.ToString("d" + width.ToString(), CultureInfo.InvariantCulture));
        }

        public void AddISO8859String(string value)
        {
            AddBytes(FieldArea.ISO8859.GetBytes(value ?? string.Empty));
        }

        /// <summary>
        /// A variable-length text subfield: the text followed by a unit terminator.
        /// </summary>
        public void AddVariableISO8859String(string value)
        {
            AddISO8859String(value);
            AddB11(FieldArea.UnitTerminator);
        }

        /// <summary>
        /// UCS-2 (lexical level 2) text followed by the two-byte unit terminator.
        /// </summary>
        public void AddVariableUCS2String(string value)
        {
            AddBytes(Encoding.Unicode.GetBytes(value ?? string.Empty));
            AddBytes(FieldArea.UCS2UnitTerminator);
        }

        /// <summary>
        /// Closes the field with a field terminator (two bytes for UCS-2) and returns it under the
        /// tag, whose directory length is the length of the data.
        /// </summary>
        public FieldArea ToField(string tag, bool ucs2 = false)
        {
            AddBytes(ucs2 ? FieldArea.UCS2FieldTerminator : new[] { FieldArea.FieldTerminator });
            var field = new FieldArea(stream.ToArray());
            field.DirectoryEntry.Tag = ToTag(tag);
            return field;
        }

        /// <summary>
        /// The four-character tag of a FieldTag name: FieldTag values have several names (for
        /// example FRID_FieldTag), and ToString may give any of them.
        /// </summary>
        static string ToTag(string tag)
        {
            FieldTag value;
            if (tag.Length != 4 && Enum.TryParse(tag, out value))
            {
                foreach (var name in Enum.GetNames(typeof(FieldTag)))
                {
                    if (name.Length == 4 && (FieldTag)Enum.Parse(typeof(FieldTag), name) == value)
                    {
                        return name;
                    }
                }
            }
            return tag;
        }

        public void Dispose()
        {
            stream.Dispose();
        }
        #endregion
    }
}
