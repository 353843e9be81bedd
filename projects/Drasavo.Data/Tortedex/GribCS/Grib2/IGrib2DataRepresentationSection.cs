namespace Tortedex.GribCS.Grib2
{
    /// <summary>
    /// Defines the interface for the GRIB 2 Data Representation Section (DRS, section 5): how the
    /// values of the data section are packed.
    /// </summary>
    public interface IGrib2DataRepresentationSection
    {
        /// <summary>
        /// Number of values packed in the data section.
        /// </summary>
        int DataPoints { get; }

        /// <summary>
        /// Data representation template number (table 5.0): 0 simple packing, 2 complex packing,
        /// 3 complex packing with spatial differencing.
        /// </summary>
        int DataTemplate { get; }

        float ReferenceValue { get; }

        int BinaryScaleFactor { get; }

        int DecimalScaleFactor { get; }

        int NumberOfBits { get; }
    }
}
