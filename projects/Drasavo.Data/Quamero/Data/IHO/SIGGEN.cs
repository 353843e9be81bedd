using Quamero.Data.Utils;

namespace Quamero.Data.IHO
{
    /// <summary>
    /// The enum field for the IHO S-101 SIGGEN attribute.
    /// </summary>
    public enum SIGGEN
    {      
        /// <summary>
        /// Value represents an unset or unknown value.
        /// </summary>
        [EnumDisplayString(DisplayString = "Unset")]
        Unset = -1,

        /// <summary>
        /// Automatically. 
        /// </summary>
        [EnumDisplayString(DisplayString = "Automatically")]
        Automatically = 1,
        /// <summary>
        /// By wave action. 
        /// </summary>
        [EnumDisplayString(DisplayString = "By wave action")]
        ByWaveAction = 2,
        /// <summary>
        /// By hand. 
        /// </summary>
        [EnumDisplayString(DisplayString = "By hand")]
        ByHand = 3,
        /// <summary>
        /// By wind. 
        /// </summary>
        [EnumDisplayString(DisplayString = "By wind")]
        ByWind = 4
    }
}
