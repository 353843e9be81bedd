/*
 * Names four light exhibition codes, 1 to 4, from a light shown without change of character to a
 * night light, plus Unset at -1, each with a display label.
 */
using Quamero.Data.Utils;

namespace Quamero.Data.IHO {
    public enum EXCLIT {
        [EnumDisplayString (DisplayString = "Unset")]
        Unset = -1,
        [EnumDisplayString (DisplayString = "Light shown without change of character")]
        LightShownWithoutChangeOfCharacter = 1,
        [EnumDisplayString (DisplayString = "Daytime light")]
        DaytimeLight = 2,
        [EnumDisplayString (DisplayString = "Fog light")]
        FogLight = 3,
        [EnumDisplayString (DisplayString = "Night light")]
        NightLight = 4
    }
}
