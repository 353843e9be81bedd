/*
 * Eight compass points for wind direction, each labelled with its full name.
 */
using Drasavo.Data.Utils;
using Quamero.Data.Utils;

namespace Drasavo.Data.Navigation
{
    /// <summary>
    /// Members run clockwise from N at 0 to NW at 7, so neighbouring values are 45 degrees apart.
    /// </summary>
    public enum WindDirection
    {
        [EnumDisplayString(DisplayString = "North")]
        N,
        [EnumDisplayString(DisplayString = "North East")]
        NE,
        [EnumDisplayString(DisplayString = "East")]
        E,
        [EnumDisplayString(DisplayString = "South East")]
        SE,
        [EnumDisplayString(DisplayString = "South")]
        S,
        [EnumDisplayString(DisplayString = "South West")]
        SW,
        [EnumDisplayString(DisplayString = "West")]
        W,
        [EnumDisplayString(DisplayString = "North West")]
        NW
    }
}
