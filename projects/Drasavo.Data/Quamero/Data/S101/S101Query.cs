/*
 * Answers spatial queries over S-101 features: which features contain or lie near a point,
 * intersect or lie near a line, intersect a polygon, or touch a given point, line or area feature.
 * Candidates come from a fixed feature set or from every added cell model. They are filtered by
 * PreFilter, the toSkip set and a bounding-box test in projected coordinates, then tested by
 * geometric primitive with the point, line and polygon testers. Inputs are projected with
 * Projection, and searches near the dateline are repeated on copies shifted by the dateline range.
 * Matches gather in the shared queryResults set, and line queries also record nearest-point pairs
 * per feature Identifier for ResultsForFeature, so queries on one instance share and overwrite
 * this state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quamero.Data.S100;

namespace Quamero.Data.S101 {
    public class S101Query : Drasavo.Data.Query.IQuery {
        /// <summary>
        /// Tolerance handed to the testers in the coincidence, line intersection and polygon
        /// queries; the proximity queries pass their own distance to the testers instead.
        /// </summary>
        public const double cCoincidence = 0.0000001;
        /// <summary>
        /// Accepts every feature; the constructor installs it as PreFilter when none is given, so
        /// by default no candidate is rejected by the filter.
        /// </summary>
        public Predicate<Drasavo.Data.IHO.IFeature> YES = (Drasavo.Data.IHO.IFeature f) => { return true; };
        public Predicate<Drasavo.Data.IHO.IFeature> NO = (Drasavo.Data.IHO.IFeature f) => { return false; };
        /// <summary>
        /// When non-null, candidates and touching features are drawn only from this set, and the
        /// added models are not read at all.
        /// </summary>
        HashSet<Drasavo.Data.IHO.IFeature> fixedSet;
        /// <summary>
        /// Shared by the point, near-point and line queries: each clears it at its start,
        /// DetectOnly consults it to skip features already matched, and some queries hand it back
        /// to the caller without copying.
        /// </summary>
        HashSet<Drasavo.Data.IHO.IFeature> queryResults = new HashSet<Drasavo.Data.IHO.IFeature>();
        /// <summary>
        /// Searched in full when there is no fixed set; the candidate loop declares its variable as
        /// S101ENCDataModel, so each model added must be of that type, while null entries are
        /// passed over.
        /// </summary>
        HashSet<Quamero.Data.IHO.Model.ICellDataModel> models = new HashSet<Quamero.Data.IHO.Model.ICellDataModel>();
        Dictionary<ulong, Drasavo.IO.SHP.Shape> shapeCache = new Dictionary<ulong, Drasavo.IO.SHP.Shape>();
        /// <summary>
        /// Features left out of every candidate search. The feature-based queries replace it before
        /// searching; the plain point, near, line and polygon queries leave it untouched, so skips
        /// from an earlier feature query still apply to them.
        /// </summary>
        HashSet<Drasavo.Data.IHO.IFeature> toSkip = new HashSet<Drasavo.Data.IHO.IFeature>();
        /// <summary>
        /// Nearest-point pairs per feature Identifier, already deprojected by AddOrAppend. Only
        /// FeaturesNearLine clears it, so line intersection results are added to whatever an
        /// earlier query left here.
        /// </summary>
        Dictionary<ulong, HashSet<Drasavo.Data.Query.PointPair>> featureResults = new Dictionary<ulong, HashSet<Drasavo.Data.Query.PointPair>>();

        public S101Query(Predicate<Drasavo.Data.IHO.IFeature> preFilter = null)
            : this(null, preFilter) { }

        /// <summary>
        /// Sets the query defaults. Assigning Projection goes through its setter, which also builds
        /// dateline and distanceCalculator; every query reads both, so this assignment has to
        /// happen before any search.
        /// </summary>
        public S101Query(IEnumerable<Drasavo.Data.IHO.IFeature> fixedSet, Predicate<Drasavo.Data.IHO.IFeature> preFilter = null)
        {
            this.AngularCoordinates = true;
            this.RejectExternalLineDetections = false;
            this.Projection = new Drasavo.Data.Navigation.NullProjection();
            this.TestSetNonOverlapping = false;
            this.AcceptEdgePoints = true;
            this.DetectOnly = true;

            if (fixedSet != null)
            {
                // The caller's sequence is copied into a new set, so later changes to that
                // sequence do not alter the candidates, and duplicates collapse to one entry.
                this.fixedSet = new HashSet<Drasavo.Data.IHO.IFeature>(fixedSet);
            }

            // A null filter becomes YES, so PreFilter can be called without a null check
            // everywhere it is used.
            this.PreFilter = (preFilter != null) ? preFilter : this.YES;
        }

        /// <summary>
        /// When true, a linear distance is turned into a coordinate span by
        /// GetLimitForCoordinateSystem before search bounds are built; when false the distance is
        /// used directly as a coordinate offset.
        /// </summary>
        public bool AngularCoordinates { get; set; }

        Drasavo.Data.Navigation.Dateline dateline;
        Drasavo.Data.Navigation.Distance distanceCalculator;
        Drasavo.Data.Navigation.IProjection projection;
        public Drasavo.Data.Navigation.IProjection Projection {
            get { return projection; }
            // Setting this also rebuilds the dateline limits and the distance calculator, so
            // changing projection between queries keeps wrapping and distances consistent with the
            // new projection.
            set {
                if (value != null) {
                    projection = value;
                }
                else {
                    // A null value falls back to NullProjection, so dateline and
                    // distanceCalculator are never built from a null projection.
                    projection = new Drasavo.Data.Navigation.NullProjection();
                }
                dateline = new Drasavo.Data.Navigation.Dateline(projection.WesternLimit, projection.EasternLimit);
                distanceCalculator = new Drasavo.Data.Navigation.Distance(projection);
            }
        }

        /// <summary>
        /// A feature rejected here never becomes a candidate and is never reported as touching,
        /// whichever query runs.
        /// </summary>
        public Predicate<Drasavo.Data.IHO.IFeature> PreFilter { get; set; }

        /// <summary>
        /// Specifies if intersecting/coincident features enclosing a point in an
        /// area (GM_Surface in S-101 spatial speak) should only be noted if they
        /// contain the point. All other information is discarded.
        /// </summary>
        public bool DetectOnly { get; set; }

        /// <summary>
        /// In the point containment query a true value ends a search as soon as anything has
        /// matched; in line intersection it enables the polygon hole check only while
        /// featureResults is still empty.
        /// </summary>
        public bool TestSetNonOverlapping { get; set; }

        /// <summary>
        /// Specifies if detections of intersection of an area feature with a line should
        /// NOT be the reported if the feature arises as the result of an intersection
        /// with a data truncation boundary.
        /// </summary>
        public bool RejectExternalLineDetections { get; set; }

        /// <summary>
        /// Enclosure testing of a point in a polygon is greedy by default, meaning that
        /// the outer boundary and holes are totally inclusive, etc. If this property is
        /// false, edge cases are built that will exclude edge points.
        /// </summary>
        public bool AcceptEdgePoints { get; set; }

        /// <summary>
        /// Returns the nearest-point pairs recorded for the feature, keyed by Identifier and
        /// already deprojected back to input coordinates. Returns null when nothing is
        /// recorded, or when the argument is not an IFeature.
        /// </summary>
        public HashSet<Drasavo.Data.Query.PointPair> ResultsForFeature(Quamero.Data.IHO.Model.ICellFeature cf) {
            // Stays null rather than an empty set when nothing is recorded; DoS101ProximityTest
            // relies on a non-null result to skip features that already have pairs under
            // DetectOnly.
            HashSet<Drasavo.Data.Query.PointPair> results = null;
            Drasavo.Data.IHO.IFeature f = cf as Drasavo.Data.IHO.IFeature;
            if (f != null) {
                featureResults.TryGetValue(f.Identifier, out results);
            }
            return results;
        }

        /// <summary>
        /// Models are read each time candidates are gathered, so a model added later takes part in
        /// later queries; adding the same model twice has no effect.
        /// </summary>
        public void AddModel(Quamero.Data.IHO.Model.ICellDataModel model) {
            this.models.Add(model);
        }

        /// <summary>
        /// Returns null when the argument is not an S101Feature; otherwise the union of features
        /// sharing a spatial association with the point and features whose geometry contains the
        /// point's location.
        /// </summary>
        public List<Drasavo.Data.IHO.IFeature> FeaturesContainingPointFeature(Drasavo.Data.IHO.IFeature pointFeature) {
            List<Drasavo.Data.IHO.IFeature> results = null;
            S101Feature f = pointFeature as S101Feature;
            if (f != null) {
                return S101FeaturesContainingPointFeature(f);
            }
            return results;
        }

        List<Drasavo.Data.IHO.IFeature> S101FeaturesContainingPointFeature(S101Feature pointFeature) {
            this.toSkip = new HashSet<Drasavo.Data.IHO.IFeature>(); //to be discarded because they touch the point
            //the shape of a point can only be the point's location
            Drasavo.IO.SHP.Shape s = pointFeature.Shape;

            HashSet<Drasavo.Data.IHO.IFeature> results = new HashSet<Drasavo.Data.IHO.IFeature>();
            // Puts the point feature and every feature sharing one of its spatials into toSkip,
            // and the filtered ones into results. This must come before the containment search,
            // which reads toSkip, so those features are reported once without a geometric test.
            ProcessFeaturesTouchingPoint(pointFeature, this.toSkip, results);

            double x, y;
            // Only the first vertex is used: MultiPoint shapes keep their coordinates in Points,
            // other shapes in Points3.
            if (s.Type == Drasavo.IO.SHP.ShapeType.MultiPoint) {
                x = s.Points[0].x;
                y = s.Points[0].y;
            }
            else {
                x = s.Points3[0].x;
                y = s.Points3[0].y;
            }

            // The shape read here is the unprojected one, and S101FeaturesContainingPoint projects
            // the coordinates itself, so they must not be projected beforehand.
            List<Drasavo.Data.IHO.IFeature> containing = this.S101FeaturesContainingPoint(x, y);
            for (int I = 0; I < containing.Count; I++) {
                Drasavo.Data.IHO.IFeature f = containing[I];
                // The result is a set, so a feature that both touches the point and contains it
                // geometrically appears only once.
                results.Add(f);
            }
            return results.ToList();
        }

        /// <summary>
        /// Returns null when the argument is not an S101Feature.
        /// </summary>
        public List<Drasavo.Data.IHO.IFeature> FeaturesIntersectingLineFeature(Drasavo.Data.IHO.IFeature lineFeature) {
            List<Drasavo.Data.IHO.IFeature> results = null;
            S101Feature s101Feature = lineFeature as S101Feature;
            if (s101Feature != null) {
                return S101FeaturesIntersectingLineFeature(s101Feature);
            }
            return results;
        }

        List<Drasavo.Data.IHO.IFeature> S101FeaturesIntersectingLineFeature(S101Feature lineFeature) {
            // toSkip starts empty for this query, and the associated features of this line are
            // added to it.
            this.toSkip = new HashSet<Drasavo.Data.IHO.IFeature>();
            // Fills toSkip with every feature, other than the line feature by Identifier, that
            // shares one of its spatial associations and passes PreFilter; those features are then
            // kept out of the geometric search.
            GatherTouching_DEPRECATED(lineFeature, this.toSkip);

            HashSet<Drasavo.Data.IHO.IFeature> results = new HashSet<Drasavo.Data.IHO.IFeature>();
            // Each spatial link is intersected separately using the first part of its shape; links
            // without a shape are skipped. FeaturesIntersectingLine returns the shared
            // queryResults set, so its contents are copied here before the next link clears it.
            foreach (S101SpatialAssociation link in lineFeature.SpatialAssoications) {
                Drasavo.IO.SHP.Shape s = link.Spatial.Shape;
                if (s != null) {
                    foreach (S101Feature f in this.FeaturesIntersectingLine(s.Part(0))) {
                        results.Add(f);
                    }
                }
            }

            // Features that share a spatial with the line were excluded from the search and are
            // added back without any geometric test, so sharing a spatial is counted as an
            // intersection.
            foreach (S101Feature f in this.toSkip) {
                results.Add(f);
            }

            return results.ToList();
        }

        /// <summary>
        /// Returns null when the argument is not an S101Feature.
        /// </summary>
        public List<Drasavo.Data.IHO.IFeature> FeaturesIntersectingAreaFeature(Drasavo.Data.IHO.IFeature areaFeature) {
            List<Drasavo.Data.IHO.IFeature> results = null;
            S101Feature f = areaFeature as S101Feature;
            if (f != null) {
                return S101FeaturesIntersectingAreaFeature(f);
            }
            return results;
        }

        List<Drasavo.Data.IHO.IFeature> S101FeaturesIntersectingAreaFeature(S101Feature areaFeature) {
            // The property stays false for every later query on this instance, not only for this
            // call.
            this.AcceptEdgePoints = false;
            HashSet<Drasavo.Data.IHO.IFeature> results = new HashSet<Drasavo.Data.IHO.IFeature>();
            foreach (S101SpatialAssociation link in areaFeature.SpatialAssoications) {
                // Rebuilt for each link as a copy of the results so far, so features already found
                // are not searched again for later links.
                this.toSkip = new HashSet<Drasavo.Data.IHO.IFeature>(results);
                // Adds the area feature itself and the filtered features sharing this link's
                // spatial to both toSkip and results.
                this.ProcessFeaturesTouchingArea(areaFeature, link, this.toSkip, results);

                Drasavo.IO.SHP.Shape s = link.Spatial.Shape;
                if (s != null) {
                    // The first part of the link's shape is treated as a line;
                    // DoS101LineIntersection passes the now false AcceptEdgePoints to its polygon
                    // tester, so mere edge contact is not accepted.
                    foreach (S101Feature f in this.FeaturesIntersectingLine(s.Part(0))) {
                        results.Add(f);
                    }
                }
            }
            return results.ToList();
        }

        /// <summary>
        /// The bounds are in input coordinates and are projected here, so callers holding projected
        /// bounds use S101FeaturesInProjectedBounds instead.
        /// </summary>
        IEnumerable<S101Feature> S101FeaturesInBounds(Drasavo.IO.Spatial.GBounds bounds) {
            return this.S101FeaturesInProjectedBounds(bounds.Project(this.Projection));
        }

        /// <summary>
        /// A feature becomes a candidate only if PreFilter accepts it, it is not in toSkip, and its
        /// projected shape or one of its curve links has bounds meeting the search bounds; the
        /// cheap set checks run before the shape is projected.
        /// </summary>
        IEnumerable<S101Feature> S101FeaturesInProjectedBounds(Drasavo.IO.Spatial.GBounds bounds) {
            HashSet<S101Feature> candidates = new HashSet<S101Feature>();
            if (this.fixedSet != null) {
                foreach (S101Feature f in this.fixedSet) {
                    if (this.PreFilter(f) == false || this.toSkip.Contains(f) == true || this.S101IntersectsProjectedBounds(f, bounds) == false) {
                        continue;
                    }
                    candidates.Add(f);
                }
            }
            else {
                // The loop variable's declared type casts each model; a null entry casts to null
                // and is skipped below.
                foreach (S101ENCDataModel m in this.models) {
                    if (m != null) {
                        foreach (S101Feature f in m.Features.Values) {
                            if (this.PreFilter(f) == false || this.toSkip.Contains(f) == true || this.S101IntersectsProjectedBounds(f, bounds) == false) {
                                continue;
                            }
                            candidates.Add(f);
                        }
                    }
                }
            }
            return candidates;
        }

        /// <summary>
        /// Projects the point and wraps x back once into the dateline limits. With limits of -180
        /// and 180 and a Range of 360, a projected x of 185 becomes -175.
        /// </summary>
        public List<Drasavo.Data.IHO.IFeature> S101FeaturesContainingPoint(Drasavo.IO.Spatial.GPoint point) {
            Drasavo.IO.Spatial.GPoint pt = this.Projection.Project(point);
            if (pt.x < this.dateline.WesternLimit) {
                pt.x += this.dateline.Range;
            }
            else if (pt.x > this.dateline.EasternLimit) {
                pt.x -= this.dateline.Range;
            }

            this.queryResults.Clear();

            // A distance of 0 makes each search bounds a single point; the dictionary also holds
            // shifted copies of the point when they still reach the limits.
            Dictionary<Drasavo.IO.Spatial.GPoint, Drasavo.IO.Spatial.GBounds> pointSearches = GetProjectedPointSearches(pt, 0);
            foreach (KeyValuePair<Drasavo.IO.Spatial.GPoint, Drasavo.IO.Spatial.GBounds> kvp in pointSearches) {
                IEnumerable<S101Feature> candidates = this.S101FeaturesInProjectedBounds(kvp.Value);
                double x = kvp.Key.x;
                double y = kvp.Key.y;

                // Used only by the Point case; its tolerance is cCoincidence and its reference is
                // this search's point, which may be a shifted copy.
                Drasavo.Data.Query.PointTester pointTester = new Drasavo.Data.Query.PointTester(kvp.Key, false, cCoincidence);
                pointTester.DetectOnly = this.DetectOnly;
                pointTester.DistanceCalc = this.distanceCalculator;

                foreach (S101Feature f in candidates) {
                    // Under DetectOnly a feature already matched, for example by an earlier
                    // shifted search, is not tested again.
                    if (this.DetectOnly == true) {
                        if (this.queryResults.Contains(f) == true) {
                            continue;
                        }
                    }

                    switch (f.GeometricPrimitive) {
                        case GeometricPrimitive.Surface: {
                            Drasavo.IO.SHP.Shape shp = this.ProjectedShape(f);

                            // All parts are passed, so holes take part in the coincidence test,
                            // not only the outer ring.
                            Drasavo.Data.Query.PolygonTester polyTester = new Drasavo.Data.Query.PolygonTester(shp.AllParts(), shp.Bounds, false, cCoincidence);
                            polyTester.DetectOnly = DetectOnly;
                            polyTester.InternalOnly = this.RejectExternalLineDetections;
                            polyTester.DistanceCalc = this.distanceCalculator;

                            if (polyTester.PointIsCoincident(x, y) == true) {
                                this.queryResults.Add(f);
                            }
                            break;
                        }

                        case GeometricPrimitive.Curve: {
                            // Each curve link's first part is tested, and the loop stops at the
                            // first link that meets the point.
                            foreach (S101SpatialAssociation link in f.SpatialAssoications) {
                                Drasavo.IO.SHP.Shape shp = this.ProjectedShape(link);
                                if (shp != null) {
                                    Drasavo.Data.Query.LineTester lineTester = new Drasavo.Data.Query.LineTester(shp.Part(0), shp.Bounds, false, cCoincidence);
                                    lineTester.DetectOnly = DetectOnly;
                                    lineTester.InternalOnly = this.RejectExternalLineDetections;
                                    lineTester.DistanceCalc = this.distanceCalculator;

                                    if (lineTester.PointIsCoincident(x, y) == true) {
                                        this.queryResults.Add(f);
                                        break;
                                    }
                                }
                            }
                            break;
                        }

                        case GeometricPrimitive.Point: {
                            Drasavo.IO.SHP.Shape shp = this.ProjectedShape(f);
                            // MultiPoint coordinates live in Points, other point shapes in
                            // Points3.
                            if (shp.Type == Drasavo.IO.SHP.ShapeType.MultiPoint) {
                                foreach (Drasavo.IO.Spatial.GPoint gp in shp.Points) {
                                    if (pointTester.PointIsCoincident(gp) == true) {
                                        this.queryResults.Add(f);
                                        break;
                                    }
                                }
                            }
                            else {
                                foreach (Drasavo.IO.Spatial.GPoint3 gp in shp.Points3) {
                                    if (pointTester.PointIsCoincident(gp.x, gp.y) == true) {
                                        this.queryResults.Add(f);
                                        break;
                                    }
                                }
                            }
                            break;
                        }
                    }
                    // This break ends the candidate loop for the current search only; any
                    // remaining shifted searches still run.
                    if (this.TestSetNonOverlapping == true && this.queryResults.Count > 0) {
                        break;
                    }
                }
            }
            // A list copy is returned, so the caller's result survives the next query clearing
            // queryResults.
            return this.queryResults.ToList();
        }

        /// <summary>
        /// Takes unprojected coordinates; the overload it calls does the projection.
        /// </summary>
        public List<Drasavo.Data.IHO.IFeature> S101FeaturesContainingPoint(double x, double y) {
            return this.S101FeaturesContainingPoint(new Drasavo.IO.Spatial.GPoint(x, y));
        }

        public IEnumerable<Drasavo.Data.IHO.IFeature> S101FeaturesNearPoint(Drasavo.IO.Spatial.GPoint point, double linearDistance) {
            Drasavo.IO.Spatial.GPoint pt = this.Projection.Project(point);
            if (pt.x < this.dateline.WesternLimit) {
                pt.x += this.dateline.Range;
            }
            else if (pt.x > this.dateline.EasternLimit) {
                pt.x -= this.dateline.Range;
            }

            // The bounds use this coordinate-space limit, while the testers below use
            // linearDistance together with distanceCalculator.
            double limit = S101Query.GetLimitForCoordinateSystem(this.AngularCoordinates, linearDistance, pt);
            this.queryResults.Clear();
            Dictionary<Drasavo.IO.Spatial.GPoint, Drasavo.IO.Spatial.GBounds> pointSearches = GetProjectedPointSearches(pt, limit);
            foreach (KeyValuePair<Drasavo.IO.Spatial.GPoint, Drasavo.IO.Spatial.GBounds> kvp in pointSearches) {
                IEnumerable<S101Feature> candidates = this.S101FeaturesInProjectedBounds(kvp.Value);
                double x = kvp.Key.x;
                double y = kvp.Key.y;

                // Unlike containment, the tolerance here is the requested distance, and it is used
                // only by the Point case.
                Drasavo.Data.Query.PointTester pointTester = new Drasavo.Data.Query.PointTester(kvp.Key, false, linearDistance);
                pointTester.DetectOnly = this.DetectOnly;
                pointTester.DistanceCalc = this.distanceCalculator;
                int count = 0;
                foreach (S101Feature f in candidates) {
                    count++;
                    if (this.DetectOnly == true) {
                        if (this.queryResults.Contains(f) == true) {
                            continue;
                        }
                    }

                    // A feature whose test throws, for instance one without a projected shape, is
                    // silently left out and the loop moves on to the next candidate.
                    try {
                        switch (f.GeometricPrimitive) {
                            case GeometricPrimitive.Surface: {
                                Drasavo.IO.SHP.Shape shp = this.ProjectedShape(f);

                                Drasavo.Data.Query.PolygonTester polyTester = new Drasavo.Data.Query.PolygonTester(shp.AllParts(), shp.Bounds, false, linearDistance);
                                polyTester.DetectOnly = this.DetectOnly;
                                polyTester.DistanceCalc = this.distanceCalculator;

                                if (polyTester.PointIsNearTo(x, y) == true) {
                                    this.queryResults.Add(f);
                                }
                                break;
                            }

                            case GeometricPrimitive.Curve: {
                                foreach (S101SpatialAssociation link in f.SpatialAssoications) {
                                    Drasavo.IO.SHP.Shape shp = this.ProjectedShape(link);
                                    if (shp != null) {
                                        Drasavo.Data.Query.LineTester lineTester = new Drasavo.Data.Query.LineTester(shp.Part(0), shp.Bounds, false, linearDistance);
                                        lineTester.DetectOnly = DetectOnly;
                                        lineTester.InternalOnly = this.RejectExternalLineDetections;
                                        lineTester.DistanceCalc = this.distanceCalculator;

                                        if (lineTester.PointIsNearTo(x, y) == true) {
                                            this.queryResults.Add(f);
                                            break;
                                        }
                                    }
                                }
                                break;
                            }

                            case GeometricPrimitive.Point: {
                                Drasavo.IO.SHP.Shape shp = this.ProjectedShape(f);
                                if (shp.Type == Drasavo.IO.SHP.ShapeType.MultiPoint) {
                                    foreach (Drasavo.IO.Spatial.GPoint gp in shp.Points) {
                                        if (pointTester.PointIsNearTo(gp) == true) {
                                            this.queryResults.Add(f);
                                            break;
                                        }
                                    }
                                }
                                else if (shp.Type == Drasavo.IO.SHP.ShapeType.Point) {
                                    foreach (Drasavo.IO.Spatial.GPoint gp in shp.Points) {
                                        if (pointTester.PointIsNearTo(gp) == true) {
                                            this.queryResults.Add(f);
                                            break;
                                        }
                                    }
                                }
                                else {
                                    foreach (Drasavo.IO.Spatial.GPoint3 gp in shp.Points3) {
                                        if (pointTester.PointIsNearTo(gp.x, gp.y) == true) {
                                            this.queryResults.Add(f);
                                            break;
                                        }
                                    }
                                }
                                break;
                            }
                            // Features of any other primitive are ignored.
                            default: {
                                break;
                            }
                        }
                    }
                    catch (Exception) {
                    }
                }
            }
            // Returns the queryResults field itself, so the next query on this instance clears and
            // refills the set the caller holds.
            return this.queryResults;
        }

        /// <summary>
        /// The coordinates are unprojected and distance is a linear distance, converted per
        /// AngularCoordinates.
        /// </summary>
        public IEnumerable<Drasavo.Data.IHO.IFeature> FeaturesNearPoint(double x, double y, double distance) {
            return this.S101FeaturesNearPoint(new Drasavo.IO.Spatial.GPoint(x, y), distance);
        }

        /// <summary>
        /// Tests each segment of the line for intersections; the set returned is the queryResults
        /// field, and nearest-point pairs are added to featureResults without clearing it first.
        /// </summary>
        public HashSet<Drasavo.Data.IHO.IFeature> FeaturesIntersectingLine(IEnumerable<Drasavo.IO.Spatial.GPoint> line) {
            return this.RunLineTest(line, DoS101LineIntersection);
        }

        /// <summary>
        /// Signature of a per-segment test that RunLineTest calls with projected, dateline-adjusted
        /// end points.
        /// </summary>
        delegate HashSet<S101Feature> LineOperation(Drasavo.IO.Spatial.GPoint start, Drasavo.IO.Spatial.GPoint end);

        /// <summary>
        /// featureResults is cleared first, so ResultsForFeature reports only this query's pairs.
        /// </summary>
        public HashSet<Drasavo.Data.IHO.IFeature> FeaturesNearLine(IEnumerable<Drasavo.IO.Spatial.GPoint> line, double linearProximity) {
            ProximityTest proximityTest = new ProximityTest(this, linearProximity);
            this.featureResults.Clear();
            return this.RunLineTest(line, proximityTest.DoS101ProximityTest);
        }

        /// <summary>
        /// Binds the owning query and the proximity distance so a proximity test fits the
        /// LineOperation signature; it reads and writes the owning query's featureResults and
        /// settings.
        /// </summary>
        private class ProximityTest {
            S101Query query;
            double linearProximity;

            public ProximityTest(S101Query query, double linearProximity) {
                this.query = query;
                this.linearProximity = linearProximity;
            }

            /// <summary>
            /// Matches are returned in the set built here, which RunLineTest merges into
            /// queryResults.
            /// </summary>
            public HashSet<S101Feature> DoS101ProximityTest(Drasavo.IO.Spatial.GPoint start, Drasavo.IO.Spatial.GPoint end) {
                HashSet<S101Feature> results = new HashSet<S101Feature>();

                try {

                    List<List<Drasavo.IO.Spatial.GPoint>> lines = new List<List<Drasavo.IO.Spatial.GPoint>>();
                    List<Drasavo.IO.Spatial.GBounds> boundss = new List<Drasavo.IO.Spatial.GBounds>();
                    // The limit is computed at whichever endpoint has the smaller absolute y.
                    double limit = S101Query.GetLimitForCoordinateSystem(this.query.AngularCoordinates, this.linearProximity, start, end);
                    // Produces the segment with its bounds grown by the limit, plus up to two
                    // copies shifted by the dateline range; lines and boundss stay paired by
                    // index.
                    this.query.GetProjectedLineInput(start, end, limit, lines, boundss);

                    for (int I = 0; I < lines.Count; I++) {
                        List<Drasavo.IO.Spatial.GPoint> line = lines[I];
                        Drasavo.IO.Spatial.GBounds bounds = boundss[I];

                        HashSet<S101Feature> features = new HashSet<S101Feature>();
                        foreach (S101Feature f in this.query.S101FeaturesInProjectedBounds(bounds)) {
                            features.Add(f);
                        }

                        // No tester is built when no candidate falls inside these bounds.
                        if (features.Count == 0) {
                            continue;
                        }

                        // One tester serves all features of this segment copy, which is why its
                        // NearestPoints is cleared after each feature's pairs are recorded.
                        Drasavo.Data.Query.LineTester lineTester = new Drasavo.Data.Query.LineTester(line, bounds, false, this.linearProximity);
                        lineTester.DetectOnly = query.DetectOnly;
                        lineTester.InternalOnly = this.query.RejectExternalLineDetections;
                        lineTester.DistanceCalc = this.query.distanceCalculator;

                        foreach (S101Feature f in features) {
                            if (this.query.DetectOnly == true) {
                                // Under DetectOnly a feature that already has recorded pairs is
                                // not tested again.
                                if (this.query.ResultsForFeature(f) != null) {
                                    continue;
                                }
                            }

                            switch (f.GeometricPrimitive) {
                                case GeometricPrimitive.Surface: {
                                    Drasavo.IO.SHP.Shape shp = query.ProjectedShape(f);

                                    // Only the first part, the outer ring, is used for the polygon
                                    // side of this test.
                                    Drasavo.Data.Query.PolygonTester polyTester = new Drasavo.Data.Query.PolygonTester(shp.PartPoints(0), shp.Bounds, false, this.linearProximity);
                                    polyTester.DetectOnly = query.DetectOnly;
                                    polyTester.InternalOnly = this.query.RejectExternalLineDetections;
                                    polyTester.DistanceCalc = query.distanceCalculator;

                                    if (polyTester.LineIsNearTo(line) == true) {
                                        foreach (Drasavo.Data.Query.PointPair pair in polyTester.NearestPoints) {
                                            // The polygon tester's pairs go through SwapSafely
                                            // before recording; the line tester's pairs below are
                                            // recorded as they come.
                                            pair.SwapSafely();
                                        }
                                        this.query.AddOrAppend(f, polyTester.NearestPoints);
                                        results.Add(f);
                                    }

                                    if (shp != null) {
                                        // The reverse check tests the polygon's vertices against
                                        // the query segment, and its pairs are recorded too.
                                        if (lineTester.LineIsNearTo(shp.Points) == true) {
                                            results.Add(f);
                                            this.query.AddOrAppend(f, lineTester.NearestPoints);
                                        }
                                        // Cleared whether or not anything matched, so the next
                                        // feature starts with no leftover pairs.
                                        lineTester.NearestPoints.Clear();
                                    }
                                    break;
                                }

                                case GeometricPrimitive.Curve: {
                                    bool found = false;
                                    foreach (S101SpatialAssociation link in f.SpatialAssoications) {

                                        // Only links whose spatial is a GM_Curve marked as an edge
                                        // are tested.
                                        GM_Curve link_ce = link.Spatial as GM_Curve;

                                        if (link_ce != null && link_ce.IsEdge) {
                                            Drasavo.IO.SHP.Shape shp = query.ProjectedShape(link);
                                            if (shp != null) {
                                                // Without DetectOnly every link is tested, so pairs
                                                // from several links accumulate before the single
                                                // record below.
                                                if (lineTester.LineIsNearTo(shp.Points) == true) {
                                                    found = true;
                                                    if (query.DetectOnly == true) {
                                                        break;
                                                    }
                                                }
                                            }
                                        }

                                    }

                                    // The feature is recorded once, with the pairs from all links
                                    // that came near.
                                    if (found == true) {
                                        results.Add(f);
                                        this.query.AddOrAppend(f, lineTester.NearestPoints);
                                        lineTester.NearestPoints.Clear();
                                    }
                                    break;
                                }

                                case GeometricPrimitive.Point: {
                                    Drasavo.IO.SHP.Shape shp = query.ProjectedShape(f);
                                    bool found = false;
                                    // MultiPoint hits are gathered through the found flag; other
                                    // point shapes record each hit immediately below.
                                    if (shp.Type == Drasavo.IO.SHP.ShapeType.MultiPoint) {
                                        foreach (Drasavo.IO.Spatial.GPoint gp in shp.Points) {
                                            if (lineTester.PointIsNearTo(gp.x, gp.y) == true) {
                                                found = true;
                                                if (query.DetectOnly == true) {
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                    else {

                                        // Both coordinate lists are checked because either may be
                                        // filled; each hit records its pairs and clears the tester
                                        // at once.
                                        if (shp.Points != null) {
                                            foreach (Drasavo.IO.Spatial.GPoint gp in shp.Points) {
                                                if (lineTester.PointIsNearTo(gp.x, gp.y) == true) {
                                                    results.Add(f);
                                                    this.query.AddOrAppend(f, lineTester.NearestPoints);
                                                    lineTester.NearestPoints.Clear();
                                                }
                                            }
                                        }
                                        if (shp.Points3 != null) {
                                            foreach (Drasavo.IO.Spatial.GPoint3 gp in shp.Points3) {
                                                if (lineTester.PointIsNearTo(gp.x, gp.y) == true) {
                                                    results.Add(f);
                                                    this.query.AddOrAppend(f, lineTester.NearestPoints);
                                                    lineTester.NearestPoints.Clear();
                                                }
                                            }
                                        }
                                    }

                                    if (found == true) {
                                        results.Add(f);
                                        this.query.AddOrAppend(f, lineTester.NearestPoints);
                                        lineTester.NearestPoints.Clear();
                                    }

                                    break;
                                }
                                default: {
                                    break;
                                }
                            }
                        }
                    }
                }
                catch (Exception exc) {
                    // The exception goes to ExceptionHandler, and the features found before it are
                    // still returned.
                    new Drasavo.Data.General.ExceptionHandler(exc);
                }
                return results;
            }
        }

        /// <summary>
        /// Wraps a single ring as a polygon without holes; perimeter and bounds are in input
        /// coordinates.
        /// </summary>
        public List<S101Feature> S101FeaturesIntersectingPolygon(IEnumerable<Drasavo.IO.Spatial.GPoint> perimeter, Drasavo.IO.Spatial.GBounds bounds) {
            return this.S101FeaturesIntersectingPolygon(new IEnumerable<Drasavo.IO.Spatial.GPoint>[] { perimeter }, bounds);
        }

        List<S101Feature> S101FeaturesIntersectingPolygon(IEnumerable<IEnumerable<Drasavo.IO.Spatial.GPoint>> polygonWithHoles, Drasavo.IO.Spatial.GBounds bounds) {
            List<List<Drasavo.IO.Spatial.GPoint>> lines = new List<List<Drasavo.IO.Spatial.GPoint>>();
            // Each ring is projected into its own list, keeping the ring order given by the
            // caller.
            foreach (IEnumerable<Drasavo.IO.Spatial.GPoint> line in polygonWithHoles) {
                List<Drasavo.IO.Spatial.GPoint> projLine = new List<Drasavo.IO.Spatial.GPoint>();
                lines.Add(projLine);
                foreach (Drasavo.IO.Spatial.GPoint pt in line) {
                    projLine.Add(this.Projection.Project(pt));
                }
            }

            Drasavo.IO.Spatial.GBounds pBounds = bounds.Project(this.Projection); //pre-shears limit runaways with large values?
            List<S101Feature> results = new List<S101Feature>();

            // Built once from the projected rings and reused for every candidate, with
            // cCoincidence as tolerance.
            Drasavo.Data.Query.PolygonTester polygonTester = new Drasavo.Data.Query.PolygonTester(lines, pBounds, false, S101Query.cCoincidence);
            // Gets the unprojected bounds, which S101FeaturesInBounds projects; whatever toSkip
            // holds from an earlier feature query still filters the candidates.
            foreach (S101Feature f in this.S101FeaturesInBounds(bounds)) {
                switch (f.GeometricPrimitive) {
                    case GeometricPrimitive.Surface: {
                        Drasavo.IO.SHP.Shape shp = this.ProjectedShape(f); ;
                        // The candidate's first part and its shape bounds are tested against the
                        // query polygon.
                        if (polygonTester.PolygonIntersects(shp.Part(0), shp.Bounds) == true) {
                            results.Add(f);
                        }
                        break;
                    }

                    case GeometricPrimitive.Curve: {
                        foreach (S101SpatialAssociation link in f.SpatialAssoications) {
                            Drasavo.IO.SHP.Shape shp = this.ProjectedShape(link);
                            if (shp != null) {
                                // A curve matches as soon as one link's first part crosses the
                                // polygon.
                                if (polygonTester.LineIntersects(shp.Part(0)) == true) {
                                    results.Add(f);
                                    break;
                                }
                            }
                        }
                        break;
                    }

                    case GeometricPrimitive.Point: {
                        Drasavo.IO.SHP.Shape shp = this.ProjectedShape(f);
                        if (shp.Type == Drasavo.IO.SHP.ShapeType.MultiPoint) {
                            foreach (Drasavo.IO.Spatial.GPoint gp in shp.Points) {
                                // A point feature matches when any of its points is coincident
                                // with the polygon.
                                if (polygonTester.PointIsCoincident(gp.x, gp.y) == true) {
                                    results.Add(f);
                                    break;
                                }
                            }
                        }
                        else {
                            foreach (Drasavo.IO.Spatial.GPoint3 gp in shp.Points3) {
                                if (polygonTester.PointIsCoincident(gp.x, gp.y) == true) {
                                    results.Add(f);
                                    break;
                                }
                            }
                        }
                        break;
                    }
                }
            }
            return results;
        }

        /// <summary>
        /// Builds the search bounds as a square of half-width distance around the point, plus
        /// copies shifted by the dateline range that still reach the limits. With limits -180 and
        /// 180, Range 360, x 179 and distance 2, the bounds span 177 to 181; the west copy spans
        /// -183 to -179 and is kept with point -181, while the east copy starting at 537 is
        /// dropped.
        /// </summary>
        private Dictionary<Drasavo.IO.Spatial.GPoint, Drasavo.IO.Spatial.GBounds> GetProjectedPointSearches(Drasavo.IO.Spatial.GPoint point, double distance) {
            Drasavo.IO.Spatial.GBounds bounds1 = new Drasavo.IO.Spatial.GBounds(point.x - distance, point.y - distance, point.x + distance, point.y + distance);

            //at most, the bounds could be split 3 ways (the original, the original split, and one portion shifted)
            Dictionary<Drasavo.IO.Spatial.GPoint, Drasavo.IO.Spatial.GBounds> searches = new Dictionary<Drasavo.IO.Spatial.GPoint, Drasavo.IO.Spatial.GBounds>();

            // The unshifted search is always present.
            searches.Add(point, bounds1);

            // The copy shifted west is kept only if its right edge still reaches the western
            // limit.
            Drasavo.IO.Spatial.GBounds bounds2 = bounds1.Clone(-dateline.Range, 0);
            if (bounds2.right >= dateline.WesternLimit) {
                searches.Add(point.Clone(-dateline.Range, 0), bounds2);
            }

            // The copy shifted east is kept only if its left edge still reaches the eastern limit.
            Drasavo.IO.Spatial.GBounds bounds3 = bounds1.Clone(dateline.Range, 0);
            if (bounds3.left <= dateline.EasternLimit) {
                searches.Add(point.Clone(dateline.Range, 0), bounds3);
            }
            return searches;
        }

        /// <summary>
        /// Projects each vertex and runs op on each consecutive pair. A line with fewer than two
        /// points runs no test and returns the cleared set.
        /// </summary>
        HashSet<Drasavo.Data.IHO.IFeature> RunLineTest(IEnumerable<Drasavo.IO.Spatial.GPoint> line, LineOperation op) {
            this.queryResults.Clear();

            Drasavo.IO.Spatial.GPoint start, end;
            // Only the first vertex seeds end; every later vertex closes a segment with the one
            // before it.
            end = default(Drasavo.IO.Spatial.GPoint);
            bool first = true;
            foreach (Drasavo.IO.Spatial.GPoint ptWGS in line) {
                Drasavo.IO.Spatial.GPoint pt = this.Projection.Project(ptWGS);
                if (first == true) {
                    end = pt;
                    first = false;
                }
                else {
                    start = end;
                    end = pt;
                    // A segment that NumericalCrossing reports as crossing the dateline is tested
                    // as two copies, one extended past each limit.
                    Drasavo.Data.Navigation.DatelineCrossing crossing = this.dateline.NumericalCrossing(start.x, end.x);
                    if (crossing != Drasavo.Data.Navigation.DatelineCrossing.None) {
                        //it very well may have hit both the left and right
                        Drasavo.IO.Spatial.GPoint endA = start;
                        Drasavo.IO.Spatial.GPoint endB = end;
                        Drasavo.IO.Spatial.GPoint startA = start;
                        Drasavo.IO.Spatial.GPoint startB = end;

                        // In this branch, with Range 360, start 179 and end -179 become the
                        // segments 179 to 181 and -181 to -179.
                        if (crossing == Drasavo.Data.Navigation.DatelineCrossing.WestToEast) {
                            startA.x -= this.dateline.Range;
                            endB.x += this.dateline.Range;
                        }
                        else {
                            startA.x += this.dateline.Range;
                            endB.x -= this.dateline.Range;
                        }

                        // Both copies are tested and their matches merged, so features on either
                        // side of the dateline are found.
                        foreach (S101Feature f in op(endA, endB)) {
                            queryResults.Add(f);
                        }

                        foreach (S101Feature f in op(startA, startB)) {
                            queryResults.Add(f);
                        }
                    }
                    else {
                        foreach (S101Feature f in op(start, end)) {
                            queryResults.Add(f);
                        }
                    }
                }
            }
            // The set returned is the queryResults field itself.
            return this.queryResults;
        }

        /// <summary>
        /// Builds the two-point line and its bounds grown by offset on every side. With start (10,
        /// 5), end (8, 7) and offset 1, left is 7, right 11, bottom 4 and top 8.
        /// </summary>
        public void GetProjectedLineInput(Drasavo.IO.Spatial.GPoint start, Drasavo.IO.Spatial.GPoint end, double offset, List<List<Drasavo.IO.Spatial.GPoint>> linesOut, List<Drasavo.IO.Spatial.GBounds> boundsOut) {
            List<Drasavo.IO.Spatial.GPoint> line = new List<Drasavo.IO.Spatial.GPoint>();
            line.Add(start);
            line.Add(end);
            linesOut.Add(line);

            double right = 0, top = 0, left = 0, bottom = 0;
            if (end.x > start.x) {
                right = end.x + offset;
                left = start.x - offset;
            }
            else {
                right = start.x + offset;
                left = end.x - offset;
            }

            if (end.y > start.y) {
                top = end.y + offset;
                bottom = start.y - offset;
            }
            else {
                top = start.y + offset;
                bottom = end.y - offset;
            }

            Drasavo.IO.Spatial.GBounds bounds = new Drasavo.IO.Spatial.GBounds(left, bottom, right, top);
            boundsOut.Add(bounds);

            // Bounds past the eastern limit add a copy of the line and bounds shifted west by the
            // range.
            if (right > dateline.EasternLimit) {
                List<Drasavo.IO.Spatial.GPoint> addLine = new List<Drasavo.IO.Spatial.GPoint>();
                foreach (Drasavo.IO.Spatial.GPoint l in line) {
                    addLine.Add(l.Clone(-dateline.Range, 0));
                }
                linesOut.Add(addLine);
                boundsOut.Add(bounds.Clone(-dateline.Range, 0));
            }

            // Bounds past the western limit add a copy shifted east by the range, so at most three
            // entries are produced.
            if (left < dateline.WesternLimit) {
                List<Drasavo.IO.Spatial.GPoint> addLine = new List<Drasavo.IO.Spatial.GPoint>();
                foreach (Drasavo.IO.Spatial.GPoint l in line) {
                    addLine.Add(l.Clone(dateline.Range, 0));
                }
                linesOut.Add(addLine);
                boundsOut.Add(bounds.Clone(dateline.Range, 0));
            }

        }

        /// <summary>
        /// Matches are written straight into queryResults, with their pairs recorded through
        /// AddOrAppend.
        /// </summary>
        private HashSet<S101Feature> DoS101LineIntersection(Drasavo.IO.Spatial.GPoint start, Drasavo.IO.Spatial.GPoint end) {
            List<List<Drasavo.IO.Spatial.GPoint>> lines = new List<List<Drasavo.IO.Spatial.GPoint>>();
            List<Drasavo.IO.Spatial.GBounds> boundss = new List<Drasavo.IO.Spatial.GBounds>();
            // An offset of 0 keeps the bounds to the segment's own extent.
            this.GetProjectedLineInput(start, end, 0, lines, boundss);

            for (int I = 0; I < lines.Count; I++) {

                List<Drasavo.IO.Spatial.GPoint> line = lines[I];
                Drasavo.IO.Spatial.GBounds bounds = boundss[I];

                HashSet<S101Feature> features = new HashSet<S101Feature>();
                foreach (S101Feature f in this.S101FeaturesInProjectedBounds(bounds)) {
                    features.Add(f);
                }

                if (features.Count == 0) {
                    continue;
                }

                Drasavo.Data.Query.LineTester lineTester = new Drasavo.Data.Query.LineTester(line, bounds, false, cCoincidence);
                lineTester.DetectOnly = this.DetectOnly;
                lineTester.InternalOnly = this.RejectExternalLineDetections;
                lineTester.DistanceCalc = this.distanceCalculator;

                foreach (S101Feature f in features) {
                    if (this.DetectOnly == true) {
                        // Under DetectOnly a feature already in queryResults is not tested again.
                        if (this.queryResults.Contains(f) == true) {
                            continue;
                        }
                    }

                    switch (f.GeometricPrimitive) {
                        case GeometricPrimitive.Surface: {

                            Drasavo.IO.SHP.Shape shp = this.ProjectedShape(f);

                            // All parts are passed, and edge points count only when
                            // AcceptEdgePoints is true.
                            Drasavo.Data.Query.PolygonTester polyTester = new Drasavo.Data.Query.PolygonTester(shp.AllParts(), shp.Bounds, false, cCoincidence);
                            polyTester.DetectOnly = DetectOnly;
                            polyTester.DistanceCalc = this.distanceCalculator;
                            polyTester.AcceptEdgePoints = this.AcceptEdgePoints;

                            if (this.TestSetNonOverlapping == true) {
                                // The hole check is required only while no feature has recorded
                                // pairs yet.
                                polyTester.HoleCheckRequired = (this.featureResults.Count == 0);
                            }
                            if (polyTester.LineIntersects(line) == true) {
                                // The polygon tester's pairs go through SwapSafely before
                                // recording, as in the proximity test.
                                foreach (Drasavo.Data.Query.PointPair pair in polyTester.NearestPoints) {
                                    pair.SwapSafely();
                                }
                                this.AddOrAppend(f, polyTester.NearestPoints);
                                this.queryResults.Add(f);
                            }

                            break;
                        }

                        case GeometricPrimitive.Curve: {
                            bool found = false;
                            foreach (S101SpatialAssociation link in f.SpatialAssoications) {
                                Drasavo.IO.SHP.Shape shp = this.ProjectedShape(link);
                                if (shp != null) {
                                    // Each link's full point list is tested; without DetectOnly
                                    // the pairs from all links accumulate before the single record
                                    // below.
                                    if (lineTester.LineIntersects(shp.Points) == true) {
                                        found = true;
                                        if (this.DetectOnly == true) {
                                            break;
                                        }
                                    }
                                }
                            }

                            if (found == true) {
                                queryResults.Add(f);
                                this.AddOrAppend(f, lineTester.NearestPoints);
                                // Cleared because the same tester serves every feature of this
                                // segment copy.
                                lineTester.NearestPoints.Clear();
                            }
                            break;
                        }

                        case GeometricPrimitive.Point: {
                            Drasavo.IO.SHP.Shape shp = this.ProjectedShape(f);

                            bool found = false;
                            if (shp.Type == Drasavo.IO.SHP.ShapeType.MultiPoint) {
                                foreach (Drasavo.IO.Spatial.GPoint gp in shp.Points) {
                                    // Point features use the coincidence tolerance, so they must
                                    // lie on the segment within cCoincidence.
                                    if (lineTester.PointIsCoincident(gp.x, gp.y) == true) {
                                        found = true;
                                        if (this.DetectOnly == true) {
                                            break;
                                        }
                                    }
                                }
                            }
                            else {
                                if (shp.Points != null) {
                                    foreach (Drasavo.IO.Spatial.GPoint gp in shp.Points) {
                                        if (lineTester.PointIsCoincident(gp.x, gp.y) == true) {
                                            found = true;
                                            if (this.DetectOnly == true) {
                                                break;
                                            }
                                        }
                                    }
                                }
                                if (shp.Points3 != null) {
                                    foreach (Drasavo.IO.Spatial.GPoint3 gp in shp.Points3) {
                                        if (lineTester.PointIsCoincident(gp.x, gp.y) == true) {
                                            found = true;
                                            if (this.DetectOnly == true) {
                                                break;
                                            }
                                        }
                                    }
                                }
                            }

                            if (found == true) {
                                queryResults.Add(f);
                                this.AddOrAppend(f, lineTester.NearestPoints);
                                lineTester.NearestPoints.Clear();
                            }

                            break;
                        }
                        default: {
                            break;
                        }
                    }
                }
            }
            // The returned set is always empty; RunLineTest's result comes from the queryResults
            // entries added above.
            return new HashSet<S101Feature>();

        }

        /// <summary>
        /// Point and surface features are tested on their whole projected shape bounds; curve
        /// features match when any link's shape bounds meet the bounds. Null shapes and other
        /// primitives give false.
        /// </summary>
        internal bool S101IntersectsProjectedBounds(S101Feature testFeature, Drasavo.IO.Spatial.GBounds bounds) {
            switch (testFeature.GeometricPrimitive) {
                case GeometricPrimitive.Point:
                case GeometricPrimitive.Surface: {
                    Drasavo.IO.SHP.Shape shp = this.ProjectedShape(testFeature);
                    if (shp != null && bounds.Intersects(shp.Bounds) == true) {
                        return true;
                    }
                    break;
                }
                case GeometricPrimitive.Curve: {
                    foreach (S101SpatialAssociation l in testFeature.SpatialAssoications) {
                        Drasavo.IO.SHP.Shape shp = this.ProjectedShape(l);
                        if (shp != null && bounds.Intersects(shp.Bounds) == true) {
                            return true;
                        }
                    }
                    break;
                }
                default: {
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Adds to the toSkip field every feature other than f, by Identifier, that shares one of
        /// f's spatial associations and passes PreFilter.
        /// </summary>
        void GatherTouching_DEPRECATED(S101Feature f, HashSet<Drasavo.Data.IHO.IFeature> output) {
            ulong id = f.Identifier;
            foreach (S101SpatialAssociation link in f.SpatialAssoications) {
                foreach (S101Feature candidate in link.S101Features) {
                    if (candidate.Identifier != id && this.PreFilter(candidate) == true) {
                        this.toSkip.Add(candidate);
                    }
                }
            }
        }

        /// <summary>
        /// Adds f to skips, then each feature sharing one of f's spatials that is not f, not
        /// already skipped and, when there is a fixed set, inside it.
        /// </summary>
        void ProcessFeaturesTouchingPoint(S101Feature f, HashSet<Drasavo.Data.IHO.IFeature> skips, HashSet<Drasavo.Data.IHO.IFeature> touching) {
            skips.Add(f);

            ulong id = f.Identifier;

            foreach (S101SpatialAssociation link in f.SpatialAssoications) {
                foreach (S101Feature candidate in link.S101Features) {
                    if (candidate.Identifier == id || skips.Contains(candidate) == true) {
                        continue;
                    }

                    if (this.fixedSet != null) {
                        if (this.fixedSet.Contains(candidate) == false) {
                            continue;
                        }
                    }
                    // The candidate is skipped even when PreFilter rejects it, but only a filtered
                    // one counts as touching.
                    skips.Add(candidate);
                    if (this.PreFilter(candidate) == true) {
                        touching.Add(candidate);
                    }
                }
            }
        }

        /// <summary>
        /// Like ProcessFeaturesTouchingPoint but for a single link, and the candidates are not
        /// added to skips.
        /// </summary>
        void GatherTouchingLine(S101Feature f, S101SpatialAssociation link, HashSet<S101Feature> skips, HashSet<S101Feature> touching) {

            skips.Add(f);

            ulong id = f.Identifier;

            foreach (S101Feature candidate in link.S101Features) {
                if (candidate.Identifier == id || skips.Contains(candidate) == true) {
                    continue;
                }

                if (this.fixedSet != null) {
                    if (this.fixedSet.Contains(candidate) == false) {
                        continue;
                    }
                }
                if (this.PreFilter(candidate) == true) {
                    touching.Add(candidate);
                }
            }
        }

        /// <summary>
        /// Adds f to skips, then every filtered feature on the spatials from GetConnected, adding
        /// each to both skips and touching.
        /// </summary>
        void ProcessFeaturesTouchingArea(S101Feature f, S101SpatialAssociation link, HashSet<Drasavo.Data.IHO.IFeature> skips, HashSet<Drasavo.Data.IHO.IFeature> touching) {
            skips.Add(f);

            ulong id = f.Identifier;

            // Candidates come from the cell that owns f, looked up by each connected spatial
            // object.
            foreach (IGM_Object connected in this.GetConnected(link.Spatial, f)) {
                foreach (S101Feature candidate in f.S101ENC.GetS101Features(connected)) {
                    if (candidate.Identifier == id || skips.Contains(candidate) == true) {
                        continue;
                    }

                    if (this.fixedSet != null) {
                        if (this.fixedSet.Contains(candidate) == false) {
                            continue;
                        }
                    }

                    if (this.PreFilter(candidate) == false) {
                        continue;
                    }

                    switch (candidate.GeometricPrimitive) {
                        case GeometricPrimitive.Point:
                        case GeometricPrimitive.Curve: {
                            // Point and curve candidates count only when they sit on this link's
                            // own spatial object; surface candidates count on any connected
                            // object.
                            if (connected != link.Spatial) {
                                continue;
                            }
                            skips.Add(candidate);
                            touching.Add(candidate);
                            break;
                        }
                        case GeometricPrimitive.Surface: {
                            skips.Add(candidate);
                            touching.Add(candidate);
                            break;
                        }
                        default: {
                            continue;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns a list holding only the tested object.
        /// </summary>
        List<IGM_Object> GetConnected(IGM_Object test, S101Feature f) {

            List<IGM_Object> results = new List<IGM_Object>();
            results.Add(test);

            return results;
        }

        /// <summary>
        /// Builds the feature's shape on first use, then returns a projected shape, or null when no
        /// shape could be built.
        /// </summary>
        internal Drasavo.IO.SHP.Shape ProjectedShape(S101Feature f) {
            if (f.Shape == null) {
                S101ShapeBuilder.GetShape(f);
            }
            if (f.Shape != null) {
                return f.Shape.Project(this.Projection);
            }
            return null;
        }

        /// <summary>
        /// Unlike the feature overload, no shape is built here; a link without a shape gives null,
        /// which callers check.
        /// </summary>
        internal Drasavo.IO.SHP.Shape ProjectedShape(S101SpatialAssociation l) {
            Drasavo.IO.SHP.Shape shape = l.Spatial.Shape;
            if (shape == null) {
                return null;
            }
            return shape.Project(this.Projection);
        }

        /// <summary>
        /// True when any of subject's spatial associations lists test among its features.
        /// </summary>
        bool Touches(S101Feature subject, S101Feature test) {
            return subject.SpatialAssoications.Where(l => l.S101Features.Contains(test)).Count() > 0;
        }

        /// <summary>
        /// Converts a linear limit into coordinate units when coordinates are angular: the position
        /// is offset east by linearLimit / 1000 km and the straight distance between the two
        /// coordinate pairs is returned. A limit of 500 is offset as 0.5 km.
        /// </summary>
        internal static double GetLimitForCoordinateSystem(bool coordsAreLatLong, double linearLimit, Drasavo.IO.Spatial.GPoint pt) {
            if (!coordsAreLatLong) return linearLimit;
            Drasavo.Data.Navigation.GeogPosition position = new Drasavo.Data.Navigation.GeogPosition(pt);
            position.GCOffsetByKM(90.0, linearLimit / 1000.0);

            return System.Math.Sqrt((position.Latitude - pt.y) * (position.Latitude - pt.y) + (position.Longitude - pt.x) * (position.Longitude - pt.x));
        }

        internal static double GetLimitForCoordinateSystem(bool coordsAreLatLong, double linearLimit, Drasavo.IO.Spatial.GPoint start, Drasavo.IO.Spatial.GPoint end) {
            if (!coordsAreLatLong) return linearLimit;

            Drasavo.Data.Navigation.GeogPosition startPosition = new Drasavo.Data.Navigation.GeogPosition(start);
            Drasavo.Data.Navigation.GeogPosition endPosition = new Drasavo.Data.Navigation.GeogPosition(end);
            startPosition.GCOffsetByKM(90.0, linearLimit / 1000.0);
            endPosition.GCOffsetByKM(90.0, linearLimit / 1000.0);

            // The limit is taken at the endpoint with the smaller absolute y; with start y 60 and
            // end y 10, it is computed at the end point.
            if (System.Math.Abs(start.y) > System.Math.Abs(end.y)) {
                return GetLimitForCoordinateSystem(true, linearLimit, end);
            }
            return GetLimitForCoordinateSystem(true, linearLimit, start);
        }

        /// <summary>
        /// Creates the feature's set on first use, then stores each pair deprojected back to input
        /// coordinates, keeping Other null when the pair had none. Pairs from several calls for one
        /// Identifier merge into one set.
        /// </summary>
        internal void AddOrAppend(S101Feature f, HashSet<Drasavo.Data.Query.PointPair> results) {
            if (this.featureResults.ContainsKey(f.Identifier) == false) {
                this.featureResults[f.Identifier] = new HashSet<Drasavo.Data.Query.PointPair>();
            }
            foreach (Drasavo.Data.Query.PointPair pair in results) {
                Drasavo.IO.Spatial.GPoint pt0 = this.Projection.Deproject(pair.This);
                Drasavo.Data.Query.PointPair newPair = new Drasavo.Data.Query.PointPair(pt0, null);
                if (pair.Other != null) {
                    newPair.Other = this.Projection.Deproject(pair.Other.Value);
                }
                featureResults[f.Identifier].Add(newPair);
            }
        }
    }
}
