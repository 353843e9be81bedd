/*
 * Compares points with one reference point fixed at construction. The constructor turns
 * linearProximity, and separately a fixed 1e-7 tolerance, into distance limits at the reference
 * point. PointIsNearTo and PointIsCoincident then compare the DistanceCalc distance from the
 * reference against those limits, inclusive. Replacing DistanceCalc does not recompute the limits.
 */
using Drasavo.IO.Spatial;


namespace Drasavo.Data.Query
{
    public class PointTester
    {
        private double xRef;
        private double yRef;
        private double proximityLimit;
        private double coincidenceLimit;

        public PointTester(GPoint pt, bool coordsAreAngular, double linearProximity = 0.0000001)
        {
            this.xRef = pt.x;
            this.yRef = pt.y;
            this.AngularCoordinates = coordsAreAngular;
            this.proximityLimit = Query.GetLimitForCoordinateSystem(this.AngularCoordinates, linearProximity, pt);
            // The coincidence limit ignores linearProximity and always uses 1e-7.
            this.coincidenceLimit = Query.GetLimitForCoordinateSystem(this.AngularCoordinates, 0.0000001, pt);
            this.DistanceCalc = new Navigation.Distance(new Navigation.NullProjection());
        }


        public bool AngularCoordinates { get; private set; }


        public bool DetectOnly { get; set; }


        public Navigation.Distance DistanceCalc { get; set; }


        public bool PointIsCoincident(GPoint pt)
        {
            return this.DistanceCalc.Calculate(this.xRef, this.yRef, pt.x, pt.y) <= coincidenceLimit;
        }


        public bool PointIsCoincident(double x, double y)
        {
            return this.DistanceCalc.Calculate(this.xRef, this.yRef, x, y) <= this.coincidenceLimit;
        }


        public bool PointIsNearTo(GPoint pt)
        {
            return this.DistanceCalc.Calculate(this.xRef, this.yRef, pt.x, pt.y) <= this.proximityLimit;
        }


        public bool PointIsNearTo(double x, double y)
        {
            return this.DistanceCalc.Calculate(this.xRef, this.yRef, x, y) <= this.proximityLimit;
        }

    }
}
