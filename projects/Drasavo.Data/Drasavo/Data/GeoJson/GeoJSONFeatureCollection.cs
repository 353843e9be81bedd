/*
 * Models a GeoJSON FeatureCollection for Newtonsoft.Json, with a fixed "FeatureCollection" type
 * tag and a features list that starts empty so features can be appended at once.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Drasavo.Data.GeoJson
{
    public class GeoJSONFeatureCollection
    {
        [JsonProperty("type")]
        public string Type
        {
            get
            {
                return "FeatureCollection";
            }
        }
        [JsonProperty("features")]
        public List<GeoJSONFeature> Features { get; set; } = new List<GeoJSONFeature>();

        public GeoJSONFeatureCollection() { }
    }
}
