/*
 * Names three kinds of weather data: rain, temperature and swell.
 */
namespace Quamero.GFS.SkiaUI;

public enum WeatherDataType
{
    Rain,
    Temperature,
    Swell
}
