/*
 * Finds the features of an S-100 query that lie within a linear distance of a line from start to
 * end. DoProximityTest gets the projected test lines and their bounds from the query and collects
 * the candidate features inside each bounds. It then tests each candidate's point, curve and
 * surface geometries with a LineTester or PolygonTester, set up from the query's flags and
 * distance calculator. Every hit goes into the returned set, and its nearest point pairs are
 * passed to query.AddOrAppend. GetLimitForCoordinateSystem turns the linear distance into
 * coordinate units when the query uses latitude/longitude.
 */
using Drasavo.Data.General;
using Drasavo.Data.Navigation;
using Drasavo.Data.Query;
using Drasavo.IO;
using Drasavo.IO.Spatial;
using Drasavo.IO.SHP;
using System.Collections.Generic;
using System;

namespace Quamero.Data.S100
{
    internal class ProximityTest
    {
        /// <summary>
        /// Parent query that supplies the projection, the spatial lookup, the tester flags and the
        /// store that receives nearest-point results.
        /// </summary>
        S100Query query;
        /// <summary>
        /// Distance handed to every tester; in latitude/longitude mode it is first converted into
        /// the limit passed to GetProjectedLineInput.
        /// </summary>
        double linearProximity;

        /// <summary>
        /// Proximity test constructor
        /// </summary>
        /// <param name="query">The parent query object</param>
        /// <param name="linearProximity">The test proximity delta</param>
        public ProximityTest(S100Query query, double linearProximity)
        {
            this.query = query;
            this.linearProximity = linearProximity;
        }
        /// <summary>
        /// Do a proximity test. Currently lines and points are supported as test geometry, and S-101 Points,
        /// Curves and Surfaces are supported as collection feature geometries.
        /// </summary>
        /// <returns>The collection of features that were found in the proximity</returns>
        public HashSet<IGMLFeature> DoProximityTest(GPoint start, GPoint end)
        {
            // The HashSet removes duplicates, so a feature matched by several geometries or input
            // lines is returned once, while each match still forwards its point pairs to the
            // query.
            HashSet<IGMLFeature> features = new();
            try
            {
                // Get the 'Projected' line that will be tested against:
                List<List<GPoint>> p_lines = new List<List<GPoint>>();
                // GetProjectedLineInput fills p_lines and grectangles in parallel, and the loop
                // indexes both with j, so entry j of grectangles must be the bounds of line j.
                List<GBounds> grectangles = new List<GBounds>();
                // Get proximity limit
                double limit = Quamero.Data.S100.ProximityTest.GetLimitForCoordinateSystem(query.AngularCoordinates, linearProximity, start, end);

                query.GetProjectedLineInput(start, end, limit, p_lines, grectangles);

                // Each line in the p_lines collection may have its own bounds, in addition the global bounds for the whole set:
                for (int j = 0; j < p_lines.Count; j++)
                {
                    List<GPoint> p_line = p_lines[j];
                    GBounds bounds_input = grectangles[j];

                    // The bounds lookup may yield a feature more than once; the set ensures each
                    // candidate is tested once per line.
                    HashSet<IGMLFeature> found_features = new();
                    foreach (IGMLFeature feature in query.FeaturesInProjectedBounds(bounds_input))
                    {
                        found_features.Add(feature);
                    }

                    // Only if there are candidates is it worth going any further:
                    if (found_features.Count != 0)
                    {
                        LineTester tester;
 
                        // One tester per input line is reused for every candidate, so
                        // NearestPoints is cleared after each recorded hit to keep one feature's
                        // pairs out of the next feature's results.
                        tester = new LineTester(p_line, bounds_input, false, linearProximity);
                        tester.DetectOnly = query.DetectOnly;
                        tester.InternalOnly = query.RejectExternalLineDetections;
                        tester.DistanceCalc = query.DistanceCalculator;

                        foreach (IGMLFeature feature in found_features)
                        {   // We can ignore this feature if the detection only flag is set and there has already been a detection in the feature:
                            // In detect-only mode, a feature that already has results from this
                            // line or an earlier one is skipped.
                            if (query.DetectOnly && (query.ResultsForFeature(feature) != null)) continue;
                            
                            foreach (IGM_Object gid in feature.Geometries.Values)
                            {
                                if (gid is GM_Point gpt)
                                {
                                    // Feature geometry is projected into the same space as p_line
                                    // before testing; the three type checks are separate ifs, so a
                                    // geometry goes through every branch its type matches.
                                    GPoint gp = query.Projection.Project(gpt.GPoint);
                                    if (tester.PointIsNearTo(gp.x, gp.y))
                                    {
                                        features.Add(feature);
                                        query.AddOrAppend(feature, tester.NearestPoints);
                                        tester.NearestPoints.Clear();
                                    }
                                }

                                if (gid is GM_Curve gcc)
                                {
                                    Shape shp = gcc.Shape;
                                    shp = shp.Project(query.Projection);
                                    if ((shp != null) && tester.LineIsNearTo(shp.Points))
                                    {
                                        features.Add(feature);
                                        query.AddOrAppend(feature, tester.NearestPoints);
                                        tester.NearestPoints.Clear();
                                        // In detect-only mode the first curve hit ends the scan of
                                        // this feature's remaining geometries.
                                        if (query.DetectOnly) break;
                                    }
                                }

                                if (gid is GM_Surface gsurf)
                                {
                                    foreach (GM_Curve gsurf_curve in gsurf.Exterior.Curves)
                                    {
                                        // A circle segment is tested analytically: its projected
                                        // centre and its radius form a circle, and any
                                        // intersections with the line through p_line[1] and
                                        // p_line[0] are recorded as single-point pairs; continue
                                        // then skips the polygon and line tests for that curve.
                                        if (gsurf_curve.Curve_Segment is GM_CircleByCenterPoint gccpt)
                                        {
                                            GPoint gp = this.query.Projection.Project(gccpt.Center.Point);
                                            double radius = ((double)(gccpt.Radius));
                                            EquationOfCircle circle_gp = new EquationOfCircle(gp, radius);
                                            List<GPoint> pts = circle_gp.GetIntersectionWithLine(p_line[1], p_line[0]);
                                            if (pts.Count > 0)
                                            {
                                                HashSet<PointPair> pp_hs = new HashSet<PointPair>();
                                                foreach (GPoint pt in pts)
                                                {

                                                    PointPair pp = new PointPair(pt);
                                                    pp_hs.Add(pp);
                                                }

                                                features.Add(feature);
                                                query.AddOrAppend(feature, pp_hs);
                                            }
                                            continue;
                                        }

                                        Shape shp_gsurf = gsurf_curve.Shape;
                                        shp_gsurf = shp_gsurf.Project(query.Projection);

                                        GBounds bounds_gsurf = shp_gsurf.Bounds;
                                        // The ring curve acts as a polygon built from the first
                                        // part of its projected shape, and the input line is the
                                        // geometry tested against it.
                                        PolygonTester pt_gsurf = new PolygonTester(shp_gsurf.PartPoints(0), bounds_gsurf, false, linearProximity);
                                        pt_gsurf.DetectOnly = query.DetectOnly;
                                        pt_gsurf.InternalOnly = query.RejectExternalLineDetections;
                                        pt_gsurf.DistanceCalc = query.DistanceCalculator;

                                        if (pt_gsurf.LineIsNearTo(p_line))
                                        {
                                            foreach (PointPair pp in pt_gsurf.NearestPoints)
                                            {
                                                // Here the surface is the tester's own geometry and
                                                // the input line is the tested one, the reverse of
                                                // the LineTester case, so each pair is swapped
                                                // before it is recorded.
                                                pp.SwapSafely();
                                            }
                                            query.AddOrAppend(feature, pt_gsurf.NearestPoints);
                                            features.Add(feature);
                                        }

                                        if (shp_gsurf != null)
                                        {
                                            // The same ring curve is also tested as a line with
                                            // the shared tester; NearestPoints is cleared whether
                                            // or not it hit, so the next curve starts empty.
                                            if (tester.LineIsNearTo(shp_gsurf.Points))
                                            {
                                                features.Add(feature);
                                                query.AddOrAppend(feature, tester.NearestPoints);
                                            }
                                            tester.NearestPoints.Clear();
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex) 
            {
                // Exceptions are handed to ExceptionHandler and not rethrown, so callers get the
                // features found before the failure.
                new ExceptionHandler(ex);
            }
            return features;
        }
        /// <summary>
        /// Projected coordinates return linearLimit unchanged. Otherwise pt is offset through
        /// GCOffsetByKM, with the argument 90 and the distance in kilometres, and the straight-line
        /// distance in degrees between the offset and original positions is returned; at the
        /// equator 1852 m becomes 1.852 km, about 0.0166 degrees.
        /// </summary>
        internal static double GetLimitForCoordinateSystem(bool coordsAreLatLong, double linearLimit, GPoint pt)
        {
            if (!coordsAreLatLong) return linearLimit;
            // Create a point at the start point
            // Offset it by a coordinate proximity figure
            // return the calculated coordinate proximity figure
            GeogPosition gp = new GeogPosition(pt);
            gp.GCOffsetByKM(90, (linearLimit / 1000));
            return Math.Sqrt(((gp.Latitude - pt.y) * (gp.Latitude - pt.y)) + ((gp.Longitude - pt.x) * (gp.Longitude - pt.x)));
        }
        /// <summary>
        /// The limit is computed at whichever endpoint has the larger absolute latitude, with start
        /// used on a tie; for start y = 10 and end y = -50 the end point is used.
        /// </summary>
        internal static double GetLimitForCoordinateSystem(bool coordsAreLatLong, double linearLimit, GPoint start, GPoint end)
        {
            if (!coordsAreLatLong) return linearLimit;
            GeogPosition gp_start = new GeogPosition(start);
            gp_start.GCOffsetByKM(90, (linearLimit / 1000));
            GeogPosition gp_end = new GeogPosition(end);
            gp_end.GCOffsetByKM(90, (linearLimit / 1000));

            if (Math.Abs(start.y) < Math.Abs(end.y))
            {
                return Quamero.Data.S100.ProximityTest.GetLimitForCoordinateSystem(true, linearLimit, end);
            } else
            {
                return Quamero.Data.S100.ProximityTest.GetLimitForCoordinateSystem(true, linearLimit, start);
            }
        }
    }
}
