using System;

namespace Tortedex.GribCS.Grib2
{
    /// <summary>
    /// Defines the interface for the GRIB 2 Identification Section (IDS, section 1).
    /// </summary>
    public interface IGrib2IdentificationSection
    {
        int Center_id { get; }

        string Center_idName { get; }

        int Subcenter_id { get; }

        /// <summary>
        /// Reference time as ISO 8601 text in UTC, e.g. "2024-03-05T06:00:00Z".
        /// </summary>
        string ReferenceTime { get; }

        /// <summary>
        /// Reference time (UTC).
        /// </summary>
        DateTime RefTime { get; }

        int SignificanceOfRT { get; }

        string SignificanceOfRTName { get; }

        int ProductStatus { get; }

        string ProductStatusName { get; }

        int ProductType { get; }

        string ProductTypeName { get; }
    }
}
