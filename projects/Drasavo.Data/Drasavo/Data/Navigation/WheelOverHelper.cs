using Drasavo.IO.Spatial;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;

namespace Drasavo.Data.Navigation
{
    /// <summary>
    /// Helper class that constructs a Wheel Over arc
    /// </summary>
    /// <remarks>
    /// <para>See Chapter 3 section 7 in the ECDIS Specific Product Specification document for details on
    /// how the Wheel Over Arc is constructed.</para>
    /// </remarks>
    public class WheelOverHelper
    {
        /// <summary>
        /// Never null after construction, so the methods below call it without checks.
        /// </summary>
        IProjection projection;


        /// <summary>
        /// Initializes a new instance of the WheelOverHelper class
        /// </summary>
        /// <param name="projection">Projection to use, or null if you want no projection.</param>
        public WheelOverHelper(IProjection projection = null)
        {
            // A null argument is replaced by NullProjection so every later Project call has a
            // target.
            if (projection != null)
                this.projection = projection;
            else
                this.projection = new NullProjection();
        }


        /// <summary>
        /// Calculates the wheel over points <paramref name="t1"/>, <paramref name="t2"/> and <paramref name="centre"/>
        /// </summary>
        /// <param name="pt">Route point</param>
        /// <param name="t1">First wheel over point</param>
        /// <param name="t2">Second wheel over point</param>
        /// <param name="centre">Centre of wheel over arc</param>
        /// <returns>Status of the calculation</returns>
        public WheelOverResult CalculateWheelOverPoints(RoutePoint pt, out GPoint t1, out GPoint t2, out GPoint centre)
        {
            // Later checks overwrite earlier ones, so a missing previous leg wins over a missing
            // next leg, which wins over a near-zero radius.
            var result = WheelOverResult.Valid;

            if (pt.Radius < 1e-5)
                result = WheelOverResult.NotDefined;

            if (pt.NextRoutePoint == null)
                result = WheelOverResult.NoNextLeg;

            if (pt.PreviousRoutePoint == null)
                result = WheelOverResult.NoPreviousLeg;

            // On any early failure all three outputs are the projected route point, so callers
            // still receive defined values.
            if (result != WheelOverResult.Valid)
            {
                t1 = projection.Project(pt.Point);
                t2 = t1;
                centre = t1;
                return result;
            }

            // Project something 45 degrees to starboard of the given WPT
            var relBearing = 45.0;

            // Offsetting by the radius and measuring the projected gap turns the radius into
            // projection units; that gap is diff below.
            var pos1 = new GeogPosition(pt);
            pos1.GCOffsetBy(relBearing, pt.Radius);

            // Distance
            var xm = projection.Project(pt.Point);
            var x1 = projection.Project(pos1.Point);

            var diff = x1.DistanceTo(xm);

            // Create unit vector of the bearing from previous WPT to this one
            var prevPt = pt.PreviousRoutePoint;

            GPoint p0;

            // A great-circle leg curves, so the incoming heading is taken from the split points
            // rather than from the previous waypoint.
            if (prevPt.CalculationType == CalculationType.GreatCircle)
            {
                var gcPoints = prevPt.GCSplitWayPointsTo(pt, 10).ToList();
                p0 = gcPoints[gcPoints.Count() - 2].Point;
            }
            else
            {
                p0 = prevPt.Point;
            }

            p0 = projection.Project(p0);

            var splitter = new LineSplitter(projection.WesternLimit, projection.EasternLimit);

            // When the leg crosses the date line, start from the piece on this waypoint's side so
            // the vector does not span the whole chart.
            var linePoints = splitter.SplitAcrossDateLine(p0, xm);

            if (linePoints.Count > 1)
                p0 = linePoints[1][0]; // second half of first line

            // A zero-length leg makes l1 zero and the components NaN, which later surfaces as
            // ArcTooLarge.
            var v1 = new GPoint(xm.x - p0.x, xm.y - p0.y);
            var l1 = Math.Sqrt(v1.x * v1.x + v1.y * v1.y);
            v1.x /= l1;
            v1.y /= l1;

            // Create unit vector of the bearing from tis WPT to the next one
            var nextPt = pt.NextRoutePoint;

            GPoint p1;

            if (pt.CalculationType == CalculationType.GreatCircle)
            {
                // Index 1 is the first split point after this waypoint and gives the outgoing
                // heading.
                p1 = (new GeogPosition(pt.GCSplitWayPointsTo(nextPt, 10).ElementAt(1))).Point;
            }
            else
            {
                p1 = nextPt.Point;
            }

            p1 = projection.Project(p1);

            linePoints = splitter.SplitAcrossDateLine(xm, p1);

            if (linePoints.Count > 1)
                p1 = linePoints[0][1]; // first half of second line

            var v2 = new GPoint(p1.x - xm.x, p1.y - xm.y);
            var l2 = Math.Sqrt(v2.x * v2.x + v2.y * v2.y);
            v2.x /= l2;
            v2.y /= l2;

            // Calculate cosine and sine of the turn angle
            var cos = v1.x * v2.x + v1.y * v2.y;
            // The sign of this cross product alone decides the turn side; cos and sin are of the
            // turn angle from v1 to v2.
            var sin = v1.x * v2.y - v1.y * v2.x;

            // Tangent angle
            var a = 0.0;

            bool turnToStbd = true;

            // Every branch gives a = (π − θ)/2 with θ = acos(cos), half the angle between the
            // legs; only turnToStbd differs. A 90° turn gives a = 45°.
            if (cos >= 0)
            {
                if (sin >= 0)
                {
                    var acosine = Math.PI + Math.Acos(cos);
                    a = 0.5 * ((2 * Math.PI) - acosine);
                }
                else
                {
                    var acosine = Math.PI - Math.Acos(cos);
                    a = 0.5 * acosine;

                    turnToStbd = false;
                }
            }
            else
            {
                if (sin >= 0)
                {
                    var asine = Math.Asin(sin);
                    a = 0.5 * asine;
                }
                else
                {
                    var asine = -Math.Asin(sin);
                    a = 0.5 * asine;

                    turnToStbd = false;
                }
            }

            // This is diff·cot(a), the distance from the waypoint back to t1 and on to t2. A 90°
            // turn gives x = diff, a 60° turn about 0.577·diff, and a full reversal gives
            // infinity.
            var x = diff * Math.Sin(0.5 * Math.PI - a) / Math.Sin(a);

            // Both tangent points must fall within their legs: the incoming leg measured from the
            // previous waypoint, the outgoing one to the next waypoint (p0 and p1 of a great-circle
            // leg are only split points).
            var leg1 = splitter.SplitAcrossDateLine(projection.Project(prevPt.Point), xm).Last()[0].DistanceTo(xm);
            var leg2 = xm.DistanceTo(splitter.SplitAcrossDateLine(xm, projection.Project(nextPt.Point))[0][1]);
            if (x > leg1 || x > leg2)
            {
                t1 = xm;
                t2 = xm;
                centre = xm;
                return WheelOverResult.ArcTooLarge;
            }

            t1 = new GPoint(xm.x - x * v1.x, xm.y - x * v1.y);
            t2 = new GPoint(xm.x + x * v2.x, xm.y + x * v2.y);

            // The perpendicular points to the side the track turns towards, so the centre lies
            // inside the turn at distance diff from t1.
            GPoint perp;
            if(turnToStbd)
                perp = new GPoint(-v1.y, v1.x);
            else
                perp = new GPoint(v1.y, -v1.x);

            centre = new GPoint(t1.x + diff * perp.x, t1.y + diff * perp.y);

            // NaN here comes from a zero-length leg.
            if (double.IsNaN(t1.x) || double.IsNaN(t1.y) ||
                double.IsNaN(t2.x) || double.IsNaN(t2.y))
                result = WheelOverResult.ArcTooLarge;

            return result;
        }


