using System;
using System.Text;

namespace Drasavo.Data.ENC
{
    /// <summary>
    /// A value of the S-63 scheme (HW_ID, keys, permits) held as bytes. A string is taken as its
    /// ASCII characters, so the HW_ID "12348" is the five bytes of that text; HexString gives
    /// the bytes as upper-case hex.
    /// </summary>
    public class S63Value
    {
        readonly byte[] bytes;

        public S63Value(string value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }
            bytes = Encoding.ASCII.GetBytes(value);
        }

        public S63Value(byte[] value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }
            bytes = (byte[])value.Clone();
        }

        /// <summary>
        /// The value of hex text, e.g. "0A1B" gives the bytes 0x0A 0x1B.
        /// </summary>
        public static S63Value FromHex(string hex)
        {
            return new S63Value(Convert.FromHexString(hex));
        }

        public byte[] Bytes => (byte[])bytes.Clone();

        public string HexString => Convert.ToHexString(bytes);

        public string AsciiBytes => Encoding.ASCII.GetString(bytes);

        public int Length => bytes.Length;

        public override string ToString()
        {
            return HexString;
        }
    }
}
