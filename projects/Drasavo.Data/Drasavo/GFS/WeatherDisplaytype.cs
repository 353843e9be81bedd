/*
 * Lists the weather layers that can be chosen for display; each is tagged with EnumDisplayString
 * giving its text, which matches the member name except WindAnimation, shown as Wind Animation.
 */
using Drasavo.Data.Utils;
using Quamero.Data.Utils;

namespace Drasavo.GFS;

public enum WeatherDisplayType
{
    [EnumDisplayString(DisplayString = "Wind")]
    Wind,
    [EnumDisplayString(DisplayString = "Wind Animation")]
    WindAnimation,
    [EnumDisplayString(DisplayString = "Swell")]
    Swell,
    [EnumDisplayString(DisplayString = "Rain")]
    Rain,
    [EnumDisplayString(DisplayString = "Temperature")]
    Temperature,
    [EnumDisplayString(DisplayString = "Current")]
    Current,
    [EnumDisplayString(DisplayString = "Storms")]
    Storms
}
