/*
 * Answers spatial queries over S-100 GML features: which features contain or lie near a point,
 * cross or lie near a polyline, or intersect a polygon. Input coordinates are projected with the
 * current Projection and then wrapped or duplicated across the dateline limits. Each search area
 * first narrows candidates through FeaturesInProjectedBounds, which applies PreFilter and a
 * bounding-box test to either the fixed feature set or the features in Models. The candidates are
 * then checked geometry by geometry with point, line or polygon testers that share this instance's
 * DetectOnly, InternalOnly and distance settings. Point and line queries collect matches in the
 * shared queryResults set, and line queries also record nearest point pairs per feature ID for
 * ResultsForFeature to read back.
 */
using System;
using System.Collections.Generic;
using Quamero.Data.IHO.Model;
using Drasavo.Data.Query;
using Drasavo.Data.Navigation;
using Drasavo.IO.Spatial;
using Drasavo.IO.SHP;
using System.Linq;

namespace Quamero.Data.S100
{
    /// <summary>
    /// One instance keeps query state between calls, so the results of one query are replaced by
    /// the next point or line query on the same instance.
    /// </summary>
    public class S100Query : IQuery
    {
        /// <summary>
        /// A predicate that takes a S-100 feature and returns true if it should be included in search operations.
        /// Generally, this is used for filtering by attributes, but you could use it for other purposes as well.
        /// </summary>
        public Predicate<IGMLFeature> YES = (IGMLFeature f) => { return true; };
        /// <summary>
        /// NO rejects every feature; assigned to PreFilter it makes every candidate search come
        /// back empty, since FeaturesInProjectedBounds applies PreFilter before anything else.
        /// </summary>
        public Predicate<IGMLFeature> NO = (IGMLFeature f) => { return false; };
        /// <summary>
        /// Called for each candidate feature before its bounds are tested; the constructor replaces
        /// a null filter with YES, but a null assigned here later is stored as it is.
        /// </summary>
        public Predicate<IGMLFeature> PreFilter
        {
            get
            {
                return data_set_ident_filter;
            }
            set
            {
                data_set_ident_filter = value;
            }
        }
        Predicate<IGMLFeature> data_set_ident_filter;
        /// <summary>
        /// Set only through the Projection property, which never stores null; dateline and
        /// distanceCalculator are rebuilt from it each time it is assigned.
        /// </summary>
        private IProjection projection;
        private Dateline dateline;
        private Distance distanceCalculator;
        /// <summary>
        /// Searched only when no fixed set was given to the constructor; null entries are skipped,
        /// and a feature found in several data sets is returned once because candidates are
        /// gathered in a set.
        /// </summary>
        public HashSet<S100GMLDataSet> Models = new HashSet<S100GMLDataSet>();
        /// <summary>
        /// Shared by the point and line queries: each clears it at the start and adds matches to
        /// it, and with DetectOnly on it also marks the features that need no further testing.
        /// </summary>
        private HashSet<IGMLFeature> queryResults = new HashSet<IGMLFeature>();
        /// <summary>
        /// Tracks features already checked to avoid multiple checks of overlapping tiles.
        /// </summary>
        private HashSet<IGMLFeature> toSkip = new HashSet<IGMLFeature>();

        /// <summary>
        /// Tracks points that are the nearest points for pairs of features.  Arranged in a dictionary by the ID of the query feature.
        /// </summary>
        private Dictionary<string, HashSet<PointPair>> featureResults = new Dictionary<string, HashSet<PointPair>>();
        /// <summary>
        /// Null unless a feature collection was passed to the constructor; when present it replaces
        /// Models as the only source of candidates.
        /// </summary>
        private readonly HashSet<IGMLFeature> fixedSet;

        /// <summary>
        /// When true, a feature already matched in the current query is skipped in later search
        /// cells, dateline copies or segments, and the flag is passed to every tester.
        /// </summary>
        public bool DetectOnly { get; set; }
        /// <summary>
        /// These flags determine special cases in the line detection process.
        /// </summary>
        public bool TestSetNonOverlapping { get; set; }
        /// <summary>
        /// If true, line data points may be expressed as decimal lat/long degrees rather than projected coordinates, in which case, distances will be calculated along curves of latitude or longitude.
        /// </summary>
        public bool AngularCoordinates { get; set; }
        /// <summary>
        /// Passed to the line and polygon testers as their InternalOnly setting.
        /// </summary>
        public bool RejectExternalLineDetections { get; set; }
        /// <summary>
        /// If true, counts the features that touch the given bounds exactly.
        /// </summary>
        public bool AcceptEdgePoints { get; set; }

