using Quamero.Data.Utils;

namespace Quamero.Data.IHO
{
    /// <summary>
    /// The enum field for the IHO S-101 PUNITS attribute.
    /// </summary>
    public enum PUNITS
    {
        /// <summary>
        /// Value represents an unset or unknown value.
        /// </summary>
        [EnumDisplayString(DisplayString = "Unset")]
        Unset = -1,

        /// <summary>
        /// Metres.
        /// </summary>
        [EnumDisplayString(DisplayString = "Metres")]
        Metres = 1,
        /// <summary>
        /// Degrees of arc. 
        /// </summary>
        [EnumDisplayString(DisplayString = "Degrees of arc")]
        DegreesOfArc = 2,
        /// <summary>
        /// Millimeters. 
        /// </summary>
        [EnumDisplayString(DisplayString = "Millimeters")]
        Millimeters = 3,
        /// <summary>
        /// Feet. 
        /// </summary>
        [EnumDisplayString(DisplayString = "Feet")]
        Feet = 4,
        /// <summary>
        /// Cables.
        /// </summary>
        [EnumDisplayString(DisplayString = "Cables")]
        Cables = 5
    }
}
