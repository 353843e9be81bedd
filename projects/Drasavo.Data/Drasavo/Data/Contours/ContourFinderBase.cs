using System;
using System.Collections.Generic;

namespace Drasavo.Data.Contours
{
    /// <summary>
    /// Marching squares over a grid: AnalyseGrid finds, cell by cell, the edges the contour value
    /// crosses (reporting each cell to SegmentFound); CompleteGeneration joins the segments of
    /// neighbouring cells into contour lines. A cell with a corner holding the fill value has no
    /// data and is skipped. Derived classes say how a cell's corner values are read.
    /// </summary>
    public abstract class ContourFinderBase<T>
    {
        protected readonly T[,] data;
        protected readonly int x0;
        protected readonly int y0;
        protected readonly int x1;
        protected readonly int y1;
        protected readonly float contourValue;
        protected readonly float fillValue;

        // --- segments found: each joins two edge crossings, keyed by the grid edge they lie on
        private readonly List<(EdgeKey from, EdgeKey to)> segments = new List<(EdgeKey, EdgeKey)>();
        private readonly Dictionary<EdgeKey, Crossing> crossings = new Dictionary<EdgeKey, Crossing>();

        protected ContourFinderBase(T[,] data, int x0, int y0, int x1, int y1, float contourValue, float fillValue)
        {
            this.data = data;
            this.x0 = x0;
            this.y0 = y0;
            this.x1 = x1;
            this.y1 = y1;
            this.contourValue = contourValue;
            this.fillValue = fillValue;
        }

        public int SampleRate { get; set; } = 1;

        /// <summary>
        /// Called for every cell the contour passes through, with the edges it crosses.
        /// </summary>
        public Action<Cell, Edge> SegmentFound { get; set; }

        protected abstract (float topLeft, float topRight, float bottomRight, float bottomLeft) GetCornerValues(Cell cell);

        public void AnalyseGrid()
        {
            segments.Clear();
            crossings.Clear();
            for (int y = y0; y + SampleRate <= y1; y += SampleRate)
            {
                for (int x = x0; x + SampleRate <= x1; x += SampleRate)
                {
                    AnalyseCell(new Cell(x, y));
                }
            }
        }

        /// <summary>
        /// Joins the segments into contour lines: open lines first (from a grid or no-data border),
        /// then closed rings.
        /// </summary>
        public List<Contour> CompleteGeneration()
        {
            Dictionary<EdgeKey, List<int>> byEdge = new Dictionary<EdgeKey, List<int>>();
            for (int i = 0; i < segments.Count; i++)
            {
                Link(byEdge, segments[i].from, i);
                Link(byEdge, segments[i].to, i);
            }
            bool[] used = new bool[segments.Count];
            List<Contour> contours = new List<Contour>();
            foreach (var pass in new[] { true, false })
            {
                for (int i = 0; i < segments.Count; i++)
                {
                    if (used[i])
                    {
                        continue;
                    }
                    EdgeKey start = segments[i].from;
                    if (pass)
                    {
                        if (byEdge[segments[i].from].Count == 1) start = segments[i].from;
                        else if (byEdge[segments[i].to].Count == 1) start = segments[i].to;
                        else continue;
                    }
                    contours.Add(Walk(start, i, byEdge, used));
                }
            }
            return contours;
        }

        // --- helpers
        private void AnalyseCell(Cell cell)
        {
            var (topLeft, topRight, bottomRight, bottomLeft) = GetCornerValues(cell);
            if (topLeft == fillValue || topRight == fillValue || bottomRight == fillValue || bottomLeft == fillValue)
            {
                return;
            }
            List<EdgeKey> crossed = new List<EdgeKey>();
            Edge edges = Edge.None;
            // Bottom, right, top, left: going round the cell, so a saddle pairs neighbours.
            AddCrossing(cell, Edge.Bottom, bottomLeft, bottomRight, crossed, ref edges);
            AddCrossing(cell, Edge.Right, bottomRight, topRight, crossed, ref edges);
            AddCrossing(cell, Edge.Top, topLeft, topRight, crossed, ref edges);
            AddCrossing(cell, Edge.Left, bottomLeft, topLeft, crossed, ref edges);
            if (crossed.Count < 2)
            {
                return;
            }
            SegmentFound?.Invoke(cell, edges);
            segments.Add((crossed[0], crossed[1]));
            if (crossed.Count == 4)
            {
                segments.Add((crossed[2], crossed[3]));
            }
        }

        private void AddCrossing(Cell cell, Edge edge, float start, float end, List<EdgeKey> crossed, ref Edge edges)
        {
            if ((start < contourValue) == (end < contourValue))
            {
                return;
            }
            EdgeKey key = EdgeKey.Of(cell, edge, SampleRate);
            if (!crossings.ContainsKey(key))
            {
                crossings[key] = new Crossing(cell, edge, (contourValue - start) / (end - start));
            }
            crossed.Add(key);
            edges |= edge;
        }

        private static void Link(Dictionary<EdgeKey, List<int>> byEdge, EdgeKey key, int segment)
        {
            List<int> list;
            if (!byEdge.TryGetValue(key, out list))
            {
                byEdge[key] = list = new List<int>();
            }
            list.Add(segment);
        }

        private Contour Walk(EdgeKey start, int segment, Dictionary<EdgeKey, List<int>> byEdge, bool[] used)
        {
            Contour contour = new Contour();
            contour.Crossings.Add(crossings[start]);
            EdgeKey at = start;
            while (segment >= 0)
            {
                used[segment] = true;
                at = segments[segment].from.Equals(at) ? segments[segment].to : segments[segment].from;
                contour.Crossings.Add(crossings[at]);
                segment = byEdge[at].FindIndex(s => !used[s]) is int i && i >= 0 ? byEdge[at][i] : -1;
            }
            return contour;
        }

        /// <summary>
        /// A grid edge by its lower-left corner and direction, so the bottom edge of one cell and
        /// the top edge of the cell below are the same key.
        /// </summary>
        private readonly struct EdgeKey
        {
            private readonly int x;
            private readonly int y;
            private readonly bool horizontal;

            private EdgeKey(int x, int y, bool horizontal)
            {
                this.x = x;
                this.y = y;
                this.horizontal = horizontal;
            }

            public static EdgeKey Of(Cell cell, Edge edge, int step)
            {
                switch (edge)
                {
                    case Edge.Top: return new EdgeKey(cell.x, cell.y + step, true);
                    case Edge.Right: return new EdgeKey(cell.x + step, cell.y, false);
                    case Edge.Left: return new EdgeKey(cell.x, cell.y, false);
                    default: return new EdgeKey(cell.x, cell.y, true);
                }
            }
        }
    }
}
