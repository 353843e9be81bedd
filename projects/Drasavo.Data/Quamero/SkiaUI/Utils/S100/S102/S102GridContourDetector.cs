/*
 * Finds where the contour at one depth value crosses a straight line between two geographic points
 * on a bathymetry grid. The constructor converts the line's ends to fractional grid coordinates
 * and walks the cells the line passes through to build a set of watched cell ids. It also installs
 * GatherSegmentCandidates as the contour builder's SegmentFound callback, so the builder must run
 * after construction to fill candidates. BuildSegments then places each candidate's contour piece
 * on its cell edges by interpolation. It keeps the pieces that cross the line and returns them in
 * geographic coordinates together with the crossing point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Drasavo.Data.Contours;
using Drasavo.Data.Query;
using Drasavo.IO.Spatial;
using Quamero.Data.S102;

namespace Quamero.SkiaUI.Utils.S100.S102
{
    public class S102GridContourDetector
    {
        private readonly double contourValue;
        private readonly BathymetryCoverage coverage;
        internal readonly HashSet<int> watchedCells = new();
        internal readonly List<(Cell, Edge)> candidates = new();
        private readonly int W;
        private readonly GPoint gridStart, gridEnd;
        private readonly LineTester lineTester;

        public S102GridContourDetector(S102ContourBuilder contourBuilder, BathymetryCoverage coverage, GPoint start,
            GPoint end, double contourValue)
        {
            this.contourValue= contourValue;
            this.coverage = coverage;
            // Cells sit between nodes, so a row holds NX-1 cells. CellId uses this as the row
            // stride: for example, NX=5 gives cell (2,3) the id 3*4+2=14.
            W = coverage.NX - 1;
            gridStart = GridCoords(start);
            gridEnd = GridCoords(end);
            // Assigning the callback replaces any earlier one on this builder, so only the most
            // recent detector receives segments.
            contourBuilder.SegmentFound = GatherSegmentCandidates;
            watchedCells = BuildWatchCells(gridStart, gridEnd);
            lineTester = new LineTester(new GPoint[] { gridStart, gridEnd }, false) {DetectOnly = true};
        }

        public List<S102ContourSegment> BuildSegments()
        {
            var segments = new List<S102ContourSegment>();

            for (var i = 0; i < candidates.Count; i++)
            {
                // The list is cleared for each candidate so that First() below returns this
                // segment's crossing rather than one left over from an earlier test.
                lineTester.NearestPoints.Clear();
                var (cell, edges) = candidates[i];
                // The first two split entries are the two edges the contour piece joins, and each
                // one is turned into a point on that edge.
                var split = edges.Split();
                var seg0 = GridCoords(cell, split[0], contourValue);
                var seg1 = GridCoords(cell, split[1], contourValue);
                if (lineTester.LineIntersects(new GPoint[] { seg0, seg1 }))
                {
                    var contourIntersect = lineTester.NearestPoints.First().This;
                    segments.Add(new S102ContourSegment(GeoCoords(seg0), GeoCoords(seg1), GeoCoords(contourIntersect)));
                }
            }

            return segments;
        }

        // Step a: Gather all candidate segments
        private void GatherSegmentCandidates(Cell cell, Edge edges)
        {
            var cellId = CellId(cell.x, cell.y);
            // A piece in a cell the line never enters cannot cross the line, so it is dropped
            // before the intersection test in BuildSegments.
            if (watchedCells.Contains(cellId) == false) return;
            candidates.Add((cell, edges));
        }

        private HashSet<int> BuildWatchCells(GPoint linestart, GPoint lineEnd)
        {
            var x0 = linestart.x;
            var y0 = linestart.y;
            var x1 = lineEnd.x;
            var y1 = lineEnd.y;
            var cells = new HashSet<int>();
            var ix = (int)Math.Floor(x0);
            var iy = (int)Math.Floor(y0);
            var stepX = x1 > x0 ? 1 : -1;
            var stepY = y1 > y0 ? 1 : -1;
            // tDelta is the fraction of the line's length used to cross one cell along that axis.
            // nextVoxelBoundary is the fraction at which the line first reaches the next cell
            // border. For example, (0.5,0.5) to (2.5,1.5) gives tDeltaX 0.5 and tDeltaY 1, with
            // first borders at 0.25 and 0.5, and visits cells (0,0), (1,0), (1,1) and (2,1).
            var tDeltaX = Math.Abs(1 / (x1 - x0));
            var tDeltaY = Math.Abs(1 / (y1 - y0));
            var nextVoxelBoundaryX = stepX > 0 ? (Math.Floor(x0) + 1 - x0) * tDeltaX : (x0 - Math.Floor(x0)) * tDeltaX;
            // A horizontal line never crosses a row border, so the y boundary is set to infinity
            // and only x advances.
            var nextVoxelBoundaryY = y1 == y0 ? double.PositiveInfinity : stepY > 0 ? (Math.Floor(y0) + 1 - y0) * tDeltaY : (y0 - Math.Floor(y0)) * tDeltaY;

            if (IsValid(ix, iy)) cells.Add(CellId(ix, iy));
            var IX = (int)Math.Floor(x1);
            var IY = (int)Math.Floor(y1);
            if (ix == IX && iy == IY) return cells;

            // Each pass steps into the neighbouring cell whose border comes first along the line.
            // The walk stops at the end point's cell, or once an index passes the grid's upper
            // bound.
            do
            {
                // Reaching both borders at the same fraction means the line passes through a cell
                // corner, so the walk moves diagonally.
                if (nextVoxelBoundaryX == nextVoxelBoundaryY)
                {
                    nextVoxelBoundaryX += tDeltaX;
                    nextVoxelBoundaryY += tDeltaY;
                    ix += stepX;
                    iy += stepY;
                }
                else if (nextVoxelBoundaryX < nextVoxelBoundaryY)
                {
                    nextVoxelBoundaryX += tDeltaX;
                    ix += stepX;
                }
                else
                {
                    nextVoxelBoundaryY += tDeltaY;
                    iy += stepY;
                }

                if (IsValid(ix, iy)) cells.Add(CellId(ix, iy));
                if (ix == IX && iy == IY) break;
            } while (ix <= coverage.NX && iy <= coverage.NY);

            return cells;
        }

        private bool IsValid(int x, int y)
        {
            // Valid cell indices run from 0 to NX-2 and from 0 to NY-2, because each cell needs
            // the node to its right and the node below it.
            return x >= 0 && y >= 0 && x < coverage.NX -1 && y < coverage.NY - 1;
        }

        private int CellId(double x, double y)
        {
            return (int)y * W + (int)x;
        }

        private GPoint GridCoords(GPoint pt)
        {
            // In the fractional grid position, the integer part is the cell and the fraction is
            // the offset inside it. GeoCoords applies the inverse mapping.
            var x =  (pt.x - coverage.origin.X) / coverage.Dx;
            var y = (pt.y - coverage.origin.Y) / coverage.Dy;
            return new GPoint(x, y);
        }

        private GPoint GeoCoords(GPoint pt)
        {
            var x = coverage.origin.X + pt.x * coverage.Dx;
            var y = coverage.origin.Y + pt.y * coverage.Dy;
            return new GPoint(x, y);
        }

        private GPoint GridCoords(Cell cell, Edge edge, double contourValue)
        {
            var x = (double)cell.x;
            var y = (double)cell.y;
            switch (edge)
            {
                //x, y is left, top of cell - we know that edges left and top are interpolated to include contour value
                case Edge.Left:
                    x = cell.x;
                    // Values is indexed [row, column]. The Left edge joins nodes (x,y) and
                    // (x,y+1): for example, depths 10 and 20 with contour 12 put the point at
                    // y+0.2.
                    y = cell.y + Interpolate(coverage.Values[cell.y, cell.x].depth, coverage.Values[cell.y + 1, cell.x].depth, contourValue);
                    break;
                case Edge.Right:
                    x = cell.x + 1;
                    y = cell.y + Interpolate(coverage.Values[cell.y, cell.x + 1].depth, coverage.Values[cell.y + 1, cell.x + 1].depth, contourValue);
                    break;
                case Edge.Top:
                    x = cell.x + Interpolate(coverage.Values[cell.y, cell.x].depth, coverage.Values[cell.y, cell.x + 1].depth, contourValue);
                    y = cell.y;
                    break;
                case Edge.Bottom:
                    x = cell.x + Interpolate(coverage.Values[cell.y + 1, cell.x].depth, coverage.Values[cell.y + 1, cell.x + 1].depth, contourValue);
                    y = cell.y + 1;
                    break;
                default:
                    throw new InvalidOperationException("Edges must be split before calling this");
            }

            return new GPoint(x, y);
        }

        private static double Interpolate(double v0, double v1, double x)
        {
            // Flat edge: returns the midpoint fraction of the edge.
            if (Math.Abs(v1 - v0) < 1e-12) return 0.5;
            // Returns the fraction of the edge from v0 at which x is reached. The result falls
            // outside 0..1 when x lies outside the two values.
            return (x - v0) / (v1 - v0);
        }
    }
}
