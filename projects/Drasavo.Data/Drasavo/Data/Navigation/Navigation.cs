/*
 * Declares three navigation enums, for rhumb-line or great-circle calculation, for the direction
 * of a dateline crossing and for leg type; the first member of each is 0 and so its default.
 */
using System;
using Drasavo.IO.Spatial;
using Drasavo.Data.Utils;
using Quamero.Data.Utils;
using Drasavo.Data.ENC;

namespace Drasavo.Data.Navigation
{
    #region Navigation Namespace
    public enum CalculationType
    {
        [EnumDisplayString(DisplayString = "RL")]
        RhumbLine = 0,
        [EnumDisplayString(DisplayString = "GC")]
        GreatCircle = 1
    }

    public enum DatelineCrossing
    {
        None = 0,
        EastToWest = 1,
        WestToEast = 2
    }

    public enum LegType
    {
        Departure = 0,
        Passage = 1,
        Arrival = 2
    }
    #endregion
}
