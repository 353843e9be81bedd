/*
 * Names three tidal stream codes, flood (1), ebb (2) and other flow (3), plus Unset at -1, each
 * with a display label.
 */
using Quamero.Data.Utils;

namespace Quamero.Data.IHO {
    public enum CAT_TS {
        [EnumDisplayString (DisplayString = "Unset")]
        Unset = -1,
        [EnumDisplayString (DisplayString = "Flood stream")]
        FloodStream = 1,
        [EnumDisplayString (DisplayString = "Ebb stream")]
        EbbStream = 2,
        [EnumDisplayString (DisplayString = "Other tidal flow")]
        OtherTidalFlow = 3
    }
}
