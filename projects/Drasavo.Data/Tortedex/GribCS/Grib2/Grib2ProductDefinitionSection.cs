using System;
using System.IO;
using Tortedex.GribCS.Grib2.Common;

namespace Tortedex.GribCS.Grib2
{
    /// <summary>
    /// Section 4 of a GRIB 2 message: the parameter, its level and its forecast time. Templates
    /// 4.0 to 4.15 (analysis/forecast, ensemble, statistically processed ...) share the fields read
    /// here; 4.40 to 4.43 have the atmospheric chemical type after the parameter number. For other
    /// templates only the parameter is read.
    /// </summary>
    public class Grib2ProductDefinitionSection : IGrib2ProductDefinitionSection
    {
        // --- reading

        /// <summary>
        /// Reads the section at the stream position and leaves the stream at its end.
        /// </summary>
        public Grib2ProductDefinitionSection(Stream s)
        {
            long start = s.Position;
            Length = (int)GribNumbers.uint4(s);
            int section = GribNumbers.read(s);
            if (section != 4)
                throw new InvalidDataException("GRIB2: section 4 expected, found " + section);

            Coordinates = GribNumbers.uint2(s);
            ProductDefinition = GribNumbers.uint2(s);
            ParameterCategory = GribNumbers.read(s);
            ParameterNumber = GribNumbers.read(s);

            bool common = ProductDefinition <= 15;
            if (ProductDefinition >= 40 && ProductDefinition <= 43)
            {
                GribNumbers.uint2(s); // atmospheric chemical constituent type
                common = true;
            }

            if (common)
            {
                TypeGenProcess = GribNumbers.read(s);
                BackGenProcess = GribNumbers.read(s);
                AnalysisGenProcess = GribNumbers.read(s);
                HoursAfter = GribNumbers.uint2(s);
                MinutesAfter = GribNumbers.read(s);
                TimeRangeUnit = GribNumbers.read(s);
                ForecastTime = GribNumbers.int4(s);
                TypeFirstFixedSurface = GribNumbers.read(s);
                ValueFirstFixedSurface = ReadSurfaceValue(s, TypeFirstFixedSurface);
                TypeSecondFixedSurface = GribNumbers.read(s);
                ValueSecondFixedSurface = ReadSurfaceValue(s, TypeSecondFixedSurface);
            }

            s.Seek(start + Length, SeekOrigin.Begin);
        }

        /// <summary>
        /// Scale factor (signed octet) and scaled value (4 octets); a missing surface gives 0.
        /// </summary>
        private static float ReadSurfaceValue(Stream s, int type)
        {
            int scale = GribNumbers.read(s);
            long scaled = GribNumbers.uint4(s);
            if (type == 255 || scaled == 0xFFFFFFFFL)
                return 0f;
            if (scale == 255)
                return scaled;
            int factor = (scale & 0x80) != 0 ? -(scale & 0x7F) : scale;
            return (float)(scaled / Math.Pow(10, factor));
        }

        // --- properties

        public int Length { get; }

        /// <summary>
        /// Number of coordinate values after the template.
        /// </summary>
        public int Coordinates { get; }

        public int ProductDefinition { get; }

        public int ParameterCategory { get; }

        public int ParameterNumber { get; }

        public int TypeGenProcess { get; }

        public int BackGenProcess { get; }

        public int AnalysisGenProcess { get; }

        public int HoursAfter { get; }

        public int MinutesAfter { get; }

        public int TimeRangeUnit { get; } = 1;

        public int ForecastTime { get; }

        public int TypeFirstFixedSurface { get; } = 255;

        public string TypeFirstFixedSurfaceName => Grib2Tables.getTypeSurfaceName(TypeFirstFixedSurface);

        public float ValueFirstFixedSurface { get; }

        public int TypeSecondFixedSurface { get; } = 255;

        public string TypeSecondFixedSurfaceName => Grib2Tables.getTypeSurfaceName(TypeSecondFixedSurface);

        public float ValueSecondFixedSurface { get; }
    }
}
