/*
 * Maps numeric codes from GRIB 2 sections to English names, with one static method per code table.
 * Each method is a switch over a fixed set of cases. The methods share nothing but the fallback
 * text, so they can be called in any order.
 */
namespace Tortedex.GribCS.Grib2.Common
{
    /// <summary>
    /// Texts of the GRIB 2 code tables that the sections give names for (WMO Manual on Codes,
    /// GRIB 2 tables 0.0, 1.2-1.4, 3.1, 3.2, 4.5 and common table C-1). Codes not listed give
    /// "Unknown".
    /// </summary>
    public static class Grib2Tables
    {
        /// <summary>
        /// Every method returns this for any code outside its cases, negative codes included; a
        /// caller that must spot an unlisted code can compare against this text.
        /// </summary>
        private const string Unknown = "Unknown";

        // --- table 0.0

        public static string getDisciplineName(int discipline)
        {
            // Codes 5 to 9 and anything above 10 fall through to Unknown, so 7 gives "Unknown"
            // while 10 gives the oceanographic text.
            switch (discipline)
            {
                case 0: return "Meteorological products";
                case 1: return "Hydrological products";
                case 2: return "Land surface products";
                case 3: return "Space products";
                case 4: return "Space weather products";
                case 10: return "Oceanographic products";
                default: return Unknown;
            }
        }

        // --- common table C-1

        public static string getCenterName(int center)
        {
            // Only the nine listed centre numbers have names; every other value, for example 0 or
            // 99, yields Unknown.
            switch (center)
            {
                case 7: return "US National Weather Service - NCEP (WMC)";
                case 8: return "US National Weather Service - NWSTG (WMC)";
                case 34: return "Japanese Meteorological Agency - Tokyo (RSMC)";
                case 54: return "Canadian Meteorological Service - Montreal (RSMC)";
                case 58: return "US Navy - Fleet Numerical Oceanography Center";
                case 74: return "UK Meteorological Office - Exeter (RSMC)";
                case 78: return "Offenbach (RSMC)";
                case 85: return "Toulouse (RSMC)";
                case 98: return "European Centre for Medium-Range Weather Forecasts";
                default: return Unknown;
            }
        }

        // --- tables 1.2, 1.3 and 1.4

        public static string getSignificanceOfRTName(int code)
        {
            // Takes the significance code of the reference time. Values 0 to 3 have names, so 1
            // gives "Start of forecast"; anything else gives Unknown.
            switch (code)
            {
                case 0: return "Analysis";
                case 1: return "Start of forecast";
                case 2: return "Verifying time of forecast";
                case 3: return "Observation time";
                default: return Unknown;
            }
        }

        /// <summary>
        /// Same shape as the reference time table: 0 to 3 are named, and every other value, such as
        /// 4 or -1, gives Unknown.
        /// </summary>
        public static string getProductStatusName(int code)
        {
            switch (code)
            {
                case 0: return "Operational products";
                case 1: return "Operational test products";
                case 2: return "Research products";
                case 3: return "Re-analysis products";
                default: return Unknown;
            }
        }

        /// <summary>
        /// Codes 0 to 7 are named, and 8 and above give Unknown.
        /// </summary>
        public static string getProductTypeName(int code)
        {
            switch (code)
            {
                case 0: return "Analysis products";
                case 1: return "Forecast products";
                case 2: return "Analysis and forecast products";
                case 3: return "Control forecast products";
                case 4: return "Perturbed forecast products";
                case 5: return "Control and perturbed forecast products";
                case 6: return "Processed satellite observations";
                case 7: return "Processed radar observations";
                default: return Unknown;
            }
        }

        // --- tables 3.1 and 3.2

        public static string getGridTemplateName(int template)
        {
            // Only the seven listed template numbers are named; neighbouring values such as 2 or
            // 41 give Unknown.
            switch (template)
            {
                case 0: return "Latitude/longitude";
                case 1: return "Rotated latitude/longitude";
                case 10: return "Mercator";
                case 20: return "Polar stereographic projection";
                case 30: return "Lambert conformal";
                case 40: return "Gaussian latitude/longitude";
                case 90: return "Space view perspective or orthographic";
                default: return Unknown;
            }
        }

        /// <summary>
        /// The radii and axes inside these texts are wording only. No method here returns them as
        /// numbers, so a caller that needs a radius must take it from elsewhere.
        /// </summary>
        public static string getShapeName(int shape)
        {
            switch (shape)
            {
                case 0: return "Earth spherical with radius = 6,367,470.0 m";
                case 1: return "Earth spherical with radius specified by producer";
                case 2: return "Earth oblate spheroid with major axis = 6,378,160.0 km and minor axis = 6,356,775.0 km";
                case 3: return "Earth oblate spheroid with axes specified by producer";
                case 4: return "Earth oblate spheroid as IAG-GRS80";
                case 5: return "Earth represented by WGS84";
                case 6: return "Earth spherical with radius of 6,371,229.0 m";
                case 7: return "Earth oblate spheroid with axes specified by producer in m";
                default: return Unknown;
            }
        }

        // --- table 4.5

        public static string getTypeSurfaceName(int type)
        {
            // Covers a sparse set of surface types. 255 is a listed case and returns "Missing",
            // which a caller can tell apart from the Unknown returned for unlisted codes such as 5
            // or 105.
            switch (type)
            {
                case 1: return "Ground or water surface";
                case 2: return "Cloud base level";
                case 3: return "Level of cloud tops";
                case 4: return "Level of 0 degree C isotherm";
                case 6: return "Maximum wind level";
                case 7: return "Tropopause";
                case 8: return "Nominal top of the atmosphere";
                case 10: return "Entire atmosphere";
                case 100: return "Isobaric surface";
                case 101: return "Mean sea level";
                case 102: return "Specific altitude above mean sea level";
                case 103: return "Specified height level above ground";
                case 104: return "Sigma level";
                case 106: return "Depth below land surface";
                case 160: return "Depth below sea level";
                case 200: return "Entire atmosphere (considered as a single layer)";
                case 241: return "Ordered sequence of data";
                case 255: return "Missing";
                default: return Unknown;
            }
        }
    }
}
