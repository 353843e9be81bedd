/*
 * Names the six zone-of-confidence codes A1 to U as values 1 to 6, with Unset at -1, then defines
 * two alias sets over the same values: one with Zone_of_confidence_ prefixes and one with
 * tolerance-style names. Every alias equals its primary, so Enum.Parse on any of the names yields
 * the same value, and each alias repeats the primary's label.
 */
using Quamero.Data.Utils;

namespace Quamero.Data.IHO {
    public enum CATZOC {
        [EnumDisplayString (DisplayString = "Unset")]
        Unset = -1,
        [EnumDisplayString (DisplayString = "Zone of confidence A1")]
        A1 = 1,
        [EnumDisplayString (DisplayString = "Zone of confidence A2")]
        A2 = 2,
        [EnumDisplayString (DisplayString = "Zone of confidence B")]
        B = 3,
        [EnumDisplayString (DisplayString = "Zone of confidence C")]
        C = 4,
        [EnumDisplayString (DisplayString = "Zone of confidence D")]
        D = 5,
        /// <summary>
        /// U (6) has a Zone_of_confidence_U alias but no member in the tolerance-style set, which
        /// stops at D.
        /// </summary>
        [EnumDisplayString (DisplayString = "Zone of confidence U (data not assessed)")]
        U = 6,

        // --- other names the parts use (S-101 names and the names of the position tolerances)
        [EnumDisplayString (DisplayString = "Zone of confidence A1")]
        Zone_of_confidence_A1 = A1,
        [EnumDisplayString (DisplayString = "Zone of confidence A2")]
        Zone_of_confidence_A2 = A2,
        [EnumDisplayString (DisplayString = "Zone of confidence B")]
        Zone_of_confidence_B = B,
        [EnumDisplayString (DisplayString = "Zone of confidence C")]
        Zone_of_confidence_C = C,
        [EnumDisplayString (DisplayString = "Zone of confidence D")]
        Zone_of_confidence_D = D,
        [EnumDisplayString (DisplayString = "Zone of confidence U (data not assessed)")]
        Zone_of_confidence_U = U,
        [EnumDisplayString (DisplayString = "Zone of confidence A1")]
        OnePax0_5om05mplus01 = A1,
        [EnumDisplayString (DisplayString = "Zone of confidence A2")]
        TwoPax1om10mplus02 = A2,
        [EnumDisplayString (DisplayString = "Zone of confidence B")]
        ThreePax1om20mplus02 = B,
        [EnumDisplayString (DisplayString = "Zone of confidence C")]
        FourPax2om50mplus05 = C,
        /// <summary>
        /// Casting 5 gives D, and FivePax4omplus20, Zone_of_confidence_D and D all compare equal,
        /// so none of them can appear as separate switch cases.
        /// </summary>
        [EnumDisplayString (DisplayString = "Zone of confidence D")]
        FivePax4omplus20 = D
    }
}
