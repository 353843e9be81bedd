/*
 * Names the visual conspicuity codes, conspicuous (1) and not conspicuous (2), plus Unset at -1,
 * each with a display label.
 */
using Quamero.Data.Utils;

namespace Quamero.Data.IHO {
    public enum CONVIS {
        [EnumDisplayString (DisplayString = "Unset")]
        Unset = -1,
        [EnumDisplayString (DisplayString = "Conspicuous")]
        Conspicuous = 1,
        [EnumDisplayString (DisplayString = "Not conspicuous")]
        NotConspicuous = 2
    }
}
