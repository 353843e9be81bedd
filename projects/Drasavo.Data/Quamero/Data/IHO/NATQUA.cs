using Quamero.Data.Utils;

namespace Quamero.Data.IHO
{
    /// <summary>
    /// The enum field for the IHO S-101 NATQUA attribute.
    /// </summary>
    public enum NATQUA
    {
        /// <summary>
        /// Unknown value for the NATQUA field.
        /// </summary>
        [EnumDisplayString(DisplayString = "Unset")]
        Unset = -1,
        /// <summary>
        /// Fine. 
        /// </summary>
        [EnumDisplayString(DisplayString = "Fine")]
        Fine = 1,
        /// <summary>
        /// Medium. 
        /// </summary>
        [EnumDisplayString(DisplayString = "Medium")]
        Medium = 2,
        /// <summary>
        /// Coarse. 
        /// </summary>
        [EnumDisplayString(DisplayString = "Coarse")]
        Coarse = 3,
        /// <summary>
        /// Broken. 
        /// </summary>
        [EnumDisplayString(DisplayString = "Broken")]
        Broken = 4,
        /// <summary>
        /// Sticky. 
        /// </summary>
        [EnumDisplayString(DisplayString = "Sticky")]
        Sticky = 5,
        /// <summary>
        /// Soft. 
        /// </summary>
        [EnumDisplayString(DisplayString = "Soft")]
        Soft = 6,
        /// <summary>
        /// Stiff. 
        /// </summary>
        [EnumDisplayString(DisplayString = "Stiff")]
        Stiff = 7,
        /// <summary>
        /// Volcanic.
        /// </summary>
        [EnumDisplayString(DisplayString = "Volcanic")]
        Volcanic = 8,
        /// <summary>
        /// Calcareous.
        /// </summary>
        [EnumDisplayString(DisplayString = "Calcareous")]
        Calcareous = 9,
        /// <summary>
        /// Hard.
        /// </summary>
        [EnumDisplayString(DisplayString = "Hard")]
        Hard = 10
    }
}
