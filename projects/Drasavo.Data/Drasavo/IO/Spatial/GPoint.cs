using System;
using System.Collections.Generic;
using System.Globalization;

namespace Drasavo.IO.Spatial
{
    /// <summary>
    /// A plain geographic (or projected) point: x is longitude, y is latitude. Kept blittable as two
    /// doubles, since the native spatial library reads arrays of it directly.
    /// </summary>
    public struct GPoint : IEquatable<GPoint>
    {
        public double x;
        public double y;

        /// <summary>
        /// Coordinate order of the line strings read by CreatePointsFromLineString: true for
        /// "lat long" pairs (the default), false for "long lat".
        /// </summary>
        public static bool LinestringFormatLatLong = true;

        public GPoint(double x, double y)
        {
            this.x = x;
            this.y = y;
        }

        // --- Copies

        public GPoint Clone()
        {
            return new GPoint(x, y);
        }

        public GPoint Clone(double dx, double dy)
        {
            return new GPoint(x + dx, y + dy);
        }

        /// <summary>
        /// The point moved by dx, dy (CM93 coordinates are stored as offsets from the previous
        /// point).
        /// </summary>
        public GPoint OffsetBy(double dx, double dy)
        {
            return new GPoint(x + dx, y + dy);
        }

        /// <summary>
        /// True when both coordinates lie within tolerance of the other point's.
        /// </summary>
        public bool IsCoincident(GPoint other, double tolerance)
        {
            return Math.Abs(x - other.x) <= tolerance && Math.Abs(y - other.y) <= tolerance;
        }

        // --- Line strings

        /// <summary>
        /// Reads a whitespace separated list of coordinate pairs (GML posList style) into points,
        /// in the order given by LinestringFormatLatLong. An empty string yields an empty list.
        /// </summary>
        public static List<GPoint> CreatePointsFromLineString(string lineString)
        {
            List<GPoint> result = new List<GPoint>();
            if (string.IsNullOrWhiteSpace(lineString))
            {
                return result;
            }
            string[] parts = lineString.Split(new[] { ' ', '\t', '\r', '\n', ',' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i + 1 < parts.Length; i += 2)
            {
                double a = double.Parse(parts[i], CultureInfo.InvariantCulture);
                double b = double.Parse(parts[i + 1], CultureInfo.InvariantCulture);
                result.Add(LinestringFormatLatLong ? new GPoint(b, a) : new GPoint(a, b));
            }
            return result;
        }

        // --- Equality

        public bool Equals(GPoint other)
        {
            return x == other.x && y == other.y;
        }

        public override bool Equals(object obj)
        {
            return obj is GPoint other && Equals(other);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(x, y);
        }

        public static bool operator ==(GPoint a, GPoint b) { return a.Equals(b); }
        public static bool operator !=(GPoint a, GPoint b) { return !a.Equals(b); }
        public static GPoint operator +(GPoint a, GPoint b) { return new GPoint(a.x + b.x, a.y + b.y); }
        public static GPoint operator -(GPoint a, GPoint b) { return new GPoint(a.x - b.x, a.y - b.y); }
        public static GPoint operator *(GPoint a, double f) { return new GPoint(a.x * f, a.y * f); }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0}, {1}", x, y);
        }
    }
}
