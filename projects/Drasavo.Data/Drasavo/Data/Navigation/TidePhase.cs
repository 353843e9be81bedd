/*
 * Tide phases in hourly steps after high water and after low water, each labelled "HW + n" or "LW
 * + n".
 */
using Drasavo.Data.Utils;
using Quamero.Data.Utils;

namespace Drasavo.Data.Navigation
{
    /// <summary>
    /// Values run without gaps, so high-water phases take 0 to 5 and low-water phases take 6 to 11;
    /// LW1 is 7. The label gives the hour, so HW13 shows as "HW + 3".
    /// </summary>
    public enum TidePhase
    {
        [EnumDisplayString(DisplayString = "HW")]
        HW,
        [EnumDisplayString(DisplayString = "HW + 1")]
        HW1,
        [EnumDisplayString(DisplayString = "HW + 2")]
        HW2,
        [EnumDisplayString(DisplayString = "HW + 3")]
        HW13,
        [EnumDisplayString(DisplayString = "HW + 4")]
        HW4,
        [EnumDisplayString(DisplayString = "HW + 5")]
        HW15,
        [EnumDisplayString(DisplayString = "LW")]
        LW,
        [EnumDisplayString(DisplayString = "LW + 1")]
        LW1,
        [EnumDisplayString(DisplayString = "LW + 2")]
        LW2,
        [EnumDisplayString(DisplayString = "LW + 3")]
        LW13,
        [EnumDisplayString(DisplayString = "LW + 4")]
        LW4,
        [EnumDisplayString(DisplayString = "LW + 5")]
        LW15
    }
}
