/*
 * Tests whether points lie on a straight line and uses that test to thin polylines. The
 * constructor stores the line through two points as ax + by + c = 0, with (a, b) scaled to unit
 * length, so |ax + by + c| is the perpendicular distance. A point counts as collinear when it is
 * within 1e-7 of that line, in the points' own units.
 */
using Drasavo.IO.Spatial;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Drasavo.Data.Query
{
    public class CollinearTester
    {
        private double a;
        private double b;
        private double c;

        public CollinearTester(GPoint p1, GPoint p2)
        {
            double x1 = p1.x;
            double y1 = p1.y;
            double x2 = p2.x;
            double y2 = p2.y;

            a = -(y2 - y1);
            b = x2 - x1;
            // Two identical points give a zero magnitude and NaN coefficients, so no point is ever
            // reported collinear with them. For example, (0,0) to (2,0) gives a = 0, b = 1, c = 0,
            // so (5,0) scores 0 and (5,1) scores 1.
            double mag = Math.Sqrt(a * a + b * b);
            a /= mag;
            b /= mag;
            c = -(a * x1 + b * y1);
        }

        public bool PointIsCollinear(GPoint pt)
        {
            double zeroRadiusDetection = 0.0000001;

            return Math.Abs(a * pt.x + b * pt.y + c) <= zeroRadiusDetection;
        }

        public bool PointIsCollinear(double x, double y)
        {
            double zeroRadiusDetection = 0.0000001;

            return Math.Abs(a * x + b * y + c) <= zeroRadiusDetection;
        }

        /// <summary>
        /// Runs ReducePoints, then checks where the closed ring wraps around. The last point is
        /// dropped if the first lies on the line through the last two, and then the first is
        /// dropped if the second lies on the line through the last and first.
        /// </summary>
        public static List<GPoint> ReduceClosedPoints(IEnumerable<GPoint> input)
        {
            if (input.Count() < 3)
                return input.ToList();

            List<GPoint> points = ReducePoints(input);

            CollinearTester t2 = new CollinearTester(points[points.Count - 2], points[points.Count - 1]);
            if (t2.PointIsCollinear(points[0]))
            {
                points.RemoveAt(points.Count - 1);
            }

            CollinearTester t1 = new CollinearTester(points[points.Count - 1], points[0]);
            if (t1.PointIsCollinear(points[1]))
            {
                points.RemoveAt(0);
            }

            return points;
        }

        // Gets rid of collinear points, saving points in the data file where no direction has
        // been changed. For instance, points in a straight line segment.
        public static List<GPoint> ReducePoints(IEnumerable<GPoint> input)
        {
            if (input.Count() < 3)
                return input.ToList();

            List<GPoint> results = new List<GPoint>();

            GPoint prev = new GPoint();
            GPoint curr = new GPoint();
            CollinearTester t = null;

            int i = 0;
            // prev anchors the current straight run and curr is its furthest point. The tester is
            // rebuilt from prev to each collinear point, and when a point breaks the run, curr is
            // kept and becomes the new anchor. For example, (0,0),(1,0),(2,0),(2,1) reduces to
            // (0,0),(2,0),(2,1). Because the test is against the whole line, a point that doubles
            // back along it is also dropped.
            foreach (GPoint point in input)
            {
                if (i == 0)
                {
                    prev = point;
                    ++i;
                    results.Add(prev);
                }
                else if (i == 1)
                {
                    curr = point;
                    t = new CollinearTester(prev, curr);
                    ++i;
                }
                else if (t.PointIsCollinear(point))
                {
                    curr = point;
                    t = new CollinearTester(prev, curr);
                    // dont add here (yet)
                }
                else
                {
                    prev = curr;
                    curr = point;
                    t = new CollinearTester(prev, curr);

                    results.Add(prev);
                }                
            }
           
            // The last point of the final run is always kept, so the result never loses the
            // input's end point.
            results.Add(curr);

            return results;
        }
    }
}
