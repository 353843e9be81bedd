namespace Tortedex.GribCS.Grib1
{
    /// <summary>
    ///  Defines the interface for a GRIB 1 Indicator Section (IS)
    /// </summary>
    [System.Runtime.InteropServices.GuidAttribute("401E79A5-82A6-4772-869D-A7212A85C60D")]
    public interface IGrib1IndicatorSection
    {
        /// <summary>
        ///  Describes the GRIB Format version to be used
        /// </summary>
        /// <returns>
        ///  GRIB format version (as declared in octet 8)
        /// </returns>
        int GribEdition { get; }

        /// <summary>
        ///  Gribs total length
        /// </summary>
        /// <returns>
        ///  the Total length of GRIB message in octets (including Section 0) (as declared in octets 5-7)
        /// </returns>
        long GribLength { get; }

        /// <summary>
        ///  Section Length
        /// </summary>
        /// <returns>
        ///  the length of the section
        /// </returns>
        int Length { get; }
    }
}
