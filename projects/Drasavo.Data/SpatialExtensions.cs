using Drasavo.IO.Spatial;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Extension methods testing a map extent against a polygon given as a vertex list, with the last
/// vertex joined back to the first.
/// </summary>
public static class SpatialExtensions
{
    /// <summary>
    /// Returns false for a null or empty polygon; otherwise runs cheap rejects first and returns
    /// true on the first overlap found.
    /// </summary>
    public static bool Intersects(this GBounds extent, IList<GPoint> polygon)
    {
        if (polygon == null || polygon.Count == 0)
            return false;

        // 1) Coarse test with bounding boxes
        var polyBounds = GBounds.Calcbounds(polygon.ToList());
        // The date-line check keeps extents that only meet the polygon's box after wrapping across
        // the 180 degree meridian.
        if (!polyBounds.Intersects(extent) && !polyBounds.IntersectsAcrossDateLine(extent))
            return false;

        // 2) Any polygon vertex inside extent?
        foreach (var pt in polygon)
            if (extent.Contains(pt))
                return true;

        // 3) Any extent corner inside polygon?
        GPoint[] corners = { extent.TopLeft, extent.TopRight, extent.BottomRight, extent.BottomLeft };
        // Catches an extent lying wholly inside the polygon, where no vertex of the polygon falls
        // in the extent.
        foreach (var c in corners)
            if (PointInPolygon(c, polygon))
                return true;

        // 4) Any polygon edge crossing any extent edge?
        for (int i = 0, n = polygon.Count; i < n; i++)
        {
            var a = polygon[i];
            // The modulo closes the ring: the last vertex pairs with the first, so the polygon
            // need not repeat its start point.
            var b = polygon[(i + 1) % n];
            if (extent.Intersects(a, b))
                return true;
        }

        // Otherwise, no overlap
        return false;
    }

    // Ray-casting point-in-polygon for simple (non-self-intersecting) polygons
    public static bool PointInPolygon(GPoint pt, IList<GPoint> poly)
    {
        // Points within this distance of an edge count as inside, so boundary points always return
        // true.
        const double eps = 1e-9;   // numeric tolerance for boundary tests

        bool inside = false;
        int count = poly.Count;
        if (count == 0) return false;

        // j trails i by one, starting at the last vertex, so every edge including the closing one
        // is visited once.
        for (int i = 0, j = count - 1; i < count; j = i++)
        {
            var pi = poly[i];
            var pj = poly[j];

            // --- on-vertex test --------------------------------------------
            if (pt.Equals(pi)) return true;        // exact hit on vertex

            // --- on-edge (collinear) test ----------------------------------
            if (PointOnSegment(pt, pj, pi, eps)) return true;

            // --- standard ray-casting tally --------------------------------
            bool hit = (pi.y > pt.y) != (pj.y > pt.y) &&
                       pt.x < (pj.x - pi.x) * (pt.y - pi.y) / (pj.y - pi.y + 0.0) + pi.x;
            // Each edge crossing a ray to the right of pt flips the state; an odd count means
            // inside.
            if (hit) inside = !inside;
        }

        return inside;
    }

    // True if pt lies on segment AB (within tolerance)
    private static bool PointOnSegment(GPoint pt, GPoint a, GPoint b, double tol = 1e-9)
    {
        // Bounding box quick reject
        if (pt.x < Math.Min(a.x, b.x) - tol || pt.x > Math.Max(a.x, b.x) + tol ||
            pt.y < Math.Min(a.y, b.y) - tol || pt.y > Math.Max(a.y, b.y) + tol)
            return false;

        // Cross-product ~0 ⇒ collinear
        double cross = (b.x - a.x) * (pt.y - a.y) - (b.y - a.y) * (pt.x - a.x);
        // The cross product is not divided by segment length, so the tolerance is an area, not a
        // distance; long edges make it stricter.
        return Math.Abs(cross) <= tol;
    }
}
