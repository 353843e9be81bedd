/*
 * Display-labelled enums for radio frequencies and function codes, plus a three-level integrity
 * status.
 */
using Drasavo.IO.NMEA.AlarmHandling;

namespace Drasavo.IO.NMEA.Instruments
{
    /// <summary>
    /// Frequency starts at 1, so 0 has no member, whereas FunctionCode starts at Request = 0.
    /// </summary>
    public enum Frequency
    {
        [EnumDisplayString(DisplayString = "490 kHz")]
        kHz490 = 1,
        [EnumDisplayString(DisplayString = "518 kHz")]
        kHz518 = 2,
        [EnumDisplayString(DisplayString = "4 209.5 kHz")]
        kHz42095 = 3,
    }

    public enum FunctionCode
    {
        [EnumDisplayString(DisplayString = "request message for the given mask")]
        Request = 0,
        [EnumDisplayString(DisplayString = "set/report the storage mask")]
        Storage = 1,
        [EnumDisplayString(DisplayString = "set/report the printer mask")]
        Printer = 2,
        [EnumDisplayString(DisplayString = "set/report the INS mask")]
        INS = 3,
    }

    /// <summary>
    /// Numbered Green 0, Amber 1, Red 2 in declaration order.
    /// </summary>
    public enum IntegrityStatus
    {
        Green,
        Amber,
        Red
    }
}
