using System;
using System.Collections.Generic;
using Drasavo.IO.Spatial;

namespace Drasavo.Navigation
{
    /// <summary>
    /// Straight line y = m x + c in plane coordinates: gradient, constant and intersections.
    /// A vertical line has an infinite gradient.
    /// </summary>
    public static class EquationOfLine
    {
        // --- line terms

        public static double GetGradient(GPoint p1, GPoint p2)
        {
            double dx = p2.x - p1.x;
            if (dx == 0)
                return double.PositiveInfinity;
            return (p2.y - p1.y) / dx;
        }

        public static double GetPerpendicularGradient(GPoint p1, GPoint p2)
        {
            return -1.0 / GetGradient(p1, p2);
        }

        /// <summary>
        /// For a vertical line (infinite gradient) c is the x the line stands at.
        /// </summary>
        public static double GetC(GPoint p, double gradient)
        {
            if (double.IsInfinity(gradient))
                return p.x;
            return p.y - gradient * p.x;
        }

        public static double DistanceBetween(GPoint p1, GPoint p2)
        {
            var dx = p2.x - p1.x;
            var dy = p2.y - p1.y;
            return Math.Sqrt(dx * dx + dy * dy);
        }

        // --- intersections

        /// <summary>
        /// Point where y = m1 x + c1 meets y = m2 x + c2; parallel lines give a point of NaN
        /// coordinates.
        /// </summary>
        public static GPoint GetInterSection(double m1, double c1, double m2, double c2)
        {
            bool vertical1 = double.IsInfinity(m1);
            bool vertical2 = double.IsInfinity(m2);
            if (vertical1 && vertical2)
                return new GPoint(double.NaN, double.NaN);
            if (vertical1)
                return new GPoint(c1, m2 * c1 + c2);
            if (vertical2)
                return new GPoint(c2, m1 * c2 + c1);
            if (m1 == m2)
                return new GPoint(double.NaN, double.NaN);

            var x = (c2 - c1) / (m1 - m2);
            return new GPoint(x, m1 * x + c1);
        }

        /// <summary>
        /// As GetInterSection, as a list that is empty for parallel lines.
        /// </summary>
        public static List<GPoint> GetInterSections(double m1, double c1, double m2, double c2)
        {
            var result = new List<GPoint>();
            var point = GetInterSection(m1, c1, m2, c2);
            if (!double.IsNaN(point.x))
                result.Add(point);
            return result;
        }

        /// <summary>
        /// Point on the line through planPoint with gradient m at the given y.
        /// </summary>
        public static GPoint IntersectionX(GPoint planPoint, double y, double m)
        {
            return new GPoint(planPoint.x + (y - planPoint.y) / m, y);
        }

        /// <summary>
        /// Point on the line through planPoint with gradient m at the given x.
        /// </summary>
        public static GPoint IntersectionY(GPoint planPoint, double x, double m)
        {
            return new GPoint(x, planPoint.y + (x - planPoint.x) * m);
        }

        /// <summary>
        /// Intersection of the segments a1-a2 and b1-b2; false when they do not cross or are parallel.
        /// </summary>
        public static bool TryIntersect(GPoint a1, GPoint a2, GPoint b1, GPoint b2, out GPoint intersection)
        {
            intersection = new GPoint();
            var rx = a2.x - a1.x;
            var ry = a2.y - a1.y;
            var sx = b2.x - b1.x;
            var sy = b2.y - b1.y;
            var denominator = rx * sy - ry * sx;
            if (denominator == 0)
                return false;

            var t = ((b1.x - a1.x) * sy - (b1.y - a1.y) * sx) / denominator;
            var u = ((b1.x - a1.x) * ry - (b1.y - a1.y) * rx) / denominator;
            if (t < 0 || t > 1 || u < 0 || u > 1)
                return false;

            intersection = new GPoint(a1.x + t * rx, a1.y + t * ry);
            return true;
        }
    }
}
