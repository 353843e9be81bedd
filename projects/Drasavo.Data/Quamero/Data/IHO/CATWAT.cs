/*
 * Names five category codes for water movements such as breakers and eddies, numbered 1 to 5, plus
 * Unset at -1, each with an EnumDisplayString label.
 */
using Quamero.Data.Utils;

namespace Quamero.Data.IHO {
    public enum CATWAT {
        [EnumDisplayString (DisplayString = "Unset")]
        Unset = -1,
        [EnumDisplayString (DisplayString = "Breakers")]
        Breakers = 1,
        [EnumDisplayString (DisplayString = "Eddies")]
        Eddies = 2,
        [EnumDisplayString (DisplayString = "Overfalls")]
        Overfalls = 3,
        [EnumDisplayString (DisplayString = "Tide rips")]
        TideRips = 4,
        [EnumDisplayString (DisplayString = "Bombora")]
        Bombora = 5
    }
}