        /// <summary>
        /// Assigning this also replaces the dateline helper, built from the projection's western
        /// and eastern limits, and the distance calculator, so both always follow the current
        /// projection.
        /// </summary>
        public IProjection Projection
        {
            get
            {
                return projection;
            }
            set
            {
                // A null value falls back to NullProjection, so the dependent helpers below can
                // always be built.
                if (value != null)
                    projection = value;
                else
                    projection = new NullProjection();
                dateline = new Dateline(projection.WesternLimit, projection.EasternLimit);
                distanceCalculator = new Distance(projection);
            }
        }

        /// <summary>
        /// Delegates with no fixed set, so candidates come from Models.
        /// </summary>
        public S100Query(Predicate<IGMLFeature> preFilter = null) : this(null, preFilter)
        {
        }

        /// <summary>
        /// Defaults: angular coordinates, edge points accepted, DetectOnly on, external line
        /// detections kept and non-overlapping mode off.
        /// </summary>
        public S100Query(IEnumerable<IGMLFeature> fixedSet, Predicate<IGMLFeature> preFilter = null)
        {

            AngularCoordinates = true;
            RejectExternalLineDetections = false;
            // Assigning through the property rather than the field also creates the dateline and
            // distance helpers that every query needs.
            Projection = new NullProjection();
            TestSetNonOverlapping = false;
            AcceptEdgePoints = true;
            DetectOnly = true;

            if (fixedSet != null)
            {
                // Copying into a new HashSet drops duplicate features and detaches the set from
                // later changes to the caller's collection.
                this.fixedSet = new HashSet<IGMLFeature>(fixedSet);
            }
            // A missing filter becomes YES, so every feature passes the prefilter.
            PreFilter = preFilter != null ? preFilter : YES;
        }

        /// <summary>
        /// Only features implementing IGMLFeature can have entries; any other ICellFeature, or a
        /// feature with no recorded pairs, yields null.
        /// </summary>
        public HashSet<PointPair> ResultsForFeature(ICellFeature cf)
        {
            HashSet<PointPair> pp = null;
            if (cf is IGMLFeature)
                featureResults.TryGetValue(((IGMLFeature)cf).GMLID, out pp);
            return pp;
        }

        /// <summary>
        /// Takes bounds in source coordinates and projects them before the candidate search.
        /// </summary>
        private IEnumerable<IGMLFeature> FeaturesInBounds(GBounds bounds)
        {
            return FeaturesInProjectedBounds(bounds.Project(Projection));
        }

