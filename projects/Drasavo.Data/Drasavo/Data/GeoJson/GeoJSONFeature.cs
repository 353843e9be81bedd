/*
 * Models one GeoJSON Feature for Newtonsoft.Json. It has a fixed "Feature" type tag and one
 * geometry, plus a properties map that starts empty so callers can add entries at once.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Drasavo.Data.GeoJson
{
    public class GeoJSONFeature
    {
        [JsonProperty("type")]
        public string Type
        {
            get
            {
                return "Feature";
            }
        }

        [JsonProperty("geometry")]
        public GeoJSONGeometry Geometry { get; set;}

        [JsonProperty("properties")]
        public Dictionary<string, object> Properties { get; set; } = new Dictionary<string, object>();

        public GeoJSONFeature() { }
    }
}
