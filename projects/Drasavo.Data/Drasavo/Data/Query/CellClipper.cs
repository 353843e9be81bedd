using ClipperLib;
using Drasavo.Data.ENC.SQLDB;
using Drasavo.Data.Navigation;
using Drasavo.Data.General;
using Drasavo.IO.SHP;
using Drasavo.IO.Spatial;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Drasavo.Data.Query
{
    /// <summary>
    /// Holds one clipping polygon per cell, built from the projected first loop of that cell's
    /// outline, so routes can be cut away where a more detailed cell takes over.
    /// </summary>
    public class CellClipper
    {
        private Dictionary<IS57ENC, Clipper> clipperDictionary;

        private readonly Dictionary<Clipper, List<IntPoint>> clipPathDictionary = new Dictionary<Clipper, List<IntPoint>>();

        private readonly IProjection projection;

        /// <summary>
        /// Returns every cell of the highest usage band that covers both endpoints, every band
        /// above it, and all band 8 cells. If no band covers both, all bands 6 to 1 are returned.
        /// </summary>
        public static List<IS57ENC> FilteredCellsContaining(IEnumerable<IS57ENC> cells, GPoint from, GPoint to)
        {
            List<IS57ENC> relatedCells = new List<IS57ENC>();

            bool fromInRange = false, toInRange = false;

            // Outlines are never cleared between bands, so each band is tested against the loops
            // of all bands seen so far, each kept as its own polygon.
            List<List<IntPoint>> polygons = new List<List<IntPoint>>();

            Drasavo.Data.Navigation.IProjection projection = new Drasavo.Data.Navigation.MercatorProjection();

            int band = 6;
            // Bands are taken from 6 downwards, so the loop stops at the most detailed band whose
            // outlines contain both endpoints.
            while (band > 0) // work way through bands 6 down to 1
            {
                var r = cells.Where(c => c.UsageBand == band);

                // included these cells in the answers
                relatedCells.AddRange(r);

                foreach (var cell in r) // cells for this band
                {
                    // load the geometry
                    List<Shape> shapes = AbstractSQLDBManager.GetShapes(cell);

                    int i = 0;
                    foreach (Shape shape in shapes)
                    {
                        i++;
                        List<IntPoint> points = new List<IntPoint>();
                        polygons.Add(points);
                        foreach (GPoint pt1 in shape.Points)
                        {
                            GPoint pt = projection.Project(pt1);

                            // Casting to long drops the fraction, so projected coordinates keep
                            // whole-unit precision only.
                            long X = (long) pt.x;
                            long Y = (long) pt.y;

                            points.Add(new IntPoint(X, Y));
                        }
                    }
                }

                GPoint pt2 = projection.Project(from);
                // PointInPolygon returns 0 when outside, so any nonzero result (inside or on the
                // edge) counts as in range.
                fromInRange = polygons.Any(p => Clipper.PointInPolygon(new  IntPoint(pt2.x, pt2.y), p)!=0);

                pt2 = projection.Project(to);
                toInRange = polygons.Any(p => Clipper.PointInPolygon(new IntPoint(pt2.x, pt2.y), p)!=0);

                if(fromInRange && toInRange)
                {
                    break;
                }

                band--;
            }

            // last details should come from band 8
            var smallest = cells.Where(c => c.UsageBand == 8);

            // included these cells in the answers
            relatedCells.AddRange(smallest);             

            return relatedCells;
        }

        public CellClipper(IEnumerable<IS57ENC> cells, IProjection projection)
        {
            this.projection = projection;

            Initialise(cells);
        }

        /// <summary>
        /// Cells are visited in rising usage band, and each key maps to the clipper built from its
        /// first loop. A cell whose geometry fails to load is reported and left out of the
        /// dictionary.
        /// </summary>
        private void Initialise(IEnumerable<IS57ENC> cells)
        {
            Dictionary<IS57ENC, Clipper> clipperCache = new Dictionary<IS57ENC, Clipper>();

            clipperDictionary = new Dictionary<IS57ENC, Clipper>();

            foreach (IS57ENC datasetFile in cells.OrderBy(c => c.UsageBand))
            {
                try
                {
                    // load the geometry
                    List<Shape> shapes = AbstractSQLDBManager.GetShapes(datasetFile);

                    // for each loop of the cell make a cliper polygon
                    int i = 0;
                    for (int k = 0; k < shapes.Count; k++)
                    {
                        var shape = shapes[k];
                        i++;

                        Clipper clpr = new Clipper();

                        List<IntPoint> points2 = new List<IntPoint>();

                        foreach (GPoint pt1 in shape.Points)
                        {
                            GPoint pt = projection.Project(pt1);

                            long X = (long) pt.x;
                            long Y = (long) pt.y;

                            points2.Add(new IntPoint(X, Y));
                        }

                        // The path is reversed when the lon/lat points are not clockwise by
                        // IsClockwise, so every clip polygon has the same winding.
                        if (IsClockwise(shape.Points) == false)
                            points2.Reverse();

                        clpr.AddPath(points2, PolyType.ptClip, true);
                        clipPathDictionary[clpr] = points2;

                        // Add throws if the same cell is added twice, so a duplicate cell is
                        // caught below and is never registered.
                        clipperCache.Add(datasetFile, clpr); // only interested in the first loop

                        // i is already 1 here, so only the first loop of each cell is kept.
                        if (i > 0)
                        {
                            break;
                        }
                    }

                    clipperDictionary.Add(datasetFile, clipperCache[datasetFile]);
                }
                catch (Exception ex)
                {
                    new ExceptionHandler(ex);
                }
            }
        }

        /// <summary>
        ///  used by clipping the routes by cell boundaries to and from track that moves
        /// from TCPA
        /// </summary>
        /// <param name="cell"></param>
        /// <param name="lines"></param>
        /// <returns></returns>
        public List<GPoint[]> ClipByCell(IS57ENC cell, List<GPoint[]> lines)
        {
            // clippers are held in order of size/scale
            List<Clipper> clipperList = new List<Clipper>();

            // Band 8 cells are skipped. Only compiled cells of a higher usage band whose bounds
            // overlap the given cell are collected, in rising band order.
            foreach (IS57ENC usageCell in clipperDictionary.Keys.OrderBy(c => c.UsageBand))
            {
                if (usageCell.UsageBand == 8)
                    continue;

                if (cell.UsageBand < usageCell.UsageBand)
                {
                    // smaller scale can be larger usage so get underlying detail
                    if (cell.Bounds.Intersects(usageCell.Bounds))
                    {
                        if (usageCell.IsCompiledToSENC)
                        {
                            clipperList.Add(clipperDictionary[usageCell]);
                        }
                    }
                }
            }

            // The lines are cut by each collected clipper in turn and then by the display zone.
            return RecursivelyClip(clipperList, lines);
        }

        /// <summary>
        /// checks if points are given in clockwise order
        /// </summary>
        /// <param name="Points"></param>
        /// <returns></returns>
        public static bool IsClockwise(GPoint[] Points)
        {
            // Fewer than three points have no turn and are treated as clockwise.
            if (Points.Length <= 2)
                return true;

            GPoint p1 = Points[0];
            GPoint p2 = Points[1];
            GPoint p3 = Points[2];

            double x1 = p2.x - p1.x;
            double y1 = p2.y - p1.y;
            double x2 = p3.x - p2.x;
            double y2 = p3.y - p2.y;

            // The running total is the sum of cross products of consecutive edges. A zero or
            // negative total counts as clockwise.
            double result = x1 * y2 - x2 * y1;

            for (int k = 3; k < Points.Length; k++)
            {
                p1 = p2;
                p2 = p3;
                p3 = Points[k];

                x1 = p2.x - p1.x;
                y1 = p2.y - p1.y;
                x2 = p3.x - p2.x;
                y2 = p3.y - p2.y;


                result += x1 * y2 - x2 * y1;
            }

            return result <= 0;

        }

        /// <summary>
        /// recursive calls to clip each cells boundary against the subject (e.g., safefy contours and routes)
        /// </summary>
        /// <param name="clipperList"></param>
        /// <param name="lines"></param>
        /// <returns></returns>
        private List<GPoint[]> RecursivelyClip(List<Clipper> clipperList, List<GPoint[]> lines)
        {
            // Each pass subtracts one cell polygon from the lines and passes the remaining pieces
            // to the next pass. When no clippers are left, the pieces are clipped by the display
            // zone.
            List<GPoint[]> lca = new List<GPoint[]>();

            if (clipperList.Count > 0)
            {
                try
                {
                    Clipper clpr = clipperList[0];
                    // The shared list is consumed, and the cached clipper is cleared and given its
                    // cell polygon again after use, so a clipper is reused for each call without
                    // leftover subjects.
                    clipperList.Remove(clpr); // the head of the list always contains the smallest and therefore most detailed polygon

                    foreach (GPoint[] line in lines)
                    {
                        List<IntPoint> points2 = new List<IntPoint>();

                        foreach (GPoint pt1 in line)
                        {
                            GPoint pt = projection.Project(pt1);

                            long X = (long) pt.x;
                            long Y = (long) pt.y;

                            points2.Add(new IntPoint(X, Y));
                        }

                        if (IsClockwise(line) == false)
                            points2.Reverse();
                        clpr.AddPath(points2, PolyType.ptSubject, true);
                    }

                    List<List<IntPoint>> resultsPolys = new List<List<IntPoint>>();
                    // The difference keeps the parts of the lines that lie outside this more
                    // detailed cell.
                    clpr.Execute(ClipType.ctDifference, resultsPolys, PolyFillType.pftNonZero);

                    if (resultsPolys.Count > 0)
                    {
                        foreach (List<IntPoint> pts in resultsPolys)
                        {
                            GPoint[] line = new GPoint[pts.Count];

                            for (int k = 0; k < pts.Count; k++)
                            {
                                GPoint pt1 = projection.Deproject(pts[k].X, pts[k].Y);
                                line[k] = pt1;
                            }

                            lca.Add(line);
                        }
                    }

                    clpr.Clear();
                    clpr.AddPath(clipPathDictionary[clpr], PolyType.ptClip, true);
                }
                catch (Exception ex)
                {
                    new ExceptionHandler(ex);
                }

                // If an exception was thrown, only the pieces gathered so far are passed to the
                // next pass.
                return RecursivelyClip(clipperList, lca);
            }

            List<GPoint[]> clippedLines = new List<GPoint[]>();

            foreach (GPoint[] line in lines)
            {
                // clip the cells against any given/available rectagonal regions that limits routes display
                List<GPoint[]> clippedLinePart = GetClippedLine(line);
                clippedLines.AddRange(clippedLinePart);
            }

            return clippedLines;
        }

        /// <summary>
        /// Supplies the display zone in lon/lat. Without it, or when it returns null, the clip
        /// region is empty.
        /// </summary>
        public Func<List<GPoint>> OnGetMonitorZoneClip { get; set; }

        public void SetRouteZoneClipQuery(Func<List<GPoint>> f)
        {
            OnGetMonitorZoneClip = f;
        }

        private List<IntPoint> GetClipRegion()
        {
            List<IntPoint> result = new List<IntPoint>();

            if (OnGetMonitorZoneClip != null)
            {
                List<GPoint> zone = OnGetMonitorZoneClip.Invoke();

                if (zone != null)
                {
                    foreach (GPoint gp in zone)
                    {
                        var pt = projection.Project(gp);
                        result.Add(new IntPoint((long)pt.x, (long)pt.y));
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Clips the line against the zone as given, then against copies shifted by +360 and -360
        /// degrees of longitude, so pieces past the antimeridian are also kept. Any failure returns
        /// whatever was gathered so far.
        /// </summary>
        private List<GPoint[]> GetClippedLine(GPoint[] line, bool closed = true)
        {
            List<GPoint[]> clippedLines = new List<GPoint[]>();

            try
            {
                // this covers the default of all of the world
                Clipper clpr = new Clipper();
                List<IntPoint> points2 = GetClipRegion();
                clpr.AddPath(points2, PolyType.ptClip, true);

                TryClip(line, closed, clippedLines, projection, clpr);

                // but also cover for a clip that used a negative longtitude
                points2 = new List<IntPoint>();

                if (OnGetMonitorZoneClip != null)
                {
                    clpr = new Clipper();

                    // these are in display/screen coordinates
                    List<GPoint> clipRegion = OnGetMonitorZoneClip.Invoke();
                    if (clipRegion != null)
                    {
                        foreach (GPoint gp in clipRegion)
                        {
                            // Because there will no longer be equivalents at +/- 180
                            // conjure a display location that is actually 360
                            var pt = projection.Project(gp.Clone(360.00, 0.00));
                            points2.Add(new IntPoint((long)pt.x, (long)pt.y));
                        }
                    }
                }

                clpr.AddPath(points2, PolyType.ptClip, true);

                TryClip(line, closed, clippedLines, projection, clpr);

                // and for the 180 to -180 transition as well ...
                points2 = new List<IntPoint>();

                if (OnGetMonitorZoneClip != null)
                {
                    clpr = new Clipper();

                    // these are in display/screen coordinates
                    List<GPoint> clipRegion = OnGetMonitorZoneClip.Invoke();
                    if (clipRegion != null)
                    {
                        foreach (GPoint gp in clipRegion)
                        {
                            // Because there will no longer be equivalents at +/- 180
                            // conjure a display location that is actually 360
                            var pt = projection.Project(gp.Clone(-360.00, 0.00));
                            points2.Add(new IntPoint((long)pt.x, (long)pt.y));
                        }
                    }
                }
                clpr.AddPath(points2, PolyType.ptClip, true);

                TryClip(line, closed, clippedLines, projection, clpr);

            }
            catch
            {

            }

            return clippedLines;
        }

        /// <summary>
        /// Adds the pieces of the line that fall inside the clipper's region to clippedLines. The
        /// line is treated as a closed polygon or an open path according to closed.
        /// </summary>
        private void TryClip(GPoint[] line, bool closed, List<GPoint[]> clippedLines, IProjection projection, Clipper clipper)
        {
            // Because cells can be days apart the route can cut right through it
            // so clip those against the (default) region provided
            if (clipper != null)
            {
                List<List<IntPoint>> polys = new List<List<IntPoint>>();
                List<IntPoint> points1 = new List<IntPoint>();

                foreach (GPoint gp in line)
                {
                    var pt = projection.Project(gp);
                    points1.Add(new IntPoint((long)pt.x, (long)pt.y));
                }

                polys.Add(points1);

                clipper.AddPaths(polys, PolyType.ptSubject, closed);

                if (closed)
                {
                    var results1 = new List<List<IntPoint>>();
                    clipper.Execute(ClipType.ctIntersection, results1, PolyFillType.pftNonZero, PolyFillType.pftNonZero);

                    foreach (List<IntPoint> pts in results1)
                    {
                        GPoint[] lca = new GPoint[pts.Count];

                        for (int k = 0; k < pts.Count; k++)
                        {
                            GPoint pt = projection.Deproject(pts[k].X, pts[k].Y);
                            lca[k] = pt;
                        }

                        clippedLines.Add(lca);
                    }
                }
                else
                {
                    // this approach is best for clipping paths
                    // https://sourceforge.net/p/polyclipping/discussion/1148419/thread/cb5500a7/
                    PolyTree polyTree = new PolyTree();
                    // Open paths need a PolyTree result. The top-level children are copied back
                    // without walking nested nodes.
                    clipper.Execute(ClipType.ctIntersection, polyTree, PolyFillType.pftEvenOdd, PolyFillType.pftEvenOdd);

                    foreach((PolyNode node, GPoint[] outLine) in
                        from pts in polyTree.Childs
                        select (pts, new GPoint[pts.Contour.Count]))
                    {
                        for (int k = 0; k < node.Contour.Count; k++)
                        {
                            GPoint pt = projection.Deproject(node.Contour[k].X, node.Contour[k].Y);
                            outLine[k] = pt;
                        }

                        clippedLines.Add(outLine);
                    }
                }
            }
        }
    }


}
