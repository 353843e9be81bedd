using System.IO;

namespace Tortedex.GribCS.Grib2
{
    /// <summary>
    /// Section 6 of a GRIB 2 message: which grid points have a value.
    /// </summary>
    public class Grib2BitMapSection
    {
        // --- reading

        /// <summary>
        /// Reads the section at the stream position for a grid of numberPoints points and leaves the
        /// stream at its end. Bitmap is null unless the indicator is 0 (a bitmap follows).
        /// </summary>
        public Grib2BitMapSection(Stream s, int numberPoints)
        {
            long start = s.Position;
            Length = (int)GribNumbers.uint4(s);
            int section = GribNumbers.read(s);
            if (section != 6)
                throw new InvalidDataException("GRIB2: section 6 expected, found " + section);

            BitMapIndicator = GribNumbers.read(s);
            if (BitMapIndicator == 0)
            {
                byte[] bytes = new byte[Length - 6];
                s.ReadExactly(bytes, 0, bytes.Length);
                Bitmap = new bool[numberPoints];
                for (int i = 0; i < numberPoints && (i >> 3) < bytes.Length; i++)
                    Bitmap[i] = (bytes[i >> 3] & (0x80 >> (i & 7))) != 0;
            }

            s.Seek(start + Length, SeekOrigin.Begin);
        }

        public int Length { get; }

        /// <summary>
        /// 0 a bitmap follows, 254 the bitmap defined earlier in the message applies, 255 no bitmap.
        /// </summary>
        public int BitMapIndicator { get; }

        public bool[] Bitmap { get; }
    }
}
