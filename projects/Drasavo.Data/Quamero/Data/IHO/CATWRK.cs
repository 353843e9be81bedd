/*
 * Names the five wreck category codes, 1 to 5, and Unset at -1, then adds upper-case aliases that
 * reuse those same values so either naming resolves to one code. Each alias repeats its primary's
 * label, so the text stays the same whichever name the runtime reports for a value.
 */
using Quamero.Data.Utils;

namespace Quamero.Data.IHO {
    public enum CATWRK {
        [EnumDisplayString (DisplayString = "Unset")]
        Unset = -1,
        [EnumDisplayString (DisplayString = "Non-dangerous wreck")]
        NonDangerousWreck = 1,
        [EnumDisplayString (DisplayString = "Dangerous wreck")]
        DangerousWreck = 2,
        [EnumDisplayString (DisplayString = "Distributed remains of wreck")]
        DistributedRemainsOfWreck = 3,
        [EnumDisplayString (DisplayString = "Wreck showing mast/masts")]
        WreckShowingMasts = 4,
        [EnumDisplayString (DisplayString = "Wreck showing any portion of hull or superstructure")]
        WreckShowingAnyPortionOfHullOrSuperstructure = 5,

        // --- other names the parts use for these codes
        [EnumDisplayString(DisplayString = "Dangerous wreck")]
        DANGEROUS = DangerousWreck,
        [EnumDisplayString(DisplayString = "Non-dangerous wreck")]
        NON_DANGEROUS = NonDangerousWreck,
        [EnumDisplayString(DisplayString = "Wreck showing mast/masts")]
        MAST_SHOWING = WreckShowingMasts,
        [EnumDisplayString(DisplayString = "Wreck showing any portion of hull or superstructure")]
        HULL_SHOWING = WreckShowingAnyPortionOfHullOrSuperstructure,
        /// <summary>
        /// Unknown is -1 like Unset, so Unknown == Unset is true and a switch cannot list both as
        /// separate cases; DistributedRemainsOfWreck (3) has no alias.
        /// </summary>
        [EnumDisplayString(DisplayString = "Unset")]
        Unknown = Unset,
    }
}
