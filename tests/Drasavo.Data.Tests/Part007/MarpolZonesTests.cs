using Drasavo.Data.GeoJson;
using Drasavo.IO.SHP;
using Newtonsoft.Json;
using Xunit;

namespace Drasavo.Data.Tests.Part007
{
    public class MarpolZonesTests
    {
        // MarpolLayerProvider reads each zone file (e.g. International_waters.geojson) and draws
        // the shapes GeoJsonShapeConverter makes: one polygon shape per polygon with its rings as
        // parts, line strings as polylines, points left out.
        [Fact]
        public void GeoJsonZonesBecomeShapesWithTheirRings()
        {
            const string json = @"{""type"":""FeatureCollection"",""features"":[
 {""type"":""Feature"",""geometry"":{""type"":""Polygon"",""coordinates"":[[[0,50],[2,50],[2,52],[0,50]],[[0.5,50.5],[1,50.5],[1,51],[0.5,50.5]]]}},
 {""type"":""Feature"",""geometry"":{""type"":""MultiPolygon"",""coordinates"":[[[[10,1],[11,1],[11,2],[10,1]]],[[[20,1],[21,1],[21,2],[20,1]]]]}},
 {""type"":""Feature"",""geometry"":{""type"":""LineString"",""coordinates"":[[-5,40],[-4,41]]}},
 {""type"":""Feature"",""geometry"":{""type"":""Point"",""coordinates"":[3,3]}}]}";

            var shapes = GeoJsonShapeConverter.ToShapeCollection(JsonConvert.DeserializeObject<GeoJSONFeatureCollection>(json));

            Assert.Equal(4, shapes.Count);
            Assert.Equal(ShapeType.Polygon, shapes[0].Type);
            Assert.Equal(2, shapes[0].NumParts);
            Assert.Equal(2.0, shapes[0].Bounds.right);
            Assert.Equal(52.0, shapes[0].Bounds.top);
            Assert.Equal(20.0, shapes[2].Bounds.left);
            Assert.Equal(ShapeType.PolyLine, shapes[3].Type);
        }
    }
}
