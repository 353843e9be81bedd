/*
 * Names look-back periods with display strings from the AlarmHandling attribute. Members are
 * numbered 0 to 4, so Hours is the default.
 */
using Drasavo.IO.NMEA.AlarmHandling;

namespace Drasavo.IO.NMEA
{
    public enum NavTexDuration
    {
        [EnumDisplayString(DisplayString = "Past 24 Hours")]
        Hours,
        [EnumDisplayString(DisplayString = "Past Week")]
        Week,
        [EnumDisplayString(DisplayString = "Past Month")]
        Month,
        [EnumDisplayString(DisplayString = "Past Quarter")]
        Quarter,
        [EnumDisplayString(DisplayString = "Past Year")]
        Year
    }
}
