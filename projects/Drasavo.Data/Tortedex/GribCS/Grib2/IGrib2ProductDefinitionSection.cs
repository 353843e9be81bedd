namespace Tortedex.GribCS.Grib2
{
    /// <summary>
    /// Defines the interface for the GRIB 2 Product Definition Section (PDS, section 4).
    /// </summary>
    public interface IGrib2ProductDefinitionSection
    {
        /// <summary>
        /// Product definition template number (table 4.0).
        /// </summary>
        int ProductDefinition { get; }

        int ParameterCategory { get; }

        int ParameterNumber { get; }

        int TypeGenProcess { get; }

        /// <summary>
        /// Unit of ForecastTime (table 4.4: 0 minute, 1 hour, 2 day, ...).
        /// </summary>
        int TimeRangeUnit { get; }

        int ForecastTime { get; }

        int TypeFirstFixedSurface { get; }

        string TypeFirstFixedSurfaceName { get; }

        float ValueFirstFixedSurface { get; }

        int TypeSecondFixedSurface { get; }

        string TypeSecondFixedSurfaceName { get; }

        float ValueSecondFixedSurface { get; }
    }
}
