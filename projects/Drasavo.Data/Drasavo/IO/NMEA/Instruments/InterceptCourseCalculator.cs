/*
 * Solves where and when an interceptor moving at constant speed can meet a target that holds a
 * steady course and speed. The public GetIntercept projects both positions onto a Mercator plane,
 * turns each speed from knots into metres per second and the target's course into a velocity
 * vector, then hands these to the internal planar solver. A solved point is deprojected to
 * latitude and longitude, and distance and time are then recomputed along the great circle from
 * the interceptor's fix. GetInterceptCourse builds on that result and returns the rhumb-line
 * course to the meeting point.
 */
using System;
using Drasavo.Data.Navigation;
using Drasavo.IO.Spatial;

namespace Drasavo.IO.NMEA.Instruments
{
    /// <summary>
    /// Result of GetIntercept; when HasSolution is false the other members keep their defaults, so
    /// Position is null.
    /// </summary>
    public struct Interception
    {
        public bool HasSolution { get; set; }
        public GeogPosition Position { get; set; }
        public double Time { get; set; }
        public double Distance { get; set; }
    }


    public class InterceptCourseCalculator
    {

        public static Interception GetIntercept(ITarget target, ITarget interceptor)
        {
            var projection = new MercatorProjection();
            // Speed times metres per nautical mile over 3600 turns knots into metres per second,
            // the unit the planar solver works in.
            var targetSpeedMs = target.Vector.Speed*GeogPosition.METERSinNAUTICALMILE/3600.0;
            var interceptorSpeedMs = interceptor.Vector.Speed * GeogPosition.METERSinNAUTICALMILE / 3600.0;
            // Position and movement of target
            GPoint targetVelocity = CalculateVelocityVector(targetSpeedMs, target.Vector.Course);
            var posTarget = projection.Project(target.Fix.GeogPosition.Point);
            GPoint targetPosition = new GPoint(posTarget.x, posTarget.y);

            // Position of interceptor
            var posInterceptor = projection.Project(interceptor.Fix.GeogPosition.Point);
            GPoint interceptorPosition = new GPoint(posInterceptor.x, posInterceptor.y);

            // Calculate closest intercept time
            (bool hasSolution, GPoint pos, double time) = GetIntercept(targetPosition, targetVelocity, interceptorSpeedMs, interceptorPosition);
            if (!hasSolution)
            {
                return new Interception { HasSolution = false };
            }
            else
            {
                // Intercept time exists, deproject to Spherical coordinates.
                var geop = projection.Deproject(pos.x, pos.y);
                Interception result = new Interception { HasSolution = true, Position = new GeogPosition(geop) };
                result.Distance = interceptor.Fix.GeogPosition.GCDistTo(result.Position);
                // With Speed in knots, 3600 × distance / speed gives seconds for a distance in
                // nautical miles: 5 NM at 10 kn gives 1800 s.
                result.Time = 3600.0 * result.Distance / interceptor.Vector.Speed;
                return result;
            }
        }

        /// <summary>
        /// Finds the smallest non-negative t at which the target, at targetPosition +
        /// targetVelocity·t, is exactly interceptorSpeed·t away from the interceptor. These are the
        /// roots of (|v|² − s²)t² + 2(r·v)t + |r|² = 0, with r the relative position. Example: r =
        /// (1000, 0), v = (0, 5), s = 10 gives a = −75, b = 0, c = 1 000 000 and roots ±115.47. The
        /// negative root is dropped, and the meeting point is (1000, 577.35), which is 1154.7 from
        /// the interceptor, equal to 10 × 115.47.
        /// </summary>
        internal static (bool hasSolution, GPoint pos, double time) GetIntercept(GPoint targetPosition, GPoint targetVelocity, double interceptorSpeed, GPoint interceptorPosition)
        {
            // Do the trigonometry
            GPoint relPos = targetPosition - interceptorPosition;
            // When target and interceptor speeds are equal, a is 0 and the equation is linear in t.
            double a = Math.Pow(targetVelocity.x, 2) + Math.Pow(targetVelocity.y, 2) - Math.Pow(interceptorSpeed, 2);
            double b = 2 * ((relPos.x * targetVelocity.x) + (relPos.y * targetVelocity.y));
            double c = Math.Pow(relPos.x, 2) + Math.Pow(relPos.y, 2);
            double test = (b * b) - (4 * a * c);
            double t, t1, t2, tMin;
            // A negative discriminant has no real root, so there is no time at which the
            // interceptor can reach the target's track.
            if (test < 0)
            {
                System.Console.WriteLine("Intercept not possible.");
                return (hasSolution: false, pos: new GPoint(0.0, 0.0), time: 0.0);
            }
            if (a == 0)
            {
                // With both a and b zero no t can be solved for, so this returns no solution even
                // when the two positions coincide.
                if (b == 0)
                {
                    System.Console.WriteLine("Intercept not possible.");
                    return (hasSolution: false, pos: new GPoint(0.0, 0.0), time: 0.0);
                }
                t1 = t2 = -c / b;
            }
            else
            {
                t1 = ((-b) + Math.Sqrt(test)) / (2 * a);
                t2 = ((-b) - Math.Sqrt(test)) / (2 * a);
            }
            // The earlier root is preferred; if it is negative the later one is taken, and if both
            // are negative the meeting lies in the past.
            tMin = Math.Min(t1, t2);
            if (tMin < 0)
            {
                // Get the largest of the two
                tMin = Math.Max(t1, t2);
            }

            if (tMin < 0)
            {
                System.Console.WriteLine("Intercept in the past.");
                return (hasSolution: false, pos: new GPoint(0.0, 0.0), time: 0.0);
            }
            t = tMin; // Seconds positive
            // Get intercept point
            GPoint interceptPosition = targetPosition + (targetVelocity * t);
            return (hasSolution: true, pos: interceptPosition, time: t);
        }

        public static GPoint CalculateVelocityVector(double speed, double courseDegrees)
        {
            // Course runs clockwise from north and the math angle runs anticlockwise from east,
            // hence 90 − course: course 0 gives (0, speed) and course 90 gives (speed, 0).
            double angle = (90.0 - courseDegrees) * (Math.PI / 180.0); // Convet to radians
            double x = speed * Math.Cos(angle);
            double y = speed * Math.Sin(angle);
            return new GPoint(x, y);
        }

        public static double GetInterceptCourse(ITarget target, ITarget interceptor)
        {
            // With no solution, Position is left at its default, so NaN is returned instead of a
            // course.
            Interception intercept = GetIntercept(target, interceptor);
            if (!intercept.HasSolution)
            {
                return double.NaN;
            }
            return interceptor.Fix.GeogPosition.RLCourseTo(intercept.Position);
        }

    }
}
