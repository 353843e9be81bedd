using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Drasavo.Data.GeoJson
{
    /// <summary>
    /// Reads a GeoJSON geometry as the GeoJSONGeometry subclass its "type" names (an unknown type
    /// reads as the base class); writing is left to the default serializer.
    /// </summary>
    public class GeoJSONGeometryConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(GeoJSONGeometry);
        }

        public override bool CanWrite => false;

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }

            JObject json = JObject.Load(reader);
            GeoJSONGeometry geometry;
            switch ((string)json["type"])
            {
                case "Point": geometry = new GeoJSONPoint(); break;
                case "MultiPoint": geometry = new GeoJSONMultiPoint(); break;
                case "LineString": geometry = new GeoJSONLineString(); break;
                case "MultiLineString": geometry = new GeoJSONMultiLineString(); break;
                case "Polygon": geometry = new GeoJSONPolygon(); break;
                case "MultiPolygon": geometry = new GeoJSONMultiPolygon(); break;
                case "GeometryCollection": geometry = new GeoJSONGeometryCollection(); break;
                default: geometry = new GeoJSONGeometry(); break;
            }

            // Populate fills the instance without coming back through this converter.
            using (JsonReader objectReader = json.CreateReader())
            {
                serializer.Populate(objectReader, geometry);
            }
            return geometry;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }
}
