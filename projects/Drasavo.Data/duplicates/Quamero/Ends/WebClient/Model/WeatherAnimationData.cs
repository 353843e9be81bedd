/*
 * Timestamp plus GRIB JSON records, as returned by the wind, swell and animation requests.
 */
namespace Quamero.Ends.WebClient.Model
{
    public class WeatherAnimationData
    {
        public string Timestamp { get; set; }
        public GribJsonRecord[] Data { get; set; }
    }
}