        public IEnumerable<IGMLFeature> FeaturesContainingPoint(GPoint point)
        {
            // After projection the x coordinate is moved once by the dateline range if it falls
            // outside the western or eastern limit, so a point just past one limit is searched at
            // its matching position inside.
            GPoint u = Projection.Project(point);
            if (u.x < dateline.WesternLimit)
                u.x += dateline.Range;
            else if (u.x > dateline.EasternLimit)
                u.x -= dateline.Range;
            queryResults.Clear();
            // A zero distance gives a degenerate box at the point plus any dateline copies; each
            // entry pairs a possibly shifted point with its own box.
            foreach (KeyValuePair<GPoint, GBounds> kv in GetProjectedPointSearches(u, 0.0))
            {
                var CellFeatures = FeaturesInProjectedBounds(kv.Value);

                var x = kv.Key.x;
                var y = kv.Key.y;

                // Coincidence uses the fixed Query.cCoincidence tolerance rather than a
                // caller-supplied distance.
                var so = new PointTester(kv.Key, false, Query.cCoincidence);
                so.DetectOnly = DetectOnly;
                so.DistanceCalc = distanceCalculator;

                foreach (IGMLFeature f in CellFeatures)
                {
                    // With DetectOnly, a feature matched for an earlier dateline copy is not
                    // tested again.
                    if (DetectOnly && queryResults.Contains(f))
                        continue;
                    foreach (var geo in f.Geometries.Values)
                    {
                        if (geo is GM_Point)
                        {
                            if (so.PointIsCoincident(((GM_Point)geo).Shape.Points[0].x, ((GM_Point)geo).Shape.Points[0].y))
                            {
                                queryResults.Add(f);
                                // One matching geometry is enough; the feature's remaining
                                // geometries are skipped.
                                break;
                            }
                        }
                        else if (geo is GM_Curve)
                        {
                            // The curve is projected before testing, and only the first part of
                            // the projected shape goes to the tester.
                            Shape shape = ((GM_Curve)geo).Shape.Project(Projection);
                            var lo = new LineTester(shape.Part(0), shape.Bounds, false, Query.cCoincidence);
                            lo.DetectOnly = DetectOnly;
                            lo.InternalOnly = RejectExternalLineDetections;
                            lo.DistanceCalc = distanceCalculator;
                            if (lo.PointIsCoincident(x, y))
                            {
                                queryResults.Add(f);
                                break;
                            }
                        }
                        else if (geo is GM_Surface)
                        {
                            foreach (GM_Curve exterior in ((GM_Surface)geo).Exterior.Curves)
                            {
                                Shape shape = exterior.Shape.Project(Projection);
                                // Each exterior curve is projected and all its parts are handed to
                                // a PolygonTester together with that curve's own bounds.
                                var polytest = new PolygonTester(shape.AllParts(), shape.Bounds, false, Query.cCoincidence);
                                polytest.DetectOnly = DetectOnly;
                                polytest.InternalOnly = RejectExternalLineDetections;
                                polytest.DistanceCalc = distanceCalculator;
                                if (!polytest.PointIsCoincident(x, y))
                                    break;
                                queryResults.Add(f);
                                break;
                            }
                        }
                    }
                    // In non-overlapping mode the scan of this search cell stops as soon as the
                    // query has any match at all.
                    if (TestSetNonOverlapping && queryResults.Count > 0)
                        break;
                }
            }
            // Returns a copy, so the caller's list survives later queries that clear queryResults.
            return queryResults.ToList<IGMLFeature>();
        }

        public IEnumerable<IGMLFeature> FeaturesContainingPoint(double x, double y)
        {
            return FeaturesContainingPoint(new GPoint(x, y));
        }

