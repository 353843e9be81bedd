/*
 * Names four weed category codes, kelp through sargasso at 1 to 4, plus Unset at -1, each carrying
 * an EnumDisplayString label.
 */
using Quamero.Data.Utils;

namespace Quamero.Data.IHO {
    public enum CATWED {
        [EnumDisplayString (DisplayString = "Unset")]
        Unset = -1,
        [EnumDisplayString (DisplayString = "Kelp")]
        Kelp = 1,
        [EnumDisplayString (DisplayString = "Sea weed")]
        SeaWeed = 2,
        [EnumDisplayString (DisplayString = "Sea grass")]
        SeaGrass = 3,
        [EnumDisplayString (DisplayString = "Sargasso")]
        Sargasso = 4
    }
}
