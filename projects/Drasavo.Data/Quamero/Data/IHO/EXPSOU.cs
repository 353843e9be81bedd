/*
 * Names three codes for how a sounding's depth compares with its surrounding depth area: within
 * (1), shallower (2) and deeper (3), plus Unset at -1. Long upper-case aliases follow that share
 * these values and labels, so either spelling resolves to the same code.
 */
using Quamero.Data.Utils;

namespace Quamero.Data.IHO {
    public enum EXPSOU {
        [EnumDisplayString (DisplayString = "Unset")]
        Unset = -1,
        [EnumDisplayString (DisplayString = "Within the range of depth of the surrounding depth area")]
        WithinRange = 1,
        [EnumDisplayString (DisplayString = "Shallower than the range of depth of the surrounding depth area")]
        Shoaler = 2,
        [EnumDisplayString (DisplayString = "Deeper than the range of depth of the surrounding depth area")]
        Deeper = 3,

        // --- other names the parts use for these codes
        [EnumDisplayString(DisplayString = "Deeper than the range of depth of the surrounding depth area")]
        DEEPER_THAN_THE_RANGE_OF_DEPTH_OF_THE_SURROUNDING_DEPTH_AREA = Deeper,
        [EnumDisplayString(DisplayString = "Within the range of depth of the surrounding depth area")]
        WITHIN_THE_RANGE_OF_DEPTH_OF_THE_SURROUNDING_DEPTH_AREA = WithinRange,
        [EnumDisplayString(DisplayString = "Shallower than the range of depth of the surrounding depth area")]
        SHOALER_THAN_THE_RANGE_OF_DEPTH_OF_THE_SURROUNDING_DEPTH_AREA = Shoaler,
        /// <summary>
        /// UNKNOWN equals Unset (-1); it is not a fourth code.
        /// </summary>
        [EnumDisplayString(DisplayString = "Unset")]
        UNKNOWN = Unset,
    }
}