        /// <summary>
        /// Calculates the wheel over arc
        /// </summary>
        /// <param name="pt">Route point</param>
        /// <param name="points">List of points (will be populated by this method)</param>
        /// <param name="nSegments">Number of line segments for the arc</param>
        /// <returns>Status of the calculation</returns>
        public WheelOverResult CalculateWheelOverArc(RoutePoint pt, List<GPoint> points, int nSegments = 10)
        {
            GPoint t1, t2, c;
            var res = CalculateWheelOverPoints(pt, out t1, out t2, out c);

            if (res == WheelOverResult.Valid)
            {
                // Variables r1 and r2 are required to determine the direction of the arc
                var aThresh = 0.5 * Math.PI;
                // Atan2 returns angles in [−π, π]. Quadrant 1 is [0, π/2), 2 is [π/2, π], 3 is
                // below −π/2 and 4 is [−π/2, 0).
                var r1 = Math.Atan2(t1.y - c.y, t1.x - c.x);
                var r2 = Math.Atan2(t2.y - c.y, t2.x - c.x);

                int quadR1 = 2;

                if (r1 < -aThresh)
                    quadR1 = 3;
                else if (r1 < 0)
                    quadR1 = 4;
                else if (r1 < aThresh)
                    quadR1 = 1;

                int quadR2 = 2;

                if (r2 < -aThresh)
                    quadR2 = 3;
                else if (r2 < 0)
                    quadR2 = 4;
                else if (r2 < aThresh)
                    quadR2 = 1;

                // When the ends straddle the ±π seam, one end is shifted by 2π so the arc goes the
                // short way. For r1 = 170° and r2 = −170°, the sweep of −340° becomes r2 = 190°
                // with a sweep of 20°.
                var sweep = r2 - r1;
                var full = 2 * Math.PI;

                switch (quadR1)
                {
                    case 1:
                    case 2:
                        if (quadR2 >= 3 && sweep < -Math.PI)
                            r2 += full;
                        break;
                    case 3:
                    case 4:
                        if (quadR2 < 3 && sweep > Math.PI)
                            r1 += full;
                        break;
                    default:
                        break;
                }

                sweep = r2 - r1;

                // Points are appended to whatever the list already holds. t1 and t2 are added
                // exactly, with nSegments − 1 points between them, so 10 segments gives 11 points.
                // With nSegments of 1 or less only the two tangent points are added.
                points.Add(t1);

                var radius = t1.DistanceTo(c);
                for (int i = 1; i < nSegments; i++)
                {
                    var phi = r1 + i * sweep / nSegments;

                    var x = c.x + radius * Math.Cos(phi);
                    var y = c.y + radius * Math.Sin(phi);

                    var pt2 = new GPoint(x, y);

                    points.Add(pt2);
                }

                points.Add(t2);
            }

            // On any result other than Valid the list is left unchanged.
            return res;
        }
    }
}
