/*
 * Names hardware types with display strings. The first four take 0 to 3 implicitly while None is
 * 100, so default(ECDISHardwareType) is Hatteland_G1, not None.
 */
using Drasavo.Data.Utils;
using Quamero.Data.Utils;

namespace Drasavo.IO.NMEA
{
    public enum ECDISHardwareType
    {
        [EnumDisplayString(DisplayString = "T21")]
        Hatteland_G1,
        [EnumDisplayString(DisplayString = "T22")]
        Hatteland_G2,
        [EnumDisplayString(DisplayString = "IME 700")]
        IME700,
        /// <summary>
        /// These two members name the attribute through AlarmHandling, while the first three use
        /// the unqualified name resolved from the usings.
        /// </summary>
        [AlarmHandling.EnumDisplayString(DisplayString = "North Invent")]
        NorthInvent,
        [AlarmHandling.EnumDisplayString(DisplayString = "None")]
        None = 100
    }
}
