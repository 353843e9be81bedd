using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Drasavo.IO.DBF;
using Drasavo.IO.Spatial;

namespace Drasavo.IO.SHP
{
    /// <summary>
    /// One shapefile record: its points (x longitude, y latitude), the start index of each part
    /// (ring or line) in Points, optional third values in Points3, its bounds and its dBase row.
    /// </summary>
    public partial class Shape
    {
        private GPoint[] points = new GPoint[0];
        private int[] parts = new int[] { 0 };

        public ShapeType Type { get; set; }

        public GPoint[] Points
        {
            get { return points; }
            set { points = value ?? new GPoint[0]; }
        }

        public GPoint3[] Points3 { get; set; } = new GPoint3[0];

        /// <summary>
        /// Zero until CalcExtents (or the record read) sets it.
        /// </summary>
        public GBounds Bounds { get; set; }

        public DBaseRecord DbaseRecord { get; set; }

        public object Tag { get; set; }

        public string Filter { get; set; }

        public double MinX { get { return Bounds.left; } }
        public double MinY { get { return Bounds.bottom; } }
        public double MaxX { get { return Bounds.right; } }
        public double MaxY { get { return Bounds.top; } }

        // --- Construction

        public Shape(ShapeType type)
        {
            Type = type;
        }

        /// <summary>
        /// A single part of RecordCount points, all to be filled in by the caller.
        /// </summary>
        public Shape(ShapeType type, int RecordCount)
        {
            Type = type;
            points = new GPoint[RecordCount];
        }

        public Shape(ShapeType type, GPoint[] points)
        {
            Type = type;
            Points = points;
            CalcExtents();
        }

        /// <summary>
        /// One part per array, in order.
        /// </summary>
        public Shape(ShapeType type, GPoint[][] partPoints)
        {
            Type = type;
            List<GPoint> all = new List<GPoint>();
            List<int> starts = new List<int>();
            foreach (GPoint[] part in partPoints)
            {
                starts.Add(all.Count);
                all.AddRange(part);
            }
            points = all.ToArray();
            parts = starts.Count > 0 ? starts.ToArray() : new int[] { 0 };
            CalcExtents();
        }

        /// <summary>
        /// Points with the start index of each part, as a shapefile record holds them.
        /// </summary>
        public Shape(ShapeType type, IEnumerable<GPoint> points, IEnumerable<int> partStarts)
        {
            Type = type;
            Points = points.ToArray();
            SetParts(partStarts.ToArray());
            CalcExtents();
        }

        // --- Parts

        public int NumParts
        {
            get { return parts.Length; }
        }

        public void SetParts(int[] partStarts)
        {
            parts = partStarts == null || partStarts.Length == 0 ? new int[] { 0 } : partStarts;
        }

        /// <summary>
        /// The points of part i: from its start to the next part's start (or the end).
        /// </summary>
        public GPoint[] Part(int i)
        {
            int start = Math.Min(Math.Max(parts[i], 0), points.Length);
            int end = i + 1 < parts.Length ? Math.Min(Math.Max(parts[i + 1], start), points.Length) : points.Length;
            GPoint[] result = new GPoint[end - start];
            Array.Copy(points, start, result, 0, result.Length);
            return result;
        }

        public IEnumerable<GPoint> PartPoints(int i)
        {
            return Part(i);
        }

        public GPoint[][] Parts
        {
            get
            {
                GPoint[][] result = new GPoint[parts.Length][];
                for (int i = 0; i < parts.Length; i++)
                {
                    result[i] = Part(i);
                }
                return result;
            }
        }

        /// <summary>
        /// Every part, the first being the outer ring of a polygon and the others its holes.
        /// </summary>
        public GPoint[][] AllParts()
        {
            return Parts;
        }

        // --- Extents and size

        /// <summary>
        /// Sets Bounds from Points, or from Points3 when there are no 2D points.
        /// </summary>
        public void CalcExtents()
        {
            if (points.Length > 0)
            {
                Bounds = GBounds.Calcbounds(points);
            }
            else if (Points3 != null && Points3.Length > 0)
            {
                Bounds = GBounds.Calcbounds(Points3.Select(p => new GPoint(p.x, p.y)));
            }
        }

        private bool HasZ
        {
            get { return Type == ShapeType.PointZ || Type == ShapeType.PolyLineZ || Type == ShapeType.PolygonZ || Type == ShapeType.MultipointZ; }
        }

        private bool HasM
        {
            get { return HasZ || Type == ShapeType.PointM || Type == ShapeType.PolyLineM || Type == ShapeType.PolygonM || Type == ShapeType.MultipointM; }
        }

        private int PointCount
        {
            get { return Math.Max(points.Length, Points3 == null ? 0 : Points3.Length); }
        }

        /// <summary>
        /// Size in bytes of the record content as written to a .shp file (without the 8-byte
        /// record header).
        /// </summary>
        public int CalculateRecordSize()
        {
            int n = PointCount;
            int size;
            switch (Type)
            {
                case ShapeType.NullShape:
                    return 4;
                case ShapeType.Point:
                case ShapeType.PointM:
                case ShapeType.PointZ:
                    size = 4 + 16;
                    if (HasZ) size += 8;
                    if (HasM) size += 8;
                    return size;
                case ShapeType.MultiPoint:
                case ShapeType.MultipointM:
                case ShapeType.MultipointZ:
                    size = 4 + 32 + 4 + 16 * n;
                    break;
                default:
                    size = 4 + 32 + 4 + 4 + 4 * parts.Length + 16 * n;
                    break;
            }
            if (HasZ) size += 16 + 8 * n;
            if (HasM) size += 16 + 8 * n;
            return size;
        }

        // --- Editing

        /// <summary>
        /// Drops points that repeat the one before them within a part; the part starts follow.
        /// </summary>
        public void Reduce()
        {
            List<GPoint> kept = new List<GPoint>(points.Length);
            List<int> starts = new List<int>(parts.Length);
            for (int p = 0; p < parts.Length; p++)
            {
                starts.Add(kept.Count);
                GPoint[] part = Part(p);
                for (int i = 0; i < part.Length; i++)
                {
                    if (i == 0 || !part[i].Equals(part[i - 1]))
                    {
                        kept.Add(part[i]);
                    }
                }
            }
            points = kept.ToArray();
            parts = starts.ToArray();
        }

        /// <summary>
        /// The points as a line string in the order GPoint.LinestringFormatLatLong gives, so that
        /// GPoint.CreatePointsFromLineString reads them back.
        /// </summary>
        public string GetLineString()
        {
            StringBuilder sb = new StringBuilder();
            foreach (GPoint p in points)
            {
                if (sb.Length > 0) sb.Append(' ');
                if (GPoint.LinestringFormatLatLong)
                    sb.AppendFormat(CultureInfo.InvariantCulture, "{0} {1}", p.y, p.x);
                else
                    sb.AppendFormat(CultureInfo.InvariantCulture, "{0} {1}", p.x, p.y);
            }
            return sb.ToString();
        }
    }
}
