using System;
using System.IO;

namespace Tortedex.GribCS.Grib1
{
    /// <summary>
    /// The Product Definition Section of a GRIB 1 message: parameter, level, reference time and
    /// forecast time, and whether a grid definition and a bitmap follow.
    /// </summary>
    public class Grib1ProductDefinitionSection : IGrib1ProductDefinitionSection
    {
        // --- reading

        /// <summary>
        /// Reads the section at the stream position and leaves the stream at its end.
        /// </summary>
        public Grib1ProductDefinitionSection(Stream s)
        {
            long start = s.Position;
            Length = GribNumbers.uint3(s);
            TableVersion = GribNumbers.read(s);
            Center_id = GribNumbers.read(s);
            TypeGenProcess = GribNumbers.read(s);
            Grid_Id = GribNumbers.read(s);
            int flag = GribNumbers.read(s);
            GdsExists = (flag & 0x80) != 0;
            BmsExists = (flag & 0x40) != 0;
            ParameterNumber = GribNumbers.read(s);
            LevelType = GribNumbers.read(s);
            LevelValue1 = GribNumbers.read(s);
            LevelValue2 = GribNumbers.read(s);
            int yearOfCentury = GribNumbers.read(s);
            int month = GribNumbers.read(s);
            int day = GribNumbers.read(s);
            int hour = GribNumbers.read(s);
            int minute = GribNumbers.read(s);
            TimeUnitValue = GribNumbers.read(s);
            P1 = GribNumbers.read(s);
            P2 = GribNumbers.read(s);
            TimeRangeValue = GribNumbers.read(s);
            GribNumbers.uint2(s); // number included in average
            GribNumbers.read(s);  // number missing from averages
            int century = GribNumbers.read(s);
            SubCenter = GribNumbers.read(s);
            DecimalScale = GribNumbers.int2(s);
            BaseTime = new DateTime((century - 1) * 100 + yearOfCentury, month, day, hour, minute, 0, DateTimeKind.Utc);

            switch (TimeRangeValue)
            {
                case 10:
                    ForecastTime = (P1 << 8) | P2;
                    break;
                case 2:
                case 3:
                case 4:
                case 5:
                    ForecastTime = P2;
                    break;
                default:
                    ForecastTime = P1;
                    break;
            }

            s.Seek(start + Length, SeekOrigin.Begin);
        }

        // --- properties

        public int Length { get; }

        public int TableVersion { get; }

        public int Center_id { get; }

        public int SubCenter { get; }

        public int TypeGenProcess { get; }

        public int Grid_Id { get; }

        public bool GdsExists { get; }

        public bool BmsExists { get; }

        public int ParameterNumber { get; }

        public int LevelType { get; }

        public int LevelValue1 { get; }

        public int LevelValue2 { get; }

        public DateTime BaseTime { get; }

        public int TimeUnitValue { get; }

        public int P1 { get; }

        public int P2 { get; }

        /// <summary>
        /// Time range indicator (GRIB 1 table 5); it says which of P1 and P2 is the forecast time.
        /// </summary>
        public int TimeRangeValue { get; }

        public int ForecastTime { get; }

        public int DecimalScale { get; }
    }
}
