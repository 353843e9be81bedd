using System;

namespace Tortedex.GribCS
{
    /// <summary>
    /// Reads unsigned integers of any width up to 32 bits from a byte array, most significant bit
    /// first, as the GRIB data sections pack them.
    /// </summary>
    public class BitReader
    {
        private readonly byte[] buffer;
        private long bitPos;

        public BitReader(byte[] buffer)
        {
            this.buffer = buffer;
        }

        public long BitPosition => bitPos;

        public long bits2UInt(int nb)
        {
            if (nb == 0)
                return 0;
            long result = 0;
            for (int i = 0; i < nb; i++)
            {
                long byteIndex = bitPos >> 3;
                if (byteIndex >= buffer.Length)
                    throw new IndexOutOfRangeException("GRIB: packed data shorter than its description");
                int bit = (buffer[byteIndex] >> (7 - (int)(bitPos & 7))) & 1;
                result = (result << 1) | (long)bit;
                bitPos++;
            }
            return result;
        }

        /// <summary>
        /// Skips to the start of the next octet (each block of group descriptors starts on one).
        /// </summary>
        public void alignToByte()
        {
            bitPos = (bitPos + 7) & ~7L;
        }
    }
}
