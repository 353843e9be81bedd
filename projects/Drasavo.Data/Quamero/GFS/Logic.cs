/*
 * Plain data holders for point weather queries and timestamp changes: WorldWeather fills a
 * WeatherAtLocation with one WeatherAtLocationTime per forecast time, each with wind, pressure,
 * rain, temperature and swell values, and hands CurrentTimestamp objects to its change callback.
 */
namespace Quamero.GFS {
    public class CurrentTimestamp {
        /// <summary>
        /// WorldWeather's initial timestamp leaves this at Adorner, the enum's zero value.
        /// </summary>
        public enum Notifier {
            Adorner,
            StormPanel,
            WeatherAtLocationPanel
        }
        public string Timestamp { get; set; }
        public Notifier NotifiedBy { get; set; }
    }

    public class WeatherAtLocation {
        public string TimestampClosest { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        /// <summary>
        /// Starts as an empty list, so GetWeatherAt can Add to it directly.
        /// </summary>
        public System.Collections.Generic.List<WeatherAtLocationTime> Data { get; set; } = new System.Collections.Generic.List<WeatherAtLocationTime>();
    }

    public class WeatherAtLocationTime {
        public string Timestamp { get; set; }
        public WindRecord Wind { get; set; }
        public BasicRecord Pressure { get; set; }
        public BasicRecord Rain { get; set; }
        public BasicRecord Temperature { get; set; }
        public SwellRecord Swell { get; set; }
    }

    public class WindRecord {
        public double Direction { get; set; }
        public double Speed { get; set; }
    }

    public class SwellRecord {
        public double Height { get; set; }
        public double Direction { get; set; }
    }

    public class BasicRecord {
        public double Value { get; set; }
        public string Units { get; set; }
    }
}
