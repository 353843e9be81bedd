/*
 * Names three radar-conspicuity codes, 1 to 3, and Unset at -1, plus one upper-case alias equal to
 * RadarConspicuous (1).
 */
using Quamero.Data.Utils;

namespace Quamero.Data.IHO {
    public enum CONRAD {
        [EnumDisplayString (DisplayString = "Unset")]
        Unset = -1,
        [EnumDisplayString (DisplayString = "Radar conspicuous")]
        RadarConspicuous = 1,
        [EnumDisplayString (DisplayString = "Not radar conspicuous")]
        NotRadarConspicuous = 2,
        /// <summary>
        /// Code 3 is distinct from 1, so a test for RadarConspicuous alone does not match a value
        /// of 3.
        /// </summary>
        [EnumDisplayString (DisplayString = "Radar conspicuous (has radar reflector)")]
        RadarConspicuousHasRadarReflector = 3,

        // --- other names the parts use for these codes
        [EnumDisplayString(DisplayString = "Radar conspicuous")]
        RADAR_CONSPICUOUS = RadarConspicuous,
    }
}
