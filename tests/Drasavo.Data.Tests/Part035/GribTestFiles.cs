/*
 * Builds GRIB 1 and GRIB 2 messages byte by byte for the decoder tests. Each section is appended
 * in order with the big-endian helpers U2, U3 and U4, with its length counted into its first
 * octets. Values are scaled by ten and rounded to integers, which matches the decimal scale factor
 * D = 1 written in the headers. Grib2 picks Simple or Complex to write sections 5 and 7 and calls
 * Section6 for the bitmap, while Grib1 writes its own simple packing with a reference from Ibm.
 * Bits packs every value field, and Write joins the messages into one file in a new temporary
 * folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Drasavo.Data.Tests.Part035
{
    /// <summary>
    /// Writes small GRIB 1 and GRIB 2 messages for the tests: a latitude/longitude grid of values
    /// with one decimal, packed simply or (GRIB 2) with complex packing and spatial differencing.
    /// </summary>
    internal static class GribTestFiles
    {
        /// <summary>
        /// RefTime is written into the headers of every message of both editions, so tests can
        /// compare it with the decoded reference time.
        /// </summary>
        public static readonly DateTime RefTime = new DateTime(2024, 3, 5, 6, 0, 0, DateTimeKind.Utc);

        // --- GRIB 2

        /// <summary>
        /// One GRIB 2 message. packing 0 = simple, 3 = complex with spatial differencing of the
        /// given order. The grid runs from (la1, lo1) with step d, scanning as scanMode says.
        /// </summary>
        public static byte[] Grib2(int category, int number, int forecastHours, int nx, int ny, double la1, double lo1,
            double d, int scanMode, float[] values, int packing, int order = 1, bool[] bitmap = null, int surface = 103)
        {
            // Sections 1 to 7 go here; section 0 is added in front once the body's length is
            // known.
            var body = new List<byte>();
            // section 1
            body.AddRange(U4(21)); body.Add(1); body.AddRange(U2(7)); body.AddRange(U2(0)); body.Add(2); body.Add(1); body.Add(1);
            body.AddRange(U2(RefTime.Year)); body.Add((byte)RefTime.Month); body.Add((byte)RefTime.Day); body.Add((byte)RefTime.Hour);
            body.Add(0); body.Add(0); body.Add(0); body.Add(1);
            // section 3, template 3.0
            double la2 = la1 + ((scanMode & 0x40) != 0 ? d : -d) * (ny - 1);
            // lo1 350 with d 0.5 and nx 4 gives 351.5.
            double lo2 = lo1 + d * (nx - 1);
            body.AddRange(U4(72)); body.Add(3); body.Add(0); body.AddRange(U4(nx * ny)); body.Add(0); body.Add(0); body.AddRange(U2(0));
            body.Add(6); body.Add(0); body.AddRange(U4(0)); body.Add(0); body.AddRange(U4(0)); body.Add(0); body.AddRange(U4(0));
            body.AddRange(U4(nx)); body.AddRange(U4(ny)); body.AddRange(U4(0)); body.AddRange(U4(uint.MaxValue));
            // Micro stores degrees as millionths, with the sign in the top bit.
            body.AddRange(S4(Micro(la1))); body.AddRange(S4(Micro(lo1))); body.Add(48); body.AddRange(S4(Micro(la2))); body.AddRange(S4(Micro(lo2)));
            body.AddRange(U4(Micro(d))); body.AddRange(U4(Micro(d))); body.Add((byte)scanMode);
            // section 4, template 4.0, 10 m above ground unless another surface is given
            body.AddRange(U4(34)); body.Add(4); body.AddRange(U2(0)); body.AddRange(U2(0));
            body.Add((byte)category); body.Add((byte)number); body.Add(2); body.Add(0); body.Add(96); body.AddRange(U2(0)); body.Add(0);
            // These octets hold the forecast hours, the surface type and a surface value of 10
            // that the tests read back.
            body.Add(1); body.AddRange(U4(forecastHours)); body.Add((byte)surface); body.Add(0); body.AddRange(U4(10));
            body.Add(255); body.Add(255); body.AddRange(U4(uint.MaxValue));

            // With a bitmap, only the present points are packed, while section 3 still counts all
            // nx × ny points.
            float[] present = bitmap == null ? values : values.Where((v, i) => bitmap[i]).ToArray();
            // For example, 1.5 becomes 15 and -3.1 becomes -31.
            long[] ints = present.Select(v => (long)Math.Round(v * 10)).ToArray();
            var (section5, section7) = packing == 0 ? Simple(ints) : Complex(ints, order);
            body.AddRange(section5);
            body.AddRange(Section6(bitmap));
            body.AddRange(section7);

            var msg = new List<byte>();
            msg.AddRange("GRIB"u8.ToArray()); msg.Add(0); msg.Add(0); msg.Add(0); msg.Add(2);
            // The total length takes 8 bytes, the upper 4 of which are zero. It adds 16 for
            // section 0 and 4 for the closing 7777.
            msg.AddRange(U4(0)); msg.AddRange(U4(16 + body.Count + 4));
            msg.AddRange(body);
            msg.AddRange("7777"u8.ToArray());
            return msg.ToArray();
        }

        private static List<byte> Section6(bool[] bitmap)
        {
            var section6 = new List<byte>();
            if (bitmap == null)
            {
                // Indicator 255 says there is no bitmap; indicator 0 means one follows, with one
                // bit per grid point, padded to whole octets.
                section6.AddRange(U4(6)); section6.Add(6); section6.Add(255);
            }
            else
            {
                byte[] bits = Bits(bitmap.Select(b => (b ? 1L : 0L, 1)));
                section6.AddRange(U4(6 + bits.Length)); section6.Add(6); section6.Add(0); section6.AddRange(bits);
            }
            return section6;
        }

        /// <summary>
        /// Sections 5 (template 5.0, R = minimum, E = 0, D = 1) and 7.
        /// </summary>
        private static (List<byte>, List<byte>) Simple(long[] ints)
        {
            // For FileValues the tenths run from -113 to 120, so the spread of 233 needs 8 bits.
            long min = ints.Min();
            int nbits = BitsFor(ints.Max() - min);
            var s = new List<byte>();
            s.AddRange(U4(21)); s.Add(5); s.AddRange(U4(ints.Length)); s.AddRange(U2(0));
            // BitConverter gives host byte order; reversing it gives big-endian order on a
            // little-endian host.
            s.AddRange(BitConverter.GetBytes((float)min).Reverse()); s.AddRange(U2(0)); s.AddRange(U2(1)); s.Add((byte)nbits); s.Add(0);
            // Each value is stored as its distance from the minimum.
            byte[] data = Bits(ints.Select(v => (v - min, nbits)));
            var s7 = new List<byte>(); s7.AddRange(U4(5 + data.Length)); s7.Add(7); s7.AddRange(data);
            return (s, s7);
        }

        /// <summary>
        /// Sections 5 (template 5.3, R = 0, E = 0, D = 1) and 7: differences of the given order,
        /// in groups of 3 values with their own reference and width.
        /// </summary>
        private static (List<byte>, List<byte>) Complex(long[] ints, int order)
        {
            int n = ints.Length;
            long[] diff = new long[n];
            // The first order entries stay 0. For FileValues, order 1 gives 5 and -51 for the
            // second and third points.
            for (int i = order; i < n; i++)
                diff[i] = order == 1 ? ints[i] - ints[i - 1] : ints[i] - 2 * ints[i - 1] + ints[i - 2];
            // Only true differences count, so the leading placeholders are skipped.
            long minsd = diff.Skip(order).Min();
            // Subtracting the smallest difference makes every packed value non-negative.
            long[] x = diff.Select((v, i) => i < order ? 0 : v - minsd).ToArray();

            const int groupLength = 3;
            // Values are grouped in threes, with the last group shorter if n is not a multiple of
            // 3: 12 values make 4 groups.
            var groups = Enumerable.Range(0, (n + groupLength - 1) / groupLength)
                .Select(g => x.Skip(g * groupLength).Take(groupLength).ToArray()).ToList();
            long[] refs = groups.Select(g => g.Min()).ToArray();
            // A group whose values are all equal gets width 0 and stores nothing but its
            // reference.
            int[] widths = groups.Select((g, i) => BitsFor(g.Max() - refs[i])).ToArray();
            int nbits = BitsFor(refs.Max());
            int widthBits = BitsFor(widths.Max());
            // The first value, the second value for order 2, and the smallest difference share one
            // octet count. It must be large enough for the magnitude to fit below the sign bit: 15
            // fits in 1 octet, while 128 would need 2.
            long largest = new[] { ints[0], order == 2 ? ints[1] : 0, minsd }.Max(v => Math.Abs(v));
            int octets = 1;
            while (largest >= 1L << (8 * octets - 1)) octets++;

            var data = new List<byte>();
            // The extra descriptors come first in section 7: the starting value or values, then
            // the smallest difference.
            data.AddRange(SignMagnitude(ints[0], octets));
            if (order == 2) data.AddRange(SignMagnitude(ints[1], octets));
            data.AddRange(SignMagnitude(minsd, octets));
            // Each Bits call pads to a whole octet, so the group references, the widths and the
            // values each start on an octet boundary.
            data.AddRange(Bits(refs.Select(r => (r, nbits))));
            data.AddRange(Bits(widths.Select(w => ((long)w, widthBits))));
            // Each value is stored relative to its group's reference, at that group's width.
            data.AddRange(Bits(groups.SelectMany((g, i) => g.Select(v => (v - refs[i], widths[i])))));

            var s = new List<byte>();
            s.AddRange(U4(49)); s.Add(5); s.AddRange(U4(n)); s.AddRange(U2(3));
            s.AddRange(U4(0)); s.AddRange(U2(0)); s.AddRange(U2(1)); s.Add((byte)nbits); s.Add(0);
            s.Add(1); s.Add(0); s.AddRange(U4(0)); s.AddRange(U4(0)); s.AddRange(U4(groups.Count));
            // Group lengths are given by the reference 3 and increment 1, with zero bits per
            // length, plus the true length of the last group.
            s.Add(0); s.Add((byte)widthBits); s.AddRange(U4(groupLength)); s.Add(1); s.AddRange(U4(groups.Last().Length)); s.Add(0);
            // The differencing order and the octet count written here match what section 7 holds.
            s.Add((byte)order); s.Add((byte)octets);
            var s7 = new List<byte>(); s7.AddRange(U4(5 + data.Count)); s7.Add(7); s7.AddRange(data);
            return (s, s7);
        }

        // --- GRIB 1

        /// <summary>
        /// One GRIB 1 message: grid point data, simple packing with an IBM reference value, D = 1.
        /// </summary>
        public static byte[] Grib1(int parameter, int forecastHours, int nx, int ny, double la1, double lo1, double d, int scanMode, float[] values)
        {
            var pds = new List<byte>();
            // The PDS is 28 octets long; the parameter and a level value of 10 follow.
            pds.AddRange(U3(28)); pds.Add(2); pds.Add(7); pds.Add(96); pds.Add(255); pds.Add(0x80);
            pds.Add((byte)parameter); pds.Add(105); pds.AddRange(U2(10));
            // The year of the century goes here and the century further on, so 2024 gives 24 and
            // 21.
            pds.Add((byte)(RefTime.Year % 100)); pds.Add((byte)RefTime.Month); pds.Add((byte)RefTime.Day); pds.Add((byte)RefTime.Hour); pds.Add(0);
            pds.Add(1); pds.Add((byte)forecastHours); pds.Add(0); pds.Add(0); pds.AddRange(U2(0)); pds.Add(0);
            pds.Add((byte)(RefTime.Year / 100 + 1)); pds.Add(0); pds.AddRange(U2(1));

            double la2 = la1 + ((scanMode & 0x40) != 0 ? d : -d) * (ny - 1);
            double lo2 = lo1 + d * (nx - 1);
            var gds = new List<byte>();
            gds.AddRange(U3(32)); gds.Add(0); gds.Add(255); gds.Add(0); gds.AddRange(U2(nx)); gds.AddRange(U2(ny));
            // Latitudes and longitudes are stored in millidegrees, with a sign bit set by S3.
            gds.AddRange(S3((int)Math.Round(la1 * 1000))); gds.AddRange(S3((int)Math.Round(lo1 * 1000))); gds.Add(128);
            gds.AddRange(S3((int)Math.Round(la2 * 1000))); gds.AddRange(S3((int)Math.Round(lo2 * 1000)));
            gds.AddRange(U2((int)Math.Round(d * 1000))); gds.AddRange(U2((int)Math.Round(d * 1000))); gds.Add((byte)scanMode);
            // Four zero octets fill the GDS to its stated 32.
            gds.AddRange(new byte[4]);

            long[] ints = values.Select(v => (long)Math.Round(v * 10)).ToArray();
            long min = ints.Min();
            int nbits = BitsFor(ints.Max() - min);
            byte[] data = Bits(ints.Select(v => (v - min, nbits)));
            // This counts the bits left over in the last octet. Twelve values of 8 bits fill 12
            // octets exactly, leaving none.
            int unused = data.Length * 8 - ints.Length * nbits;
            var bds = new List<byte>();
            // The BDS header is 11 octets: length, flags with the unused-bit count, binary scale
            // 0, reference, and bit width.
            bds.AddRange(U3(11 + data.Length)); bds.Add((byte)unused); bds.AddRange(U2(0)); bds.AddRange(Ibm(min)); bds.Add((byte)nbits);
            bds.AddRange(data);

            var msg = new List<byte>();
            // The total adds 8 for section 0 and 4 for the closing 7777.
            int length = 8 + pds.Count + gds.Count + bds.Count + 4;
            msg.AddRange("GRIB"u8.ToArray()); msg.AddRange(U3(length)); msg.Add(1);
            msg.AddRange(pds); msg.AddRange(gds); msg.AddRange(bds); msg.AddRange("7777"u8.ToArray());
            return msg.ToArray();
        }

        /// <summary>
        /// Encodes a value in IBM single precision: an excess-64 exponent of 16 and a 24-bit
        /// fraction in [1/16, 1). For example, -113 is 113/256 × 16², so the exponent is 66, the
        /// fraction is 0x710000, and the bytes are C2 71 00 00.
        /// </summary>
        private static byte[] Ibm(double v)
        {
            if (v == 0) return new byte[4];
            int sign = v < 0 ? 0x80 : 0;
            double m = Math.Abs(v);
            int exp = 64;
            while (m >= 1) { m /= 16; exp++; }
            while (m < 1.0 / 16) { m *= 16; exp--; }
            int mant = (int)Math.Round(m * (1 << 24));
            return new[] { (byte)(sign | exp), (byte)(mant >> 16), (byte)(mant >> 8), (byte)mant };
        }

        // --- numbers

        private static uint Micro(double deg) => (uint)Math.Round(Math.Abs(deg) * 1e6) | (deg < 0 ? 0x80000000u : 0u);

        /// <summary>
        /// U2 writes big-endian and keeps only the low 16 bits.
        /// </summary>
        private static byte[] U2(int v) => new[] { (byte)(v >> 8), (byte)v };

        private static byte[] U3(int v) => new[] { (byte)(v >> 16), (byte)(v >> 8), (byte)v };

        /// <summary>
        /// S3 uses sign and magnitude, not two's complement, so -10000 becomes 0x802710.
        /// </summary>
        private static byte[] S3(int v) => U3(v < 0 ? (-v | 0x800000) : v);

        private static byte[] U4(long v) => new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v };

        private static byte[] S4(uint v) => U4(v);

        private static byte[] SignMagnitude(long v, int octets)
        {
            // The top bit of the octets holds the sign, so -51 in one octet is 0xB3.
            long m = Math.Abs(v) | (v < 0 ? 1L << (octets * 8 - 1) : 0);
            return Enumerable.Range(0, octets).Select(i => (byte)(m >> (8 * (octets - 1 - i)))).ToArray();
        }

        /// <summary>
        /// Returns the smallest width that holds max: 0 needs 0 bits, 1 needs 1, and 233 needs 8.
        /// </summary>
        private static int BitsFor(long max)
        {
            int n = 0;
            while ((1L << n) - 1 < max) n++;
            return n;
        }

        /// <summary>
        /// Packs (value, width) pairs most significant bit first, padded to whole octets.
        /// </summary>
        private static byte[] Bits(IEnumerable<(long value, int width)> items)
        {
            var bytes = new List<byte>();
            int acc = 0, count = 0;
            foreach (var (value, width) in items)
            {
                for (int b = width - 1; b >= 0; b--)
                {
                    // Bits fill acc from the right, and a byte is emitted at every eighth bit.
                    acc = (acc << 1) | (int)((value >> b) & 1);
                    if (++count == 8) { bytes.Add((byte)acc); acc = 0; count = 0; }
                }
            }
            // The last partial byte is shifted to the top. For example, (5, 3) then (1, 2) give
            // 10101, padded to 0xA8.
            if (count > 0) bytes.Add((byte)(acc << (8 - count)));
            return bytes.ToArray();
        }

        public static string Write(string name, params byte[][] messages)
        {
            // Each call gets a new folder, so repeated file names never clash between tests.
            string dir = Path.Combine(Path.GetTempPath(), "grib-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string path = Path.Combine(dir, name);
            // Messages are joined without gaps, so a text line placed between them stays part of
            // the file.
            File.WriteAllBytes(path, messages.SelectMany(m => m).ToArray());
            return path;
        }
    }
}
