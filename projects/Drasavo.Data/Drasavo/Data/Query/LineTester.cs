/*
 * Tests points and polylines against a reference polyline within a proximity tolerance. Each
 * per-segment query (PointIsNearTo, LineIntersects, LineIsNearTo) first tries RustSpatialTester
 * when it is available and a build minor-version check above 3 passes, and otherwise runs a
 * managed loop over consecutive reference vertices. The polyline overloads go through
 * RunHitZoneSearch, which screens each test segment by zone against the padded refBounds before
 * running the per-segment test. Found points accumulate in NearestPoints across calls. DetectOnly
 * stops at the first hit, while InternalOnly and AcceptEndPoints narrow what counts as a hit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Drasavo.Data.Utils;
using Drasavo.IO.Spatial;
using static Drasavo.Data.Navigation.Distance;
using static Drasavo.Data.Query.PointTester;


namespace Drasavo.Data.Query
{
    public class LineTester
    {
        /// <summary>
        /// Enumerated again by every query, through Count() and foreach, so a lazily built sequence
        /// is re-evaluated on each call.
        /// </summary>
        private readonly IEnumerable<GPoint> refLine;
        /// <summary>
        /// Reference bounds padded in the constructors by the tolerance margin; used for the native
        /// query and for the zone screening in RunHitZoneSearch.
        /// </summary>
        private GBounds refBounds;
        /// <summary>
        /// Tolerance that Query.GetLimitForCoordinateSystem turns into an allowable distance on
        /// each call.
        /// </summary>
        private readonly double linearProximity = 0.0000001;
        private readonly bool report_stats = false;
        /// <summary>
        /// Static tick totals shared by every instance; they change only when report_stats is set.
        /// </summary>
        private static long rustTicks = 0;
        private static long netTicks = 0;

        private readonly System.Diagnostics.Stopwatch swRust = new System.Diagnostics.Stopwatch();
        private readonly System.Diagnostics.Stopwatch swNet = new System.Diagnostics.Stopwatch();

        /// <summary>
        /// Uses the caller's bounds rather than measuring the line; defaults are DetectOnly true,
        /// InternalOnly false, InternalTestToRefLine true, AcceptEndPoints true.
        /// </summary>
        public LineTester(IEnumerable<GPoint> line, GBounds bounds, bool coordsAreAngular, double linearProximity = 0.0000001)
        {
            this.AngularCoordinates = coordsAreAngular;
            this.DetectOnly = true;
            this.InternalOnly = false;
            this.InternalTestToRefLine = true;
            this.AcceptEndPoints = true;
            this.refLine = line;
            this.linearProximity = linearProximity;
            this.refBounds = bounds;
            // The margin comes from the bounds corners; left and bottom are lowered and right and
            // top are raised by it, so the box grows by extra on every side with top as the larger
            // y.
            var extra = Query.GetLimitForCoordinateSystem(this.AngularCoordinates, linearProximity, bounds.TopLeft, bounds.BottomRight);
            this.refBounds.left -= extra;
            this.refBounds.right += extra;
            this.refBounds.bottom -= extra;
            this.refBounds.top += extra;
            this.NearestPoints = new HashSet<PointPair>();
            this.DistanceCalc = new Navigation.Distance(new Navigation.NullProjection());
        }

        /// <summary>
        /// Same defaults as the other constructor, but the bounds are derived by extending
        /// GBounds.Empty with every point of the line.
        /// </summary>
        public LineTester(IEnumerable<GPoint> line, bool coordsAreAngular, double linearProximity = 0.0000001)
        {
            this.AngularCoordinates = coordsAreAngular;
            this.DetectOnly = true;
            this.InternalOnly = false;
            this.InternalTestToRefLine = true;
            this.AcceptEndPoints = true;
            this.refLine = line;
            this.linearProximity = linearProximity;

            // An empty line leaves refBounds as GBounds.Empty before it is padded.
            refBounds = GBounds.Empty;
            foreach (GPoint pt in line)
                refBounds.Extend(pt);
            var extra = Query.GetLimitForCoordinateSystem(this.AngularCoordinates, linearProximity, refBounds.TopLeft, refBounds.BottomRight);
            this.refBounds.left -= extra;
            this.refBounds.right += extra;
            this.refBounds.bottom -= extra;
            this.refBounds.top += extra;
            this.NearestPoints = new HashSet<PointPair>();
            this.DistanceCalc = new Navigation.Distance(new Navigation.NullProjection());
        }


        public bool AngularCoordinates { get; private set; }


        /// <summary>
        /// When true, the managed loops stop at the first hit, and PointIsNearTo returns at once on
        /// a hit before the first vertex of a segment.
        /// </summary>
        public bool DetectOnly { get; set; }


        /// <summary>
        /// In PointIsNearTo this drops hits lying before or after a segment's ends. In LineIsNearTo
        /// it requires an unclamped closest point on the segment that InternalTestToRefLine
        /// selects.
        /// </summary>
        public bool InternalOnly { get; set; }


        /// <summary>
        /// In managed LineIntersects, false limits hits to strict crossings; touching or collinear
        /// endpoints are ignored.
        /// </summary>
        public bool AcceptEndPoints { get; set; }


        /// <summary>
        /// Grows across calls and nothing in this class clears it; pairs equal under
        /// PointPair.Equals are stored once.
        /// </summary>
        public HashSet<PointPair> NearestPoints { get; private set; }


        public System.Func<bool> CanExitOnSuccess { get; set; }


        /// <summary>
        /// This property is only used by LineTester to determine whether the first RectClip (ref to test) 
        /// yields a successful result.  The value of this property determines whether the second (test to ref)
        /// is also used to compute whether a match is found.
        /// </summary>
        public bool InternalTestToRefLine { get; set; }


        /// <summary>
        /// Its distances are compared with the allowable distance; the native path only learns
        /// whether its Projection is a MercatorProjection.
        /// </summary>
        public Navigation.IDistance DistanceCalc { get; set; }


        /// <summary>
        /// Runs the proximity test, then clears Other on every stored pair, including pairs from
        /// earlier calls, so each of them reports IsIntersection as true.
        /// </summary>
        public bool PointIsCoincident(double x, double y)
        {
            bool result = this.PointIsNearTo(x, y);

            this.NearestPoints.ToList().ForEach(pair => pair.Other = null);

            return result;
        }


        /// <summary>
        /// Classifies the point against each reference segment as Before, Bracketing or After by
        /// its projection, then compares its distance to p0, p1 or the foot point with the
        /// allowable distance.
        /// </summary>
        public bool PointIsNearTo(double x, double y)
        {
            var result = false;
            var op = "Point_Is_Near_To";
            bool bothAvailable = Quamero.Build.MinorVersion > 3;
            // Any exception on the native path is swallowed; result keeps whatever value it held
            // when the throw happened, and the managed loop is not run.
            if (API.RustSpatialTester.IsAvailable && bothAvailable)
            {
                try
                {
                    swRust.Start();
                    var query = Data.API.InteropHelper.CreateLineTestQuery(this.refLine, this.refBounds, x, y, x, y);
                    var isMerc = this.DistanceCalc.Projection is Navigation.MercatorProjection;
                    Data.API.LineTestResult searchResult = API.RustSpatialTester.run_point_is_near_to_query(
                        query,
                        this.linearProximity,
                        AngularCoordinates,
                        isMerc,
                        InternalOnly,
                        DetectOnly,
                        InternalTestToRefLine,
                        AcceptEndPoints);
                    // found == 1 marks a hit; the returned native point array is then copied into
                    // NearestPoints.
                    result = searchResult.found == 1;
                    swRust.Stop();
                    if (result)
                        foreach (PointPair pp in API.InteropHelper.CreatePointPairArrayFromUnmanagedPtr(searchResult.pts, (int)searchResult.length))
                            this.NearestPoints.Add(pp);
                    ReportRustStats(op);
                }
                catch
                {
                }
            }
            else
            {
                if (bothAvailable)
                    swNet.Start();
                // With fewer than two reference points there is no segment to test.
                if (this.refLine.Count() < 2)
                    return false;

                result = false;

                // The limit is computed at the test point; its square is used later in the
                // tolerance-circle computation.
                double allowableDistance = Query.GetLimitForCoordinateSystem(AngularCoordinates, linearProximity, new GPoint(x, y));
                double allowableDistanceSquared = allowableDistance * allowableDistance;
                ProximityZone zone = ProximityZone.After;
                // p1 carries the previous vertex from one iteration to the next; the first pass
                // only primes it.
                GPoint p0, p1 = default(GPoint);
                bool firstPass = true;
                foreach (GPoint pt in refLine)
                {
                    if (firstPass)
                    {
                        firstPass = false;
                        p1 = pt;
                    }
                    else
                    {
                        p0 = p1;
                        p1 = pt;
                        double segmentLengthX = p1.x - p0.x;
                        double segmentLengthY = p1.y - p0.y;
                        double pointLengthX = x - p0.x;
                        double pointLengthY = y - p0.y;

                        // Determine whether point x,y is in the zone bracketing the segment (p0, p1), or before or after it
                        zone = ProximityZone.Bracketing;
                        // Dot product of the segment and the vector from p0 to the point. A value
                        // of 0 or less means the point projects at or before p0. Example: segment
                        // (0,0)-(10,0) and point (4,1) give 40.
                        double innerProduct = (segmentLengthX * pointLengthX + segmentLengthY * pointLengthY);
                        if (innerProduct <= 0)
                        {
                            zone = ProximityZone.Before;
                            var dist = this.DistanceCalc.Calculate(p0.x, p0.y, x, y);
                            if (this.InternalOnly || dist > allowableDistance)
                                continue;

                            // Returns before the stopwatch and stats reporting below, with the
                            // pair (p0, point).
                            if (this.DetectOnly)
                            {
                                // Return one point, which is the origin for this point/line test
                                var originPair = new PointPair(
                                    p0,
                                    new GPoint(x, y));
                                this.NearestPoints.Add(originPair);
                                return true;
                            }
                        }
                        double segmentLengthSquared = (segmentLengthX * segmentLengthX + segmentLengthY * segmentLengthY);
                        // A projection longer than the segment means the point lies past p1. A
                        // Before point cannot also satisfy this, because its product is at most 0.
                        if (innerProduct - segmentLengthSquared > 0)
                        {
                            zone = ProximityZone.After;
                            var dist = this.DistanceCalc.Calculate(x, y, p1.x, p1.y);
                            if (this.InternalOnly || dist > allowableDistance)
                                continue;
                        }

                        // The foot is p0 + ratio*segment; for the example, the ratio is 40/100 =
                        // 0.4 and the foot is (4,0).
                        if (zone == ProximityZone.Bracketing)
                        {
                            double ratio = innerProduct / segmentLengthSquared;
                            double pINTERPx = p0.x + ratio * segmentLengthX;
                            double pINTERPy = p0.y + ratio * segmentLengthY;
                            var dist = this.DistanceCalc.Calculate(x, y, pINTERPx, pINTERPy);
                            if (dist > allowableDistance)
                                continue;
                        }

                        // Reaching this point means the point is within tolerance of p0 (Before,
                        // when InternalOnly is off), of p1 (After), or of the foot (Bracketing).
                        result = true;
                        //--------------------------------------------------------------------
                        // Distance of nearest point on segment to p0 (X0, Y0) along length of segment
                        //
                        //	Distance(Tn)	= Minimum[0, Maximum[1, Tn]] * SegmentLength
                        //	
                        //	Where Tn 		= [((P0 - X0, Y0) * Segment-Length)
                        //					  - D * sqrt( R^2 * SegmentLength^2 - ((P0 - X0, Y0) x Segment-Length)^2 )]
                        //					  / SegmentLength^2
                        //
                        //--------------------------------------------------------------------
                        double centerTolerance = (p0.x - x) * segmentLengthY - (p0.y - y) * segmentLengthX;
                        // centerTolerance, just above, is the cross product, which equals the
                        // perpendicular distance times the segment length; this line turns the
                        // projection into a parameter along the segment.
                        double distance = innerProduct / segmentLengthSquared;
                        double innerSquared = centerTolerance * centerTolerance / segmentLengthSquared;
                        // innerSquared is the squared perpendicular distance, and outerSqrt is the
                        // half-width, in segment-parameter units, of the chord cut by a circle of
                        // radius allowableDistance around the point. The lower end is clamped at 0
                        // but not above at 1. Example: for (4,1) with an allowable distance of 2,
                        // innerSquared is 1, outerSqrt is √3/10 ≈ 0.173, and lowerLimit is ≈
                        // 0.227.
                        double outerSqrt = Math.Sqrt(allowableDistanceSquared - innerSquared) / Math.Sqrt(segmentLengthSquared);
                        double lowerLimit = Math.Max(0.0, distance - outerSqrt);
                        //--------------------------------------------------------------------
                        var pInterp = new GPoint(p0.x + lowerLimit * segmentLengthX, p0.y + lowerLimit * segmentLengthY);
                        var pair = new PointPair(pInterp, new GPoint(x, y));

                        this.NearestPoints.Add(pair);

                        // Without DetectOnly the loop goes on and can add pairs from several
                        // segments.
                        if (this.DetectOnly) break;
                    }
                }
                swNet.Stop();
                // This logs every pair in NearestPoints, including those from earlier calls.
                if (result)
                    foreach(PointPair pp in this.NearestPoints)
                        this.ReportNetFinds(pp);
                this.ReportNetStats(op);
            }
            return result;
        }


        /// <summary>
        /// The method group resolves to the four-double overload through the SegmentOperation
        /// delegate, so each screened test segment is checked separately.
        /// </summary>
        public bool LineIntersects(IEnumerable<GPoint> line)
        {
            if (this.refLine.Count() < 2)
                return false;
            else
                return this.RunHitZoneSearch(line, this.LineIntersects);
        }


        public bool LineIsNearTo(IEnumerable<GPoint> line)
        {
            if (this.refLine.Count() < 2)
                return false;
            else
                return this.RunHitZoneSearch(line, this.LineIsNearTo);
        }


        /// <summary>
        /// True when the test segment crosses a reference segment, or, with AcceptEndPoints, when
        /// an endpoint of one lies on the other.
        /// </summary>
        public bool LineIntersects(double x0, double y0, double x1, double y1)
        {
            var result = false;
            var op = "Line_Intersects";
            bool bothAvailable = Quamero.Build.MinorVersion > 3;
            if (API.RustSpatialTester.IsAvailable && bothAvailable)
            {
                // The native intersection path takes an array line, so any other collection is
                // copied into one first.
                if ((this.refLine as GPoint[] ?? this.refLine.ToArray()) is GPoint[] gpoints)
                {
                    try
                    {

                        swRust.Start();
                        var query = Data.API.InteropHelper.CreateLineTestQuery(gpoints, this.refBounds, x0, y0, x1, y1);
                        var isMerc = this.DistanceCalc.Projection is Navigation.MercatorProjection;
                        Data.API.LineTestResult searchResult = API.RustSpatialTester.run_line_intersects_query(
                            query,
                            this.linearProximity,
                            AngularCoordinates,
                            isMerc,
                            InternalOnly,
                            DetectOnly,
                            InternalTestToRefLine,
                            AcceptEndPoints);
                        result = searchResult.found == 1;
                        swRust.Stop();
                        if (result)
                            foreach (PointPair pp in API.InteropHelper.CreatePointPairArrayFromUnmanagedPtr(searchResult.pts, (int)searchResult.length))
                                this.NearestPoints.Add(pp);
                        ReportRustStats(op);
                    }
                    catch
                    {
                    }
                }
            }
            else
            {
                swNet.Start();
                result = false;

                // segmentLength is the test segment's direction; pointLength values are reference
                // vertices measured from the test start.
                double segmentLengthX = x1 - x0;
                double segmentLengthY = y1 - y0;
                GPoint p0, p1 = default(GPoint);
                double pointLengthX1 = 0, pointLengthY1 = 0, pointLengthX0, pointLengthY0;
                bool firstPass = true;
                foreach (GPoint pt in refLine)
                {
                    if (firstPass)
                    {
                        firstPass = false;
                        p1 = pt;
                        pointLengthX1 = p1.x - x0;
                        pointLengthY1 = p1.y - y0;
                    }
                    else
                    {
                        // Rotate both the reference line and the test line around the test origin so as to 
                        // establish the relation of each end of the segment to a horizontal line thru origin.
                        //

                        p0 = p1;
                        pointLengthX0 = pointLengthX1;
                        pointLengthY0 = pointLengthY1;
                        p1 = pt;
                        pointLengthX1 = p1.x - x0;
                        pointLengthY1 = p1.y - y0;

                        // Cross products of the test direction with each reference endpoint give
                        // the side of the test line each endpoint lies on; a positive product
                        // means both are on one side, so the segments cannot meet.
                        double segrotx1 = segmentLengthX * pointLengthY0 - segmentLengthY * pointLengthX0;
                        double segroty1 = segmentLengthX * pointLengthY1 - segmentLengthY * pointLengthX1;
                        double rotationProduct = segrotx1 * segroty1;
                        if (rotationProduct > 0) continue;

                        // Rotate the first segment around its starting point so as to establish the relation of each end of the 
                        // test line to a horizontal line that passes thru p0.
                        //
                        double referenceLengthX = p1.x - p0.x;
                        double referenceLengthY = p1.y - p0.y;
                        double referenceLengthX1 = -pointLengthX0;
                        double referenceLengthY1 = -pointLengthY0;
                        double testLengthX = x1 - p0.x;
                        double testLengthY = y1 - p0.y;

                        // The same side test the other way round: the test endpoints against the
                        // reference segment from p0, since referenceLengthX1 = x0 - p0.x.
                        double refrotx1 = referenceLengthX * referenceLengthY1 - referenceLengthY * referenceLengthX1;
                        double refroty1 = referenceLengthX * testLengthY - referenceLengthY * testLengthX;
                        double rotationProduct1 = refrotx1 * refroty1;

                        // If the second segment also has portions above, and portions below the horizontal passing thru the origin,
                        // the only way to know whether the two lines intersect is to calculate the intersection point and determine
                        // whether it sits within the first segment as well.
                        //
                        if (rotationProduct < 0)
                        {
                            // Only if they intersect will one end of the segment (of interest) in one case lie on the negatived y axis
                            // and in the other case lie on the positive y axis
                            if (rotationProduct1 < 0)
                            {
                                // Both products are strictly negative, so each segment straddles
                                // the other. Example: reference (0,-1)-(0,1) and test (-1,0)-(1,0)
                                // give side values -2 and 2, then 2 and -2, and GetIntersect
                                // returns (0,0).
                                var intersectForYZero = GetIntersect(p0, p1, x0, y0, x1, y1);
                                // The pair has no Other, so it reports IsIntersection.
                                this.NearestPoints.Add(new PointPair(intersectForYZero));
                                result = true;
                                if (!this.DetectOnly)
                                    continue;

                                break;
                            }

                            if (rotationProduct1 > 0)
                                continue;
                        }

                        // Only cases where a side product is exactly zero get here, meaning an
                        // endpoint lies on the other segment's infinite line.
                        if (!this.AcceptEndPoints)
                        {
                            continue;
                        }

                        // Check whether an end point of either segment lies on the other segment.
                        double referenceLengthXSquared = segmentLengthX * segmentLengthX + segmentLengthY * segmentLengthY;
                        // referenceLengthXSquared holds the test segment's squared length and
                        // testLengthXSquared the reference segment's. Each check pairs an absolute
                        // cross value below 1e-12 with a dot product within [0, squared length],
                        // which places the endpoint between the other segment's ends.
                        double testLengthXSquared = referenceLengthX * referenceLengthX + referenceLengthY * referenceLengthY;
                        // Set by the first matching endpoint so that later checks on this segment
                        // are skipped; the last check does not set it.
                        bool endToEnd = false;
                        if (!endToEnd && System.Math.Abs(segrotx1) < 0.000000000001)
                        {
                            // Tests whether p0 lies on the test segment.
                            double dotProd = (pointLengthX0 * segmentLengthX + pointLengthY0 * segmentLengthY);
                            if (dotProd >= 0 && dotProd <= referenceLengthXSquared)
                            {
                                this.NearestPoints.Add(new PointPair(p0));
                                endToEnd = true;
                                result = true;

                                if (this.DetectOnly) break;
                            }
                        }
                        if (!endToEnd && System.Math.Abs(segroty1) < 0.000000000001)
                        {
                            // Tests whether p1 lies on the test segment.
                            double dotProd = (pointLengthX1 * segmentLengthX + pointLengthY1 * segmentLengthY);
                            if (dotProd >= 0 && dotProd <= referenceLengthXSquared)
                            {
                                this.NearestPoints.Add(new PointPair(p1));
                                endToEnd = true;
                                result = true;

                                if (this.DetectOnly) break;
                            }
                        }
                        if (!endToEnd && System.Math.Abs(refrotx1) < 0.000000000001)
                        {
                            // Tests whether the test start lies on the reference segment, using
                            // (x0-p0)·reference direction.
                            double dotProd = (referenceLengthX1 * referenceLengthX + referenceLengthY1 * referenceLengthY);
                            if (dotProd >= 0 && dotProd <= testLengthXSquared)
                            {
                                this.NearestPoints.Add(new PointPair(new GPoint(x0, y0)));
                                endToEnd = true;
                                result = true;

                                if (this.DetectOnly) break;
                            }
                        }
                        if (!endToEnd && System.Math.Abs(refroty1) < 0.000000000001)
                        {
                            // Tests whether the test end lies on the reference segment.
                            double dotProd = (testLengthX * referenceLengthX + testLengthY * referenceLengthY);
                            if (dotProd >= 0 && dotProd <= testLengthXSquared)
                            {
                                this.NearestPoints.Add(new PointPair(new GPoint(x1, y1)));
                                result = true;

                                if (this.DetectOnly) break;
                            }
                        }
                    }
                }
                swNet.Stop();
                if (result)
                    foreach(PointPair p in this.NearestPoints)
                        this.ReportNetFinds(p);
                this.ReportNetStats(op);
            }

            return result;
        }

        /// <summary>
        /// The stopwatches are never reset, so ElapsedTicks adds up over every call on this
        /// instance; the totals are added to the static sums.
        /// </summary>
        private void ReportRustStats(string op)
        {
            if (this.report_stats)
            {
                rustTicks += swRust.ElapsedTicks;
                DrasavoLogger.LogInformation($"Rust {op} took {swRust.ElapsedTicks} ticks on {this.refLine.Count()} points");
                DrasavoLogger.LogInformation($"Rust total ticks = {rustTicks}");
            }
        }

        private void ReportNetStats(string op)
        {
            if (this.report_stats)
            {
                netTicks += swNet.ElapsedTicks;
                DrasavoLogger.LogInformation($".net {op} took {swNet.ElapsedTicks}  ticks on {this.refLine.Count()} points");
                DrasavoLogger.LogInformation($".net total ticks = {netTicks}");
            }
        }

        /// <summary>
        /// Logs This with y labelled as latitude and x as longitude.
        /// </summary>
        private void ReportNetFinds(PointPair pp)
        {
            if (this.report_stats)
            {
                DrasavoLogger.LogInformation($".Net found an intersect @ lat = {pp.This.y} long = {pp.This.x}  ");
            }
        }

        private void ReportRustFinds(PointPair pp)
        {
            if (this.report_stats)
            {
                DrasavoLogger.LogInformation($"Rust found an intersect @ lat = {pp.This.y} long = {pp.This.x}  ");
            }
        }

        /// <summary>
        /// For each reference segment, finds the closest pair of points between it and the test
        /// segment (parameter s on the test, t on the reference); a hit is a pair no farther apart
        /// than the allowable distance.
        /// </summary>
        public bool LineIsNearTo(double x0, double y0, double x1, double y1)
        {
            var result = false;
            var op = "Line_Is_Near_To";
            bool bothAvailable = Quamero.Build.MinorVersion > 3;
            if (API.RustSpatialTester.IsAvailable && bothAvailable)
            {
                try
                {
                    swRust.Start();
                    var query = Data.API.InteropHelper.CreateLineTestQuery(this.refLine, this.refBounds, x0, y0, x1, y1);
                    var isMerc = this.DistanceCalc.Projection is Navigation.MercatorProjection;
                    Data.API.LineTestResult searchResult = API.RustSpatialTester.run_line_is_near_to_query(
                        query,
                        this.linearProximity,
                        AngularCoordinates,
                        isMerc,
                        InternalOnly,
                        DetectOnly,
                        InternalTestToRefLine,
                        AcceptEndPoints);
                    result = searchResult.found == 1;
                    swRust.Stop();
                    if (result)
                        foreach (PointPair pp in API.InteropHelper.CreatePointPairArrayFromUnmanagedPtr(searchResult.pts, (int)searchResult.length).ToList())
                        {
                            this.NearestPoints.Add(pp);
                            this.ReportRustFinds(pp);
                        }
                    ReportRustStats(op);
                }
                catch
                {
                }
            }
            else
            {
                result = false;

                if (bothAvailable)
                    this.swNet.Start();
                double pt0x = x0;
                double pt0y = y0;
                double pt1x = x1;
                double pt1y = y1;

                double segmentLengthX = pt1x - pt0x;
                double segmentLengthY = pt1y - pt0y;
                double segmentLengthSquare = segmentLengthX * segmentLengthX + segmentLengthY * segmentLengthY;

                double x2 = 0;
                double y2 = 0;

                // The limit is computed from both test endpoints rather than from the reference
                // line.
                double allowableDistance = Query.GetLimitForCoordinateSystem(
                    this.AngularCoordinates,
                    this.linearProximity,
                    new GPoint(x0, y0), new GPoint(x1, y1));

                bool firstPass = true;
                foreach (GPoint pt in this.refLine)
                {
                    if (firstPass)
                    {
                        firstPass = false;
                        x2 = pt.x;
                        y2 = pt.y;
                    }
                    else
                    {
                        double x3 = x2;
                        double y3 = y2;

                        x2 = pt.x;
                        y2 = pt.y;

                        double localLengthX = x2 - x3;
                        double localLengthY = y2 - y3;

                        double pt0X = pt0x - x3;
                        double pt0Y = pt0y - y3;
                        // With u as the test direction, v as the reference direction and w as test
                        // start minus reference start: dot = u·v, dot1 = u·w, ptDot = v·w.
                        double dot = segmentLengthX * localLengthX + segmentLengthY * localLengthY;
                        double localLengthSquare = localLengthX * localLengthX + localLengthY * localLengthY;
                        double dot1 = segmentLengthX * pt0X + segmentLengthY * pt0Y;
                        double ptDot = localLengthX * pt0X + localLengthY * pt0Y;

                        // d = |u|²|v|² − (u·v)² is zero for parallel or degenerate segments; it is
                        // compared against a relative threshold of 1e-7.
                        double d = segmentLengthSquare * localLengthSquare - dot * dot;
                        double s, sNum;
                        // Both denominators start at d; the branches below swap in new numerators
                        // and denominators when a parameter is clamped.
                        double sDenom = d;
                        double t, tNum;
                        double tDenom = d;

                        bool clampedS = true;
                        bool clampedT = true;

                        // Check if either side is degenerate (ie a point)
                        if (d <= 0.0000001 * segmentLengthSquare * localLengthSquare)
                        {
                            // The lines are parallel so simply "project" from one end to the other line
                            // consider the ends as equal
                            sNum = 0.0;
                            // In the parallel case s is fixed at the test start, t is its
                            // projection onto the reference line, and clampedS stays true.
                            sDenom = 1.0;
                            tNum = ptDot;
                            tDenom = localLengthSquare;
                        }
                        else
                        {
                            // get the closest points on the infinite lines
                            sNum = dot * ptDot - localLengthSquare * dot1;
                            // sNum/d and tNum/d are the closest-point parameters on the two
                            // infinite lines.
                            tNum = segmentLengthSquare * ptDot - dot * dot1;
                            // see if point 1 is on the outside of the finite segment
                            if (sNum < 0.0)
                            {
                                // clampedS false records that s was clamped. With s at 0, t is
                                // re-projected from the test start as ptDot/|v|².
                                clampedS = false;

                                // it is, clamp to zero and reset
                                sNum = 0.0;
                                tNum = ptDot;
                                tDenom = localLengthSquare;
                            }
                            // see if point 1 is on the outside of the second finite segment
                            else if (sNum > sDenom)
                            {
                                clampedS = false;

                                // it is, clamp to one and reset
                                sNum = sDenom;
                                // With s at 1, t is re-projected from the test end, v·(w+u) =
                                // ptDot + dot.
                                tNum = ptDot + dot;
                                tDenom = localLengthSquare;
                            }

                        }

                        // see if point 2 is on the outside of the finite segment
                        if (tNum < 0.0)
                        {
                            // With t clamped to 0, s becomes the projection of the reference start
                            // onto the test line, −dot1/|u|², kept within [0,1].
                            clampedT = false;

                            
                            tNum = 0.0;
                            if (-dot1 < 0.0)
                            {
                                clampedS = false;
                                sNum = 0.0;
                            }
                            else if (-dot1 > segmentLengthSquare)
                            {
                                clampedS = false;
                                sNum = sDenom;
                            }
                            // otherwise clamp to -point1
                            else
                            {
                                // Example: test (0,1)-(10,1) against reference (2,0)-(4,0) is
                                // parallel, and ptDot = −4 puts t below 0. −dot1 = 20 lies within
                                // [0,100], so s = 0.2, giving points (2,1) and (2,0) at distance
                                // 1.
                                sNum = -dot1;
                                sDenom = segmentLengthSquare;
                            }
                        }
                        // see if point 2 is on the outside of the second finite segment
                        else if (tNum > tDenom)
                        {
                            // With t clamped to 1, s comes from projecting the reference end:
                            // u·(v−w) = dot − dot1.
                            clampedT = false;
                            tNum = tDenom;
                            if (-dot1 + dot < 0.0)
                            {
                                clampedS = false;
                                sNum = 0;
                            }
                            else if ((-dot1 + dot) > segmentLengthSquare)
                            {
                                clampedS = false;
                                sNum = sDenom;
                            }
                            else
                            {
                                sNum = -dot1 + dot;
                                sDenom = segmentLengthSquare;
                            }
                        }

                        // if clipping, clip to segments
                        if (this.InternalOnly)
                        {
                            // InternalTestToRefLine picks whether the reference parameter
                            // (clampedT) or the test parameter (clampedS) must be unclamped.
                            bool insideSharedZone = true;

                            if (this.InternalTestToRefLine)
                            {
                                insideSharedZone = clampedT;
                            }
                            else
                            {
                                insideSharedZone = clampedS;
                            }

                            if (!insideSharedZone)
                            {
                                continue;
                            }
                        }

                        // get the real points from their clamped numerators
                        double pointForSFraction = System.Math.Abs(sNum) <= 0.0000001 * sDenom ? 0 : sNum / sDenom;
                        double pointForTFraction = System.Math.Abs(tNum) <= 0.0000001 * tDenom ? 0 : tNum / tDenom;

                        var pointForS = new GPoint { x = (x0 + (pointForSFraction * segmentLengthX)), y = (y0 + (pointForSFraction * segmentLengthY)) };
                        var pointForT = new GPoint { x = (x3 + (pointForTFraction * localLengthX)), y = (y3 + (pointForTFraction * localLengthY)) };

                        double testDistance = this.DistanceCalc.Calculate(pointForS, pointForT);
                        if (testDistance <= allowableDistance)
                        {
                            result = true;

                            // interpRef equals pointForT and interpTest equals pointForS; the
                            // reference point is stored first.
                            var interpRef = new GPoint(x3 + (pointForTFraction * localLengthX), y3 + (pointForTFraction * localLengthY));
                            var interpTest = new GPoint(pt0x + (pointForSFraction * segmentLengthX), pt0y + (pointForSFraction * segmentLengthY));

                            this.NearestPoints.Add(new PointPair(interpRef, interpTest));

                            if (this.DetectOnly)
                                break;
                        }
                    }
                }
                swNet.Stop();
                if (result)
                    foreach (PointPair p in this.NearestPoints)
                        this.ReportNetFinds(p);
                this.ReportNetStats(op);
            }
            return result;
        }


        /// <summary>
        /// Walks consecutive test points, carrying the previous point's zone in pt1Zone while pt0
        /// holds the current point. op is called with (previous, current) only when ZoneTest.IsSafe
        /// is false for the two zones. A line with fewer than two points yields false.
        /// </summary>
        private bool RunHitZoneSearch(IEnumerable<GPoint> line, SegmentOperation op)
        {
            double x0; double y0;
            double pt0x = 0;
            double pt0y = 0;
            bool result = false;
            bool firstPass = true;
            Zone pt0Zone = Zone.Inside;

            foreach (GPoint pt in line)
            {
                if (firstPass)
                {
                    firstPass = false;
                    pt0x = pt.x;
                    pt0y = pt.y;
                    // The first point only sets the starting zone.
                    pt0Zone = this.refBounds.ZoneTest(pt0x, pt0y);
                }
                else
                {
                    x0 = pt0x;
                    y0 = pt0y;
                    Zone pt1Zone = pt0Zone;
                    pt0x = pt.x;
                    pt0y = pt.y;
                    pt0Zone = this.refBounds.ZoneTest(pt0x, pt0y);

                    if (!ZoneTest.IsSafe(pt1Zone, pt0Zone))
                    {
                        if (op(x0, y0, pt0x, pt0y))
                        {
                            result = true;
                            // Without DetectOnly every screened segment is tested and can add
                            // pairs.
                            if (this.DetectOnly) break;
                        }
                    }
                }
            }
            return result;
        }


        /// <summary>
        /// Signature shared by the per-segment LineIntersects and LineIsNearTo overloads.
        /// </summary>
        private delegate bool SegmentOperation(double x0, double y0, double x1, double y1);
        /// <summary>
        /// Where the point's projection falls: before p0, within the segment, or past p1.
        /// </summary>
        private enum ProximityZone { Before, Bracketing, After }

        /// <summary>
        /// Solves for the fraction f along Ps→Pe at which it meets the infinite line through Q. It
        /// is called only after both strict straddle tests pass, so the lines are not parallel.
        /// Example: Ps (0,-1), Pe (0,1) and Q (-1,0)-(1,0) give f = 2/4 = 0.5 and the point (0,0).
        /// </summary>
        private GPoint GetIntersect(GPoint Ps, GPoint Pe, double Qsx, double Qsy, double Qex, double Qey)
        {
            var x2q = Pe.x - Ps.x;
            var y2q = Pe.y - Ps.y;
            var x2p = Qex - Qsx;
            var y2p = Qey - Qsy;
            var x1p = Ps.x - Qsx;
            var y1p = Ps.y - Qsy;
            var f = (y2p * x1p - x2p * y1p) / (x2p * y2q - y2p * x2q);
            return new GPoint(Ps.x + (f * x2q), Ps.y + (f * y2q));
        }


        private void MakeImplicit()
        {
            var implicitLine = new List<GPoint>();
            var firstPass = true;
            double x1 = 0;
            double y1 = 0;
            foreach (GPoint pt in this.refLine)
            {
                if (firstPass)
                {
                    firstPass = false;
                    x1 = pt.x;
                    y1 = pt.y;
                    implicitLine.Add(pt);
                }
                else
                {
                    double x0 = x1;
                    double y0 = y1;
                    x1 = pt.x;
                    y1 = pt.y;
                    double len = System.Math.Sqrt((x1 - x0) * (x1 - x0) + (y1 - y0) * (y1 - y0));
                    implicitLine.Add(new GPoint((y0 - y1) / len, (x1 - x0) / len));
                    implicitLine.Add(pt);
                }
            }
        }
    }
}
