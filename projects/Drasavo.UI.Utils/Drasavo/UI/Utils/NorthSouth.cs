/*
 * Chooses a hemisphere, with display labels; North is stored as zero and South as one.
 */
using Drasavo.Data.Utils;
using Quamero.Data.Utils;

namespace Drasavo.UI.Utils
{
    public enum NorthSouth
    {
        [EnumDisplayString(DisplayString = "North")]
        North = 0,
        [EnumDisplayString(DisplayString = "South")]
        South = 1,
    }
}
