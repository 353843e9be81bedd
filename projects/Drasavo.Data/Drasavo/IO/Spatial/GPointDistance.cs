using System;

namespace Drasavo.IO.Spatial
{
    /// <summary>
    /// Plane distance between two points, in the units of their coordinates (projected metres for
    /// the wheel-over arcs).
    /// </summary>
    public static class GPointDistance
    {
        public static double DistanceTo(this GPoint a, GPoint b)
        {
            var dx = b.x - a.x;
            var dy = b.y - a.y;
            return Math.Sqrt(dx * dx + dy * dy);
        }
    }
}
