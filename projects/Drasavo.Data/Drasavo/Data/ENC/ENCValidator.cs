/*
 * Checks a planned or monitored route against a set of ENC cells and records, per cell, which
 * chart features the route crosses or passes close to. ValidateRoute builds two queries per cell
 * over the cell's model: one for features that intersect the route polyline, and one for features
 * within ProximityLimit of it. Both queries filter candidates through PreAcceptFeature, which
 * reads the inclusion flags, the safety contour and per-cell state (symbolisationHelper,
 * activeModelSafetyContour, blacklist) set just before the queries run. Findings go into
 * resultsSet, keyed by cell ID and then by feature. Callers add cells and route points first, then
 * call ValidateRoute, optionally FilterResults, and then read the results.
 * calculateUnderKeelClearance separately reads the charted depth and zone of confidence at a
 * single route point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Drasavo.Data.General;
using Drasavo.Data.IHO;
using Drasavo.Data.Navigation;
using Drasavo.Data.ENC.OEMProcesses;
using Drasavo.Data.ENC.SQLDB;
using Drasavo.Quamero;
using Quamero.Data.IHO;
using Quamero.Data.IHO.Model;
using System.Diagnostics;
using System.Collections.Concurrent;
using Drasavo.IO.Spatial;
using Drasavo.Data.Query;
using Drasavo.Data.S52;

namespace Drasavo.Data.ENC
{
    public class ENCValidator
    {
        /// <summary>
        /// Raised only for cells whose summary is valid, and before their queries run. Setting stop
        /// on the args ends the whole validation loop, so the remaining cells stay untested.
        /// </summary>
        public event EventHandler<CellTestArgs> CellTesting;
        /// <summary>
        /// Raised after both queries for a cell have stored their results. Setting stop here also
        /// breaks out of the loop over all cells.
        /// </summary>
        public event EventHandler<CellTestArgs> CellTested;

        public static GeoObjectLabel[] DangerAreas;
        public static GeoObjectLabel[] DangerLines;
        public static GeoObjectLabel[] DangerPoints;

        /// <summary>
        /// ValidateRoute sorts these by UsageBand before use, so insertion order does not matter.
        /// Clear leaves this collection untouched, so the same cells can be validated again against
        /// a new route.
        /// </summary>
        private ConcurrentBag<IS57ENC> cells;
        private List<GPoint> routePoints;

        /// <summary>
        /// Recomputed for each cell from its model and MarinersSafetyContour. PreAcceptFeature
        /// accepts a DEPCNT line only when its VALDCO lies within 0.1 of this value.
        /// </summary>
        private double activeModelSafetyContour;

        private IENCSQLDBManager dbm;
        private Cache cache;

        /// <summary>
        /// Created for each valid cell before its queries run and set to null afterwards.
        /// CheckForIsolatedHazard dereferences it, so it is only usable while a query is running
        /// inside ValidateRoute.
        /// </summary>
        private SymbolisationHelper symbolisationHelper;
        
        public enum ValidationMode { Planning, Monitoring }


        /// <summary>
        /// These flags are read by PreAcceptFeature for each candidate feature. Each one lets a
        /// label through when it is true, but a label can still be accepted by later checks, such
        /// as alwaysTest, when its flag is false.
        /// </summary>
        public bool IncludeCautionAreas { get; set; } = true;
        public bool IncludeMilitaryPractice { get; set; } = true;
        public bool IncludeRestrictedAreas { get; set; } = true;
        public bool IncludeTrafficSeperationZone { get; set; } = true;
        public bool IncludeInshoreTrafficSeperationZone { get; set; } = true;
        public bool IncludeOffShoreProductionArea { get; set; } = true;
        public bool IncludeSeaPlanLanding { get; set; } = true;
        public bool IncludeSubmarineTransit { get; set; } = true;
        public bool IncludeAnchorageArea { get; set; } = true;
        public bool IncludeMarineFarm { get; set; } = true;
        public bool IncludePSSA { get; set; } = true;
        public bool IncludeAreaToBeAvoided { get; set; } = true;
        
        /// <summary>
        /// Labels accepted by PreAcceptFeature for point, line and area features, whatever the
        /// inclusion flags say. They are checked only after the flag-specific tests, and for areas
        /// also after the depth-area test.
        /// </summary>
        public static readonly HashSet<GeoObjectLabel> alwaysTest = new HashSet<GeoObjectLabel>(new GeoObjectLabel[]
        {
            GeoObjectLabel.CTNARE, GeoObjectLabel.FISHGRD, GeoObjectLabel.FSHZNE, GeoObjectLabel.MIPARE, GeoObjectLabel.RDOTRM,
            GeoObjectLabel.RAPIDS, GeoObjectLabel.TIDERA, GeoObjectLabel.TESARE,
            GeoObjectLabel.NAVLNE, GeoObjectLabel.TSSBND, GeoObjectLabel.TSSLPT, GeoObjectLabel.TSSRON, GeoObjectLabel.TSEZNE, GeoObjectLabel.TWRTPT
        });

        /// <summary>
        /// Area labels that are accepted only when their RESTRN attribute holds at least one value
        /// from restrnTestValues. The check runs only for areas that no earlier test accepted or
        /// rejected.
        /// </summary>
        public static readonly HashSet<GeoObjectLabel> testOnRESTRN = new HashSet<GeoObjectLabel>(new GeoObjectLabel[]
        {
            GeoObjectLabel.MARCUL, GeoObjectLabel.PRDARE, GeoObjectLabel.MIPARE, GeoObjectLabel.DEPARE
        });

        /// <summary>
        /// Restriction values that qualify a testOnRESTRN area. PreAcceptFeature intersects a
        /// feature's RESTRN set with this set and accepts the feature if anything remains.
        /// </summary>
        public static readonly HashSet<RESTRN> restrnTestValues = new HashSet<RESTRN>(new RESTRN[]
        {
            RESTRN.anchoring_prohibited, RESTRN.entry_restricted, RESTRN.fishing_prohibited, RESTRN.ice_drift_prohibited,
            RESTRN.diving_prohibited, RESTRN.area_to_be_avoided, RESTRN.no_wake, RESTRN.cargo_transhipment_area,
            RESTRN.traffic_control_zone, RESTRN.waiting_anchorage_area
        });

        /// <summary>
        /// Features with these labels are routed to CheckAIO, so their acceptance depends on
        /// aioReferenceCells rather than on geometry type or the inclusion flags.
        /// </summary>
        private static readonly HashSet<GeoObjectLabel> aio = new HashSet<GeoObjectLabel>(new GeoObjectLabel[]
        {
            GeoObjectLabel.UIABER, GeoObjectLabel.UIAPTR, GeoObjectLabel.UIASLN,
            GeoObjectLabel.UICAROR, GeoObjectLabel.UICAPTR, GeoObjectLabel.UICASLN,
            GeoObjectLabel.UIDSCHR, GeoObjectLabel.UIDSCPTR, GeoObjectLabel.UIDSCSLN,
            GeoObjectLabel.UIHZAR, GeoObjectLabel.UIHZPTR, GeoObjectLabel.UIHZSLN,
            GeoObjectLabel.UIOBSAR, GeoObjectLabel.UIOBSPTR, GeoObjectLabel.UIOBSSLN,
            GeoObjectLabel.UIPIPAR, GeoObjectLabel.UIPIPPTR, GeoObjectLabel.UIPIPSLN,
            GeoObjectLabel.UIPRDAR, GeoObjectLabel.UIPRDPTR, GeoObjectLabel.UIPRDSLN,
            GeoObjectLabel.UISPLAR, GeoObjectLabel.UISPLPTR, GeoObjectLabel.UISPLSLN,
            GeoObjectLabel.UIWDPOST,

        });

        /// <summary>
        /// Features with these labels are routed to CheckForIsolatedHazard, using the custom
        /// comparer for lookups. Any label in this set that has no case there, such as BOYISD, is
        /// accepted.
        /// </summary>
        public static HashSet<GeoObjectLabel> checkForIsolatedHazard = new HashSet<GeoObjectLabel>(new GeoObjectLabel[]
        {
            GeoObjectLabel.BOYISD, GeoObjectLabel.OBSTRN, GeoObjectLabel.UWTROC, GeoObjectLabel.WRECKS
            },
            new GeoObjectLabelEqualityComparer());

        
        /// <summary>
        /// A null projection is replaced by NullProjection. AngularCoordinates ends up true for
        /// anything but a MercatorProjection, including when null was passed.
        /// </summary>
        public ENCValidator(IENCSQLDBManager dbm, Cache cache, IProjection projection = null, ValidationMode mode = ValidationMode.Monitoring)
        {
            this.dbm = dbm;
            this.cache = cache;
            this.Mode = mode;
            
            this.cells = new ConcurrentBag<IS57ENC>();
            this.routePoints = new List<GPoint>();
            
            this.Projection = projection ?? new NullProjection();

            this.AngularCoordinates = !(projection is MercatorProjection);
            this.MarinersSafetyContour = 30; //0 Meters is off
            // Passed as the distance argument to FeaturesNearLine in the buffer query.
            this.ProximityLimit = 500;
        }

        /// <summary>
        /// Duplicate cells are allowed in the bag. ValidateRoute skips any cell ID that already has
        /// results, so each ID is processed only once.
        /// </summary>
        public void AddCells(IEnumerable<IS57ENC> encs)
        {
            foreach(IS57ENC enc in encs)
                this.cells.Add(enc);
        }

        /// <summary>
        /// Points are appended in order and the queries treat them as one polyline. Adding points
        /// after a run extends that line rather than starting a new one, unless Clear is called
        /// first.
        /// </summary>
        public void AddRoutePoints(IEnumerable<GPoint> points)
        {
            this.routePoints.AddRange(points);
        }

        /// <summary>
        /// Holds cell names from AddAIOReferences. When it is empty, CheckAIO accepts every AIO
        /// feature; otherwise a feature must name one of these cells in its DataOrigin list.
        /// </summary>
        private HashSet<string> aioReferenceCells = new HashSet<string>();
        public void AddAIOReferences(IEnumerable<IS57ENC> refENCs)
        {
            foreach (IS57ENC enc in refENCs)
                this.aioReferenceCells.Add(enc.CellName);
        }

        /// <summary>
        /// Sets the same delegate as the OnGetMonitorZoneClip property. FilterResults hands it to
        /// the CellClipper it creates.
        /// </summary>
        public void SetRouteZoneClipQuery(Func<List<GPoint>> f)
        {
            this.OnGetMonitorZoneClip = f;
        }
        public Func<List<GPoint>> OnGetMonitorZoneClip { get; set; }

        public ValidationMode Mode { get; set; }

        public bool AngularCoordinates { get; set; }

        public IProjection Projection { get; set; }

        public double MarinersSafetyContour { get; set; }

        public double ProximityLimit { get; set; }

        /// <summary>
        /// Cells are processed from the highest UsageBand down. A cell counts as done once
        /// resultsSet has its ID. A cell that is skipped because tuning blocks processing, because
        /// it cannot be created, or because its summary is invalid gets no entry, so a later call
        /// tries it again. Example: if CanProcessRouteValidation is false for cell 7, the method
        /// sleeps, moves on, and the next call retries cell 7.
        /// </summary>
        public void ValidateRoute()
        {
            // When the passage-planning option is disabled, nothing is validated and resultsSet
            // stays unchanged.
            if (!S63ProtectionScheme.GetOptionIsEnabled(Option.IsPassagePlanningQueryEnabled))
                return;

            var ss = Stopwatch.StartNew();
            foreach (IS57ENC ENC in this.cells.OrderByDescending(C => C.UsageBand))
            {
                try
                {
                    if (this.resultsSet.ContainsKey(ENC.ID))
                        continue;
                    // Blocks for as long as the user is interacting, before each cell, so
                    // validation yields to the UI.
                    while (PerformanceTuner.IsUserInteracting)
                        PerformanceTuner.Sleep("Enc Validation");
                    if (PerformanceTuner.CanProcessRouteValidation)
                    {
                        try
                        {
                            var CELL = this.dbm.CreateS57Cell(ENC);
                            if (CELL == null)
                                continue;

                            var model = this.cache.GetModel(CELL);
                            var summary = this.cache.GetSummary(CELL);
                            if (Summary.IsValid(summary)) //This will not perform validation of encs that do not contain a valid ddr.
                            {
                                // Both values must be set before the queries run, because
                                // PreAcceptFeature and CheckForIsolatedHazard read them for every
                                // candidate feature of this cell.
                                this.symbolisationHelper = new SymbolisationHelper(model, summary.StaticData);
                                
                                this.activeModelSafetyContour = model.GetSafetyContourForModel(this.MarinersSafetyContour);
                                
                                if (this.CellTesting != null)
                                {
                                    var args = new CellTestArgs(ENC);
                                    this.CellTesting(this, args);
                                    if (args.stop) break;
                                }

                                Query.Query workingQuery = new Query.Query(this.PreAcceptFeature);
                                workingQuery.Projection = this.Projection;
                                workingQuery.DetectOnly = false;
                                workingQuery.AngularCoordinates = this.AngularCoordinates;
                                // Only monitoring mode asks the query to drop line detections
                                // outside the cell. Planning mode keeps them.
                                workingQuery.RejectExternalLineDetections = this.Mode == ValidationMode.Monitoring;
                                workingQuery.AddModel(model);

                                // The intersection pass keeps full results (DetectOnly is false).
                                // AddResults stores the point pairs the query reports for each
                                // feature.
                                List<Feature> pointResults = workingQuery.FeaturesIntersectingLine(this.routePoints);
                                AddResults(ENC.ID, workingQuery, pointResults);

                                // The blacklist is rebuilt from this cell's intersecting features.
                                // PreAcceptFeature then rejects them during the buffer pass, so a
                                // crossed feature is not recorded a second time as merely nearby.
                                this.blacklist.Clear();
                                pointResults.ForEach(f => this.blacklist.Add(f));
                                
                                Query.Query bufferQuery = new Query.Query(PreAcceptFeature);
                                bufferQuery.RejectExternalLineDetections = this.Mode == ValidationMode.Monitoring;
                                bufferQuery.Projection = this.Projection;
                                bufferQuery.DetectOnly = true;
                                bufferQuery.AngularCoordinates = this.AngularCoordinates;
                                bufferQuery.AddModel(model);

                                // The buffer pass runs as detection only and adds the nearby
                                // features to the same per-cell dictionary.
                                List<Feature> zoneResults = bufferQuery.FeaturesNearLine(this.routePoints, this.ProximityLimit);
                                AddResults(ENC.ID, bufferQuery, zoneResults);

                                if (this.CellTested != null)
                                {
                                    var args = new CellTestArgs(ENC);
                                    this.CellTested(this, args);
                                    if (args.stop) break;
                                }
                            }
                            // Cleared even when the summary was invalid, so no helper from an
                            // earlier cell survives into a later one.
                            this.symbolisationHelper = null;
                        }
                        catch (Exception x)
                        {
                            // Catches failures per cell, so one bad cell does not stop validation
                            // of the rest.
                            new ExceptionHandler(x);
                        }
                    }
                    else
                        PerformanceTuner.Sleep("Enc Validation");
                }
                catch (Exception x)
                {
                    new ExceptionHandler(x);
                }
            }
            ss.Stop();

            var count = 0;
            var count2 = 0;
            foreach (var val in this.resultsSet.Values)
            {
                count += val.Keys.Count;
                count2 += val.Values.Select(p => p.Count).ToList().Count;
            }
        }

        /// <summary>
        /// Returns the smallest DRVAL1 among DEPARE and DRGARE areas that contain the point.
        /// Because minUKC is reset for each cell, the result comes from the last cell processed,
        /// which is the one with the highest band that contains the point and can be created. If
        /// that cell has no such areas, 9999 is returned. Catzoc is reset to -1 once and is not
        /// reset per cell, so it ends as the lowest zone value found in any of the cells. The
        /// method depends on dbm being an AbstractSQLDBManager.
        /// </summary>
        public double calculateUnderKeelClearance(IEnumerable<IS57ENC> encsToTest, RoutePoint routePoint, double draft, double beam)
        {
            double minUKC = 9999D;
            GPoint monitorPoint = routePoint.Point;
            double routePointDraft = 0;
            if (routePoint.ExpectedDraft > 0)
                routePointDraft = routePoint.ExpectedDraft;
            routePoint.Catzoc = -1;

            foreach (IS57ENC ENC in encsToTest.OrderBy(C => C.UsageBand))
            {
                if ((dbm as AbstractSQLDBManager).TestCellContains(ENC, monitorPoint))
                {
                    if ((dbm as AbstractSQLDBManager).TestCellContains(ENC, monitorPoint))
                    {
                        var cell = this.dbm.CreateS57Cell(ENC);
                        if (cell != null)
                        {
                            // Example: with cells of band 3 and band 5 both containing the point,
                            // band 5 comes last. Its depth areas with DRVAL1 of 12 and 8 make the
                            // result 8, whatever band 3 held.
                            minUKC = 9999D;
                            var model = this.cache.GetModel(cell);
                            List<Feature> intersectedAreas = new Query.Query(model?.Features.Where(f => f.GeoObjectLabel == GeoObjectLabel.M_QUAL))
                            {
                                Projection = this.Projection,
                                DetectOnly = false,
                                AngularCoordinates = !(this.Projection is MercatorProjection)
                            }.FeaturesContainingPoint(monitorPoint);

                            for (int i = 0; i < intersectedAreas.Count; i++)
                            {
                                Feature feature = intersectedAreas[i];
                                if (feature.GeoObjectLabel == GeoObjectLabel.M_QUAL)
                                {
                                    var catzoc = feature.GetStringAttribute(IHOAttribute.CATZOC, string.Empty);
                                    if (catzoc != string.Empty)
                                    {
                                        // Enum.Parse accepts a member name or a numeric string and
                                        // throws on anything else. There is no catch here, so the
                                        // exception reaches the caller. The lower value wins:
                                        // areas parsing to 4 and 2 leave Catzoc at 2.
                                        var catzocVal = (int)Enum.Parse(typeof(CATZOC), catzoc);
                                        if (routePoint.Catzoc == -1)
                                            routePoint.Catzoc = catzocVal;
                                        else if (catzocVal < routePoint.Catzoc)
                                            routePoint.Catzoc = catzocVal;
                                    }
                                }
                            }

                            List<Feature> intersectedDepths = new Query.Query(model.Group1Features)
                            {
                                Projection = this.Projection,
                                DetectOnly = false,
                                AngularCoordinates = !(this.Projection is MercatorProjection)
                            }.FeaturesContainingPoint(monitorPoint);

                            for (int i = 0; i < intersectedDepths.Count; i++)
                            {
                                Feature feature = intersectedDepths[i];
                                var label = feature.GeoObjectLabel;
                                if (label == GeoObjectLabel.DEPARE || label == GeoObjectLabel.DRGARE)
                                {                                  
                                    double depth = 0.0;
                                    feature.GetDoubleAttribute(IHOAttribute.DRVAL2, ref depth);
                                    // Only features that carry DRVAL1 contribute, and each one
                                    // also updates MinimumChartedDepth to the running minimum.
                                    if (feature.GetDoubleAttribute(IHOAttribute.DRVAL1, ref depth))
                                    {
                                        minUKC = depth < minUKC ? depth : minUKC;
                                        routePoint.MinimumChartedDepth = minUKC;
                                    }
                                }
                            }
                        }
                    }
                }             
            }
            return minUKC;
        }

        /// <summary>
        /// Removes recorded features that another cell already covers. An area is dropped when
        /// clipping its outline to its own cell with a Mercator projection leaves nothing. A point
        /// is dropped when any other cell with a UsageBand higher than its own, and not equal to 8,
        /// has bounds containing it. Line features are never removed. Passing false for includeArea
        /// skips the area test. An exception stops filtering for all the remaining features.
        /// </summary>
        public void FilterResults(bool includeArea = true)
        {
            var trash = 0;
            try
            {
                CellClipper clipQuery = new CellClipper(this.cells, new MercatorProjection());
                clipQuery.SetRouteZoneClipQuery(this.OnGetMonitorZoneClip);
                foreach (var id in this.resultsSet.Keys)
                {
                    var d = this.resultsSet[id];
                    var Cell = this.cells.FirstOrDefault(e => e.ID == id);
                    // The keys are copied first because d.Remove changes the dictionary, and
                    // changing a dictionary while enumerating its own keys throws.
                    foreach (var f in d.Keys.ToList())
                    {                       
                        var f_ = (f as Feature);
                        if (f_ != null)
                        {
                            bool trashFeature = false;
                            if (f_.GeometricPrimitive == GeometricPrimitive.Area && includeArea)
                            {
                                var points = new List<GPoint[]>();
                                var points_ = IHOENCDataModel.GetShape(f_, null).Points;
                                points.Add(points_);
                                var list = clipQuery.ClipByCell(Cell, points);
                                if (list.Count == 0)
                                    trashFeature = true;
                            }
                            else if (f_.GeometricPrimitive == GeometricPrimitive.Point)
                            {
                                // Only the first coordinate of the first spatial is tested against
                                // the other cells' bounds.
                                var point = f_.IsLocatedBy.FirstOrDefault().spatial.CoordinateList2D.FirstOrDefault();
                                foreach (var cell in this.cells)
                                {
                                    if (cell.UsageBand != 8 && cell.UsageBand > Cell.UsageBand)
                                    {
                                        if (cell.Bounds.Contains(point))
                                        {
                                            trashFeature = true;
                                            break;
                                        }
                                    }
                                }
                            }
                            else if (f_.GeometricPrimitive == GeometricPrimitive.Line)
                            {
                                var points_ = IHOENCDataModel.GetShape(f_.IsLocatedBy.FirstOrDefault(), null);
                                var points = new List<GPoint[]>();
                                points.Add(points_.Points);
                                var clippedLines = clipQuery.ClipByCell(Cell, points);
                                var clippedCount = clippedLines.Count;
                            }
                            if (trashFeature)
                            {
                                d.Remove(f_);
                                trash++;
                            }
                        }
                    }                  
                }
            } catch (Exception x)
            {
                new ExceptionHandler(x);
            }
        }

        /// <summary>
        /// Resets results and the route but keeps cells, AIO references and the safety settings, so
        /// a new route can be validated against the same cells. Clearing resultsSet also makes
        /// every cell eligible again in ValidateRoute.
        /// </summary>
        public void Clear()
        {
            this.resultsSet.Clear();
            this.routePoints.Clear();
        }

        /// <summary>
        /// Returns null, not an empty dictionary, for a cell that has not been validated or was
        /// skipped.
        /// </summary>
        public Dictionary<ICellFeature, HashSet<PointPair>> ResultsForCell(IS57ENC cell)
        {
            Dictionary<ICellFeature, HashSet<PointPair>> result = null;
            this.resultsSet.TryGetValue(cell.ID, out result);
            return result;
        }

        /// <summary>
        /// Maps cell ID to the features found in that cell, each with the point pairs reported by
        /// the queries. The presence of a key is what ValidateRoute uses to skip a cell on later
        /// calls.
        /// </summary>
        private Dictionary<long, Dictionary<ICellFeature, HashSet<PointPair>>> resultsSet = new Dictionary<long, Dictionary<ICellFeature, HashSet<PointPair>>>();

        public Dictionary<long, Dictionary<ICellFeature, HashSet<PointPair>>> ResultsSet
        {
            get { return this.resultsSet; }
        }

        /// <summary>
        /// Counts feature entries across all cells. A feature recorded under two cell IDs counts
        /// twice, so two cells with 3 and 4 features give 7.
        /// </summary>
        public int WarningsCount
        {
            get
            {
                int count = 0;
                foreach (var id in this.resultsSet.Keys)
                {
                    count += this.resultsSet[id].Count;
                }
                return count;
            }
        }

        /// <summary>
        /// Static check, independent of the inclusion flags, for whether a feature is one of the
        /// special-condition kinds. Taken together, the three RESARE blocks return true for every
        /// RESARE area: CATREA 28 or an area_to_be_avoided restriction returns early, and every
        /// other RESARE reaches the third block, whose condition is then true. Other area labels
        /// are matched one by one, and any unlisted label falls through to false.
        /// </summary>
        public static bool IsAreaForWhichSepecialConditionExists(Drasavo.Data.IHO.Feature f)
        {
            switch (f.GeometricPrimitive)
            {
                case GeometricPrimitive.Point:
                    switch (f.GeoObjectLabel)
                    {
                        case GeoObjectLabel.CTNARE: //cautionArea
                            return true;
                        case GeoObjectLabel.MIPARE: //military area, (altitude/speed restriction)
                            return true;
                        case GeoObjectLabel.SPLARE: //seaplane landing areas
                            return true;
                        case GeoObjectLabel.ACHARE: //anchorage related area
                            return true;
                        case GeoObjectLabel.MARCUL: //mariculture area, no test applied
                            return true;
                    }
                    break;

                case GeometricPrimitive.Line:   
                    if (f.GeoObjectLabel == GeoObjectLabel.MARCUL)
                        return true;
                    break;

                case GeometricPrimitive.Area:
                    var label = f.GeoObjectLabel;
                    if (label == GeoObjectLabel.RESARE)
                    {
                        double category_of_restricted_area = 0;
                        f.GetDoubleAttribute(IHOAttribute.CATREA, ref category_of_restricted_area);
                        if (category_of_restricted_area == 28)
                            return true;
                    }
                    if (label == GeoObjectLabel.RESARE)
                    {
                        var restrictions = new HashSet<RESTRN>();
                        f.GetEnumAttribute(IHOAttribute.RESTRN, ref restrictions);
                        if (restrictions.Contains(RESTRN.area_to_be_avoided))
                            return true;
                    }
                    if (label == GeoObjectLabel.RESARE)
                    {
                        var restrictions = new HashSet<RESTRN>();
                        f.GetEnumAttribute(IHOAttribute.RESTRN, ref restrictions);
                        double cat = 0;
                        f.GetDoubleAttribute(IHOAttribute.CATREA, ref cat);
                        return !restrictions.Contains(RESTRN.area_to_be_avoided) && cat != 28;
                    }
                    if (label == GeoObjectLabel.TSEZNE)
                        return true;
                    if (label == GeoObjectLabel.ISTZNE)
                        return true;
                    if (label == GeoObjectLabel.CTNARE)
                        return true;
                    if (label == GeoObjectLabel.OSPARE)
                        return true;
                    if (label == GeoObjectLabel.SPLARE)
                        return true;
                    if (label == GeoObjectLabel.SUBTLN)
                        return true;
                    if (label == GeoObjectLabel.ACHARE)
                        return true;
                    if (label == GeoObjectLabel.MARCUL)
                        return true;
                    if (label == GeoObjectLabel.MIPARE)
                        return true;
                    break;
            }
            return false;
        }

        /// <summary>
        /// Predicate passed to every Query that ValidateRoute creates. Checks run in this order:
        /// blacklist, then NEWOBJ, then isolated-hazard labels, then AIO labels, and finally rules
        /// by geometry type. A NEWOBJ feature passes only when its CLSNAM contains "virtual aton"
        /// in any case. A missing CLSNAM becomes an empty string and fails.
        /// </summary>
        private bool PreAcceptFeature(Feature f)
        {
            if (this.blacklist.Contains(f))
                return false;
            if (f.GeoObjectLabel == GeoObjectLabel.NEWOBJ)
                return f.GetStringAttribute(IHOAttribute.CLSNAM, string.Empty).ToLower().Contains("Virtual AtoN".ToLower());
            else if (checkForIsolatedHazard.Contains(f.GeoObjectLabel))
                return CheckForIsolatedHazard(f);
            else if (aio.Contains(f.GeoObjectLabel))
                return CheckAIO(f);
            switch (f.GeometricPrimitive)
            {
                case GeometricPrimitive.Point:
                    var label = f.GeoObjectLabel;
                    if (this.IncludeCautionAreas && label == GeoObjectLabel.CTNARE)
                        return true;
                    if (this.IncludeMilitaryPractice && label == GeoObjectLabel.MIPARE) //militaryAreas
                        return true;
                    if (this.IncludeSeaPlanLanding && label == GeoObjectLabel.SPLARE) //SeeplaneLandingArea
                        return true;
                    if (this.IncludeAnchorageArea && label == GeoObjectLabel.ACHARE) //anchoringAreas
                        return true;
                    if (this.IncludeMarineFarm && label == GeoObjectLabel.MARCUL)
                        return true;

                    return alwaysTest.Contains(label);
                case GeometricPrimitive.Line:
                    var dlabel = f.GeoObjectLabel;
                    if (dlabel == GeoObjectLabel.DEPCNT) //SafetyContour line at given safety contour, dependent on model
                    {
                        double val = 0;
                        f.GetDoubleAttribute(IHOAttribute.VALDCO, ref val);
                        // When VALDCO is missing, val stays 0, so such a contour is accepted only
                        // when the active contour is below 0.1.
                        return Math.Abs(val - this.activeModelSafetyContour) < 0.1 ? true : false;
                    }
                    if (this.IncludePlanningAids && dlabel == GeoObjectLabel.RDOCAL)
                        return true;
                    if (this.IncludeMarineFarm && dlabel == GeoObjectLabel.MARCUL)
                        return true;

                    return alwaysTest.Contains(dlabel);
                case GeometricPrimitive.Area:
                   
                    var slabel= f.GeoObjectLabel;
                    // The three RESARE checks depend on the flags. With IncludeRestrictedAreas
                    // true and IncludePSSA false, a CATREA 28 area reaches the third block, where
                    // cat != 28 fails, so it is rejected. With IncludeRestrictedAreas false, a
                    // plain RESARE falls through to the final false.
                    if (this.IncludePSSA && slabel == GeoObjectLabel.RESARE)
                    {
                        double category_of_restricted_area = 0;
                        f.GetDoubleAttribute(IHOAttribute.CATREA, ref category_of_restricted_area);
                        if (category_of_restricted_area == 28)
                            return true;
                    }
                    if (this.IncludeAreaToBeAvoided && slabel == GeoObjectLabel.RESARE)
                    {
                        var restrictions = new HashSet<RESTRN>();
                        f.GetEnumAttribute(IHOAttribute.RESTRN, ref restrictions);
                        if (restrictions.Contains(RESTRN.area_to_be_avoided))
                            return true;
                    }
                    if (this.IncludeRestrictedAreas && slabel == GeoObjectLabel.RESARE)
                    {
                        var restrictions = new HashSet<RESTRN>();
                        f.GetEnumAttribute(IHOAttribute.RESTRN, ref restrictions);
                        double cat = 0;
                        f.GetDoubleAttribute(IHOAttribute.CATREA, ref cat);
                        return !restrictions.Contains(RESTRN.area_to_be_avoided) && cat != 28;
                    }
                    if (this.IncludeTrafficSeperationZone && slabel == GeoObjectLabel.TSEZNE) //TrafficSeperationZone
                        return true;
                    if (this.IncludeInshoreTrafficSeperationZone && slabel == GeoObjectLabel.ISTZNE) //InshoreTrafficZone
                        return true;
                    if (this.IncludeCautionAreas && slabel == GeoObjectLabel.CTNARE)
                        return true;
                    if (this.IncludeOffShoreProductionArea && slabel == GeoObjectLabel.OSPARE)
                        return true;
                    if (this.IncludeSeaPlanLanding && slabel == GeoObjectLabel.SPLARE)
                        return true;
                    if (this.IncludeSubmarineTransit && slabel == GeoObjectLabel.SUBTLN)
                        return true;
                    if (this.IncludeAnchorageArea && slabel == GeoObjectLabel.ACHARE)
                        return true;
                    if (this.IncludeMarineFarm && slabel == GeoObjectLabel.MARCUL)
                        return true;
                    if (this.IncludeMilitaryPractice && slabel == GeoObjectLabel.MIPARE)
                        return true;
                    //Some featues of DEPARE and DRGARE can be shallower than Mariners' Safety Contour.
                    if (( slabel == GeoObjectLabel.DEPARE|| slabel == GeoObjectLabel.DRGARE)) //Depth area or dredged area
                    {
                        double drval1 = 0;
                        if (f.GetDoubleAttribute(IHOAttribute.DRVAL1, ref drval1))
                        {
                            if (this.MarinersSafetyContour == 0)
                                return false; //if depth jurisdiction is off, don't include

                            if (drval1 < this.MarinersSafetyContour)
                                return true;

                            return false;
                        }
                        return false;
                    }
                    if (alwaysTest.Contains(slabel))
                        return true;
                    if (testOnRESTRN.Contains(slabel))
                    {
                        var restrictions = new HashSet<RESTRN>();
                        // Only a successful read is intersected with restrnTestValues. The area is
                        // accepted when at least one listed restriction remains.
                        if (f.GetEnumAttribute(IHOAttribute.RESTRN, ref restrictions))
                        {
                            restrictions.IntersectWith(restrnTestValues);
                        }
                        return restrictions.Count > 0;
                    }
                    return false;  
            }
            return false;
        }

        /// <summary>
        /// Unlike the other inclusion flags this one has no initializer, so it defaults to false.
        /// It gates RDOCAL line features.
        /// </summary>
        public bool IncludePlanningAids { get; set; }

        /// <summary>
        /// Holds only the current cell's intersecting features while its buffer query runs.
        /// ValidateRoute clears and refills it for each cell.
        /// </summary>
        private HashSet<Feature> blacklist = new HashSet<Feature>();

        private HashSet<ulong> depthSpatialsSeen = new HashSet<ulong>();

        /// <summary>
        /// Decides whether an isolated-hazard candidate should be reported. Obstructions,
        /// underwater rocks and wrecks are rejected when the symbolisation helper classifies them
        /// as above-water or below-water in shallow water, given the mariner's safety contour and
        /// the queried depth. All other outcomes, and labels without a case, are accepted.
        /// </summary>
        private bool CheckForIsolatedHazard(Feature f)
        {
            var label = f.GeoObjectLabel;
            switch (label)
            {
                // A sounding passes only when EXPSOU equals 2 and any of its 3D points has z at or
                // below MarinersSafetyContour.
                case GeoObjectLabel.SOUNDG:
                    int conDepth = 0;
                    if (f.GetIntegerAttribute(IHOAttribute.EXPSOU, ref conDepth) && conDepth == 2)
                        foreach(GPoint3 point in f.IsLocatedBy[0].spatial.CoordinateList3D)
                            if (point.z <= this.MarinersSafetyContour)
                                return true;
                    return false;
                case GeoObjectLabel.OBSTRN:
                case GeoObjectLabel.UWTROC:
                case GeoObjectLabel.WRECKS:
                    // Needs symbolisationHelper, which ValidateRoute sets for the current cell
                    // before any query runs.
                    var result = this.symbolisationHelper.QueryDepth(f);
                    var hazard = symbolisationHelper.UnderwaterHazardType(f, this.MarinersSafetyContour, result);
                    return hazard != UnderwaterHazard.AboveWaterInShallowWater && hazard != UnderwaterHazard.BelowWaterInShallowWater;
                default:
                    break;
            }
            return true;
        }
        
        /// <summary>
        /// Example: with references to cells A and B, a feature whose DataOrigin lists C and B is
        /// accepted, while one that lists only C is rejected.
        /// </summary>
        private bool CheckAIO(Feature f)
        {
            if (this.aioReferenceCells.Count == 0)
                return true;
            var refCells = f.GetStringAttributeList(IHOAttribute.DataOrigin); //ReferencedCellNames
            foreach (var refCell in refCells)
                if (this.aioReferenceCells.Contains(refCell))
                    return true;
            return false;
        }

        /// <summary>
        /// Creates the cell's dictionary on first use, then merges point pairs into each feature's
        /// set. Because the sets are hash sets, a pair reported twice is stored once.
        /// </summary>
        private void AddResults(long cellID, Query.Query query,  IEnumerable<Feature> results)
        {
            Dictionary<ICellFeature, HashSet<PointPair>> ht = null;
            if (!this.resultsSet.TryGetValue(cellID, out ht))
            {
                ht = new Dictionary<ICellFeature, HashSet<PointPair>>();
                this.resultsSet[cellID] = ht;
            }

            foreach (Feature f in results)
            {
                HashSet<PointPair> points = null;

                if (!ht.TryGetValue(f, out points))
                {
                    points = new HashSet<PointPair>();
                    ht[f] = points;
                }

                foreach (PointPair pair in query.ResultsForFeature(f))
                    points.Add(pair);
            }
        }

        /// <summary>
        /// Maps a null UsageBand to Overview. Any other value is cast directly to the UsageBand
        /// enum.
        /// </summary>
        private UsageBand Usage(IS57ENC cell)
        {
            if (cell.UsageBand == null)
                return UsageBand.Overview;
            return (UsageBand)(cell.UsageBand.Value);
        }
    }
}
