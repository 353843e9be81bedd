using System;
using Drasavo.IO.Spatial;

namespace Drasavo.Navigation
{
    /// <summary>
    /// Straight lines in the plane as y = m x + c. A vertical line has an infinite gradient, and
    /// its c is then the x it stands at.
    /// </summary>
    public static class EquationOfLine
    {
        public static double GetGradient(GPoint start, GPoint end)
        {
            double dx = end.x - start.x;
            if (dx == 0)
            {
                return double.PositiveInfinity;
            }
            return (end.y - start.y) / dx;
        }

        public static double GetC(GPoint point, double gradient)
        {
            if (double.IsInfinity(gradient))
            {
                return point.x;
            }
            return point.y - (gradient * point.x);
        }

        /// <summary>
        /// Where the two lines cross; parallel lines give a point of NaN coordinates.
        /// </summary>
        public static GPoint GetInterSection(double gradient1, double c1, double gradient2, double c2)
        {
            bool vertical1 = double.IsInfinity(gradient1);
            bool vertical2 = double.IsInfinity(gradient2);
            if (vertical1 && vertical2)
            {
                return new GPoint(double.NaN, double.NaN);
            }
            if (vertical1)
            {
                return new GPoint(c1, (gradient2 * c1) + c2);
            }
            if (vertical2)
            {
                return new GPoint(c2, (gradient1 * c2) + c1);
            }
            if (gradient1 == gradient2)
            {
                return new GPoint(double.NaN, double.NaN);
            }
            double x = (c2 - c1) / (gradient1 - gradient2);
            return new GPoint(x, (gradient1 * x) + c1);
        }
    }
}
