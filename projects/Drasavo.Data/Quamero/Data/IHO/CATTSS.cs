/*
 * Names the two category codes, IMO-adopted (1) and not IMO-adopted (2), plus Unset at -1, each
 * labelled for display.
 */
using Quamero.Data.Utils;

namespace Quamero.Data.IHO {
    public enum CATTSS {
        [EnumDisplayString (DisplayString = "Unset")]
        Unset = -1,
        [EnumDisplayString (DisplayString = "IMO - adopted")]
        ImoAdopted = 1,
        [EnumDisplayString (DisplayString = "Not IMO - adopted")]
        NotImoAdopted = 2
    }
}
