/*
 * Names four depth-unit codes, metres (1) through fathoms and fractions (4), plus Unset at -1,
 * each with a display label.
 */
using Quamero.Data.Utils;

namespace Quamero.Data.IHO {
    public enum DUNITS {
        [EnumDisplayString (DisplayString = "Unset")]
        Unset = -1,
        [EnumDisplayString (DisplayString = "Metres")]
        Metres = 1,
        [EnumDisplayString (DisplayString = "Fathoms and feer")]
        FathomsAndFeet = 2,
        [EnumDisplayString (DisplayString = "Feet")]
        Feet = 3,
        [EnumDisplayString (DisplayString = "Fathoms and fractions")]
        FathomsAndFractions = 4
    }
}
