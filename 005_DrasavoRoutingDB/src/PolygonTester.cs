using System.Collections.Generic;
using Drasavo.IO.Spatial;

namespace Drasavo.RoutingDB
{
    /// <summary>
    /// The one-argument form RouteHelper builds its zone testers with: the Query polygon tester
    /// over Mercator-projected points, so the coordinates are linear, not angular.
    /// </summary>
    public class PolygonTester : Drasavo.Data.Query.PolygonTester
    {
        public PolygonTester(IEnumerable<GPoint> polygon) : base(polygon, false)
        {
        }
    }
}
