/*
 * Names the electronic position-fixing device types by their numbers 0 to 8 and gives each one a
 * display string through EnumDisplayString. Most of these display strings end in a space but
 * Chayka's does not, so exact text comparisons must allow for that. Undefined is 0 and is the
 * default value.
 */
using Drasavo.Data.Utils;
using Quamero.Data.Utils;

namespace Drasavo.IO.NMEA.AIS
{
    /// <summary>
    /// FixTypes give the type of electronic device used for positional fixing
    /// </summary>
    public enum EPFDFixTypes
    {
        [EnumDisplayString(DisplayString = "Undefined ")]
        Undefined = 0,
        [EnumDisplayString(DisplayString = "GPS ")]
        GPS = 1,
        [EnumDisplayString(DisplayString = "GLONASS ")]
        GLONASS = 2,
        [EnumDisplayString(DisplayString = "Combined GPS/GLONASS ")]
        GPSGLONASS = 3,
        [EnumDisplayString(DisplayString = "Loran-C ")]
        LoranC = 4,
        [EnumDisplayString(DisplayString = "Chayka")]
        Chayka = 5,
        [EnumDisplayString(DisplayString = "Integrated navigation system ")]
        INS = 6,
        [EnumDisplayString(DisplayString = "Surveyed ")]
        Surveyed = 7,
        [EnumDisplayString(DisplayString = "Galileo ")]
        Galileo = 8
    }
}
