using System;
using System.IO;

namespace Tortedex.GribCS.Grib1
{
    /// <summary>
    /// The Grid Definition Section of a GRIB 1 message. Latitude/longitude (type 0) and Gaussian
    /// (type 4) grids are read in full, in degrees; for a file that scans north to south La1 and
    /// La2 are swapped, for one that scans east to west Lo1 and Lo2 (Grib1Data orders the values
    /// to match).
    /// </summary>
    public class Grib1GridDefinitionSection : IGrib1GridDefinitionSection
    {
        // --- reading

        /// <summary>
        /// Reads the section at the stream position and leaves the stream at its end.
        /// </summary>
        public Grib1GridDefinitionSection(Stream s)
        {
            long start = s.Position;
            Length = GribNumbers.uint3(s);
            NV = GribNumbers.read(s);
            PVorPL = GribNumbers.read(s);
            Type = GribNumbers.read(s);

            if (Type == 0 || Type == 4 || Type == 10)
            {
                Nx = GribNumbers.uint2(s);
                Ny = GribNumbers.uint2(s);
                double la1 = GribNumbers.int3(s) / 1000.0;
                double lo1 = GribNumbers.int3(s) / 1000.0;
                Resolution = GribNumbers.read(s);
                double la2 = GribNumbers.int3(s) / 1000.0;
                double lo2 = GribNumbers.int3(s) / 1000.0;
                Dx = GribNumbers.uint2(s) / 1000.0f;
                int dyOrN = GribNumbers.uint2(s);
                ScanMode = GribNumbers.read(s);
                if (Type == 4)
                {
                    N = dyOrN;
                    Dy = Ny > 1 ? (float)(Math.Abs(la1 - la2) / (Ny - 1)) : 0;
                }
                else
                {
                    Dy = dyOrN / 1000.0f;
                }

                if ((ScanMode & 0x40) == 0)
                    (la1, la2) = (la2, la1);
                if ((ScanMode & 0x80) != 0)
                    (lo1, lo2) = (lo2, lo1);
                La1 = (float)la1;
                Lo1 = (float)lo1;
                La2 = (float)la2;
                Lo2 = (float)lo2;
            }

            s.Seek(start + Length, SeekOrigin.Begin);
        }

        // --- properties

        public int Length { get; }

        public int NV { get; }

        public int PVorPL { get; }

        public int Type { get; }

        public int Nx { get; }

        public int Ny { get; }

        public float La1 { get; }

        public float Lo1 { get; }

        public float La2 { get; }

        public float Lo2 { get; }

        public int Resolution { get; }

        public float Dx { get; }

        public float Dy { get; }

        /// <summary>
        /// Number of parallels between a pole and the equator (Gaussian grids).
        /// </summary>
        public int N { get; }

        public int ScanMode { get; }
    }
}
