using System.Collections.Generic;
using Drasavo.Data.Navigation;
using Drasavo.IO.Spatial;

namespace Drasavo.Data.GeoJson
{
    /// <summary>
    /// Turns GeoJSON geometry into the point lists the zone testers use.
    /// </summary>
    public static class GeoJsonConverter
    {
        /// <summary>
        /// The outer ring of the polygon as points (x longitude, y latitude, GeoJSON's own order);
        /// with project set, each point is Mercator-projected as the zone testers hold them.
        /// </summary>
        public static List<GPoint> ToPolygon(GeoJSONPolygon polygon, bool project)
        {
            var points = new List<GPoint>();
            if (polygon?.Coordinates == null || polygon.Coordinates.Length == 0)
            {
                return points;
            }

            MercatorProjection projection = project ? new MercatorProjection() : null;
            foreach (double[] position in polygon.Coordinates[0])
            {
                var point = new GPoint(position[0], position[1]);
                points.Add(project ? projection.Project(point) : point);
            }

            return points;
        }
    }
}
