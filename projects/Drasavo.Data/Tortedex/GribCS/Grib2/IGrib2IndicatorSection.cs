using System;

namespace Tortedex.GribCS.Grib2
{
    /// <summary>
    /// Defines the interface for Grib 2 Indicator Section (IS)
    /// </summary>
    [System.Runtime.InteropServices.GuidAttribute("F99E927A-3B47-4d1e-9B46-A9925EC9D183")]
    public interface IGrib2IndicatorSection
    {
        /// <summary>
        /// Discipline code of the message as read from the indicator section; DisciplineName gives
        /// its text. Every product in the message shares this discipline, so the section list below
        /// applies within one discipline.
        /// </summary>
        int Discipline { get; }
        /// <summary>
        ///  description
        /// </summary>
        String DisciplineName { get; }

        /// <summary>
        /// GRIB format version (as declared in octet 8)
        /// </summary>
        int GribEdition { get;  }

        /// <summary>
        /// Total length of GRIB message in octets (including Section 0) (as declared in octets 5-7)
        /// </summary>
        long GribLength { get; }
        //section:	what it is
        //0 		Indicator Section (IS)			// Fixed size
        //1 		Identification Section (IDS)	// variable size
        //2 		Local Use Section (LUS)			// optional
        //3 		Grid Definition Section (GDS)	// variable size
        //4 		Product Definition Section (PDS)// variable size, one for each variable
        //5 		Data Representation Section (DRS)// variable size, tells which packing technique is used
        //6 		Bit-Map (BMS)					// describes missing data
        //7 		Data Section (DS)
    }
}
