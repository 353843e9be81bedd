/*
 * Names six colour-pattern codes, 1 to 6, from horizontal stripes to border stripe, plus Unset at
 * -1, with an EnumDisplayString label on each member.
 */
using Quamero.Data.Utils;

namespace Quamero.Data.IHO {
    public enum COLPAT {
        [EnumDisplayString (DisplayString = "UNset")]
        Unset = -1,
        [EnumDisplayString (DisplayString = "Horizontal stripes")]
        HorizontalStripes = 1,
        [EnumDisplayString (DisplayString = "Vertical stripes")]
        VerticalStripes = 2,
        [EnumDisplayString (DisplayString = "Diagonal stripes")]
        DiagonalStripes = 3,
        [EnumDisplayString (DisplayString = "Squared")]
        Squared = 4,
        /// <summary>
        /// Code 5 covers stripes of unknown direction, separate from the directional codes 1 to 3.
        /// </summary>
        [EnumDisplayString (DisplayString = "Stripes (direction unknown)")]
        StripesDirectionUnknown = 5,
        [EnumDisplayString (DisplayString = "Border stripe")]
        BorderStripe = 6
    }
}
