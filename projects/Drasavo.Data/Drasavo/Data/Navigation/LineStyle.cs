/*
 * Lists the four stroke patterns a drawn line can use; each member's EnumDisplayString label
 * matches its name.
 */
using Drasavo.Data;
using Drasavo.Data.Utils;
using Quamero.Data.Utils;

namespace Drasavo.Data.Navigation
{
    public enum LineStyle
    {
        [EnumDisplayString(DisplayString = "Solid")]
        Solid,
        [EnumDisplayString(DisplayString = "Dash")]
        Dash,
        [EnumDisplayString(DisplayString = "Dot")]
        Dot,
        [EnumDisplayString(DisplayString = "DashDot")]
        DashDot
    }
}
