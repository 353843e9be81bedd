/*
 * Represents a planar circle (x−h)² + (y−k)² = r² and finds where it meets a line, given as slope
 * and intercept or as two points through EquationOfLine, or another circle. Each intersection
 * method returns zero, one or two points.
 */
using System;
using System.Collections.Generic;
using Drasavo.IO.Spatial;
using Drasavo.Navigation;

namespace Drasavo.Data.Navigation
{
    public class EquationOfCircle
    {
        #region construcotors
        /// <summary>
        /// pt1 is the centre and the radius is its distance to pt2.
        /// </summary>
        public EquationOfCircle(GPoint pt1, GPoint pt2)
        {
            this.h = pt1.x;
            this.k = pt1.y;

            var x2 = pt2.x;
            var y2 = pt2.y;

            this.r = Math.Sqrt(
                ((x2 - h) * (x2 - h) + (y2 - k) * (y2 - k))
                );
        }

        public EquationOfCircle(GPoint pt1, double r)
        {
            this.h = pt1.x;
            this.k = pt1.y;
            this.r = r;
        }

        #endregion

        public double Radius
        {
            get { return this.r; }
        }

        /// <summary>
        /// Substituting y = mx + C gives A x² + B x + D = 0; a negative discriminant gives an empty
        /// list, zero gives the single tangent point, and a positive one gives two points.
        /// </summary>
        public List<GPoint> GetIntersectionWithLine(double m, double C)
        {
            List<GPoint> result = new List<GPoint>();
            double A = m * m + 1;
            double B = (-2 * this.h + 2 * m * C - 2 * m * this.k);
            double D = h * h + C * C - 2 * k * C + k * k - Radius * Radius;
            double disc = B * B - 4 * A * D;
            double x, x2;
            if (disc > 0)
            {
                x = (-B + Math.Sqrt(disc)) / (2 * A);
                x2 = (-B - Math.Sqrt(disc)) / (2 * A);
                var y = m * x + C;
                var y2 = m * x2 + C;

                result.Add(new GPoint(x, y));
                result.Add(new GPoint(x2, y2));
            }
            else if (disc == 0)
            {
                x = (-B) / (2 * A);
                var y = m * x + C;
                result.Add(new GPoint(x, y));
            }
            return result;
        }

        public List<GPoint> GetIntersectionWithLine(GPoint lineStart, GPoint lineEnd)
        {
            var m = EquationOfLine.GetGradient(lineStart, lineEnd);
            var C = EquationOfLine.GetC(lineStart, m);

            return GetIntersectionWithLine(m, C);

        }

        public double DistanceFrom(EquationOfCircle eq2)
        {
            double x0 = eq2.H;
            double y0 = eq2.K;

            double x1 = H;
            double y1 = K;

            return Math.Sqrt(((x0 - x1) * (x0 - x1)) + ((y0 - y1) * (y0 - y1)));
        }

        /// <summary>
        /// D is the distance between centres and A is a quarter of Heron's product, the area of the
        /// triangle formed by the two centres and an intersection point. The points are placed
        /// symmetrically about the chord's midpoint.
        /// </summary>
        public List<GPoint> GetIntersectionWithCircle(EquationOfCircle eq2)
        {
            double x0 = eq2.H;
            double y0 = eq2.K;

            double x1 = H;
            double y1 = K;

            double D = Math.Sqrt(((x0 - x1) * (x0 - x1)) + ((y0 - y1) * (y0 - y1)));

            List<GPoint> res = new List<GPoint>();

            var r0 = Radius;
            var r1 = eq2.Radius;

            var A = Math.Sqrt(((D + r0 + r1) * (D + r0 - r1) * (D - r0 + r1) * (-D + r0 + r1))) / 4.0;

            //intersection points
            if (A > 0)
            {
                // Tangent, separate or nested circles give A = 0 or NaN (the square root of a
                // negative), the test fails, and the list is empty.
                var tmpxA = (x1 + x0) / 2.0;
                var tmpxB = (x0 - x1) * (r0 * r0 - r1 * r1) / (2.0 * (D * D));

                double x = tmpxA + tmpxB;
                var xB = 2.0 * ((y1 - y0) / (D * D)) * A;
                double x1x = x + xB;
                double x0x = x - xB;

                var tmpyA = (y0 + y1) / 2.0;
                var tmpyB = (y0 - y1) * (r0 * r0 - r1 * r1) / (2.0 * (D * D));

                double y = tmpyA + tmpyB;
                var yB = 2.0 * (x1 - x0) / (D * D) * A;
                double y1y = y - yB;
                double y0y = y + yB;

                res.Add(new GPoint(x1x, y1y));
                res.Add(new GPoint(x0x, y0y));
            }
            return res;
        }

        #region Test functions
        public static void TestCircleCircle()
        {
            EquationOfCircle eq1 = new EquationOfCircle(new GPoint(1, 2), 3);
            EquationOfCircle eq2 = new EquationOfCircle(new GPoint(3, -1), 4);
            var res = eq1.GetIntersectionWithCircle(eq2);

        }

        /// <summary>
        /// Here A = 2, B = −9, D = 6.25 and the discriminant is 81 − 50 = 31, so two points come
        /// back.
        /// </summary>
        public static void TestCircleLine2()
        {
            double m = -1;
            double C = -0.5;
            EquationOfCircle eqOfCircle = new EquationOfCircle(new GPoint(2, -3), 2);
            eqOfCircle.GetIntersectionWithLine(m, C);
        }
        #endregion

        #region Public properties
        public double H
        {
            get { return this.h; }
        }

        public double K
        {
            get { return this.k; }
        }
        #endregion

        #region Private variables

        private double r;

        private double h;

        private double k;

        #endregion


    }

}
