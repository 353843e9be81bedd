using Quamero.Data.Utils;

namespace Quamero.Data.IHO {
    /// <summary>
    /// Zone of confidence for data quality. Codes 1 to 6 map to zones A1, A2, B, C, D and U, so the
    /// numeric value is not the zone letter.
    /// </summary>
    public enum CATZOC {
        [EnumDisplayString (DisplayString = "Unset")]
        Unset = -1,
        [EnumDisplayString (DisplayString = "Zone of confidence A1")]
        A1 = 1,
        [EnumDisplayString (DisplayString = "Zone of confidence A2")]
        A2 = 2,
        [EnumDisplayString (DisplayString = "Zone of confidence B")]
        B = 3,
        [EnumDisplayString (DisplayString = "Zone of confidence C")]
        C = 4,
        [EnumDisplayString (DisplayString = "Zone of confidence D")]
        D = 5,
        /// <summary>
        /// U means the data was not assessed. It is still a coded value, unlike Unset.
        /// </summary>
        [EnumDisplayString (DisplayString = "Zone of confidence U (data not assessed)")]
        U = 6
    }
}
