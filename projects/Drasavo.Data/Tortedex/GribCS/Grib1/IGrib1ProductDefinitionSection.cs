using System;

namespace Tortedex.GribCS.Grib1
{
    /// <summary>
    /// Defines the interface for a GRIB 1 Product Definition Section (PDS).
    /// </summary>
    public interface IGrib1ProductDefinitionSection
    {
        int ParameterNumber { get; }

        /// <summary>
        /// Reference time of the product (UTC).
        /// </summary>
        DateTime BaseTime { get; }

        /// <summary>
        /// Unit of ForecastTime (GRIB 1 table 4: 0 minute, 1 hour, 2 day, ...).
        /// </summary>
        int TimeUnitValue { get; }

        int ForecastTime { get; }

        int DecimalScale { get; }

        bool GdsExists { get; }

        bool BmsExists { get; }
    }
}
