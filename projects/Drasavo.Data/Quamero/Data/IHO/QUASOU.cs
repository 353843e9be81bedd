using Quamero.Data.Utils;

namespace Quamero.Data.IHO
{
    /// <summary>
    /// The enum field for the IHO S-101 QUASOU attribute.
    /// </summary>
    public enum QUASOU
    {
        /// <summary>
        /// Unknown value for the QUASOU field.
        /// </summary>
        [EnumDisplayString(DisplayString = "Unset")]
        Unset = -1,
        /// <summary>
        /// Depth known. 
        /// </summary>
        [EnumDisplayString(DisplayString = "Depth known")]
        DepthKnown = 1,
        /// <summary>
        /// Depth unknown. 
        /// </summary>
        [EnumDisplayString(DisplayString = "Depth unknown")]
        DepthUnknown = 2,
        /// <summary>
        /// Doubtful sounding. 
        /// </summary>
        [EnumDisplayString(DisplayString = "Doubtful sounding")]
        DoubtfulSounding = 3,
        /// <summary>
        /// Unreliable sounding. 
        /// </summary>
        [EnumDisplayString(DisplayString = "Unreliable sounding")]
        UnreliableSounding = 4,
        /// <summary>
        /// No bottom found at value shown. 
        /// </summary>
        [EnumDisplayString(DisplayString = "No bottom found at value shown")]
        NoBottomFound = 5,
        /// <summary>
        /// Least depth known. 
        /// </summary>
        [EnumDisplayString(DisplayString = "Least depth known")]
        LeastDepthKnown = 6,
        /// <summary>
        /// Least depth unknown, safe clearance at value shown. 
        /// </summary>
        [EnumDisplayString(DisplayString = "Least depth unknown, safe clearance at value shown")]
        LeastDepthUnknownSafeClearance = 7,
        /// <summary>
        /// Value reported (not surveyed). 
        /// </summary>
        [EnumDisplayString(DisplayString = "Value reported (not surveyed)")]
        ValueReportedNotSurveyed = 8,
        /// <summary>
        /// Value reported (not confirmed). 
        /// </summary>
        [EnumDisplayString(DisplayString = "Value reported (not confirmed)")]
        ValueReportedNotConfirmed = 9,
        /// <summary>
        /// Maintained depth. 
        /// </summary>
        [EnumDisplayString(DisplayString = "Maintained depth")]
        MaintainedDepth = 10,
        /// <summary>
        /// Not regularly maintained. 
        /// </summary>
        [EnumDisplayString(DisplayString = "Not regularly maintained")]
        NotRegularlyMaintained = 11,

        // --- other names the parts use for these codes (codes above 1000: no S-57 code is known for the name)
        [EnumDisplayString(DisplayString = "Depth unknown")]
        DEPTH_UNKNOWN = DepthUnknown,
        [EnumDisplayString(DisplayString = "Doubtful sounding")]
        DOUBTFUL_SOUNDING = DoubtfulSounding,
        [EnumDisplayString(DisplayString = "No bottom found at value shown")]
        GT_NO_DPTH = NoBottomFound,
        LT_NO_DPTH = 1001,
        LE_NO_DPTH = 1002,
    }
}
