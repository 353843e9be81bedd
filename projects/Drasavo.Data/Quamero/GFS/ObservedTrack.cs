/*
 * Maps one storm track point from JSON, each property bound to a snake_case key through
 * JsonProperty; numeric fields are nullable so missing keys stay null, and ForecastTrack extends
 * this type with forecast fields.
 */
namespace Quamero.GFS {
    using Newtonsoft.Json;
    public class ObservedTrack : ITrack {
        [JsonProperty("lat")]
        public double? Lat { get; set; }

        [JsonProperty("lon")]
        public double? Lon { get; set; }

        [JsonProperty("category_code")]
        public string CategoryCode { get; set; }

        [JsonProperty("basin")]
        public string Basin { get; set; }

        [JsonProperty("subbasin")]
        public string Subbasin { get; set; }

        [JsonProperty("wind_gusts")]
        public double? WindGusts { get; set; }

        [JsonProperty("max_sustained_wind")]
        public double? MaxSustainedWind { get; set; }

        [JsonProperty("min_mslp")]
        public double? MinMslp { get; set; }

        [JsonProperty("movement_direction")]
        public double? MovementDirection { get; set; }

        [JsonProperty("movement_speed")]
        public double? MovementSpeed { get; set; }

        [JsonProperty("wind_extent_radii")]
        public WindExtentRadii WindExtentRadii { get; set; }

        /// <summary>
        /// Kept as the raw JSON string; nothing here parses it.
        /// </summary>
        [JsonProperty("time")]
        public string Time { get; set; }
    }
}
