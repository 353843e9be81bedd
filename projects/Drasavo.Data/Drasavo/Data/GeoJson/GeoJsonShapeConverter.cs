using System.Collections.Generic;
using System.Linq;
using Drasavo.IO.SHP;
using Drasavo.IO.Spatial;

namespace Drasavo.Data.GeoJson
{
    /// <summary>
    /// Turns the features of a GeoJSON collection into shapefile shapes for the globe layers
    /// (MarpolLayerProvider): a polygon becomes one Polygon shape whose parts are its rings (outer
    /// ring first), a multi-polygon one such shape per polygon, a line string or multi-line string
    /// one PolyLine shape. Points carry no area or line and are left out. Coordinates stay
    /// geographic: x longitude, y latitude, GeoJSON's own order.
    /// </summary>
    public static class GeoJsonShapeConverter
    {
        public static List<Shape> ToShapeCollection(GeoJSONFeatureCollection collection)
        {
            var shapes = new List<Shape>();
            if (collection?.Features == null)
            {
                return shapes;
            }

            foreach (GeoJSONFeature feature in collection.Features)
            {
                AddGeometry(shapes, feature?.Geometry);
            }

            return shapes;
        }

        private static void AddGeometry(List<Shape> shapes, GeoJSONGeometry geometry)
        {
            switch (geometry)
            {
                case GeoJSONPolygon polygon when polygon.Coordinates?.Length > 0:
                    shapes.Add(new Shape(ShapeType.Polygon, ToParts(polygon.Coordinates)));
                    break;
                case GeoJSONMultiPolygon multiPolygon when multiPolygon.Coordinates != null:
                    foreach (double[][][] rings in multiPolygon.Coordinates.Where(r => r?.Length > 0))
                    {
                        shapes.Add(new Shape(ShapeType.Polygon, ToParts(rings)));
                    }
                    break;
                case GeoJSONLineString line when line.Coordinates?.Length > 0:
                    shapes.Add(new Shape(ShapeType.PolyLine, ToParts(new[] { line.Coordinates })));
                    break;
                case GeoJSONMultiLineString lines when lines.Coordinates?.Length > 0:
                    shapes.Add(new Shape(ShapeType.PolyLine, ToParts(lines.Coordinates)));
                    break;
                case GeoJSONGeometryCollection geometries when geometries.Geometries != null:
                    foreach (GeoJSONGeometry member in geometries.Geometries)
                    {
                        AddGeometry(shapes, member);
                    }
                    break;
            }
        }

        private static GPoint[][] ToParts(double[][][] parts)
        {
            return parts.Select(part => part.Select(position => new GPoint(position[0], position[1])).ToArray()).ToArray();
        }
    }
}
