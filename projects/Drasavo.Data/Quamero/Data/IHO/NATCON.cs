using Quamero.Data.Utils;

namespace Quamero.Data.IHO
{
    /// <summary>
    /// The enum field for the IHO S-101 NATCON attribute.
    /// </summary>
    public enum NATCON
    {
        /// <summary>
        /// Value represents an unset or unknown value.
        /// </summary>
        [EnumDisplayString(DisplayString = "Unset")]
        Unset = -1,
        /// <summary>
        /// Constructed masonry. 
        /// </summary>
        [EnumDisplayString(DisplayString = "Masonry")]
        Masonry = 1,
        /// <summary>
        /// Constructed concreted. 
        /// </summary>
        [EnumDisplayString(DisplayString = "Concreted")]
        Concreted = 2,
        /// <summary>
        /// Natural loose boulders. 
        /// </summary>
        [EnumDisplayString(DisplayString = "Loose boulders")]
        LooseBoulders = 3,
        /// <summary>
        /// Constructed hard surfaced. 
        /// </summary>
        [EnumDisplayString(DisplayString = "Hard surfaced")]
        HardSurfaced = 4,
        /// <summary>
        /// Constructed unsurfaced. 
        /// </summary>
        [EnumDisplayString(DisplayString = "Unsurfaced")]
        Unsurfaced = 5,
        /// <summary>
        /// Constructed wooden. 
        /// </summary>
        [EnumDisplayString(DisplayString = "Wooden")]
        Wooden = 6,
        /// <summary>
        /// Constructed metal. 
        /// </summary>
        [EnumDisplayString(DisplayString = "Metal")]
        Metal = 7,
        /// <summary>
        /// Constructed glass reinforced plastic (GRP). 
        /// </summary>
        [EnumDisplayString(DisplayString = "Glass reinforced plastic (GRP)")]
        GlassReinforcedPlastic = 8,
        /// <summary>
        /// Constructed painted.
        /// </summary>
        [EnumDisplayString(DisplayString = "Painted")]
        Painted = 9
    }
}
