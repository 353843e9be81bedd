/*
 * Carriers for a GRIB time pair and for the records WorldWeather serializes for animation.
 */
namespace Quamero.GFS {
    public class GribTimestamp {
        public string DateTimeString { get; set; }
        public int NumericValue { get; set; }
    }

    public class WeatherAnimationData {
        public string Timestamp { get; set; }
        public GribJsonRecord[] Data { get; set; }
    }
}
