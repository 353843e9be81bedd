namespace Quamero.Data.S100
{
    using ClipperLib;
    using Drasavo.Data.Navigation;
    using Drasavo.IO.Spatial;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using static ClipperLib.Clipper;
    using static ClipperLib.ClipperOffset;

    /// <summary>
    /// WaterLevelAdjustmentArea
    /// </summary>
    public class WaterLevelAdjustmentArea
    {
        /// <summary>
        /// The scale
        /// </summary>
        private const double SCALE = 1000000.0;  // Clipper works with integers, so scale up.

        /// <summary>
        /// Initializes a new instance of the <see cref="WaterLevelAdjustmentArea"/> class.
        /// </summary>
        /// <param name="gBounds">The g bounds.</param>
        public WaterLevelAdjustmentArea(GBounds gBounds)
        {
            // Corners are listed top-left, bottom-left, bottom-right, top-right, so the ring is
            // closed implicitly when Clipper treats it as a closed path.
            this.Points = new GPoint[] { gBounds.TopLeft, gBounds.BottomLeft, gBounds.BottomRight, gBounds.TopRight };
            this.Extent = gBounds;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WaterLevelAdjustmentArea"/> class.
        /// </summary>
        /// <param name="points">The points.</param>
        public WaterLevelAdjustmentArea(GPoint[] points)
        {
            this.Points = points;
            // Extent is derived once from the points given here; Points has a private setter, so
            // the two stay in step.
            this.Extent = GBounds.Calcbounds(points.ToList());
        }

        /// <summary>
        /// Gets the extent.
        /// </summary>
        /// <value>
        /// The extent.
        /// </value>
        public GBounds Extent { get; private set; }

        /// <summary>
        /// Gets the points.
        /// </summary>
        /// <value>
        /// The points.
        /// </value>
        public GPoint[] Points { get; private set; }

        /// <summary>
        /// Uses 'Clipper' C#
        /// Intersects the polygon of type 'WaterLevelAdjustmentArea' with a search polygon.
        /// </summary>
        /// <param name="clip">The clip.</param>
        /// <returns>
        /// list of intersected polygons.
        /// </returns>
        public List<List<GPoint>> IntersectPolygons_Clipper(GPoint[] clip)
        {
            // Coordinates are multiplied by SCALE and truncated to long, so precision is kept to
            // six decimal places; for example 4.1234567 becomes 4123456.
            var subjectPolygon = Points.Select(p => new IntPoint((long)(p.x * SCALE), (long)(p.y * SCALE))).ToList();
            var clipPolygon = clip.Select(p => new IntPoint((long)(p.x * SCALE), (long)(p.y * SCALE))).ToList();
            var clipper = new Clipper();
            
            clipper.AddPath(subjectPolygon, PolyType.ptSubject, true);
            clipper.AddPath(clipPolygon, PolyType.ptClip, true);

            // Execute fills this list; it stays empty when the polygons do not overlap, so the
            // method then returns an empty list.
            List<List<IntPoint>> resultImmutable = new List<List<IntPoint>>();
            // Non-zero fill on both sides means self-overlapping or nested input rings count as
            // filled regardless of winding direction.
            clipper.Execute(ClipType.ctIntersection, resultImmutable, PolyFillType.pftNonZero, PolyFillType.pftNonZero);

            List<List<GPoint>> result = new List<List<GPoint>>();
            foreach (var poly in resultImmutable)
            {
                // Dividing by SCALE reverses the scaling above, but the truncation is not undone,
                // so output coordinates may differ from the input by up to one millionth.
                var t = poly.Select(pt => new GPoint(pt.X / SCALE, pt.Y / SCALE)).ToList();
                result.Add(t);
            }

            return result;
        }

        /// <summary>
        /// Merge the specified perimeters.
        /// </summary>
        /// <param name="perimeters">The perimeters.</param>
        /// <returns>list of GPoint lists </returns>
        public List<List<GPoint>> Merge(List<List<GPoint>> perimeters)
        {
            // Every perimeter is added as a subject with no clip paths, so the union merges all
            // perimeters with each other. An empty input list gives an empty result.
            var clipper = new Clipper();

            foreach (var perimeter in perimeters)
            {
                var areaClip = perimeter.Select(p => new IntPoint((long)(p.x * SCALE), (long)(p.y * SCALE))).ToList();
                clipper.AddPath(areaClip, PolyType.ptSubject, true);
            }

            var resultImm = new List<List<IntPoint>>();            
            // Overlapping or touching perimeters come back as single outlines, and holes may
            // appear as separate paths in the result.
            clipper.Execute(ClipType.ctUnion, resultImm, PolyFillType.pftNonZero, PolyFillType.pftNonZero);

            List<List<GPoint>> result = new List<List<GPoint>>();
            foreach (var poly in resultImm)
            {
                var t = poly.Select(pt => new GPoint(pt.X / SCALE, pt.Y / SCALE)).ToList();
                result.Add(t);
            }

            return result;
        }

        /// <summary>
        /// Expand the polygon.
        /// </summary>
        /// <param name="polygon">The polygon.</param>
        /// <param name="expansionMeters">The expansion meters.</param>
        /// <returns>list of GPoints arrays.</returns>
        public List<GPoint[]> ExpandGeographicPolygon(GPoint[] polygon, double expansionMeters)
        {
            var projectedPolygon = new List<IntPoint>();
            var projection = new MercatorProjection();

            foreach (var p in polygon)
            {
                var projected = projection.Project(p);
                // Projected coordinates are truncated to whole units with no SCALE factor, so the
                // offset delta below is in the same units as the projection output.
                projectedPolygon.Add(new IntPoint((long)projected.x, (long)projected.y));
            }

            // Expand using ClipperOffset
            var clipperOffset = new ClipperOffset();
            clipperOffset.AddPath(projectedPolygon, JoinType.jtRound, EndType.etClosedPolygon);
            var resultImm = new List<List<IntPoint>>();
            // A positive delta grows the polygon and a negative one shrinks it; jtRound gives
            // rounded corners, adding extra vertices at each convex corner.
            clipperOffset.Execute(ref resultImm, expansionMeters);

            // Convert back to GPoints
            var result = new List<GPoint[]>();
            foreach (var path in resultImm)
            {
                GPoint[] expandedGeoPoly = new GPoint[path.Count];
                for (int i = 0; i < path.Count; i++)
                {
                    // Each vertex is deprojected separately, so the result can hold several arrays
                    // if the offset split or produced more than one path.
                    var geo = projection.Deproject(path[i].X, path[i].Y);
                    expandedGeoPoly[i] = geo;
                }
                result.Add(expandedGeoPoly);
            }
            return result;
        }

    }
}
