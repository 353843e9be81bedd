/*
 * Names the thirteen colour codes, 1 to 13, with Unset at -1 and a display label on each.
 * Upper-case aliases for seven of them follow, sharing the same numeric values and labels.
 */
using Quamero.Data.Utils;

namespace Quamero.Data.IHO {
    public enum COLOUR {
        [EnumDisplayString (DisplayString = "Unset")]
        Unset = -1,
        [EnumDisplayString (DisplayString = "White")]
        White = 1,
        [EnumDisplayString (DisplayString = "Black")]
        Black = 2,
        [EnumDisplayString (DisplayString = "Red")]
        Red = 3,
        [EnumDisplayString (DisplayString = "Green")]
        Green = 4,
        [EnumDisplayString (DisplayString = "Blue")]
        Blue = 5,
        [EnumDisplayString (DisplayString = "Yellow")]
        Yellow = 6,
        [EnumDisplayString (DisplayString = "Grey")]
        Grey = 7,
        [EnumDisplayString (DisplayString = "Brown")]
        Brown = 8,
        [EnumDisplayString (DisplayString = "Amber")]
        Amber = 9,
        [EnumDisplayString (DisplayString = "Violet")]
        Violet = 10,
        [EnumDisplayString (DisplayString = "Orange")]
        Orange = 11,
        [EnumDisplayString (DisplayString = "Magenta")]
        Magenta = 12,
        /// <summary>
        /// Pink (13) is the highest code; Black, Grey, Brown, Amber, Violet and Pink have no
        /// upper-case alias, so Enum.Parse of a name such as BLACK fails unless case is ignored.
        /// </summary>
        [EnumDisplayString (DisplayString = "Pink")]
        Pink = 13,

        // --- other names the parts use for these codes
        [EnumDisplayString(DisplayString = "Blue")]
        BLUE = Blue,
        [EnumDisplayString(DisplayString = "Green")]
        GREEN = Green,
        [EnumDisplayString(DisplayString = "Magenta")]
        MAGENTA = Magenta,
        [EnumDisplayString(DisplayString = "Orange")]
        ORANGE = Orange,
        [EnumDisplayString(DisplayString = "Red")]
        RED = Red,
        [EnumDisplayString(DisplayString = "White")]
        WHITE = White,
        /// <summary>
        /// YELLOW equals Yellow (6), so the aliases add names but no new codes.
        /// </summary>
        [EnumDisplayString(DisplayString = "Yellow")]
        YELLOW = Yellow,
    }
}
