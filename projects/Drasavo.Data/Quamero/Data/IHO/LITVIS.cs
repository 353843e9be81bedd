using Quamero.Data.Utils;

namespace Quamero.Data.IHO
{
    /// <summary>
    /// Enum field for the Specification's LITVIS attribute.
    /// </summary>
    public enum LITVIS
    {
        /// <summary>
        /// Unknown value for the LITVIS field.
        /// </summary>
        [EnumDisplayString(DisplayString = "Unset")]
        Unset = -1,
        /// <summary>
        /// High intensity.
        /// </summary>
        [EnumDisplayString(DisplayString = "High intensity")]
        HighIntensity = 1,
        /// <summary>
        /// Low intensity.
        /// </summary>
        [EnumDisplayString(DisplayString = "Low intensity")]
        LowIntensity = 2,
        /// <summary>
        /// Faint.
        /// </summary>
        [EnumDisplayString(DisplayString = "Faint")]
        Faint = 3,
        /// <summary>
        /// Intensified.
        /// </summary>
        [EnumDisplayString(DisplayString = "Intensified")]
        Intensified = 4,
        /// <summary>
        /// Unintensified.
        /// </summary>
        [EnumDisplayString(DisplayString = "Unintensified")]
        Unintensified = 5,
        /// <summary>
        /// Restricted visibility.
        /// </summary>
        [EnumDisplayString(DisplayString = "Visibility deliberately restricted")]
        VisibilityDeliberatelyRestricted = 6,
        /// <summary>
        /// Obscured. 
        /// </summary>
        [EnumDisplayString(DisplayString = "Obscured")]
        Obscured = 7,
        /// <summary>
        /// Partially obscured. 
        /// </summary>
        [EnumDisplayString(DisplayString = "Partially obscured")]
        PartiallyObscured = 8,

        // --- other names the parts use for these codes
        [EnumDisplayString(DisplayString = "Faint")]
        FAINT = Faint,
        [EnumDisplayString(DisplayString = "Obscured")]
        OBSC = Obscured,
        [EnumDisplayString(DisplayString = "Partially obscured")]
        PART = PartiallyObscured,
    }
}
