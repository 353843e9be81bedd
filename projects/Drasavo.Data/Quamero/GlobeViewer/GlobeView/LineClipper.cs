/*
 * Splits a polyline into the pieces that lie inside an axis-aligned rectangle whose top has the
 * larger Y. GetPointOrientation gives each point an outcode, and ClipLine walks consecutive pairs.
 * When the line leaves the rectangle, the edge crossing ends the current piece; when it re-enters,
 * the crossing starts a new one. BestIntersection picks the edge to cut from the outside point's
 * outcode, and the two Intersect methods interpolate along the segment to that edge.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Numerics;

namespace Quamero.GlobeViewer.GlobeView
{
    public class LineClipper
    {
        [Flags]
        private enum Orientation
        {
            /// <summary>
            /// Bit flags: one vertical-edge bit and one horizontal-edge bit can combine, and the
            /// four corner values are the only combined ones.
            /// </summary>
            Inside = 0,
            Top = 1,
            Right = 2,
            Bottom = 4,
            Left = 8,
            TopRight = Top | Right,
            BottomRight = Bottom | Right,
            BottomLeft = Bottom | Left,
            TopLeft = Top | Left,
        }

        private float top;
        private float bottom;
        private float left;
        private float right;

        public LineClipper(float left, float top, float right, float bottom)
        {
            this.top = top;
            this.left = left;
            this.bottom = bottom;
            this.right = right;
        }

        public HashSet<HashSet<Vector2>> ClipLine(Vector2[] points)
        {
            var clippedLines = new HashSet<HashSet<Vector2>>();

            if (points.Length < 1)
                return clippedLines;

            var cLine = new HashSet<Vector2>();

            var lastPoint = points[0];
            var lastOrientation = GetPointOrientation(lastPoint);

            // A first point outside starts nothing; the piece begins at the first entry crossing.
            if (lastOrientation == Orientation.Inside)
                cLine.Add(lastPoint);

            for (int i = 1; i < points.Length; i++)
            {
                Vector2 p = points[i];
                Orientation orientation = GetPointOrientation(p);

                // add the intersection to the current clipped line
                if (orientation != Orientation.Inside)
                {
                    // Leaving: the exit crossing closes the current piece and a fresh one begins.
                    // A segment with both ends outside adds nothing, even where it passes through
                    // the rectangle.
                    if (lastOrientation == Orientation.Inside)
                    {
                        var intersect = BestIntersection(lastPoint, p, orientation);
                        cLine.Add(intersect);
                        clippedLines.Add(cLine);
                        cLine = new HashSet<Vector2>();
                    }
                }
                else
                {
                    if (lastOrientation != Orientation.Inside)
                    {
                        // Entering: the arguments are reversed so that start is again the inside
                        // point and the outcode belongs to the outside one, as in the exit case.
                        var cutBit = BestIntersection(p, lastPoint, lastOrientation);
                        cLine.Add(cutBit);
                    }
                    cLine.Add(p);
                }

                lastOrientation = orientation;
                lastPoint = p;
            }

            // A trailing piece is kept only if it is non-empty, that is, when the line ends
            // inside.
            if (cLine.Count > 0)
                clippedLines.Add(cLine);

            return clippedLines;
        }

        private Orientation GetPointOrientation(Vector2 pt)
        {
            var orientation = Orientation.Inside;

            // Points lying exactly on an edge count as inside. For example, with left 0, right 10,
            // bottom 0 and top 10, the point (12, 15) gets Right | Top.
            if (pt.X < left)
                orientation = Orientation.Left;
            else if (pt.X > right)
                orientation = Orientation.Right;

            if (pt.Y > top)
                orientation |= Orientation.Top;
            else if (pt.Y < bottom)
                orientation |= Orientation.Bottom;

            return orientation;
        }

        private Vector2 BestIntersection(Vector2 start, Vector2 end, Orientation outsideOrientation)
        {
            // For a corner outcode the horizontal edge is tried first. With start (5, 5) and end
            // (15, 20) in that box, the top edge is crossed at x 8.33, which is within right, so
            // that crossing is returned. Had it lain beyond right, the right edge would be cut
            // instead.
            switch (outsideOrientation)
            {
                case Orientation.Bottom:
                    return IntersectHorizontal(start, end, bottom);
                case Orientation.Top:
                    return IntersectHorizontal(start, end, top);
                case Orientation.Right:
                    return IntersectVertical(start, end, right);
                case Orientation.Left:
                    return IntersectVertical(start, end, left);
                case Orientation.TopLeft:
                    var hor = IntersectHorizontal(start, end, top);
                    if (hor.X >= left)
                        return hor;
                    return IntersectVertical(start, end, left);
                case Orientation.TopRight:
                    var hor2 = IntersectHorizontal(start, end, top);
                    if (hor2.X <= right)
                        return hor2;
                    return IntersectVertical(start, end, right);
                case Orientation.BottomLeft:
                    var hor3 = IntersectHorizontal(start, end, bottom);
                    if (hor3.X >= left)
                        return hor3;
                    return IntersectVertical(start, end, left);
                case Orientation.BottomRight:
                    var hor4 = IntersectHorizontal(start, end, bottom);
                    if (hor4.X <= right)
                        return hor4;
                    return IntersectVertical(start, end, right);

            }

            // Reached only for Inside, which ClipLine never passes.
            return end;
        }

        public Vector2 IntersectVertical(Vector2 start, Vector2 end, float vertical)
        {
            float startDist = vertical - start.X;
            float endDist = vertical - end.X;

            // Interpolates from whichever end is nearer the edge. When called from ClipLine, the
            // two points lie on opposite sides of the edge, so the X difference is never zero.
            if (Math.Abs(endDist) > Math.Abs(startDist))
            {
                // perform from end
                var cf = endDist / (start.X - end.X);
                return new Vector2(vertical, end.Y + (cf * (start.Y - end.Y)));
            }

            // otherwise perform from start
            var cu = startDist / (end.X - start.X);
            return new Vector2(vertical, start.Y + (cu * (end.Y - start.Y)));
        }

        public Vector2 IntersectHorizontal(Vector2 start, Vector2 end, float horizontal)
        {
            float startDist = horizontal - start.Y;
            float endDist = horizontal - end.Y;

            // Take start (5, 5), end (15, 20) and horizontal 10. endDist -10 is larger in size
            // than startDist 5, so cf = -10 / (5 - 20) = 0.667 and x = 15 + 0.667 * (5 - 15) =
            // 8.33.
            if (Math.Abs(endDist) > Math.Abs(startDist))
            {
                // perform from end
                var cf = endDist / (start.Y - end.Y);
                return new Vector2(end.X + (cf * (start.X - end.X)), horizontal);
            }

            // otherwise perform from start
            var cu = startDist / (end.Y - start.Y);
            return new Vector2(start.X + (cu * (end.X - start.X)), horizontal);
        }
    }
}
