using System;
using System.IO;
using Tortedex.GribCS.Grib2.Common;

namespace Tortedex.GribCS.Grib2
{
    /// <summary>
    /// Section 3 of a GRIB 2 message: the grid. Templates 3.0, 3.1, 3.40 and 3.41 (regular,
    /// rotated and Gaussian latitude/longitude) are read in full; of the other templates with an
    /// earth shape block (3.10, 3.20, 3.30 ...) the shape and Nx/Ny are read.
    /// The latitude/longitude grids are handed on with row 0 in the south and column 0 in the west:
    /// for a file that scans north to south La1 and La2 are swapped (and Grib2Data reverses the
    /// rows), for one that scans east to west Lo1 and Lo2 are swapped (and the columns reversed).
    /// </summary>
    public class Grib2GridDefinitionSection : IGrib2GridDefinitionSection
    {
        private const double tenToNegSix = 1e-6;

        // --- reading

        /// <summary>
        /// Reads the section at the stream position and leaves the stream at its end.
        /// </summary>
        public Grib2GridDefinitionSection(Stream s)
        {
            long start = s.Position;
            Length = (int)GribNumbers.uint4(s);
            int section = GribNumbers.read(s);
            if (section != 3)
                throw new InvalidDataException("GRIB2: section 3 expected, found " + section);

            Source = GribNumbers.read(s);
            NumberPoints = (int)GribNumbers.uint4(s);
            Olon = GribNumbers.read(s);
            Iolon = GribNumbers.read(s);
            Gdtn = GribNumbers.uint2(s);

            if (Source == 0 && Gdtn < 100 && Length >= 38)
            {
                Shape = GribNumbers.read(s);
                int scaleRadius = GribNumbers.read(s);
                long scaledRadius = GribNumbers.uint4(s);
                int scaleMajor = GribNumbers.read(s);
                long scaledMajor = GribNumbers.uint4(s);
                int scaleMinor = GribNumbers.read(s);
                long scaledMinor = GribNumbers.uint4(s);
                EarthRadius = Scaled(scaledRadius, scaleRadius);
                MajorAxis = Scaled(scaledMajor, scaleMajor);
                MinorAxis = Scaled(scaledMinor, scaleMinor);
                Nx = (int)GribNumbers.uint4(s);
                Ny = (int)GribNumbers.uint4(s);

                if (Gdtn == 0 || Gdtn == 1 || Gdtn == 40 || Gdtn == 41)
                {
                    ReadLatLon(s);
                }
            }

            s.Seek(start + Length, SeekOrigin.Begin);
        }

        /// <summary>
        /// Octets 39-72 of templates 3.0, 3.1, 3.40 and 3.41.
        /// </summary>
        private void ReadLatLon(Stream s)
        {
            long basicAngle = GribNumbers.uint4(s);
            long subDivisions = GribNumbers.uint4(s);
            double unit = tenToNegSix;
            if (basicAngle != 0 && basicAngle != 0xFFFFFFFFL && subDivisions != 0 && subDivisions != 0xFFFFFFFFL)
                unit = (double)basicAngle / subDivisions;
            Angle = basicAngle == 0xFFFFFFFFL ? 0 : basicAngle;
            SubDivisions = subDivisions == 0xFFFFFFFFL ? 0 : subDivisions;

            double la1 = GribNumbers.int4(s) * unit;
            double lo1 = GribNumbers.int4(s) * unit;
            Resolution = GribNumbers.read(s);
            double la2 = GribNumbers.int4(s) * unit;
            double lo2 = GribNumbers.int4(s) * unit;
            double dx = GribNumbers.uint4(s) * unit;
            long dyOrN = GribNumbers.uint4(s);
            ScanMode = GribNumbers.read(s);

            double dy;
            if (Gdtn == 40 || Gdtn == 41)
            {
                N = (int)dyOrN;
                dy = Ny > 1 ? Math.Abs(la1 - la2) / (Ny - 1) : 0;
            }
            else
            {
                dy = dyOrN * unit;
            }

            // rows from the south, columns from the west
            if ((ScanMode & 0x40) == 0)
                (la1, la2) = (la2, la1);
            if ((ScanMode & 0x80) != 0)
                (lo1, lo2) = (lo2, lo1);

            La1 = (float)la1;
            Lo1 = (float)lo1;
            La2 = (float)la2;
            Lo2 = (float)lo2;
            Dx = (float)dx;
            Dy = (float)dy;
        }

        private static double Scaled(long value, int scale)
        {
            if (value == 0xFFFFFFFFL || scale == 255)
                return 0;
            return value / Math.Pow(10, scale);
        }

        // --- properties

        public int Length { get; }

        /// <summary>
        /// Source of the grid definition (table 3.0); 0 means a template follows.
        /// </summary>
        public int Source { get; }

        public int NumberPoints { get; }

        public int Olon { get; }

        public int Iolon { get; }

        public int Gdtn { get; }

        public string Name => Grib2Tables.getGridTemplateName(Gdtn);

        public int Shape { get; }

        public string getShapeName() => Grib2Tables.getShapeName(Shape);

        public double EarthRadius { get; }

        public double MajorAxis { get; }

        public double MinorAxis { get; }

        public int Nx { get; }

        public int Ny { get; }

        public double Angle { get; private set; }

        public double SubDivisions { get; private set; }

        public float La1 { get; private set; }

        public float Lo1 { get; private set; }

        public float La2 { get; private set; }

        public float Lo2 { get; private set; }

        public float Dx { get; private set; }

        public float Dy { get; private set; }

        public int N { get; private set; }

        public int Resolution { get; private set; }

        public int ScanMode { get; private set; }
    }
}
