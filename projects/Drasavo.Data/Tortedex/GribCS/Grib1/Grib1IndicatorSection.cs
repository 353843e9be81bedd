using System.IO;

namespace Tortedex.GribCS.Grib1
{
    /// <summary>
    /// Section 0 of a GRIB 1 message: "GRIB", total length (3 octets) and edition.
    /// </summary>
    public class Grib1IndicatorSection : IGrib1IndicatorSection
    {
        /// <summary>
        /// Reads the section at the stream position, which must be the "GRIB" of a message.
        /// </summary>
        public Grib1IndicatorSection(Stream s)
        {
            byte[] magic = new byte[4];
            if (s.Read(magic, 0, 4) != 4 || magic[0] != 'G' || magic[1] != 'R' || magic[2] != 'I' || magic[3] != 'B')
                throw new InvalidDataException("GRIB: no indicator section at " + (s.Position - 4));
            GribLength = GribNumbers.uint3(s);
            GribEdition = GribNumbers.read(s);
            if (GribEdition == 2)
            {
                // GRIB 2: octets 5-7 are reserved/discipline, the length follows in 8 octets
                GribLength = GribNumbers.uint8(s);
            }
        }

        public int GribEdition { get; }

        public long GribLength { get; }

        public int Length => GribEdition == 2 ? 16 : 8;
    }
}
