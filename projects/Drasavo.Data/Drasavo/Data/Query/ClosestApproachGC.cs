/*
 * Gives the signed cross-track distance of a position from the great circle through two fixed
 * positions, computed on a unit sphere in radians. Helper methods convert the result to nautical
 * miles or kilometres. The distance is to the whole great circle and is not clamped at the start
 * or end.
 */
using Drasavo.Data.Navigation;
using System;

namespace Drasavo.Data.Query
{
    public class ClosestApproachGC
    {
        public class Result
        {
            public double signedRadians;

            public double signedNm()
            {
                // Radians become degrees and then minutes of arc, and one minute of arc is one
                // nautical mile.
                return signedRadians * GeogPosition.RADIANStoDEGREES * GeogPosition.DEGREEStoMINUTES;
            }

            public double signedKm()
            {
                return signedRadians * GeogPosition.WGS84SEMIMAJOR * 0.001;
            }
        };

        private Dateline dateline = new Dateline(-180, 180);
        private GeogPosition start;
        private GeogPosition end;

        public ClosestApproachGC(GeogPosition start, GeogPosition end)
        {
            this.start = start;
            this.end = end;
        }

        public Result PointClosestApproach(GeogPosition pt)
        {
            Result result = new Result();

            GeogPosition seg1 = start;
            GeogPosition seg2 = end;
            GeogPosition pass = pt;

            double gamma1 = GeogPosition.GCInitialCourse(seg1, pass) * GeogPosition.DEGREEStoRADIANS;
            double gamma2 = GeogPosition.GCInitialCourse(seg1, seg2) * GeogPosition.DEGREEStoRADIANS;

            // in radians
            double x = seg1.SphericalCosineLaw(pass);
            // Uses the cross-track form asin(sin d · sin(bearing to point − bearing of path)). The
            // leading minus makes points to the left of the start-to-end direction positive.
            result.signedRadians = -Math.Asin(Math.Sin(x) * Math.Sin(gamma1 - gamma2));

            return result;
        }
    }
}
