using System;
using System.IO;

namespace Tortedex.GribCS
{
    /// <summary>
    /// Reads the numbers of GRIB 1 and GRIB 2 messages from a stream: big-endian unsigned integers,
    /// sign-and-magnitude signed integers (the sign in the top bit), IEEE floats (GRIB 2) and IBM
    /// floats (GRIB 1).
    /// </summary>
    public static class GribNumbers
    {
        /// <summary>
        /// Value handed on for grid points that have no value (bitmap off, or a missing value of
        /// complex packing).
        /// </summary>
        public const float UNDEFINED = -9999f;

        // --- unsigned

        public static int read(Stream s)
        {
            int b = s.ReadByte();
            if (b < 0)
                throw new EndOfStreamException("GRIB: unexpected end of file");
            return b;
        }

        public static int uint2(Stream s)
        {
            return (read(s) << 8) | read(s);
        }

        public static int uint3(Stream s)
        {
            return (read(s) << 16) | (read(s) << 8) | read(s);
        }

        public static long uint4(Stream s)
        {
            return ((long)read(s) << 24) | ((long)read(s) << 16) | ((long)read(s) << 8) | (long)read(s);
        }

        public static long uint8(Stream s)
        {
            return (uint4(s) << 32) | uint4(s);
        }

        // --- signed (sign and magnitude)

        public static int int2(Stream s)
        {
            int v = uint2(s);
            return (v & 0x8000) != 0 ? -(v & 0x7FFF) : v;
        }

        public static int int3(Stream s)
        {
            int v = uint3(s);
            return (v & 0x800000) != 0 ? -(v & 0x7FFFFF) : v;
        }

        public static int int4(Stream s)
        {
            long v = uint4(s);
            return (v & 0x80000000L) != 0 ? -(int)(v & 0x7FFFFFFFL) : (int)v;
        }

        /// <summary>
        /// Signed integer of n octets (1 to 4), as in the extra descriptors of spatial differencing.
        /// </summary>
        public static int intN(Stream s, int n)
        {
            long v = 0;
            for (int i = 0; i < n; i++)
                v = (v << 8) | (long)read(s);
            long sign = 1L << (8 * n - 1);
            return (v & sign) != 0 ? -(int)(v & (sign - 1)) : (int)v;
        }

        // --- floats

        /// <summary>
        /// IEEE 754 single precision, big-endian (GRIB 2 reference values).
        /// </summary>
        public static float float4(Stream s)
        {
            return BitConverter.Int32BitsToSingle((int)uint4(s));
        }

        /// <summary>
        /// IBM single precision: sign, 7-bit base-16 exponent excess 64, 24-bit fraction (GRIB 1
        /// reference values).
        /// </summary>
        public static float ibmFloat(Stream s)
        {
            int b0 = read(s);
            int mant = uint3(s);
            if (mant == 0)
                return 0f;
            int exp = (b0 & 0x7F) - 64;
            double v = mant / 16777216.0 * Math.Pow(16, exp);
            return (float)((b0 & 0x80) != 0 ? -v : v);
        }

        // --- searching

        /// <summary>
        /// Moves the stream to the next "GRIB" at or after its position; false at the end of the file.
        /// </summary>
        public static bool seekGrib(Stream s)
        {
            int matched = 0;
            int b;
            while ((b = s.ReadByte()) >= 0)
            {
                if (b == "GRIB"[matched])
                {
                    matched++;
                    if (matched == 4)
                    {
                        s.Seek(-4, SeekOrigin.Current);
                        return true;
                    }
                }
                else
                {
                    matched = b == 'G' ? 1 : 0;
                }
            }
            return false;
        }
    }
}
