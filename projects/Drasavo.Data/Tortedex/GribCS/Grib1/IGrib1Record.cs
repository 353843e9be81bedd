namespace Tortedex.GribCS.Grib1
{
    /// <summary>
    ///  An interface for implementing a record in a GRIB 1 File for a full GRIB 1 dataset
    /// </summary>
    [System.Runtime.InteropServices.GuidAttribute("09F181CE-CF5A-44c0-94DA-914812E3071D")]
    public interface IGrib1Record
    {
        /// <summary>
        ///   get the offset for Data in a file
        /// </summary>
        /// <returns>offset in file of data section</returns>
        long DataOffset { get; }

        /// <summary>   
        ///  Gets the GDS object.
        /// </summary>
        /// <returns>a Grib1GridDefinitionSection object</returns>
        IGrib1GridDefinitionSection GDS { get; }

        /// <summary>
        ///   Used here to track the specific dataset in a file.  When there are multiple datasets within a file
        ///   (ensemble data) this has components that help identify them.
        /// </summary>
        string Header { get; }

        /// <summary>
        ///  Gets the Is object.
        /// </summary>
        /// <returns>a Grib1IndicatorSection object</returns>
        IGrib1IndicatorSection Is { get; }

        /// <summary>
        /// Product definition section of this record, giving its parameter, level and time; Header
        /// and this section together tell apart datasets sharing one file.
        /// </summary>
        IGrib1ProductDefinitionSection PDS { get; }


    }
}
