/*
 * Models GeoJSON geometries for Newtonsoft.Json as a base class with a settable type tag and one
 * subclass per geometry kind. Each subclass hides the base Type with a read-only property that
 * returns its fixed kind name. Each subclass also adds the coordinate array whose nesting depth
 * fits its kind. The base class carries a JsonConverter attribute naming GeoJSONGeometryConverter,
 * so any GeoJSONGeometry is read and written through that converter.
 */
using Newtonsoft.Json;
using System;

namespace Drasavo.Data.GeoJson
{
    [JsonConverter(typeof(GeoJSONGeometryConverter))]
    public class GeoJSONGeometry
    {
        [JsonProperty("type")]
        public string Type { get; set; }        
    }

    public class GeoJSONPoint : GeoJSONGeometry
    {
        /// <summary>
        /// One position, such as longitude then latitude with an optional height; the array length
        /// is not checked.
        /// </summary>
        [JsonProperty("coordinates")]
        public double[] Coordinates { get; set; }

        [JsonProperty("type")]
        public new string Type
        {
            get
            {
                return "Point";
            }
        }
    }

    public class GeoJSONMultiPoint : GeoJSONGeometry
    {
        [JsonProperty("coordinates")]
        public double[][] Coordinates { get; set; }

        [JsonProperty("type")]
        public new string Type
        {
            get
            {
                return "MultiPoint";
            }
        }
    }

    public class GeoJSONLineString : GeoJSONGeometry
    {
        [JsonProperty("coordinates")]
        public double[][] Coordinates { get; set; }

        [JsonProperty("type")]
        public new string Type
        {
            get
            {
                return "LineString";
            }
        }
    }

    public class GeoJSONMultiLineString : GeoJSONGeometry
    {
        /// <summary>
        /// One array of positions for each line string.
        /// </summary>
        [JsonProperty("coordinates")]
        public double[][][] Coordinates { get; set; }

        [JsonProperty("type")]
        public new string Type
        {
            get
            {
                return "MultiLineString";
            }
        }
    }

    public class GeoJSONPolygon : GeoJSONGeometry
    {
        /// <summary>
        /// Rings of positions; in GeoJSON the first ring is the outer boundary and any further
        /// rings are holes.
        /// </summary>
        [JsonProperty("coordinates")]
        public double[][][] Coordinates { get; set; }

        [JsonProperty("type")]
        public new string Type
        {
            get
            {
                return "Polygon";
            }
        }
    }

    public class GeoJSONMultiPolygon : GeoJSONGeometry
    {
        [JsonProperty("coordinates")]
        public double[][][][] Coordinates { get; set; }

        [JsonProperty("type")]
        public new string Type
        {
            get
            {
                return "MultiPolygon";
            }
        }
    }

    public class GeoJSONGeometryCollection : GeoJSONGeometry
    {
        /// <summary>
        /// Nested geometries, each again typed through the base class and its converter.
        /// </summary>
        [JsonProperty("geometries")]
        public GeoJSONGeometry[] Geometries { get; set; }

        [JsonProperty("type")]
        public new string Type
        {
            get
            {
                return "GeometryCollection";
            }
        }
    }
}
