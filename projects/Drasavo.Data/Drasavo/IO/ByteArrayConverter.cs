using System;

namespace Drasavo.IO
{
    /// <summary>
    /// Bytes to and from hexadecimal text (licence keys, permits, CRCs); two digits per byte.
    /// </summary>
    public static class ByteArrayConverter
    {
        public static byte[] StringToByteArray(string hex)
        {
            return Convert.FromHexString(hex);
        }

        public static string ByteArrayToString(byte[] bytes)
        {
            return Convert.ToHexString(bytes);
        }
    }
}
