/*
 * Holds a zone's orientation, its points and a separate projected point list, and both lists start
 * as null.
 */
using System.Collections.Generic;

namespace Drasavo.RoutingDB
{
    public class TSSZone
    {
        public double Orientation { get; set; }
        public List<global::Drasavo.IO.Spatial.GPoint> Points { get; set; }
        public List<global::Drasavo.IO.Spatial.GPoint> ProjectedPoints { get; set; }
    }

}
