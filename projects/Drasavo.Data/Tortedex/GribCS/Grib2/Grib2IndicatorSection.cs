using System;
using System.IO;
using Tortedex.GribCS.Grib2.Common;

namespace Tortedex.GribCS.Grib2
{
    /// <summary>
    /// Section 0 of a GRIB 2 message: "GRIB", discipline, edition and total length (16 octets).
    /// </summary>
    public class Grib2IndicatorSection : IGrib2IndicatorSection
    {
        private readonly int discipline;
        private readonly int gribEdition;
        private readonly long gribLength;

        // --- reading

        /// <summary>
        /// Reads the section at the stream position, which must be the "GRIB" of a message. For an
        /// edition 1 message only the edition and the 3-octet length are read.
        /// </summary>
        public Grib2IndicatorSection(Stream s)
        {
            byte[] magic = new byte[4];
            if (s.Read(magic, 0, 4) != 4 || magic[0] != 'G' || magic[1] != 'R' || magic[2] != 'I' || magic[3] != 'B')
                throw new InvalidDataException("GRIB: no indicator section at " + (s.Position - 4));

            int b4 = GribNumbers.read(s), b5 = GribNumbers.read(s), b6 = GribNumbers.read(s);
            gribEdition = GribNumbers.read(s);
            if (gribEdition == 1)
            {
                gribLength = (b4 << 16) | (b5 << 8) | b6;
            }
            else
            {
                discipline = b6;
                gribLength = GribNumbers.uint8(s);
            }
        }

        // --- IGrib2IndicatorSection

        public int Discipline => discipline;

        public String DisciplineName => Grib2Tables.getDisciplineName(discipline);

        public int GribEdition => gribEdition;

        public long GribLength => gribLength;

        /// <summary>
        /// Length of this section in octets.
        /// </summary>
        public int Length => gribEdition == 1 ? 8 : 16;
    }
}
