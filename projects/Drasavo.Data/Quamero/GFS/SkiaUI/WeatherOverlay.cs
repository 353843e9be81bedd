/*
 * Names four overlay kinds: rain, temperature, swell and wind.
 */
namespace Quamero.GFS.SkiaUI;

public enum WeatherOverlay
{
    Rain,
    Temperature,
    Swell,
    Wind
}
