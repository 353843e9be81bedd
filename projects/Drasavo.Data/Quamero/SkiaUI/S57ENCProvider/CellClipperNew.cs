/*
 * Does the same clipping as CellClipper, but builds each cell's clip path once, in the
 * constructor, and reuses those ClipperLib objects across Clip calls. Intialise maps each cell
 * given to the constructor to a Clipper holding its first shape's perimeter in pixel space, and
 * keeps that path so it can be restored. Clip only selects cached clippers by usage band and
 * bounds, and RecursivelyClip subtracts each in turn, then clears and restores it so the next call
 * starts from the clip path alone. The shared clippers change during a call, so two calls that use
 * the same cells must not run at the same time.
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
    public class CellClipperNew
    {
        /// <summary>
        /// Holds the cached clipper for each cell, filled once by Intialise; a cell with no shapes
        /// gets no entry.
        /// </summary>
        Dictionary<IS57ENC, Clipper> cellClipper;
        /// <summary>
        /// Keeps each clipper's clip path, because Clipper.Clear in RecursivelyClip drops it and it
        /// has to be added back.
        /// </summary>
        Dictionary<Clipper, List<IntPoint>> clipPaths = new Dictionary<Clipper, List<IntPoint>>();
        IGISView gisView;

        /// <summary>
        /// Clip paths are fixed in the pixel coordinates gisView gives while this constructor runs;
        /// later changes to the view do not update them.
        /// </summary>
        public CellClipperNew(IGISView gisView, List<IS57ENC> cells)
        {

            this.gisView = gisView;
            Intialise(cells);
        }

        /// <summary>
        /// Caches every cell, including band 8 cells that Clip later skips. The cells must be
        /// distinct, since cellClipper.Add throws on a repeated key.
        /// </summary>
        private void Intialise(List<IS57ENC> cells)
        {

            cellClipper = new Dictionary<IS57ENC, Clipper>();
            foreach (var otherCell in cells.OrderBy(c => c.UsageBand))
            {

                List<Drasavo.IO.SHP.Shape> shapesList = AbstractSQLDBManager.GetShapes(otherCell); // extract spatial information.

                // x is 1 after the first increment, so the loop ends after the first shape and
                // only its perimeter is cached.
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
                        // Pixel coordinates are truncated to long for ClipperLib, so 10.7 becomes
                        // 10 and clipping works to whole pixels.
                        Vector2 point = gisView.GetPixelPointFromProjected(new Vector2((float)pnt.X, (float)pnt.Y));
                        long ptx = (long)point.X;
                        long pty = (long)point.Y;
                        pp.Add(new IntPoint(ptx, pty));
                    }
                    if (!poly.Perimeter.IsClockwise)
                    {
                        pp.Reverse();
                    }
                    c.AddPath(pp, PolyType.ptClip, true);
                    cellClipper.Add(otherCell, c);
                    // The same list that went into AddPath is stored here and re-added after each
                    // Clear.
                    clipPaths[c] = pp;

                    if (x > 0)
                    {
                        break;
                    }

                }
            }
        }


        /// <summary>
        /// A cell that was not in the constructor's list, or had no shape there, has no clip
        /// region and clips nothing.
        /// </summary>
        public List<Line> Clip(List<IS57ENC> cells, IS57ENC cell, List<Line> lines)
        {
            // Only references to cached clippers are collected here; no clip path is built.
            List<Clipper> clippers = new List<Clipper>();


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
                        // This is the shared cached Clipper, not a copy. RecursivelyClip clears
                        // it and then restores the cell's clip path for later calls.
                        if (cellClipper.TryGetValue(otherCell, out Clipper found)) clippers.Add(found);

                    }
                }

            }
            // Recurse through cells
            return RecursivelyClip(clippers, lines);
        }

        /// <summary>
        /// Works as CellClipper.CombinePolygons does: XOR of all the lines in truncated projected
        /// coordinates, keeping only results whose first vertex lies in no other result,
        /// deprojected with MercatorProjection. An exception is handed to ExceptionHandler, and the
        /// polygons collected so far are returned.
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

                clipper.Execute(ClipType.ctXor, solution, PolyFillType.pftNonZero);


                foreach (var result in solution)
                {
                    bool outline = true;
                    foreach (var result2 in solution) // results not including outlines
                    {
                        if ((object)result != (object)result2)
                        {
                            // A non-zero result means the first vertex is inside or on another
                            // result ring, so this ring is not kept as an outline.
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
        /// Subtracts the first cached clipper from lines and recurses with the remaining list and
        /// the result, consuming one clipper from the list per level. For example, with clippers
        /// for a band 4 and a band 5 cell, lines are first cut by the band 4 area, and what is left
        /// is then cut by the band 5 area.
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
                    // Subjects go onto the shared clipper, on top of its cached clip path.
                    curClipper.AddPath(pp, PolyType.ptSubject, true);
                }

                List<List<IntPoint>> solution = new List<List<IntPoint>>();
                // Difference keeps only the parts outside this cell's area; an empty solution
                // passes an empty list to the later steps.
                curClipper.Execute(ClipType.ctDifference, solution, PolyFillType.pftNonZero);
                if (solution.Count > 0)
                {
                    foreach (var newLine in solution)
                    {
                        LineBuilder outer = new LineBuilder();
                        foreach (var p in newLine)
                        {
                            // The integer result becomes a Point and then float values for the
                            // view's pixel-to-geographic conversion.
                            Drasavo.Data.Point point = new Drasavo.Data.Point(p.X, p.Y);
                            GPoint gpoint = gisView.GetGeographicPoint(new Vector2((float)point.X, (float)point.Y));
                            outer.AddPoint(gpoint.y, gpoint.x);
                        }
                        outer.ComputeBounds();
                        Line line = new Line(outer);
                        allClippedLines.Add(line);
                    }

                }
                // Clear removes the subject paths, but it also removes the cached clip path, so
                // the clip path is added back for the next time this cell is used.
                curClipper.Clear();
                curClipper.AddPath(clipPaths[curClipper], PolyType.ptClip, true);

                // The clipper is restored before the recursion, so it is ready for later calls
                // even if a later step throws.
                return RecursivelyClip(clipperList, allClippedLines);


            }

            return lines;
        }

    }
}
