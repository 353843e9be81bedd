using System;

namespace Drasavo.IO.NMEA
{
    /// <summary>
    /// Integers to and from network byte order (big-endian), as the IEC 61162-450 binary headers
    /// and ASTERIX records carry them.
    /// </summary>
    public static class ByteUtilities
    {
        // --- bytes to integers

        public static short ByteToInt16(byte[] b)
        {
            return (short)((b[0] << 8) | b[1]);
        }

        public static ushort ByteToUInt16(byte[] b)
        {
            return (ushort)((b[0] << 8) | b[1]);
        }

        public static int ByteToInt32(byte[] b)
        {
            return (b[0] << 24) | (b[1] << 16) | (b[2] << 8) | b[3];
        }

        public static uint ByteToUInt32(byte[] b)
        {
            return (uint)ByteToInt32(b);
        }

        // --- integers to bytes

        public static byte[] UInt16ToByte(ushort value)
        {
            return new byte[] { (byte)(value >> 8), (byte)value };
        }

        public static byte[] UInt32ToByte(uint value)
        {
            return new byte[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value };
        }
    }
}
