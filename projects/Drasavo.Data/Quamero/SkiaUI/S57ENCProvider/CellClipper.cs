/*
 * Removes from a cell's lines the areas covered by overlapping cells of a higher usage band, and
 * merges lines into outline polygons. Clip picks the cells that qualify and turns the first shape
 * of each into a ClipperLib clip path in the pixel space of the injected IGISView. It then hands
 * the list to RecursivelyClip, which subtracts one cell's area at a time and feeds each result
 * into the next step. Points go to pixels through gisView and come back as geographic points, so
 * results depend on the view's state during the call. CombinePolygons is static and works on
 * projected coordinates without the view.
 */
using ClipperLib;
using Drasavo.Data;
using Drasavo.Data.ENC;
using Drasavo.Data.ENC.SQLDB;
using Drasavo.Data.General;
using Drasavo.Data.Navigation;
using Drasavo.IO.Spatial;
using Quamero.GlobeViewer.GlobeView;
using static Quamero.GlobeViewer.GlobeView.GlobeData;
using Line = Quamero.GlobeViewer.GlobeView.GlobeData.Line;
using Quamero.SkiaUI.GlobeViewer;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;

namespace Quamero.SkiaUI.S57ENCProvider
{
    public class CellClipper
    {
        /// <summary>
        /// Converts in both directions, projected to pixel and pixel to geographic; every clip in
        /// Clip and RecursivelyClip runs on whole pixel values from it.
        /// </summary>
        IGISView gisView;

        public CellClipper(IGISView gisView)
        {
            this.gisView = gisView;
        }

        /// <summary>
        /// Returns lines with the area of each qualifying cell removed. A cell qualifies when it is
        /// in cells, its UsageBand is not 8 and is greater than cell's band, and its bounds
        /// intersect cell's bounds. For example, with cell at band 3 and others at bands 2, 4, 5
        /// and 8, only the band 4 and 5 cells can clip, and the sort applies band 4 first. With no
        /// qualifying cell, lines is returned as it came in.
        /// </summary>
        public List<Line> Clip(List<IS57ENC> cells, IS57ENC cell, List<Line> lines)
        {
            // Clippers are built fresh on each call, so the subject paths that RecursivelyClip
            // adds to them do not carry over to later calls.
            List<Clipper> clippers = new List<Clipper>();
            // Each cell may appear in cells only once, since Dictionary.Add throws on a key
            // already present.
            Dictionary<IS57ENC, Clipper> clipperMap = new Dictionary<IS57ENC, Clipper>();

            foreach (var otherCell in cells.OrderBy(c => c.UsageBand))
            {
                if (otherCell.UsageBand == 8) // Never clip against overview band for now we need to keep performance reasonable.
                {
                    continue;
                }

                // Only clip against other cells with greater designation then ours
                if (cell.UsageBand < otherCell.UsageBand)
                {
                    if (cell.Bounds.Intersects(otherCell.Bounds)) // Quick test for efficiency.
                    {
                        List<Drasavo.IO.SHP.Shape> shapesList = AbstractSQLDBManager.GetShapes(otherCell); // extract spatial information.

                        // x is 1 after the first increment, so the break below fires after the
                        // first shape and only that shape's perimeter becomes a clip path.
                        int x = 0; // outer shape only for this cell for now...
                        foreach (Drasavo.IO.SHP.Shape otherShp in shapesList)
                        {
                            x++;
                            var poly = ENCShapeBuilder.BuildAreaPolygon(otherShp);
                            var proj = new MercatorProjection();
                            Clipper c = new Clipper();
                            Drasavo.Data.Point[] points = poly.Perimeter.ProjectedPoints;
                            List<IntPoint> pp = new List<IntPoint>();

                            foreach (var pnt in points)
                            {
                                // ClipperLib works on integer points, so projected coordinates are
                                // converted to screen pixels and truncated; 10.7 becomes 10, which
                                // makes clipping only as fine as one pixel of the current view.
                                Vector2 point = gisView.GetPixelPointFromProjected(new Vector2((float)pnt.X, (float)pnt.Y));
                                long ptx = (long)point.X;
                                long pty = (long)point.Y;
                                pp.Add(new IntPoint(ptx, pty));
                            }
                            // Perimeters that are not clockwise have their point order reversed,
                            // so every clip path keeps one orientation relative to its source
                            // perimeter.
                            if (!poly.Perimeter.IsClockwise)
                            {
                                pp.Reverse();
                            }
                            c.AddPath(pp, PolyType.ptClip, true);
                            clipperMap.Add(otherCell, c);

                            if (x > 0)
                            {
                                break;
                            }
                        }

                        // The lookup relies on the Add just above. A cell with no shapes never
                        // reaches that Add, so it adds no clipper here.
                        if (clipperMap.TryGetValue(otherCell, out Clipper found)) clippers.Add(found);

                    }
                }

            }
            // Recurse through cells
            return RecursivelyClip(clippers, lines);
        }

