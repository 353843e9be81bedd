/*
 * Names five condition codes, 1 to 5, such as under construction and ruined, with Unset at -1 and
 * a display label for each member.
 */
using Quamero.Data.Utils;

namespace Quamero.Data.IHO {
    public enum CONDTN {
        [EnumDisplayString (DisplayString = "Unset")]
        Unset = -1,
        [EnumDisplayString (DisplayString = "Under construction")]
        UnderConstruction = 1,
        [EnumDisplayString (DisplayString = "Ruined")]
        Ruined = 2,
        [EnumDisplayString (DisplayString = "Under reclamation")]
        UnderReclamation = 3,
        [EnumDisplayString (DisplayString = "Wingless")]
        Wingless = 4,
        [EnumDisplayString (DisplayString = "Planned construction")]
        PlannedConstruction = 5
    }
}
