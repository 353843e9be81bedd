/*
 * Finds the chart features that contain, touch, lie near or intersect a point, line, polygon or
 * other feature, working in the projected coordinates of the current projection. Each public query
 * narrows candidates with a bounding-box pass, then runs an exact point, line or polygon tester
 * chosen by the feature's geometric primitive. Queries across the dateline are repeated with
 * copies shifted one dateline range east or west. Projected shapes are cached and the cache is
 * cleared when the projection changes. Queries share the results set, the skip set and the
 * per-feature intersection store, so one instance should run only one query at a time.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;

using Drasavo.Data.Navigation;
using Drasavo.IO.Spatial;
using Drasavo.IO.SHP;
using Drasavo.Data.IHO;
using Drasavo.Data.General;

#endregion

namespace Drasavo.Data.Query {
    /// <summary>
    /// Holds the query settings, the candidate feature source (a fixed set or the added models),
    /// and per-instance caches. Results of one query are kept in shared fields, so they stay valid
    /// only until the next query starts.
    /// </summary>
    public class Query : IQuery {

        /// <summary>
        /// Tolerance handed to the testers when an exact hit is wanted, as opposed to the caller's
        /// distance used by the proximity queries.
        /// </summary>
        public const double cCoincidence = 0.0000001;

        /// <summary>
        /// Accept-everything predicate, used as the default pre-filter and post-filter when none is
        /// supplied. NO rejects every feature and is not used as a default by the shown code.
        /// </summary>
        public Predicate<Feature> YES { get; set; } = new Predicate<Feature>(f => true);
        public Predicate<Feature> NO { get; set; } = new Predicate<Feature>(f => false);

        /// <summary>
        /// Shared result set for point and line queries; it is cleared at the start of each such
        /// query and doubles as the detect-only record of features already found.
        /// </summary>
        readonly HashSet<Feature> queryResults = new HashSet<Feature>();
        /// <summary>
        /// Features are drawn from these models only when no fixed set was given.
        /// </summary>
        readonly List<IHOENCDataModel> models = new List<IHOENCDataModel>();
        /// <summary>
        /// Projected shapes keyed by identifier. Feature and spatial identifiers share this one
        /// dictionary.
        /// </summary>
        readonly Dictionary<ulong, Shape> shapeCache = new Dictionary<ulong, Shape>();
        /// <summary>
        /// When not null, it replaces the models as the source of candidate features. The
        /// constructor copies it, so later changes to the caller's collection do not reach the
        /// query.
        /// </summary>
        readonly HashSet<Feature> fixedSet;

        /// <summary>
        /// Features excluded from the bounding-box candidate search. The feature-based queries fill
        /// it with features they have already added through shared spatials, so those are not
        /// tested again.
        /// </summary>
        HashSet<Feature> toSkip = new HashSet<Feature>();

        /// <summary>
        /// Intersection point pairs per feature identifier, in unprojected coordinates, filled by
        /// AddOrAppend and read through ResultsForFeature. Nothing in the shown code clears it, so
        /// it grows across queries.
        /// </summary>
        readonly Dictionary<ulong, HashSet<PointPair>> featureResults = new Dictionary<ulong, HashSet<PointPair>>();

        /// <summary>
        /// Rebuilt from the projection's limits whenever Projection is set; it supplies the limits
        /// and the range used to shift geometry across the dateline.
        /// </summary>
        Dateline dateline;
        /// <summary>
        /// Rebuilt with each new projection and handed to every tester as its distance calculator.
        /// </summary>
        Distance distanceCalculator;

        /// <summary>
        /// Backing field for Projection; the setter never leaves it null.
        /// </summary>
        IProjection projection;

        /// <summary>
        /// Builds a query with no fixed set, so candidates come from models added later through
        /// AddModel or AddModels.
        /// </summary>
        public Query(Predicate<Feature> preFilter = null, Predicate<Feature> postFilter = null) : this(null, preFilter, postFilter) {
        }

        /// <summary>
        /// Initialises a new <see cref="Query"/> instance, with an optional feature set with which to seed this query.
        /// </summary>
        /// <param name="fixedSet">Optional, specifies a pre-defined set of features for this query to use.  If no set is
        /// specified, this query will find features in any models this query contains.</param>
        /// <param name="preFilter">An optional filter to apply to features before they are queried.</param>
        /// <param name="postFilter">An optional filter to apply to features after they have passed a containment test.</param>
        public Query(IEnumerable<Feature> fixedSet, Predicate<Feature> preFilter = null, Predicate<Feature> postFilter = null) {
            // Defaults: angular coordinates, every edge detection accepted, native projection,
            // overlapping results allowed, edge points accepted, and detect-only mode. Setting
            // Projection here also creates the dateline and the distance calculator.
            AngularCoordinates = true;
            RejectExternalLineDetections = false;
            Projection = new NullProjection();
            TestSetNonOverlapping = false;
            AcceptEdgePoints = true;
            DetectOnly = true;
            // A null fixedSet leaves the field null, which makes the searches walk the models
            // instead.
            if (fixedSet != null) {
                this.fixedSet = new HashSet<Feature>(fixedSet);  // copy
            }
            // Null filters become YES, so the filter calls in the searches never meet a null
            // delegate.
            this.PreFilter = preFilter ?? this.YES;
            this.PostFilter = postFilter ?? this.YES;
        }

        /// <summary>
        /// Setting to true treats coords as angular (wgs84 assumed), so linear distances in metres are converted to angular offsets
        /// </summary>
        public bool AngularCoordinates { get; set; }

        /// <summary>
        /// Sets/gets the <see cref="IProjection"/> used by this query.  Passing a null value sets this query to use
        /// a null projection, i.e. data in its native projection.
        /// </summary>
        public IProjection Projection {
            get { return projection; }
            set {
                if (value != null) {
                    projection = value;
                } else {
                    projection = new NullProjection();
                }
                // The dateline, the distance calculator and the shape cache all depend on the
                // projection, so each is rebuilt or emptied here. A stale cached shape would
                // otherwise keep coordinates from the old projection.
                dateline = new Dateline(this.projection.WesternLimit, this.projection.EasternLimit);
                distanceCalculator = new Distance(projection);
                // Emptied because cached shapes were projected with the previous projection.
                shapeCache.Clear();
            }
        }

        /// <summary>
        /// Sets/gets a <see cref="Predicate{Feature}"/> used to filter features to be tested by this query.
        /// </summary>
        public Predicate<Feature> PreFilter { get; set; }

        /// <summary>
        /// Sets/gets a <see cref="Predicate{Feature}"/> as a post-test filter on query results.  This allows the caller
        /// to discard features that have passed the core query.
        /// </summary>
        public Predicate<Feature> PostFilter { get; set; }

        /// <summary>
        /// Sets/gets the detection only flag, which determines whether or not intersection details are
        /// stored by this query.  Setting this property to true will improve performance, as above work is saved,
        /// but will prevent access to intersection results.
        /// </summary>
        public bool DetectOnly { get; set; }

        /// <summary>
        /// Sets/gets the test-set non-overlapping flag.  If enabled, this query will not return additional features that may
        /// also test true for the core query.  Enabling this property may improve performance, but will stop queries returning
        /// extended results.
        /// </summary>
        /// <remarks>This property can be useful when testing against a set of products, where there is a reasonable likelihood that more
        /// than one may contain a specific feature.</remarks>
        public bool TestSetNonOverlapping { get; set; }

        /// <summary>
        /// Sets/gets the flag instructing this query to not return detections for any edges not contained (as an internal or boundary edge) by any set
        /// being queried.  By default this property is false, which means that if a queried location is intersected by an edge, this query will return
        /// all features using that edge.  Setting this property to true will restrict returned features to those using edges resident in the current set.
        /// </summary>
        public bool RejectExternalLineDetections { get; set; }

        /// <summary>
        /// Sets/gets a flag indicating whether or not this query accepts detections from boundary points of an edge, as per rules applied to
        /// detections in areas.  Setting this to false means the query will not return detections on edges where they intersect on or within
        /// one world-unit-of-measure distance of feature boundaries (for area queries only).
        /// </summary>
        public bool AcceptEdgePoints { get; set; }

        /// <summary>
        /// Returns the stored intersection pairs for a cell feature, or null when it is not an
        /// IFeature or nothing was stored for its identifier. Pairs are stored only by line queries
        /// with DetectOnly turned off, or by the tests that call AddOrAppend.
        /// </summary>
        public HashSet<PointPair> ResultsForFeature(global::Quamero.Data.IHO.Model.ICellFeature cf) {
            HashSet<PointPair> pts = null;
            if (cf is IFeature f) {
                this.featureResults.TryGetValue(f.Identifier, out pts);
            }
            return pts;
        }

        /// <summary>
        /// Models are appended, so adding the same model twice makes its features candidates twice.
        /// Each copy is still recorded once by the set-based queries.
        /// </summary>
        public void AddModels(IEnumerable<IHOENCDataModel> models) {
            this.models.AddRange(models);
        }

        public void AddModel(IHOENCDataModel model) {
            models.Add(model);
        }

        /// <summary>
        /// Merges the features that share a spatial with the point feature with the features whose
        /// geometry contains its first coordinate. It returns a list without duplicates.
        /// </summary>
        public List<Feature> FeaturesContainingPointFeature(Feature pointFeature) {
            // A fresh skip set replaces the field. ProcessFeaturesTouchingPoint fills it with the
            // point itself and with the features sharing its spatials, so the containment search
            // below leaves them out.
            toSkip = new HashSet<Feature>();
            HashSet<Feature> result = new HashSet<Feature>();
            ProcessFeaturesTouchingPoint(pointFeature, toSkip, result);
            double x;
            double y;
            // Only the first vertex is tested. The point is read from the unprojected shape,
            // because FeaturesContainingPoint projects it.
            Shape shape = IHOENCDataModel.GetShape(pointFeature, null);
            if (shape.Type == ShapeType.MultiPoint) {
                x = shape.Points[0].x;
                y = shape.Points[0].y;
            } else {
                x = shape.Points3[0].x;
                y = shape.Points3[0].y;
            }

            // Uses the point overload, which clears and reuses queryResults. The returned list is
            // copied into result before anything else touches it.
            foreach (Feature f in this.FeaturesContainingPoint(x, y)) {
                result.Add(f);
            }
            // Emptied so the skip set does not leak into later queries, which read the same field
            // through FeaturesInProjectedBounds.
            toSkip.Clear();
            return result.ToList();
        }

        /// <summary>
        /// Returns the features touching a line feature: those sharing a spatial with it, plus
        /// those found by running the line test over each spatial's first part.
        /// </summary>
        public List<Feature> FeaturesIntersectingLineFeature(Feature lineFeature) {
            // As in the point and area variants, toSkip is reset here, so only features sharing a
            // spatial with this line are excluded from the geometric test and added to the result below.
            toSkip = new HashSet<Feature>();
            // Features on shared spatials are put in toSkip, regardless of PostFilter, so the
            // geometric search leaves them out. They are then added back wholesale below.
            GatherTouching_DEPRECATED(lineFeature, toSkip);
            HashSet<Feature> result = new HashSet<Feature>();
            // Each spatial link is tested separately. Its unprojected first part is passed on
            // because FeaturesIntersectingLine projects the points itself.
            foreach (SpatialLink link in lineFeature.IsLocatedBy) {
                Shape shape = IHOENCDataModel.GetShape(link, null);
                if (shape != null) {
                    foreach (Feature f in this.FeaturesIntersectingLine(shape.Part(0))) {
                        result.Add(f);
                    }
                }
            }
            foreach (Feature f in toSkip) {
                result.Add(f);
            }
            toSkip.Clear();
            return result.ToList();
        }

        /// <summary>
        /// Returns the area feature's neighbours through shared spatials and the features that
        /// cross each of its boundary spatials.
        /// </summary>
        public List<Feature> FeaturesIntersectingAreaFeature(Feature areaFeature) {
            // Sets the instance flag to false and leaves it that way, so later line queries on
            // this instance also reject edge-point detections.
            AcceptEdgePoints = false;
            HashSet<Feature> result = new HashSet<Feature>();
            foreach (SpatialLink link in areaFeature.IsLocatedBy) {
                // The skip set is rebuilt for each link from what has been found so far. Features
                // already in the result are therefore not searched again for later links.
                toSkip = new HashSet<Feature>(result);
                // The area itself is also added to toSkip, so the boundary test below does not
                // report the area being queried.
                ProcessFeaturesTouchingArea(areaFeature, link, toSkip, result);
                Shape shape = IHOENCDataModel.GetShape(link, null);
                if (shape != null) {
                    // The boundary is tested as an open line through its first part, so for an
                    // area this finds features crossing or touching the boundary, not features
                    // wholly inside it.
                    foreach (Feature f in this.FeaturesIntersectingLine(shape.Part(0))) {
                        result.Add(f);
                    }
                }
            }
            toSkip.Clear();
            return result.ToList();
        }

        /// <summary>
        /// Tests only the first part of the area's projected shape against the polygon query.
        /// Because FeaturesIntersectingPolygon projects its input again, the outline passes through
        /// the projection twice.
        /// </summary>
        public List<Feature> FeaturesIntersectingAreaOld(Feature areaFeature) {
            Shape shape = IHOENCDataModel.GetShape(areaFeature, null).Project(this.Projection);
            GBounds bounds = shape.Bounds;
            return this.FeaturesIntersectingPolygon(shape.Part(0), bounds);
        }

        /// <summary>
        /// Public entry point: projects the bounds, then runs the shared candidate search.
        /// </summary>
        public List<Feature> FeaturesInBounds(GBounds bounds) {
            return FeaturesInProjectedBounds(bounds.Project(this.Projection));
        }

        /// <summary>
        /// Candidate search used by every query. A feature is kept when it is not in toSkip, passes
        /// PreFilter, overlaps the projected bounds, and passes PostFilter. The checks run in that
        /// order and stop at the first failure.
        /// </summary>
        List<Feature> FeaturesInProjectedBounds(GBounds bounds) {
            List<Feature> cross = new List<Feature>();
            // A fixed set takes precedence: the models are ignored even if some were added.
            if (fixedSet != null) {
                foreach (Feature testFeature in fixedSet) {
                    // PostFilter runs only on features that already overlap the bounds, so an
                    // expensive post-filter is spared for most features.
                    if (!toSkip.Contains(testFeature)
                         && PreFilter(testFeature)
                         && IntersectsProjectedBounds(testFeature, bounds)
                         && PostFilter(testFeature)) {
                        cross.Add(testFeature);
                    }
                }
            } else {
                foreach (IHOENCDataModel model in models) {
                    if (model != null) {
                        foreach (Feature testFeature in model.Features) {
                            if (!toSkip.Contains(testFeature)
                                 && PreFilter(testFeature)
                                 && IntersectsProjectedBounds(testFeature, bounds)
                                 && PostFilter(testFeature)) {
                                cross.Add(testFeature);
                            }
                        }
                    }
                }
            }
            return cross;
        }

        /// <summary>
        /// Returns the features whose geometry holds the point within the coincidence tolerance.
        /// Each dateline-shifted search box is tested in turn, and hits gather in queryResults.
        /// </summary>
        public List<Feature> FeaturesContainingPoint(GPoint point) {
            // Always project proposed location.  We must keep original as we pass locations on.
            GPoint projectedPoint = this.Projection.Project(point);

            // Dateline check.
            if (projectedPoint.x < this.dateline.WesternLimit) {
                // Moves a point lying west of the western limit back into range by one full range,
                // so it matches geometry stored on the other side of the dateline.
                projectedPoint.x += this.dateline.Range;
            } else if (point.x > this.dateline.EasternLimit) {
                projectedPoint.x -= this.dateline.Range;
            }

            // Cleared so that each point query starts with an empty result.
            queryResults.Clear();

            // Telling GetProjectedPointSearch not to project is safe, since we have already pre-projected west of dateline by adding
            // dateline range to point.
            Dictionary<GPoint, GBounds> searches = this.GetProjectedPointSearches(projectedPoint, 0);

            // Each key is the search point, possibly shifted one range east or west, and each
            // value is its search box. The testers use the shifted point so it lines up with
            // geometry on that side.
            foreach (KeyValuePair<GPoint, GBounds> pair in searches) {
                // toSkip still applies here, which is how FeaturesContainingPointFeature keeps its
                // own touching features out.
                List<Feature> possible = this.FeaturesInProjectedBounds(pair.Value);
                double x = pair.Key.x;
                double y = pair.Key.y;
                // The point tester is built once per search point and reused for every point
                // feature among the candidates.
                PointTester tester = new PointTester(pair.Key, false, Query.cCoincidence) {
                    DetectOnly = DetectOnly,
                    DistanceCalc = this.distanceCalculator
                };

                foreach (Feature testFeature in possible) {
                    // In detect-only mode a feature found by an earlier shifted search is not
                    // tested again.
                    if (DetectOnly && queryResults.Contains(testFeature)) {
                        continue;
                    }
                    // Areas are tested with all parts, so holes can take part. Lines are tested
                    // spatial by spatial until one hits. Points are tested vertex by vertex until
                    // one coincides.
                    switch (testFeature.GeometricPrimitive) {
                        case global::Quamero.Data.IHO.GeometricPrimitive.Area:
                            Shape outer = this.ProjectedShape(testFeature);
                            PolygonTester polygon = new PolygonTester(outer.AllParts(), outer.Bounds, false, Query.cCoincidence) {
                                DetectOnly = DetectOnly,
                                InternalOnly = this.RejectExternalLineDetections,
                                DistanceCalc = this.distanceCalculator
                            };
                            // Only coincidence is asked, so a point on or inside the area within
                            // cCoincidence counts as a hit.
                            if (polygon.PointIsCoincident(x, y)) {
                                queryResults.Add(testFeature);
                            }
                            break;
                        case global::Quamero.Data.IHO.GeometricPrimitive.Line:
                            // Only the first part of each spatial's shape is used. Spatials whose
                            // shape cannot be read are skipped.
                            foreach (SpatialLink outerLink in testFeature.IsLocatedBy) {
                                Shape shape = this.ProjectedShape(outerLink);
                                if (shape != null) {
                                    LineTester line = new LineTester(shape.Part(0), shape.Bounds, false, Query.cCoincidence) {
                                        DetectOnly = DetectOnly,
                                        InternalOnly = this.RejectExternalLineDetections,
                                        DistanceCalc = this.distanceCalculator
                                    };
                                    if (line.PointIsCoincident(x, y)) {
                                        queryResults.Add(testFeature);
                                        break;
                                    }
                                }
                            }
                            break;
                        // Multipoint shapes carry 2D points, and other point shapes are read
                        // through their 3D points using x and y only.
                        case global::Quamero.Data.IHO.GeometricPrimitive.Point:
                            Shape outerShape = this.ProjectedShape(testFeature);
                            // For multipoint features any vertex matching counts, and the loop
                            // stops at the first one.
                            if (outerShape.Type == ShapeType.MultiPoint) {
                                foreach (GPoint p in outerShape.Points) {
                                    if (tester.PointIsCoincident(p)) {
                                        queryResults.Add(testFeature);
                                        break;
                                    }
                                }
                            } else {
                                foreach (GPoint3 p in outerShape.Points3) {
                                    if (tester.PointIsCoincident(p.x, p.y)) {
                                        queryResults.Add(testFeature);
                                        break;
                                    }
                                }
                            }
                            break;
                    }
                    // With non-overlapping test sets, the first hit ends the search over this
                    // box's candidates. Further shifted boxes are still searched.
                    if (TestSetNonOverlapping) {
                        if (queryResults.Count > 0) {
                            break;
                        }
                    }
                }
            }
            return queryResults.ToList();
        }

        public List<Feature> FeaturesContainingPoint(double x, double y) {
            return this.FeaturesContainingPoint(new GPoint(x, y));
        }

        /// <summary>
        /// Proximity form of FeaturesContainingPoint: the search box is widened by the limit, and
        /// the testers use the caller's linear distance instead of the coincidence tolerance.
        /// </summary>
        public List<Feature> FeaturesNearPoint(GPoint point, double linearDistance) {
            GPoint projectedPoint = this.Projection.Project(point);

            // Dateline check.
            if (projectedPoint.x < this.dateline.WesternLimit) {
                projectedPoint.x += this.dateline.Range;
            } else if (point.x > this.dateline.EasternLimit) {
                projectedPoint.x -= this.dateline.Range;
            }

            queryResults.Clear();

            // Converts the distance into coordinate units when coordinates are angular, for
            // example degrees, so the search box is large enough. The testers still receive
            // linearDistance and measure with distanceCalculator.
            double limit = Query.GetLimitForCoordinateSystem(this.AngularCoordinates, linearDistance, projectedPoint);

            // Telling GetProjectedPointSearch not to project is safe, since we have already pre-projected west of dateline by adding
            // dateline range to point.
            Dictionary<GPoint, GBounds> searches = this.GetProjectedPointSearches(projectedPoint, limit);

            // Same dateline search layout as the point query, but TestSetNonOverlapping is not
            // checked, so every candidate is tested.
            foreach (KeyValuePair<GPoint, GBounds> pair in searches) {
                List<Feature> possible = this.FeaturesInProjectedBounds(pair.Value);
                double x = pair.Key.x;
                double y = pair.Key.y;
                // Built with the linear distance as its tolerance, so PointIsNearTo accepts points
                // within that distance as measured by the distance calculator.
                PointTester tester = new PointTester(pair.Key, false, linearDistance) {
                    DetectOnly = DetectOnly,
                    DistanceCalc = this.distanceCalculator
                };

                foreach (Feature testFeature in possible) {
                    if (DetectOnly && queryResults.Contains(testFeature)) {
                        continue;
                    }
                    switch (testFeature.GeometricPrimitive) {
                        case global::Quamero.Data.IHO.GeometricPrimitive.Area:
                            Shape outer = this.ProjectedShape(testFeature);
                            // Unlike the line case, the area tester is not given InternalOnly, so
                            // RejectExternalLineDetections does not affect area proximity.
                            PolygonTester polygon = new PolygonTester(outer.AllParts(), outer.Bounds, false, linearDistance) {
                                DetectOnly = DetectOnly,
                                DistanceCalc = this.distanceCalculator
                            };
                            // PointIsNearTo tests distance to the area. Whether a point lying
                            // inside the area also counts depends on PolygonTester.
                            if (polygon.PointIsNearTo(x, y)) {
                                queryResults.Add(testFeature);
                            }
                            break;
                        case global::Quamero.Data.IHO.GeometricPrimitive.Line:
                            foreach (SpatialLink outerLink in testFeature.IsLocatedBy) {
                                Shape shape = this.ProjectedShape(outerLink);
                                if (shape != null) {
                                    LineTester line = new LineTester(shape.Part(0), shape.Bounds, false, linearDistance) {
                                        DetectOnly = DetectOnly,
                                        InternalOnly = this.RejectExternalLineDetections,
                                        DistanceCalc = this.distanceCalculator
                                    };
                                    if (line.PointIsNearTo(x, y)) {
                                        queryResults.Add(testFeature);
                                        break; // on to next feature
                                    }
                                }
                            }
                            break;
                        case global::Quamero.Data.IHO.GeometricPrimitive.Point:
                            Shape outerShape = this.ProjectedShape(testFeature);
                            if (outerShape.Type == ShapeType.MultiPoint) {
                                foreach (GPoint p in outerShape.Points) {
                                    if (tester.PointIsNearTo(p)) {
                                        queryResults.Add(testFeature);
                                        break;
                                    }
                                }
                            } else {
                                foreach (GPoint3 p in outerShape.Points3) {
                                    if (tester.PointIsNearTo(p.x, p.y)) {
                                        queryResults.Add(testFeature);
                                        break;
                                    }
                                }
                            }
                            break;
                    }
                }
            }
            return queryResults.ToList();
        }

        public List<Feature> FeaturesNearPoint(double x, double y, double distance) {
            return this.FeaturesNearPoint(new GPoint(x, y), distance);
        }

        /// <summary>
        /// Runs the exact intersection operation over each segment of the line. Hits come back
        /// through queryResults.
        /// </summary>
        public List<Feature> FeaturesIntersectingLine(IEnumerable<GPoint> line) {
            return RunLineTest(line, DoLineIntersection);
        }

        /// <summary>
        /// A ProximityTest object carries the distance into the per-segment delegate, so
        /// RunLineTest can stay the same for both line queries.
        /// </summary>
        public List<Feature> FeaturesNearLine(IEnumerable<GPoint> line, double linearProximity) {
            ProximityTest proximityTest = new ProximityTest(this, linearProximity);
            return RunLineTest(line, new LineOperation(proximityTest.DoProximityTest));
        }

        /// <summary>
        /// Wraps the single ring as a polygon with no holes.
        /// </summary>
        public List<Feature> FeaturesIntersectingPolygon(IEnumerable<GPoint> perimeter, GBounds bounds) {
            return FeaturesIntersectingPolygon(new IEnumerable<GPoint>[] { perimeter }, bounds);
        }

        /// <summary>
        /// Projects every ring and the bounds, then tests candidate features against the resulting
        /// polygon. Unlike the point and line queries, the result is a fresh list, and
        /// queryResults, DetectOnly and TestSetNonOverlapping play no part.
        /// </summary>
        public List<Feature> FeaturesIntersectingPolygon(IEnumerable<IEnumerable<GPoint>> polygonWithHoles, GBounds bounds) {
            List<List<GPoint>> polygon = new List<List<GPoint>>();
            foreach (IEnumerable<GPoint> part in polygonWithHoles) {
                List<GPoint> points = new List<GPoint>();
                polygon.Add(points);
                foreach (GPoint p in part) {
                    // Each ring keeps its own list, so the first is the outer ring and the later
                    // ones are handed on to PolygonTester as further parts.
                    points.Add(this.Projection.Project(p));
                }
            }
            // The projected bounds go to the tester, while FeaturesInBounds below is given the
            // unprojected bounds because it projects them itself.
            GBounds myBounds = bounds.Project(this.Projection);
            List<Feature> cross = new List<Feature>();
            // No dateline splitting is done here, so a polygon spanning the dateline is tested
            // only in its own coordinates.
            PolygonTester test = new PolygonTester(polygon, myBounds, false, Query.cCoincidence);
            foreach (Feature f in this.FeaturesInBounds(bounds)) {
                switch (f.GeometricPrimitive) {
                    case global::Quamero.Data.IHO.GeometricPrimitive.Area:
                        Shape extShape = this.ProjectedShape(f);
                        // Only the first part of an area feature is compared, so that feature's
                        // holes are not considered.
                        if (test.PolygonIntersects(extShape.Part(0), extShape.Bounds)) {
                            cross.Add(f);
                        }
                        break;
                    case global::Quamero.Data.IHO.GeometricPrimitive.Line:
                        foreach (SpatialLink link in f.IsLocatedBy) {
                            Shape shape = this.ProjectedShape(link);
                            if (shape != null) {
                                if (test.LineIntersects(shape.Part(0))) {
                                    cross.Add(f);
                                    break;
                                }
                            }
                        }
                        break;
                    case global::Quamero.Data.IHO.GeometricPrimitive.Point:
                        Shape s = this.ProjectedShape(f);
                        if (s.Type == ShapeType.MultiPoint) {
                            foreach (GPoint p in s.Points) {
                                if (test.PointIsCoincident(p.x, p.y)) {
                                    cross.Add(f);
                                    break;
                                }
                            }
                        } else {
                            foreach (GPoint3 p in s.Points3) {
                                if (test.PointIsCoincident(p.x, p.y)) {
                                    cross.Add(f);
                                    break;
                                }
                            }
                        }
                        break;
                }
            }
            return cross;
        }

        /// <summary>
        /// Builds the search boxes for a projected point: its own box, plus copies shifted one
        /// dateline range west and east when those copies still reach into the valid range. For
        /// example, with limits -180 and 180 and a range of 360, a point at x 179.9 with distance
        /// 0.5 gets the box 179.4 to 180.4. Shifted west it spans -180.6 to -179.6, which reaches
        /// the western limit, so it is kept. Shifted east it starts at 539.4, so it is dropped.
        /// </summary>
        Dictionary<GPoint, GBounds> GetProjectedPointSearches(GPoint point, double distance) {
            // A zero distance gives a degenerate box of one point, which is what the containment
            // queries use.
            GBounds fb = new GBounds(point.x - distance, point.y - distance, point.x + distance, point.y + distance);
            Dictionary<GPoint, GBounds> searches = new Dictionary<GPoint, GBounds>();
            // Keyed by point, so this relies on the shifted points differing from the original,
            // which holds whenever the range is not zero.
            searches.Add(point, fb);
            // Need to add eastern and western 'overlap' searches for equirectangular representations of the eastern
            // and western dateline.
            GBounds testbounds = fb.Clone(-dateline.Range, 0);
            // The box shifted one range west is kept only if it still reaches the western limit,
            // which means the original box overlaps the wrapped world on that side.
            if (testbounds.right >= dateline.WesternLimit) {
                // Pairs the shifted box with the point shifted by the same amount, so the testers
                // compare against the wrapped copy.
                searches.Add(point.Clone(-dateline.Range, 0), testbounds);
            }
            GBounds testbounds2 = fb.Clone(dateline.Range, 0);
            // Likewise the box shifted one range east is kept only if it still reaches the eastern
            // limit.
            if (testbounds2.left <= dateline.EasternLimit) {
                // Shifted east by the same amount the box was, so point and box stay together.
                searches.Add(point.Clone(dateline.Range, 0), testbounds2);
            }
            return searches;
        }


        #region Load and Line Intersection Tests

        /// <summary>
        /// Walks the line as consecutive projected segments and applies op to each one. Segments
        /// that cross the dateline are tested twice, once on each side of it. Features from every
        /// call are merged into queryResults, which was cleared first.
        /// </summary>
        List<Feature> RunLineTest(IEnumerable<GPoint> line, LineOperation op) {
            queryResults.Clear();

            GPoint start;
            // Holds the previous projected vertex. A line with fewer than two points produces no
            // segments and an empty result.
            GPoint end = new GPoint();
            bool first = true;
            foreach (GPoint p in line) {
                GPoint projectedPoint = this.Projection.Project(p);
                // The first vertex only primes end. Every later vertex closes a segment from the
                // previous one.
                if (first) {
                    end = projectedPoint;
                    first = false;
                } else {
                    // Start comes from the already projected previous vertex, so each point is
                    // projected exactly once.
                    start = end;
                    end = projectedPoint;
                    // Dateline check.
                    DatelineCrossing crossing = dateline.NumericalCrossing(start.x, end.x);
                    if (crossing != DatelineCrossing.None) {
                        GPoint left = start;
                        GPoint right = end;
                        GPoint leftComp = start;
                        GPoint rightComp = end;
                        // For an east-to-west crossing the segment is tested twice. The first copy
                        // keeps start and moves end one range east. The second keeps end and moves
                        // start one range west. For example, with a range of 360, a segment from x
                        // 179 to x -179 is tested as 179 to 181 and again as -181 to -179.
                        if (crossing == DatelineCrossing.EastToWest) {
                            leftComp.x -= dateline.Range;
                            right.x += dateline.Range;
                        } else {
                            leftComp.x += dateline.Range;
                            right.x -= dateline.Range;
                        }
                        // Each copy reaches past the dateline, so the point-search overlap logic
                        // in GetProjectedLineInput finds features on both sides for each copy.
                        foreach (Feature f in op(left, right)) {
                            queryResults.Add(f);
                        }
                        foreach (Feature f in op(leftComp, rightComp)) {
                            queryResults.Add(f);
                        }
                    } else {
                        // Ordinary segment with no crossing, tested once.
                        foreach (Feature f in op(start, end)) {
                            queryResults.Add(f);
                        }
                    }
                }
            }
            // Copied to a list because queryResults is reused by the next query.
            return queryResults.ToList();
        }

        /// <summary>
        /// Exact line test for one projected segment, and the LineOperation used by
        /// FeaturesIntersectingLine. Hits are written straight into queryResults and their point
        /// pairs into featureResults. The returned set is always empty, so the merge in RunLineTest
        /// adds nothing for this operation.
        /// </summary>
        HashSet<Feature> DoLineIntersection(GPoint start, GPoint end) {
            List<List<GPoint>> input = new List<List<GPoint>>();
            List<GBounds> bounds = new List<GBounds>();
            // Zero offset means the search box is the segment's own extent. The list also gains
            // shifted copies when the segment passes a dateline limit.
            this.GetProjectedLineInput(start, end, 0, input, bounds);
            for (int i = 0; i < input.Count; i++) {
                var points = input[i];
                var lineBounds = bounds[i];
                var foundList = new HashSet<Feature>();
                // Collected into a set so that a feature reached through more than one model is
                // tested once per box.
                foreach (var f in this.FeaturesInProjectedBounds(lineBounds)) {
                    foundList.Add(f);
                }
                // The line tester is built only when there is something to test it against.
                if (foundList.Count > 0) {
                    // This tester compares the query segment against line spatials and point
                    // features. Areas get their own tester built from the area outline.
                    var tester = new LineTester(points, lineBounds, false, Query.cCoincidence) {
                        DetectOnly = DetectOnly,
                        InternalOnly = this.RejectExternalLineDetections,
                        DistanceCalc = this.distanceCalculator
                    };
                    foreach (Feature testFeature in foundList) {
                        // In detect-only mode a feature already found in an earlier segment or
                        // shifted copy is not tested again.
                        if (DetectOnly && queryResults.Contains(testFeature)) {
                            continue;
                        }
                        switch (testFeature.GeometricPrimitive) {
                            case global::Quamero.Data.IHO.GeometricPrimitive.Area:
                                Shape outer = this.ProjectedShape(testFeature);
                                PolygonTester polygon = new PolygonTester(outer.AllParts(), outer.Bounds, false, Query.cCoincidence) {
                                    DetectOnly = DetectOnly,
                                    DistanceCalc = this.distanceCalculator,
                                    AcceptEdgePoints = this.AcceptEdgePoints
                                };
                                // With non-overlapping test sets, the hole check is asked for only
                                // while no intersection details have been stored yet.
                                if (this.TestSetNonOverlapping) {
                                    // featureResults only grows, so after the first stored hit the
                                    // hole check stays off for the rest of the instance's life.
                                    polygon.HoleCheckRequired = this.featureResults.Count == 0;
                                }
                                if (polygon.LineIntersects(points)) {
                                    // The polygon tester stores pairs with the area side first.
                                    // Swapping puts the query line's side first, in line with the
                                    // pairs from the line tester.
                                    foreach (PointPair pp in polygon.NearestPoints) {
                                        pp.SwapSafely();
                                    }
                                    // Pairs are deprojected into source coordinates before being
                                    // stored under the feature's identifier.
                                    this.AddOrAppend(testFeature, polygon.NearestPoints);
                                    queryResults.Add(testFeature);
                                    // The continue and the break after this if both end this
                                    // feature's handling, so the next feature follows either way.
                                    if (polygon.IntersectCompletelyEnclosed && this.TestSetNonOverlapping) {
                                        // Break; onto next feature.
                                        continue;
                                    }
                                }
                                break;
                            case global::Quamero.Data.IHO.GeometricPrimitive.Line:
                                // Line features may be made of several spatials. One hit is enough
                                // to record the feature, but outside detect-only mode every
                                // spatial is tested so all intersection points are collected.
                                bool colliding = false;
                                foreach (SpatialLink outerLink in testFeature.IsLocatedBy) {
                                    Shape shape = this.ProjectedShape(outerLink);
                                    if (shape != null) {
                                        // Tests against all points of the spatial shape, not just
                                        // its first part as the point and polygon queries do.
                                        if (tester.LineIntersects(shape.Points)) {
                                            colliding = true;
                                            if (DetectOnly) {
                                                break;
                                            }
                                        }
                                    }
                                }
                                if (colliding) {
                                    queryResults.Add(testFeature);
                                    this.AddOrAppend(testFeature, tester.NearestPoints);
                                    // The tester is shared by all features of this box, so its
                                    // pairs are cleared once they are stored. Otherwise they would
                                    // be credited to the next feature too.
                                    tester.NearestPoints.Clear();
                                }
                                break;
                            case global::Quamero.Data.IHO.GeometricPrimitive.Point:
                                Shape inner = this.ProjectedShape(testFeature);
                                bool pointHit = false;
                                // Outside detect-only mode every coincident vertex is tested, so
                                // the tester gathers a pair for each one.
                                if (inner.Type == ShapeType.MultiPoint) {
                                    foreach (GPoint p in inner.Points) {
                                        if (tester.PointIsCoincident(p.x, p.y)) {
                                            pointHit = true;
                                            if (DetectOnly) {
                                                break;
                                            }
                                        }
                                    }
                                } else {
                                    foreach (GPoint3 p in inner.Points3) {
                                        if (tester.PointIsCoincident(p.x, p.y)) {
                                            pointHit = true;
                                            if (DetectOnly) {
                                                break;
                                            }
                                        }
                                    }
                                }
                                // Pairs are stored and cleared only when there was a hit. Pairs
                                // gathered by an unsuccessful test would stay on the tester.
                                if (pointHit) {
                                    queryResults.Add(testFeature);
                                    this.AddOrAppend(testFeature, tester.NearestPoints);
                                    tester.NearestPoints.Clear();
                                }
                                break;
                        }
                    }
                }
            }
            // Always empty, since hits were already added to queryResults.
            return new HashSet<Feature>();
        }

        /// <summary>
        /// Holds the distance needed by the proximity line operation, so that DoProximityTest fits
        /// the LineOperation delegate signature. It reaches into the outer query's private state.
        /// </summary>
        private class ProximityTest {

            readonly Query query;
            readonly double linearProximity;

            public ProximityTest(Query query, double linearProximity) {
                this.query = query;
                this.linearProximity = linearProximity;
            }

            /// <summary>
            /// Proximity test for one projected segment. Unlike DoLineIntersection, hits are
            /// gathered in a local set that is returned for RunLineTest to merge, and point pairs
            /// still go into featureResults. Any exception is passed to ExceptionHandler and the
            /// features found so far are returned.
            /// </summary>
            public HashSet<Feature> DoProximityTest(GPoint start, GPoint end) {
                HashSet<Feature> result = new HashSet<Feature>();
                try {
                    List<List<GPoint>> input = new List<List<GPoint>>();
                    List<GBounds> bounds = new List<GBounds>();
                    // Converts the distance into coordinate units at the segment end nearer the
                    // equator, then widens the search box by that amount on every side.
                    double limit = Query.GetLimitForCoordinateSystem(query.AngularCoordinates, linearProximity, start, end);
                    // The widened box also decides whether shifted dateline copies are added, so a
                    // segment within the distance of a limit also searches the far side.
                    query.GetProjectedLineInput(start, end, limit, input, bounds);
                    for (int i = 0; i < input.Count; i++) {
                        var points = input[i];
                        var lineBounds = bounds[i];
                        var foundList = new HashSet<Feature>();
                        foreach (var f in query.FeaturesInProjectedBounds(lineBounds)) {
                            foundList.Add(f);
                        }
                        if (foundList.Count > 0) {
                            // The query segment's tester is built with the linear distance as its
                            // tolerance.
                            var tester = new LineTester(points, lineBounds, false, linearProximity) {
                                DetectOnly = query.DetectOnly,
                                InternalOnly = query.RejectExternalLineDetections,
                                DistanceCalc = query.distanceCalculator
                            };
                            foreach (Feature testFeature in foundList) {
                                // A feature already found by this query is skipped in detect-only
                                // mode, using queryResults and this call's result as the record of
                                // what has already been found.
                                if (query.DetectOnly && (query.queryResults.Contains(testFeature) || result.Contains(testFeature))) {
                                    continue;
                                }
                                switch (testFeature.GeometricPrimitive) {
                                    case global::Quamero.Data.IHO.GeometricPrimitive.Area:
                                        Shape outer = query.ProjectedShape(testFeature);
                                        // Only the outer ring of the area is used, so holes are
                                        // ignored here.
                                        PolygonTester polygon = new PolygonTester(outer.PartPoints(0), outer.Bounds, false, linearProximity) {
                                            DetectOnly = query.DetectOnly,
                                            InternalOnly = query.RejectExternalLineDetections,
                                            DistanceCalc = query.distanceCalculator
                                        };
                                        // First test: the query segment against the area's
                                        // outline, as seen from the polygon tester.
                                        if (polygon.LineIsNearTo(points)) {
                                            foreach (PointPair pp in polygon.NearestPoints) {
                                                pp.SwapSafely();
                                            }
                                            query.AddOrAppend(testFeature, polygon.NearestPoints);
                                            result.Add(testFeature);
                                        }
                                        // Second test: the outline against the query segment,
                                        // using the segment's tester. Its pairs are stored with
                                        // the segment's side first. A feature reaching the earlier
                                        // test is not re-added, since result is a set.
                                        if (outer != null) {
                                            if (tester.LineIsNearTo(outer.Points)) {
                                                result.Add(testFeature);
                                                query.AddOrAppend(testFeature, tester.NearestPoints);
                                            }
                                            tester.NearestPoints.Clear();
                                        }
                                        break;
                                    case global::Quamero.Data.IHO.GeometricPrimitive.Line:
                                        bool colliding = false;
                                        foreach (SpatialLink outerLink in testFeature.IsLocatedBy) {
                                            // Only spatials that are edges are tested, so line
                                            // features referenced only through other kinds of
                                            // spatial are never reported by proximity.
                                            if (outerLink.spatial is Edge) {
                                                Shape shape = query.ProjectedShape(outerLink);
                                                if (shape != null) {
                                                    if (tester.LineIsNearTo(shape.Points)) {
                                                        colliding = true;
                                                        if (query.DetectOnly) {
                                                            break;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        if (colliding) {
                                            result.Add(testFeature);
                                            query.AddOrAppend(testFeature, tester.NearestPoints);
                                            tester.NearestPoints.Clear();
                                        }
                                        break;
                                    case global::Quamero.Data.IHO.GeometricPrimitive.Point:
                                        Shape inner = query.ProjectedShape(testFeature);
                                        bool pointHit = false;
                                        if (inner.Type == ShapeType.MultiPoint) {
                                            foreach (GPoint p in inner.Points) {
                                                if (tester.PointIsNearTo(p.x, p.y)) {
                                                    pointHit = true;
                                                    if (query.DetectOnly) {
                                                        break;
                                                    }
                                                }
                                            }
                                        } else {
                                            // For non-multipoint point features each near vertex
                                            // is recorded straight away and pointHit is not set,
                                            // so DetectOnly does not stop this loop early.
                                            foreach (GPoint3 p in inner.Points3) {
                                                if (tester.PointIsNearTo(p.x, p.y)) {
                                                    result.Add(testFeature);
                                                    query.AddOrAppend(testFeature, tester.NearestPoints);
                                                    tester.NearestPoints.Clear();
                                                }
                                            }
                                        }
                                        if (pointHit) {
                                            result.Add(testFeature);
                                            query.AddOrAppend(testFeature, tester.NearestPoints);
                                            tester.NearestPoints.Clear();
                                        }
                                        break;
                                }
                            }
                        }
                    }
                } catch (Exception ex) {
                    // Exceptions are passed to ExceptionHandler rather than rethrown, so a failing
                    // segment yields the features found before the failure.
                    new ExceptionHandler(ex);
                }
                return result;
            }

        }

        #endregion

        /// <summary>
        /// Appends the segment and its bounding box, widened by offset on each side, to the output
        /// lists. A copy shifted one range west is added when the box passes the eastern limit, and
        /// one shifted east when it passes the western limit. For example, with limits -180 and 180
        /// and a range of 360, a segment from x 175 to x 185 with no offset gets a second copy from
        /// -185 to -175.
        /// </summary>
        public void GetProjectedLineInput(GPoint start, GPoint end, double offset, List<List<GPoint>> linesOut, List<GBounds> boundsOut) {
            List<GPoint> orig = new List<GPoint>();
            orig.Add(start);
            orig.Add(end);
            // The unshifted segment is always first, so linesOut and boundsOut stay aligned by
            // index for the callers' loops.
            linesOut.Add(orig);

            double right = 0.0;
            double top = 0.0;
            double left = 0.0;
            double bottom = 0.0;

            // Sorts the x and y values so the box is well formed whichever way the segment runs.
            if (end.x > start.x) {
                right = end.x + offset;
                left = start.x - offset;
            } else {
                right = start.x + offset;
                left = end.x - offset;
            }

            if (end.y > start.y) {
                top = end.y + offset;
                bottom = start.y - offset;
            } else {
                top = start.y + offset;
                bottom = end.y - offset;
            }

            // Argument order is left, bottom, right, top, as in the other GBounds constructions.
            GBounds bounds = new GBounds(left, bottom, right, top);
            boundsOut.Add(bounds);

            // Both overlap checks can pass for a very wide segment, in which case three copies are
            // returned.
            if (right > this.dateline.EasternLimit) { // We need the western overlap
                List<GPoint> wo = new List<GPoint>();
                foreach (GPoint p in orig) {
                    wo.Add(p.Clone(-dateline.Range, 0));
                }
                linesOut.Add(wo);
                boundsOut.Add(bounds.Clone(-dateline.Range, 0));
            }

            // The eastern copy is tested on its own, not by chaining from the western copy.
            if (left < this.dateline.WesternLimit) { // We need the eastern overlap
                List<GPoint> eo = new List<GPoint>();
                foreach (GPoint p in orig) {
                    eo.Add(p.Clone(dateline.Range, 0));
                }
                linesOut.Add(eo);
                boundsOut.Add(bounds.Clone(dateline.Range, 0));
            }
        }

        /// <summary>
        /// Bounding-box test used by the candidate search. Areas and points are compared using
        /// their whole projected shape, and lines using each located spatial until one overlaps.
        /// Any other primitive never matches.
        /// </summary>
        internal bool IntersectsProjectedBounds(Feature testFeature, GBounds bounds) {
            switch (testFeature.GeometricPrimitive) {
                case global::Quamero.Data.IHO.GeometricPrimitive.Area:
                case global::Quamero.Data.IHO.GeometricPrimitive.Point:
                    Shape shape = this.ProjectedShape(testFeature);
                    // Assumes the shape exists, unlike the line branch, which skips spatials
                    // without a shape.
                    return bounds.Intersects(shape.Bounds);
                case global::Quamero.Data.IHO.GeometricPrimitive.Line:
                    // Returns true at the first overlapping spatial. Spatials without a shape are
                    // passed over.
                    foreach (SpatialLink linkRec in testFeature.IsLocatedBy) {
                        Shape lineShape = this.ProjectedShape(linkRec);
                        if (lineShape != null) {
                            if (bounds.Intersects(lineShape.Bounds)) {
                                return true;
                            }
                        }
                    }
                    break;
                default:
                    // Features with another or unknown primitive are never candidates.
                    return false;
            }
            return false;
        }

        /// <summary>
        /// Adds every other feature sharing a spatial with f to the toSkip field, after PreFilter.
        /// The output parameter is not written, so callers must rely on toSkip.
        /// </summary>
        void GatherTouching_DEPRECATED(Feature f, HashSet<Feature> output) {
            ulong fid = f.Identifier;
            foreach (SpatialLink link in f.IsLocatedBy) {
                foreach (Feature testFeature in link.spatial.Features) {
                    // PostFilter is not applied, so FeaturesIntersectingLineFeature can return
                    // features that PostFilter would reject.
                    if (testFeature.Identifier != fid && PreFilter(testFeature)) {
                        toSkip.Add(testFeature);
                    }
                }
            }
        }

        /// <summary>
        /// Adds to touching every feature that shares one of the point's spatials, lies within the
        /// fixed set when there is one, and passes both filters. Every such feature and the point
        /// itself go into skips.
        /// </summary>
        void ProcessFeaturesTouchingPoint(Feature f, HashSet<Feature> skips, HashSet<Feature> touching) {
            // The point is put in skips first so that its own containment search, which reads the
            // same set through toSkip, leaves it out.
            skips.Add(f); // To stop the point finding itself
            ulong fid = f.Identifier;
            foreach (SpatialLink link in f.IsLocatedBy) {
                foreach (Feature testFeature in link.spatial.Features) {
                    if (testFeature.Identifier != fid && !skips.Contains(testFeature)) {
                        if (this.fixedSet != null) {
                            // With a fixed set, neighbours outside it are ignored and are not
                            // added to skips either.
                            if (!this.fixedSet.Contains(testFeature)) { // This specific model doesn't contain the feature, so skip it
                                continue;
                            }
                        }
                        // Added to skips before filtering, so a neighbour rejected by the filters
                        // is still kept out of the geometric search that follows.
                        skips.Add(testFeature);
                        // May have contacted it in a different model...
                        if (this.PreFilter(testFeature) && this.PostFilter(testFeature)) {
                            // A set, so a neighbour reached through several spatials or models
                            // appears once.
                            touching.Add(testFeature);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds to touching the features that share one given spatial with f, keep within the fixed
        /// set and pass PreFilter. Only f itself is added to skips.
        /// </summary>
        void GatherTouchingLine(Feature f, SpatialLink link, HashSet<Feature> skips, HashSet<Feature> touching) {
            skips.Add(f);
            ulong fid = f.Identifier;
            foreach (Feature testFeature in link.spatial.Features) {
                if (testFeature.Identifier != fid && !skips.Contains(testFeature)) {
                    if (this.fixedSet != null) {
                        if (!this.fixedSet.Contains(testFeature)) {
                            continue; // This specific model doesn't contain the feature, so skip it
                        }
                    }
                    if (this.PreFilter(testFeature)) {
                        touching.Add(testFeature);
                    }
                }
            }
        }

        /// <summary>
        /// For one boundary spatial of an area, adds to touching the neighbours sharing it that
        /// keep within the fixed set and pass both filters, and puts each one added into skips.
        /// Point and line neighbours count only on the spatial itself, while area neighbours count
        /// on any connected spatial.
        /// </summary>
        void ProcessFeaturesTouchingArea(Feature f, SpatialLink link, HashSet<Feature> skips, HashSet<Feature> touching) {
            skips.Add(f);
            ulong fid = f.Identifier;
            // GetConnected yields only the link's own spatial, so sp always equals link.spatial
            // and both branches below behave the same.
            foreach (Spatial sp in this.GetConnected(link.spatial, f)) {
                foreach (Feature testFeature in sp.Features) {
                    if (testFeature.Identifier != fid && !skips.Contains(testFeature)) {
                        if (this.fixedSet != null) {
                            if (!this.fixedSet.Contains(testFeature)) {
                                continue; // This specific model doesn't contain the feature, so skip it
                            }
                        }
                        if (this.PreFilter(testFeature) && PostFilter(testFeature)) {
                            // Features with other primitives pass the filters but are neither
                            // skipped nor added.
                            switch (testFeature.GeometricPrimitive) {
                                case global::Quamero.Data.IHO.GeometricPrimitive.Point:
                                case global::Quamero.Data.IHO.GeometricPrimitive.Line:
                                    // Points and lines count only when they sit on this very
                                    // spatial.
                                    if (sp == link.spatial) {
                                        skips.Add(testFeature);
                                        touching.Add(testFeature);
                                    }
                                    break;
                                // Areas count on any connected spatial, so they are not limited to
                                // this link.
                                case global::Quamero.Data.IHO.GeometricPrimitive.Area:
                                    skips.Add(testFeature);
                                    touching.Add(testFeature);
                                    break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns a list holding only the given spatial; f is not read.
        /// </summary>
        List<Spatial> GetConnected(Spatial test, Feature f) {
            List<Spatial> connected = new List<Spatial>();
            connected.Add(test);
            return connected;
        }

        /// <summary>
        /// Returns the feature's shape in the current projection, reading and projecting it only on
        /// the first request.
        /// </summary>
        internal Shape ProjectedShape(Feature f) {
            // Shapes are cached per instance by identifier with the projection in force when they
            // were first read; the cache is emptied whenever Projection is set.
            if (!this.shapeCache.TryGetValue(f.Identifier, out Shape shape)) {
                shape = IHOENCDataModel.GetShape(f, null).Project(this.Projection);
                this.shapeCache[f.Identifier] = shape;
            }
            return shape;
        }

        /// <summary>
        /// Same caching for a spatial's shape, keyed by the spatial's identifier. A null shape is
        /// cached too, so a spatial whose shape cannot be read is not read again until the
        /// projection changes.
        /// </summary>
        internal Shape ProjectedShape(SpatialLink l) {
            if (!this.shapeCache.TryGetValue(l.spatial.Identifier, out Shape shape)) {
                // Read from the link, which may return null. Callers check for null before use.
                shape = IHOENCDataModel.GetShape(l, null);
                if (shape != null) {
                    shape = shape.Project(this.Projection);
                }
                this.shapeCache[l.spatial.Identifier] = shape;
            }
            return shape;
        }

        /// <summary>
        /// Converts a linear distance in metres into coordinate units at pt. For projected
        /// coordinates the value is returned unchanged. For latitude and longitude, pt is moved due
        /// east by that distance and the result is the straight-line distance in degrees between
        /// the two positions.
        /// </summary>
        internal static double GetLimitForCoordinateSystem(bool coordsAreLatLong, double linearLimit, GPoint pt) {
            if (!coordsAreLatLong) {
                return linearLimit;
            }
            // For lat/long coords, offset due east (bearing 90) by the linear limit to find its angular equivalent at this latitude
            GeogPosition pos = new GeogPosition(pt);
            // The distance is in metres and the offset call takes kilometres, so for example 1852
            // metres is passed as 1.852.
            pos.GCOffsetByKM(90, linearLimit / 1000);
            // Both differences are in degrees, so this measures the degree span of the offset.
            // Moving due east changes mostly longitude, so near the equator 1852 metres gives
            // about one sixtieth of a degree, and at latitude 60 about twice that.
            double latKey = Math.Sqrt(((pos.Latitude - pt.y) * (pos.Latitude - pt.y)) + ((pos.Longitude - pt.x) * (pos.Longitude - pt.x)));
            return latKey;
        }

        /// <summary>
        /// Segment form: uses the single-point conversion at whichever end has the smaller absolute
        /// latitude. For example, between latitudes 10 and -40 it converts at latitude 10.
        /// </summary>
        internal static double GetLimitForCoordinateSystem(bool coordsAreLatLong, double linearLimit, GPoint start, GPoint end) {
            if (!coordsAreLatLong) {
                return linearLimit;
            }
            // For lat/long coords, offset due east (bearing 90) by the linear limit to find its angular equivalent at this latitude
            GeogPosition offsetStart = new GeogPosition(start);
            offsetStart.GCOffsetByKM(90, linearLimit / 1000);
            GeogPosition offsetEnd = new GeogPosition(end);
            offsetEnd.GCOffsetByKM(90, linearLimit / 1000);

            // The limit is taken at whichever end lies nearer the equator, where a degree of
            // longitude covers the most ground, so the limit there is the smaller one; offsetStart and
            // offsetEnd do not change the result.
            if (Math.Abs(start.y) > Math.Abs(end.y)) {
                return Query.GetLimitForCoordinateSystem(true, linearLimit, end);
            }
            return Query.GetLimitForCoordinateSystem(true, linearLimit, start);
        }

        /// <summary>
        /// Stores a copy of each point pair for the feature in source coordinates. Both ends are
        /// deprojected, and an absent other end stays absent. It adds to any pairs already stored,
        /// so repeated hits on one feature accumulate.
        /// </summary>
        internal void AddOrAppend(Feature f, HashSet<PointPair> results) {
            if (!this.featureResults.ContainsKey(f.Identifier)) {
                this.featureResults[f.Identifier] = new HashSet<PointPair>();
            }
            foreach (PointPair pp in results) {
                // Pairs are built fresh, so the caller can clear its tester's pairs once this
                // returns.
                GPoint point = this.Projection.Deproject(pp.This);
                PointPair result = new PointPair(point);
                if (pp.Other.HasValue) {
                    result.Other = this.Projection.Deproject((GPoint)pp.Other);
                }
                // Duplicates are dropped or kept according to PointPair's equality, since the
                // store is a set.
                this.featureResults[f.Identifier].Add(result);
            }
        }

        // We delegate this so we only have to maintain one test (the line test)
        delegate HashSet<Feature> LineOperation(GPoint start, GPoint end);

    }

}