        /// <summary>
        /// Merges the lines by XOR of all of them and keeps only the results whose first vertex
        /// lies outside every other result. Unlike Clip, points are the lines' projected
        /// coordinates truncated to long, with no pixel step, and results go back to geographic
        /// points through a MercatorProjection. Any exception goes to ExceptionHandler, and the
        /// polygons built up to that point are returned.
        /// </summary>
        public static List<Polygon> CombinePolygons(List<Line> lines, bool closed = true)
        {

            Polygon polygon = null;
            List<Polygon> polygons = new List<Polygon>();
            try
            {


                MercatorProjection proj = new MercatorProjection();
                Clipper clipper = new Clipper();
                List<List<IntPoint>> subject = new List<List<IntPoint>>();
                int cnt = 0;
                foreach (var line in lines)
                {
                    Drasavo.Data.Point[] points = line.ProjectedPoints;
                    List<IntPoint> pp = new List<IntPoint>();
                    foreach (var pnt in points)
                    {
                        long ptx = (long)pnt.X;
                        long pty = (long)pnt.Y;

                        pp.Add(new IntPoint(ptx, pty));

                    }
                    if (!line.IsClockwise)
                    {
                        pp.Reverse();
                    }
                    subject.Add(pp);
                    cnt++;
                }

                clipper.AddPaths(subject, PolyType.ptClip, closed);
                List<List<IntPoint>> solution = new List<List<IntPoint>>();

                // Every path was added as a clip path; they are combined with XOR under the
                // non-zero fill rule.
                clipper.Execute(ClipType.ctXor, solution, PolyFillType.pftNonZero);


                foreach (var result in solution)
                {
                    bool outline = true;
                    foreach (var result2 in solution) // results not including outlines
                    {
                        if ((object)result != (object)result2)
                        {
                            // PointInPolygon returns 0 only when the point is outside, so a
                            // non-zero value, inside or on the boundary, marks this result as
                            // lying within another one and drops it.
                            int r = Clipper.PointInPolygon(result.FirstOrDefault(), result2);
                            if (r != 0)
                            {
                                outline = false;
                                break;
                            }
                        }
                    }

                    if (outline)
                    {
                        LineBuilder outer = new LineBuilder();
                        foreach (var p in result)
                        {
                            GPoint tmp = new GPoint(p.X, p.Y);
                            var deproject = proj.Deproject(tmp);
                            // The deprojected point is passed with y first and x second, the same
                            // order AddPoint gets throughout this file.
                            outer.AddPoint(deproject.y, deproject.x);
                        }

                        polygon = new Polygon(outer.ToClosedPolyline(true));

                        polygons.Add(polygon);

                    }
                }
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex);
            }

            return polygons;
        }

        /// <summary>
        /// Applies the first clipper in clipperList to lines, then calls itself with the rest of
        /// the list and the clipped result, so each higher-band cell cuts what the previous ones
        /// left. The first clipper is removed from clipperList, so the list passed in is consumed
        /// and the depth equals the number of clippers.
        /// </summary>
        private List<Line> RecursivelyClip(List<Clipper> clipperList, List<Line> lines)
        {
            List<Line> allClippedLines = new List<Line>();
            // Base case
            if (clipperList.Count > 0)
            {
                Clipper curClipper = clipperList.First();
                clipperList.Remove(curClipper);
                foreach (var line in lines)
                {
                    Drasavo.Data.Point[] points = line.ProjectedPoints;
                    List<IntPoint> pp = new List<IntPoint>();
                    foreach (var pnt in points)
                    {
                        Vector2 point = gisView.GetPixelPointFromProjected(new Vector2((float)pnt.X, (float)pnt.Y));
                        long ptx = (long)point.X;
                        long pty = (long)point.Y;
                        pp.Add(new IntPoint(ptx, pty));
                    }
                    if (!line.IsClockwise)
                    {
                        pp.Reverse();
                    }
                    // Each line becomes a closed subject path on a clipper that already holds one
                    // cell's clip path.
                    curClipper.AddPath(pp, PolyType.ptSubject, true);
                }

                List<List<IntPoint>> solution = new List<List<IntPoint>>();
                // Difference keeps the parts of the subject lines outside the cell's area. If
                // nothing is left, an empty list is passed on and every later step returns it
                // empty.
                curClipper.Execute(ClipType.ctDifference, solution, PolyFillType.pftNonZero);
                if (solution.Count > 0)
                {
                    foreach (var newLine in solution)
                    {
                        LineBuilder outer = new LineBuilder();
                        foreach (var p in newLine)
                        {
                            // Pixel results are turned back into geographic points through the
                            // same view that produced them.
                            GPoint point = gisView.GetGeographicPoint(new Vector2(p.X, p.Y));
                            outer.AddPoint(point.y, point.x);
                        }
                        outer.ComputeBounds();
                        Line line = new Line(outer);
                        allClippedLines.Add(line);
                    }

                }

                return RecursivelyClip(clipperList, allClippedLines);
            }

            return lines;
        }
    }
}
