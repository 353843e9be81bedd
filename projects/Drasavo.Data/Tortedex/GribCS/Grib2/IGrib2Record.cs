namespace Tortedex.GribCS.Grib2
{
    /// <summary>
    ///  An interface for implementing a record in a GRIB 2 File
    /// </summary>
    [System.Runtime.InteropServices.GuidAttribute("ACF13859-F75A-4104-809E-CF10C129A519")]
    public interface IGrib2Record
    {

        /// <summary>
        ///   gets the DRS object.
        /// </summary>
        /// <returns>a Grib2DataRepresentationSection object</returns>
        IGrib2DataRepresentationSection DRS { get; }

        /// <summary>
        /// gets the GDS object.
        /// </summary>
        /// <returns>a Grib2GridDefinitionSection object</returns>
        IGrib2GridDefinitionSection GDS { get; }

        /// <summary>
        /// File offset of this record's grid definition section; pass it with getPdsOffset to
        /// IGrib2Data.getData to read the record's values.
        /// </summary>
        long getGdsOffset();

        /// <summary>
        /// File offset of this record's product definition section; with several products per grid
        /// it tells apart records that share one GDS offset.
        /// </summary>
        long getPdsOffset();

        /// <summary>
        /// Used here to track the specific dataset in a file.  When there are multiple datasets within a file 
        /// (ensemble data) this has components that help identify them.
        /// </summary>
        string Header { get; }

        /// <summary>
        /// gets the ID object
        /// </summary>
        /// <returns>a Grib2IdentificationSection object</returns>
        IGrib2IdentificationSection ID { get; }

        /// <summary>
        /// gets the Is object.
        /// </summary>
        /// <returns>a Grib2IndicatorSection object</returns>
        IGrib2IndicatorSection Is { get; }

        /// <summary>
        /// gets the PDS object.
        /// </summary>
        /// <returns>a Grib2ProductDefinitionSection object</returns>
        IGrib2ProductDefinitionSection PDS { get; }
    }
}
