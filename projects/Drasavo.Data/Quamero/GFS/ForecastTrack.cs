/*
 * JSON shapes for storm track points read with Newtonsoft.Json: ForecastTrack adds a forecast hour
 * and time to the observed fields it inherits, and WindExtentRadii groups one WindSpeed entry per
 * wind threshold, each with nullable quadrant values.
 */
namespace Quamero.GFS {
    using Newtonsoft.Json;

    public class ForecastTrack : ObservedTrack, IForecastTrack {
        /// <summary>
        /// Nullable, so a point without this key deserializes to null rather than 0.
        /// </summary>
        [JsonProperty("forecast_hour")]
        public int? ForecastHour { get; set; }

        [JsonProperty("forecast_time")]
        public string ForecastTime { get; set; }
    }

    public class WindExtentRadii {
        [JsonProperty("34kts")]
        public WindSpeed WindSpeed34Kts { get; set; }

        [JsonProperty("50kts")]
        public WindSpeed WindSpeed50Kts { get; set; }

        [JsonProperty("64kts")]
        public WindSpeed WindSpeed64Kts { get; set; }
    }

    public class WindSpeed {
        [JsonProperty("wind_speed")]
        public double? WindSpeedValue { get; set; }

        [JsonProperty("ne")]
        public double? Ne { get; set; }

        [JsonProperty("se")]
        public double? Se { get; set; }

        [JsonProperty("nw")]
        public double? Nw { get; set; }

        [JsonProperty("sw")]
        public double? Sw { get; set; }
    }
}
