using System.IO;

namespace Tortedex.GribCS.Grib2
{
    /// <summary>
    /// Section 2 of a GRIB 2 message (optional): bytes whose meaning the producing centre defines.
    /// </summary>
    public class Grib2LocalUseSection : IGrib2LocalUseSection
    {
        private readonly int length;
        private readonly byte[] bytes;

        /// <summary>
        /// Reads the section at the stream position and leaves the stream at its end.
        /// </summary>
        public Grib2LocalUseSection(Stream s)
        {
            length = (int)GribNumbers.uint4(s);
            GribNumbers.read(s);
            bytes = new byte[length - 5];
            s.ReadExactly(bytes, 0, bytes.Length);
        }

        public byte[] getBytes() => bytes;

        public int getLength() => length;

        public int getSection() => 2;
    }
}
