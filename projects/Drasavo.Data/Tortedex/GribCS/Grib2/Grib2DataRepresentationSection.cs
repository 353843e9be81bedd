using System.IO;

namespace Tortedex.GribCS.Grib2
{
    /// <summary>
    /// Section 5 of a GRIB 2 message: the packing of the data section. Templates 5.0 (simple),
    /// 5.2 (complex) and 5.3 (complex with spatial differencing) are read; 5.40 and 5.41 (JPEG 2000
    /// and PNG) only their simple-packing header.
    /// </summary>
    public class Grib2DataRepresentationSection : IGrib2DataRepresentationSection
    {
        // --- reading

        /// <summary>
        /// Reads the section at the stream position and leaves the stream at its end.
        /// </summary>
        public Grib2DataRepresentationSection(Stream s)
        {
            long start = s.Position;
            Length = (int)GribNumbers.uint4(s);
            int section = GribNumbers.read(s);
            if (section != 5)
                throw new InvalidDataException("GRIB2: section 5 expected, found " + section);

            DataPoints = (int)GribNumbers.uint4(s);
            DataTemplate = GribNumbers.uint2(s);

            if (DataTemplate == 0 || DataTemplate == 2 || DataTemplate == 3 || DataTemplate == 40 || DataTemplate == 41)
            {
                ReferenceValue = GribNumbers.float4(s);
                BinaryScaleFactor = GribNumbers.int2(s);
                DecimalScaleFactor = GribNumbers.int2(s);
                NumberOfBits = GribNumbers.read(s);
                OriginalType = GribNumbers.read(s);
            }

            if (DataTemplate == 2 || DataTemplate == 3)
            {
                SplittingMethod = GribNumbers.read(s);
                MissingValueManagement = GribNumbers.read(s);
                PrimaryMissingValue = GribNumbers.uint4(s);
                SecondaryMissingValue = GribNumbers.uint4(s);
                NumberOfGroups = (int)GribNumbers.uint4(s);
                ReferenceGroupWidths = GribNumbers.read(s);
                BitsGroupWidths = GribNumbers.read(s);
                ReferenceGroupLength = (int)GribNumbers.uint4(s);
                LengthIncrement = GribNumbers.read(s);
                LengthLastGroup = (int)GribNumbers.uint4(s);
                BitsScaledGroupLength = GribNumbers.read(s);
            }

            if (DataTemplate == 3)
            {
                OrderSpatial = GribNumbers.read(s);
                DescriptorSpatial = GribNumbers.read(s);
            }

            s.Seek(start + Length, SeekOrigin.Begin);
        }

        // --- properties

        public int Length { get; }

        public int DataPoints { get; }

        public int DataTemplate { get; }

        public float ReferenceValue { get; }

        public int BinaryScaleFactor { get; }

        public int DecimalScaleFactor { get; }

        public int NumberOfBits { get; }

        public int OriginalType { get; }

        public int SplittingMethod { get; }

        /// <summary>
        /// 0 no missing values, 1 primary missing values, 2 primary and secondary.
        /// </summary>
        public int MissingValueManagement { get; }

        public long PrimaryMissingValue { get; }

        public long SecondaryMissingValue { get; }

        public int NumberOfGroups { get; }

        public int ReferenceGroupWidths { get; }

        public int BitsGroupWidths { get; }

        public int ReferenceGroupLength { get; }

        public int LengthIncrement { get; }

        public int LengthLastGroup { get; }

        public int BitsScaledGroupLength { get; }

        /// <summary>
        /// Order of spatial differencing (1 or 2).
        /// </summary>
        public int OrderSpatial { get; }

        /// <summary>
        /// Number of octets of each extra descriptor (first values and overall minimum).
        /// </summary>
        public int DescriptorSpatial { get; }
    }
}