        /// <summary>
        /// Query based on point search with non-zero limit.
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public IEnumerable<IGMLFeature> FeaturesNearPoint(GPoint point, double linearDistance)
        {
            GPoint u = Projection.Project(point);

            if (u.x < dateline.WesternLimit)
                u.x += dateline.Range;
            else if (u.x > dateline.EasternLimit)
                u.x -= dateline.Range;
            // The search box half-width is converted to coordinate units when AngularCoordinates
            // is set, while the testers below still receive the original linearDistance together
            // with the distance calculator.
            double distance = GetLimitForCoordinateSystem(AngularCoordinates, linearDistance, u);
            queryResults.Clear();
            foreach (KeyValuePair<GPoint, GBounds> kv in GetProjectedPointSearches(u, distance))
            {
                IEnumerable<IGMLFeature> CellFeatures = FeaturesInProjectedBounds(kv.Value);

                var x = kv.Key.x;
                var y = kv.Key.y;

                PointTester pp = new PointTester(kv.Key, false, linearDistance);
                pp.DetectOnly = DetectOnly;
                pp.DistanceCalc = distanceCalculator;
                int counter = 0;

                foreach (IGMLFeature f in CellFeatures)
                {
                    counter++;
                    if (DetectOnly && queryResults.Contains(f))
                        continue;
                    // An exception thrown while testing a feature's geometries is caught and
                    // discarded, and the loop moves to the next feature; a match added before the
                    // exception stays in the results.
                    try
                    {
                        foreach (var geo in f.Geometries.Values)
                        {
                            if (geo is GM_Point)
                            {
                                if (pp.PointIsNearTo(((GM_Point)geo).Shape.Points[0].x, ((GM_Point)geo).Shape.Points[0].y))
                                {
                                    queryResults.Add(f);
                                    break;
                                }
                            }
                            else if (geo is GM_Curve)
                            {
                                Shape b = ((GM_Curve)geo).Shape.Project(Projection);
                                // A null projection result skips only this geometry, not the
                                // feature's other geometries.
                                if (b == null)
                                    continue;
                                var pb = b.Part(0);

                                if (new LineTester(pb, b.Bounds, false, linearDistance)
                                {
                                    DetectOnly = DetectOnly,
                                    InternalOnly = RejectExternalLineDetections,
                                    DistanceCalc = distanceCalculator
                                }.PointIsNearTo(x, y))
                                {
                                    queryResults.Add(f);
                                    break;
                                }
                            }
                            else if (geo is GM_Surface)
                            {
                                // Surfaces are tested by distance to the first part of each
                                // exterior outline with a LineTester; the first outline within
                                // range adds the feature.
                                foreach (GM_Curve exterior in ((GM_Surface)geo).Exterior.Curves)
                                {
                                    Shape b = exterior.Shape.Project(Projection);
                                    if (b != null)
                                    {
                                        var pb = b.Part(0);
                                        if (!new LineTester(pb, b.Bounds, false, linearDistance)
                                        {
                                            DetectOnly = DetectOnly,
                                            InternalOnly = RejectExternalLineDetections, 
                                            DistanceCalc = distanceCalculator
                                        }.PointIsNearTo(x, y))
                                            continue;
                                        queryResults.Add(f);
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    catch
                    {
                    }
                }
            }
            // Returns the shared set itself, unlike FeaturesContainingPoint, so its contents
            // change when this instance runs another point or line query.
            return queryResults;
        }


        /// <summary>
        /// Query based on point search with non-zero limit.
        /// </summary>
        /// <param name="distance"></param>
        /// <returns></returns>
        public IEnumerable<IGMLFeature> FeaturesNearPoint(double x, double y, double distance)
        {
            return FeaturesNearPoint(new GPoint(x, y), distance);
        }

        /// <summary>
        /// Query on a line.  The "results" recorded in this case are the near points detected between the SampleQueries and a feature edge.
        /// </summary>
        /// <param name="line"></param>
        /// <returns></returns>
        public HashSet<IGMLFeature> FeaturesIntersectingLine(IEnumerable<GPoint> line)
        {
            // Near points from intersections are appended to featureResults, which this method
            // does not clear, so pairs from earlier line queries on the same instance remain
            // readable.
            return RunLineTest(line, DoLineIntersection);
        }

        /// <summary>
        /// Query on a line.  Near points are recorded as search results, just like in the point query case.
        /// </summary>
        /// <param name="line"></param>
        /// <param name="linearProximity"></param>
        /// <returns></returns>
        public HashSet<IGMLFeature> FeaturesNearLine(IEnumerable<GPoint> line, double linearProximity)
        {
            ProximityTest tester = new ProximityTest(this, linearProximity);
            // featureResults is cleared first, so ResultsForFeature afterwards reports only the
            // near points found by this query.
            featureResults.Clear();
            return RunLineTest(line, tester.DoProximityTest);
        }

        public List<IGMLFeature> S101FeaturesIntersectingPolygon(IEnumerable<GPoint> perimeter, GBounds bounds)
        {
            // Wraps the single perimeter as a polygon with no holes.
            return FeaturesIntersectingPolygon(new IEnumerable<GPoint>[] { perimeter }, bounds);
        }

        /// <summary>
        /// Query on a polygon with holes, returning the features whose geometries intersect it.
        /// </summary>
        /// <param name="polygonWithHoles"></param>
        /// <param name="bounds"></param>
        private List<IGMLFeature> FeaturesIntersectingPolygon(IEnumerable<IEnumerable<GPoint>> polygonWithHoles, GBounds bounds)
        {
            // Each ring is projected in order, the first being the perimeter and any others holes,
            // and all of them go to one PolygonTester.
            List<List<GPoint>> polyList = new List<List<GPoint>>();
            foreach (var singleShape in polygonWithHoles)
            {
                List<GPoint> pList = new List<GPoint>();
                polyList.Add(pList);
                foreach (GPoint p in singleShape)
                    pList.Add(Projection.Project(p));
            }
            // bounds is given in source coordinates; it is projected here for the tester, and
            // FeaturesInBounds projects it separately for the candidate search.
            GBounds u = bounds.Project(Projection);
            // Uses its own list instead of queryResults, so this query leaves point and line
            // results untouched; no dateline copies are searched.
            List<IGMLFeature> results = new List<IGMLFeature>();
            var so = new PolygonTester(polyList, u, false, Query.cCoincidence);
            foreach (IGMLFeature f in FeaturesInBounds(bounds))
            {
                foreach (var geo in f.Geometries.Values)
                {
                    if (geo is GM_Point)
                    {
                        GM_Point point = geo as GM_Point;
                        if (so.PointIsCoincident(point.X, point.Y))
                        {
                            results.Add(f);
                            break;
                        }
                    }
                    else if (geo is GM_Curve)
                    {
                        Shape shape2 = ((GM_Curve)geo).Shape.Project(Projection);
                        if (shape2 == null)
                            continue;
                        var pList2 = shape2.Part(0);

                        // Only the first part of the projected curve is tested for crossing the
                        // polygon.
                        if (so.LineIntersects(pList2))
                            results.Add(f);
                    }
                    else if (geo is GM_Surface)
                    {
                        // A surface is compared through the first part of its whole projected
                        // shape and that shape's bounds.
                        Shape gs = ((GM_Surface)geo).Shape.Project(Projection);
                        if (gs != null)
                        {
                            var pList2 = gs.Part(0);
                            if (so.PolygonIntersects(pList2, gs.Bounds))
                                results.Add(f);
                        }
                    }
                }
            }
            return results;
        }

        /// <summary>
        /// bounds must already be projected. Each candidate passes three checks in order:
        /// PreFilter, absence from toSkip, and a bounding-box overlap from
        /// IntersectsProjectedBounds. Each call builds a new set.
        /// </summary>
        public IEnumerable<IGMLFeature> FeaturesInProjectedBounds(GBounds bounds)
        {
            var results = new HashSet<IGMLFeature>();

            // A fixed set, when present, is the only source, and Models is not read.
            if (fixedSet != null)
            {
                foreach (var f in fixedSet)
                {
                    if (!PreFilter(f)) continue;
                    if (toSkip.Contains(f)) continue;
                    if (!IntersectsProjectedBounds(f, bounds)) continue;
                    results.Add(f);
                }
                return results;
            }

            foreach (var model in Models)
            {
                if (model == null) continue;
                foreach (var f in model.Features)
                {
                    if (!PreFilter(f)) continue;
                    if (toSkip.Contains(f)) continue;
                    if (!IntersectsProjectedBounds(f, bounds)) continue;
                    results.Add(f);
                }
            }
            return results;
        }

        /// <summary>
        /// Builds the segment and its bounding box widened by offset on every side, appending them
        /// to the two output lists at matching indexes; when the box passes a dateline limit, a
        /// shifted copy of both is appended too. For example, with limits -180 and 180 and a range
        /// of 360, start (170,0), end (179,5) and offset 2 give a box from (168,-2) to (181,7);
        /// because 181 passes the eastern limit, a segment from (-190,0) to (-181,5) with box
        /// (-192,-2) to (-179,7) is added.
        /// </summary>
        public void GetProjectedLineInput(GPoint start, GPoint end, double offset, List<List<GPoint>> linesOut, List<GBounds> boundsOut)
        {
            List<GPoint> p = new List<GPoint>();
            p.Add(start);
            p.Add(end);
            linesOut.Add(p);
            double a = 0;
            double b = 0;
            double c = 0;
            double d = 0;

            // The two comparisons order the coordinates, so a and b are always the larger x and y
            // plus offset and c and d the smaller minus offset, whichever way the segment runs.
            if (end.x > start.x)
            {
                a = end.x + offset;
                c = start.x - offset;
            }
            else
            {
                a = start.x + offset;
                c = end.x - offset;
            }

            if (end.y > start.y)
            {
                b = end.y + offset;
                d = start.y - offset;
            }
            else
            {
                b = start.y + offset;
                d = end.y - offset;
            }
            GBounds gb = new GBounds(c, d, a, b);
            boundsOut.Add(gb);

            // The two checks are independent, so a box that passes both limits produces two
            // shifted copies.
            if (a > dateline.EasternLimit)
            {
                List<GPoint> npl = new List<GPoint>();
                foreach (GPoint n in p)
                    npl.Add(n.Clone(-dateline.Range, 0));
                linesOut.Add(npl);
                boundsOut.Add(gb.Clone(-dateline.Range, 0));
            }
            if (c < dateline.WesternLimit)
            {
                List<GPoint> npl = new List<GPoint>();
                foreach (GPoint n in p)
                    npl.Add(n.Clone(dateline.Range, 0));
                linesOut.Add(npl);
                boundsOut.Add(gb.Clone(dateline.Range, 0));
            }
        }

        /// <summary>
        /// Returns null when the feature has no recorded pairs; the stored points are in source
        /// coordinates because AddOrAppend deprojects them.
        /// </summary>
        public HashSet<PointPair> ResultsForFeature(IGMLFeature f)
        {
            HashSet<PointPair> pp = null;
            featureResults.TryGetValue(f.GMLID, out pp);
            return pp;
        }

        /// <summary>
        /// Using this DistanceCalculator after a Query will allow GProjection of the original feature matches to another coordinate space, if the data was in LongLat.
        /// </summary>
        public Distance DistanceCalculator
        {
            get { return distanceCalculator; }
        }

        /// <summary>
        /// Builds the search bounds around a projected point, adding copies shifted across the dateline where the bounds reach past it.
        /// </summary>
        /// <param name="point">The projected point to search around.</param>
        /// <param name="distance"></param>
        /// <returns></returns>
        private Dictionary<GPoint, GBounds> GetProjectedPointSearches(GPoint point, double distance)
        {
            // A square of half-width distance around the point, with left, bottom, right and top
            // in that order.
            GBounds b = new GBounds(point.x - distance, point.y - distance, point.x + distance, point.y + distance);
            Dictionary<GPoint, GBounds> kvSet = new Dictionary<GPoint, GBounds>();
            kvSet.Add(point, b);
            // Shifted copies are kept only while they still reach the span between the limits.
            // With limits -180 and 180 and a range of 360, x 179 and distance 2 give a box from
            // 177 to 181; shifted west it spans -183 to -179, which reaches -180, so it is added
            // under the point at x -181, while the east copy starting at 537 is dropped.
            GBounds g = b.Clone(-dateline.Range, 0);
            if (g.right >= dateline.WesternLimit)
                kvSet.Add(point.Clone(-dateline.Range, 0), g);
            GBounds h = b.Clone(dateline.Range, 0);
            if (h.left <= dateline.EasternLimit)
                kvSet.Add(point.Clone(dateline.Range, 0), h);
            return kvSet;
        }

        /// <summary>
        /// A per-segment operation; RunLineTest calls it once per segment, or twice for a segment
        /// that crosses the dateline, and adds whatever it returns to queryResults.
        /// </summary>
        delegate HashSet<IGMLFeature> LineOperation(GPoint start, GPoint end);

        /// <summary>
        /// Records the features whose geometries intersect the line segment from start to end, along with the nearest points found.
        /// </summary>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <returns></returns>
        private HashSet<IGMLFeature> DoLineIntersection(GPoint start, GPoint end)
        {
            List<List<GPoint>> linesIn = new List<List<GPoint>>();
            List<GBounds> bounds = new List<GBounds>();
            // With zero offset the search box is the segment's own bounding box, plus a shifted
            // copy for each dateline limit it passes.
            GetProjectedLineInput(start, end, 0, linesIn, bounds);
            for (int i = 0; i < linesIn.Count; i++)
            {
                List<GPoint> pl = linesIn[i];
                GBounds qb = bounds[i];
                HashSet<IGMLFeature> CellFeatures = new HashSet<IGMLFeature>();

                // Gathering the candidates first lets the empty check skip building a tester for
                // cells with no candidates.
                foreach (IGMLFeature f in FeaturesInProjectedBounds(qb))
                    CellFeatures.Add(f);
                if (CellFeatures.Count == 0)
                    continue;

                // The tester is built around the query segment, and its NearestPoints collect the
                // pairs found while testing curves.
                var so = new LineTester(pl, qb, false, Query.cCoincidence);
                so.DetectOnly = DetectOnly;
                so.InternalOnly = RejectExternalLineDetections;
                so.DistanceCalc = distanceCalculator;

                foreach (IGMLFeature f in CellFeatures)
                {
                    // queryResults persists for the whole line query, so with DetectOnly a feature
                    // matched on an earlier segment or copy is not tested again.
                    if (DetectOnly && queryResults.Contains(f))
                        continue;
                    foreach (var geo in f.Geometries.Values)
                    {
                        if (geo is GM_Point)
                        {
                            if (so.PointIsCoincident(((GM_Point)geo).Shape.Points[0].x, ((GM_Point)geo).Shape.Points[0].y))
                            {
                                queryResults.Add(f);
                                break;
                            }
                        }
                        else if (geo is GM_Curve)
                        {
                            Shape b = ((GM_Curve)geo).Shape.Project(Projection);
                            if (b == null)
                                continue;
                            // The whole point list of the projected curve, not just its first
                            // part, is tested against the segment.
                            if (so.LineIntersects(b.Points))
                            {
                                queryResults.Add(f);
                                AddOrAppend(f, so.NearestPoints);
                                // The same tester serves every feature in the cell, so its pairs
                                // are cleared after copying to keep the next matching curve's
                                // pairs apart.
                                so.NearestPoints.Clear();
                                break;
                            }
                        }
                        else if (geo is GM_Surface)
                        {
                            foreach (GM_Curve exterior in ((GM_Surface)geo).Exterior.Curves)
                            {
                                // Circle exteriors are skipped here, although
                                // IntersectsProjectedBounds still uses them in its bounding-box
                                // check.
                                if (exterior.Curve_Segment is GM_CircleByCenterPoint)
                                    continue;

                                Shape shape = exterior.Shape.Project(Projection);
                                var polytest = new PolygonTester(shape.AllParts(), shape.Bounds, false, Query.cCoincidence);
                                polytest.DetectOnly = DetectOnly;
                                polytest.DistanceCalc = distanceCalculator;
                                polytest.AcceptEdgePoints = AcceptEdgePoints;
                                if (TestSetNonOverlapping)
                                    polytest.HoleCheckRequired = featureResults.Count == 0;

                                if (!polytest.LineIntersects(pl))
                                    break;

                                // Pairs from the polygon tester pass through SwapSafely before
                                // they are stored, whereas pairs from the line tester are stored
                                // unchanged.
                                foreach (PointPair o in polytest.NearestPoints)
                                    o.SwapSafely();

                                AddOrAppend(f, polytest.NearestPoints);
                                queryResults.Add(f);
                                break;
                            }
                        }
                    }
                }
            }
            // Matches are written straight into queryResults above, so the set returned here is
            // always empty and adds nothing in RunLineTest.
            return new HashSet<IGMLFeature>();
        }

        /// <summary>
        /// Executes line test based on the operator passed.  Will recognize when the line crosses the date line and takes the appropriate action to run a second test.
        /// </summary>
        /// <param name="line"></param>
        /// <param name="op"></param>
        /// <returns></returns>
        private HashSet<IGMLFeature> RunLineTest(IEnumerable<GPoint> line, LineOperation op)
        {
            // Clearing starts a new result set; operations such as DoLineIntersection also add to
            // it directly, not only through their return values.
            queryResults.Clear();
            GPoint start, end;
            end = new GPoint();
            bool first = true;
            GPoint projected;

            foreach (GPoint p in line)
            {
                projected = Projection.Project(p);
                // The first point only seeds end; each later point forms a segment with the one
                // before it, so a line with fewer than two points runs no test and returns an
                // empty set.
                if (first)
                {
                    end = projected;
                    first = false;
                    continue;
                }
                start = end;
                end = projected;
                // Crossing detection compares only the projected x values of the segment's ends.
                var dc = dateline.NumericalCrossing(start.x, end.x);
                if (dc != DatelineCrossing.None)
                {
                    GPoint start0 = start;
                    GPoint end0 = end;
                    GPoint start1 = start;
                    GPoint end1 = end;
                    // A crossing segment is tested twice: once with its end moved by the range to
                    // the start's side and once with its start moved to the end's side. If a
                    // segment from x 170 to x -170 with a range of 360 is reported as EastToWest,
                    // the tests run from 170 to 190 and from -190 to -170.
                    if (dc == DatelineCrossing.EastToWest)
                    {
                        start1.x -= dateline.Range;
                        end0.x += dateline.Range;
                    }
                    else
                    {
                        start1.x += dateline.Range;
                        end0.x -= dateline.Range;
                    }
                    foreach (var cf in op(start0, end0))
                        queryResults.Add(cf);
                    foreach (var cf in op(start1, end1))
                        queryResults.Add(cf);
                    continue;
                }
                foreach (var cf in op(start, end))
                    queryResults.Add(cf);
            }
            // Returns the shared set, which the next point or line query on this instance clears.
            return queryResults;
        }

        /// <summary>
        /// A coarse test for picking candidates: each geometry is reduced to a point or bounding
        /// box in projected coordinates and compared with bounds, and exact testing is left to the
        /// query methods.
        /// </summary>
        internal bool IntersectsProjectedBounds(IGMLFeature testFeature, GBounds bounds)
        {
            bool intersects = false;
            foreach (IGM_Object geo in testFeature.Geometries.Values)
            {
                // The loop stops once any geometry has matched, so a feature with several
                // geometries counts if any one of them intersects the bounds.
                if (intersects)
                    break;
                // A point geometry is projected and must lie inside the bounds.
                if (geo is GM_Point)
                    intersects = bounds.Contains(projection.Project(((GM_Point)geo).GPoint));
                else if (geo is GM_Curve)
                {
                    if (((GM_Curve)geo).Curve_Segment is GM_CircleByCenterPoint)
                    {
                        GM_CircleByCenterPoint circle = ((GM_Curve)geo).Curve_Segment as GM_CircleByCenterPoint;
                        GeogPosition gc = circle.Center;
                        // The circle's box is built in longitude and latitude by dividing the
                        // radius by a fixed factor and is then projected. For example, a radius of
                        // 222639.8 gives 2, so a center at longitude 10 and latitude 50 yields a
                        // box from (8, 48) to (12, 52).
                        double radius = circle.Radius / 111319.9;
                        GBounds b = new GBounds(gc.Longitude - radius, gc.Latitude - radius, gc.Longitude + radius, gc.Latitude + radius);
                        intersects = bounds.Intersects(b.Project(Projection));
                    }
                    else
                        intersects = bounds.Intersects(((GM_Curve)geo).Shape.Bounds.Project(Projection));
                }
                else if (geo is GM_CompositeCurve)
                {
                    // A composite curve matches if the projected box of any one of its member
                    // curves overlaps.
                    foreach (GM_Curve gc in ((GM_CompositeCurve)geo).Curves)
                    {
                        if (bounds.Intersects(gc.Shape.Bounds.Project(Projection)))
                        {
                            intersects = true;
                            break;
                        }
                    }
                }
                else if (geo is GM_Surface)
                {
                    foreach (GM_Curve exterior in ((GM_Surface)geo).Exterior.Curves)
                    {
                        if (exterior.Curve_Segment is GM_CircleByCenterPoint)
                        {
                            GM_CircleByCenterPoint circle = exterior.Curve_Segment as GM_CircleByCenterPoint;
                            GeogPosition gc = circle.Center;
                            double radius = circle.Radius / 111319.9;
                            GBounds b = new GBounds(gc.Longitude - radius, gc.Latitude - radius, gc.Longitude + radius, gc.Latitude + radius);
                            intersects = bounds.Intersects(b.Project(Projection));
                            // For a circle exterior, a miss moves on to the next exterior curve
                            // and a hit ends the loop.
                            if (!intersects)
                                continue;
                            break;
                        }
                        if (!bounds.Intersects(exterior.Shape.Bounds.Project(Projection)))
                            continue;
                        intersects = true;
                        break;
                    }
                }
            }
            return intersects;
        }

        /// <summary>
        /// Returns linearLimit unchanged when the coordinates are projected. For lat/long it
        /// offsets a copy of the point with GCOffsetByKM, passing 90 and the limit divided by 1000,
        /// and returns the straight-line distance in degrees between the two positions, which
        /// serves as a search half-width in coordinate units.
        /// </summary>
        internal static double GetLimitForCoordinateSystem(bool coordsAreLatLong, double linearLimit, GPoint pt)
        {
            if (!coordsAreLatLong)
                return linearLimit;
            GeogPosition p1 = new GeogPosition(pt);
            p1.GCOffsetByKM(90, linearLimit / 1000);
            return Math.Sqrt((p1.Latitude - pt.y) * (p1.Latitude - pt.y) + (p1.Longitude - pt.x) * (p1.Longitude - pt.x));
        }

        /// <summary>
        /// Appends the given pairs under the feature's GMLID and creates the set on first use, so
        /// repeated matches of one feature across segments or dateline copies accumulate in one
        /// set.
        /// </summary>
        internal void AddOrAppend(IGMLFeature f, HashSet<PointPair> results)
        {
            HashSet<PointPair> pp = null;
            if (!featureResults.TryGetValue(f.GMLID, out pp))
            {
                pp = new HashSet<PointPair>();
                featureResults[f.GMLID] = pp;
            }
            foreach (PointPair p in results)
            {
                // Points are deprojected back to source coordinates before storage, and a missing
                // Other stays null.
                GPoint a = Projection.Deproject(p.This);
                PointPair np = new PointPair(a, null);
                if (p.Other != null)
                    np.Other = Projection.Deproject((GPoint)p.Other);
                pp.Add(np);
            }

        }
    }
}
