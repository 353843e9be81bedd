/*
 * Finds a route between two route points by laying a rectangular grid of positions around the
 * great-circle track and running an A* search over it. InitialiseGraph builds the shared graph,
 * and GetAllGraphVertex caches its vertex set. GetScore seeds the per-search G and F tables from
 * that vertex set. RecommendPath weighs each leg by estimated passage time, adjusted by wind and
 * current readings looked up for the time the vessel would reach each node. ShortestPath minimises
 * rhumb-line distance instead. Both searches leave their scores, back-links and per-node leg
 * weights in fields that callers read after the call.
 */
using System.Collections.Concurrent;
using Drasavo.Data.ENC.OEMProcesses;
using Drasavo.Data.General;
using Drasavo.Data.Navigation;
using Drasavo.Quamero;
using Tortedex.GribCS.Grib2;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Drasavo.GFS
{
    public class RouteOptimizer
    {
        private bool _windOptimisationEnabled;

        private bool _tideOptimisationEnabled;



        /// <summary>
        /// Cached set of every graph position, rebuilt by GetAllGraphVertex whenever it is null or
        /// has been emptied by Clear.
        /// </summary>
        private HashSet<GeogPosition> allVertex;
        private IGribManager gribManager;

        /// <summary>
        /// Per-search cost tables, replaced by GetScore at the start of each search. Every vertex
        /// starts at positive infinity, so any finite tentative cost counts as an improvement.
        /// </summary>
        private Dictionary<GeogPosition, double> GScore ;
        private Dictionary<GeogPosition, double> FScore ;
        /// <summary>
        /// Maps each reached node to the node it was best reached from. RebuildPth follows these
        /// links backwards from the goal, and the CameFrom property exposes them.
        /// </summary>
        private Dictionary<GeogPosition, GeogPosition> cameFrom;
        ReadingsInterpolator readingsInterpolatorUWind;
        ReadingsInterpolator readingsInterpolatorVWind;

        /// <summary>
        /// Holds, for each node, the weight of the leg that last improved its score. RecommendPath
        /// sums it along the found path, and AStarShortestPath sums it to estimate elapsed hours.
        /// </summary>
        public Dictionary<GeogPosition, double> TrueWeightedScore = new Dictionary<GeogPosition, double>();
        /// <summary>
        /// Keyed by the leg's source node rather than its destination, so each improvement from the
        /// same source overwrites the previous value.
        /// </summary>
        public Dictionary<GeogPosition, double> AdjustedSpeed = new Dictionary<GeogPosition, double>();
       


        Dictionary<GeogPosition, WindMeasurementGribRecord> allReadings = new Dictionary<GeogPosition, WindMeasurementGribRecord>();

        /// <summary>
        /// Leaves both optimisation flags at their default of false, so searches built this way use
        /// plain distance-over-speed leg weights until the properties are set.
        /// </summary>
        public RouteOptimizer(Grib2Record uWind, Grib2Record vWind, IGribManager gribManager)
        {

            this.gribManager = gribManager;
            readingsInterpolatorUWind = GribManager.GetReadingsInterpolator(uWind);
            readingsInterpolatorVWind = GribManager.GetReadingsInterpolator(vWind);

        }

        /// <summary>
        /// Takes ready-made interpolators and sets the wind and current flags that gate the weather
        /// lookups inside the searches.
        /// </summary>
        public RouteOptimizer(ReadingsInterpolator readingsInterpolatorUWind, ReadingsInterpolator readingsInterpolatorVWind, bool optimiseWind, bool optimiseTide, IGribManager gribManager)
        {
            this.gribManager = gribManager;
            this.readingsInterpolatorUWind = readingsInterpolatorUWind;
            this.readingsInterpolatorVWind = readingsInterpolatorVWind;
            this.WindOptimisationEnabled = optimiseWind;
            this.CurrentOptimisationEnabled = optimiseTide;

        }

        public bool WindOptimisationEnabled
        {
            get
            {
                return _windOptimisationEnabled;
            }
            set
            {
                _windOptimisationEnabled = value;
            }
        }

        public bool CurrentOptimisationEnabled
        {
            get
            {
                return _tideOptimisationEnabled;
            }
            set
            {
                _tideOptimisationEnabled = value;
            }
        }

        /// <summary>
        /// Both searches check this option first and return an empty list when it is off, which
        /// makes RecommendPath and ShortestPath return an empty dictionary.
        /// </summary>
        public bool IsRouteOptimisationEnabled
        {
            get
            {
                return S63ProtectionScheme.GetOptionIsEnabled(Option.IsRouteOptimisationEnabled);
            }
        }

        /// <summary>
        /// Get the recommended path and its arrival score
        /// </summary>
        /// <param name="ptA"></param>
        /// <param name="ptB"></param>
        /// <param name="displacement"></param>
        /// <param name="length"></param>
        /// <param name="cbCoef"></param>
        /// <param name="isUnderBallast"></param>
        /// <param name="WeatherRoutingSampleRate"></param>
        /// <returns></returns>
        public Dictionary<List<GeogPosition>, double> RecommendPath(RoutePoint ptA, RoutePoint ptB, double displacement, double length, double cbCoef, bool isUnderBallast, double WeatherRoutingSampleRate)
        {
            // Holds at most one entry: the start-to-goal path as key and the goal's G score as
            // value. It stays empty when no path is found.
            Dictionary<List<GeogPosition>, double> recommendedPath = new Dictionary<List<GeogPosition>, double>();

            // The sample rate becomes the grid spacing, and the cross-track half width stays at
            // its default of 600. A rate of 30 therefore gives 20 steps each side and 41 points
            // per row.
            InitialiseGraph(ptA, ptB, WeatherRoutingSampleRate);
            HashSet<GeogPosition> allVertex = GetAllGraphVertex();
            // The route points rarely fall exactly on the grid, so the search runs between the
            // grid vertices closest to them.
            GeogPosition nearestPtA = ptA.NearestNeighbour(allVertex);
            GeogPosition nearestPtB = ptB.NearestNeighbour(allVertex);
            // G scores here are hours, so the goal's G score read below is the estimated passage
            // time.
            List<GeogPosition> path = AStar(nearestPtA, nearestPtB, ptA.ETA, ptA.ExpectedSpeed, displacement, length, cbCoef, isUnderBallast);
            if (path.Count > 0)
            {
                // RebuildPth walks backwards from the goal, so element 0 is the goal node itself.
                double eta = GScore[path[0]];
                double addedWeightedSpeedForAllSegments = 0d;
                foreach (GeogPosition pt in path)
                {
                    addedWeightedSpeedForAllSegments += TrueWeightedScore[pt];
                }
                    // Copies the list and then reverses it into start-to-goal order. The start
                    // vertex is not included, because RebuildPth stops at the first node with no
                    // back-link.
                    List<GeogPosition> pth = path.ToList();
                pth.Reverse();
                recommendedPath.Add(pth, eta);
            }
            return recommendedPath;
        }


        /// <summary>
        /// Uses the same grid and vertex snapping as RecommendPath, but searches on distance alone.
        /// The value stored with the path is therefore the accumulated rhumb-line distance, not a
        /// time.
        /// </summary>
        public Dictionary<List<GeogPosition>, double> ShortestPath(RoutePoint ptA, RoutePoint ptB, double expectedDisplacement, double length, double cbCoef, bool isUnderBallast, double WeatherRoutingSampleRate)
        {
            Dictionary<List<GeogPosition>, double> recommendedPath = new Dictionary<List<GeogPosition>, double>();

            InitialiseGraph(ptA, ptB, WeatherRoutingSampleRate);
            HashSet<GeogPosition> allVertex = GetAllGraphVertex();
            GeogPosition nearestPtA = ptA.NearestNeighbour(allVertex);
            GeogPosition nearestPtB = ptB.NearestNeighbour(allVertex);

            // Wind and current weights are still computed here but only fill TrueWeightedScore and
            // AdjustedSpeed; they do not steer the search.
            List<GeogPosition> path = AStarShortestPath(nearestPtA, nearestPtB, ptA.ETA, ptA.ExpectedSpeed, expectedDisplacement, length, cbCoef, isUnderBallast);
            if (path.Count > 0)
            {
                // The goal node comes first in the back-chain, so its G score is the total
                // distance.
                double eta = GScore[path[0]];
                double addedWeightedSpeedForAllSegments = 0d;
                foreach (GeogPosition pt in path)
                {
                    addedWeightedSpeedForAllSegments += TrueWeightedScore[pt];
                }
                List<GeogPosition> pth = path.ToList();
                pth.Reverse();
                recommendedPath.Add(pth, eta);
            }

            return recommendedPath;
        }


        public Dictionary<GeogPosition, GeogPosition> CameFrom
        {
            get { return cameFrom;  }
        }

        /// <summary>
        /// Runs A* where the cost of a leg is its estimated duration in hours. The heuristic is the
        /// remaining rhumb-line distance divided by the expected speed. The start node gets G and F
        /// of 0; every other node starts at infinity. The search returns the back-chain from the
        /// goal when the goal is popped, and an empty list if the open set runs dry first.
        /// </summary>
        private List<GeogPosition> AStar(GeogPosition ptA, GeogPosition ptB, DateTime startTme, double expectedLegSpeed, double expectedDisplacement, double length, double cbCoef, bool isUnderBallast)
        {
            TrueWeightedScore = new Dictionary<GeogPosition, double>();
            AdjustedSpeed = new Dictionary<GeogPosition, double>();
            List<GeogPosition> recommendedPath = new List<GeogPosition>();
            HashSet<GeogPosition> closedSet = new HashSet<GeogPosition>();
            Dictionary<GeogPosition, double> openSet = new Dictionary<GeogPosition, double>();
            openSet.Add(ptA, 0);
            cameFrom = new Dictionary<GeogPosition, GeogPosition>();
            // G is the real cost
            GScore = GetScore();
            GScore[ptA] = 0;
            // F = G + H (H is the heuristic (ground right line distance))
            FScore = GetScore();
            FScore[ptA] = 0;

            // When the option is off, the loop never runs and the empty list is returned.
            if (IsRouteOptimisationEnabled)
            {
                int iter = 0;
                while (openSet.Count > 0)
                {
                    iter++;
                    // Picks the open node with the lowest F score by sorting the whole open set on
                    // each iteration. On ties, OrderBy keeps the first such node in enumeration
                    // order.
                    var item = openSet.OrderBy(p => FScore[p.Key]).FirstOrDefault();

                    if (item.Key == ptB)
                    {
                        recommendedPath = RebuildPth(cameFrom, item.Key);
                        return recommendedPath;
                    }

                    // Remove current from openSet
                    openSet.Remove(item.Key);

                    // Get neighbours of current
                    HashSet<GeogPosition> neighbours = graph[item.Key];

                    // The open-set check below does not consult closedSet, so an expanded node can
                    // be queued again. This guard skips expanding it a second time.
                    if (!closedSet.Contains(item.Key))
                    {
                        foreach (GeogPosition neighbour in neighbours)
                        {
                            // Each of the current's neighbours
                            try
                            {
                                // Never relaxes back into the start node, whose G of 0 cannot be
                                // beaten.
                                if (neighbour != ptA)
                                {
                                    double tentativeLength = item.Key.RLDistTo(neighbour);

                                    double pathLength = GScore[item.Key];

                                    // Starting at G = 5 h, a 30-unit leg at 10 units per hour adds
                                    // 3 h, so the weather is sampled at start + 8 h.
                                    double legDuration = tentativeLength / expectedLegSpeed;

                                    // G is in hours here, so the leg's end time is the start time
                                    // plus the elapsed hours so far plus this leg's duration.
                                    DateTime currentTme = startTme.AddHours(legDuration + pathLength);

                                    double legSpeed = tentativeLength / expectedLegSpeed;
                                    #region Sea drag calculation
                                    // If the wind lookup yields null (for example after an
                                    // exception inside GetWindMeasurement), the plain duration
                                    // weight is kept.
                                    if (WindOptimisationEnabled)
                                    {
                                        WindMeasurement windMeasurement = GetWindMeasurement(item.Key, currentTme);
                                        if (windMeasurement != null)
                                        {
                                            legSpeed = windMeasurement.GetOptimisationWeight(item.Key, neighbour, expectedLegSpeed, expectedDisplacement, length, cbCoef, isUnderBallast);

                                        }
                                    }
                                    #endregion
                                    #region Current Drag Calculation
                                    // GetCurrentMeasurement returns a default measurement when no
                                    // cell matches. Any exception it raises lands in the catch
                                    // below and skips this neighbour.
                                    if (CurrentOptimisationEnabled)
                                    {
                                        CurrentMeasurement currentMeasurement = GetCurrentMeasurement(item.Key, currentTme);
                                        TideMeasurementCurrent currentResult = new TideMeasurementCurrent();
                                        // Divides the leg length by the current leg weight and
                                        // passes that quotient, together with the current's Sog
                                        // and Cog, to the tide weighting, whose result replaces
                                        // the leg weight.
                                        double gcdist = tentativeLength / legSpeed;
                                        legSpeed = currentResult.GetOptimisationWeight(item.Key, neighbour, gcdist, currentMeasurement.Sog, currentMeasurement.Cog);
                                    }
                                    #endregion


                                    // route up to now + from current to neighbour
                                    double tentativeGScore = GScore[item.Key] + legSpeed;

                                    // Standard A* relaxation: only a strictly cheaper route
                                    // replaces the recorded predecessor and scores.
                                    if (tentativeGScore < GScore[neighbour])
                                    {
                                        // This path is better than any previous one. Record it!
                                        cameFrom[neighbour] = item.Key;
                                        GScore[neighbour] = tentativeGScore;

                                        // Keeps the heuristic in the same unit as G: remaining
                                        // distance divided by the expected speed gives hours.
                                        FScore[neighbour] = GScore[neighbour] + ptB.RLDistTo(neighbour) / expectedLegSpeed;
                                        TrueWeightedScore[neighbour] = legSpeed;

                                        // Leg length over leg weight gives the effective speed
                                        // implied by the weather-adjusted weight.
                                        double adjustedSpeed = tentativeLength / legSpeed;
                                        AdjustedSpeed[item.Key] = adjustedSpeed;
                                    }

                                    // The open-set value is not updated when the node is already
                                    // queued; selection always reads the live FScore table
                                    // instead.
                                    if (!openSet.ContainsKey(neighbour))
                                    {
                                        // Discover a new node
                                        openSet[neighbour] = FScore[neighbour];

                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // An exception while weighing one neighbour drops only that
                                // neighbour; the rest of the expansion carries on.
                                ExceptionHandler exceptionHandler = new ExceptionHandler(ex);
                            }
                        }
                    }

                    // Runs even when the node was already closed; adding a duplicate to a HashSet
                    // has no effect.
                    closedSet.Add(item.Key);
                }
            }

            return recommendedPath;
        }

        /// <summary>
        /// Runs the same A* loop as AStar, but G is rhumb-line distance and the heuristic is the
        /// straight remaining distance. Weather-adjusted weights are recorded without changing the
        /// ordering. Elapsed time for the weather lookup is estimated from the weights stored so
        /// far along the back-chain.
        /// </summary>
        private List<GeogPosition> AStarShortestPath(GeogPosition ptA, GeogPosition ptB, DateTime startTme, double expectedLegSpeed, double expectedDisplacement, double length, double cbCoef, bool isUnderBallast)
        {
            TrueWeightedScore = new Dictionary<GeogPosition, double>();
            AdjustedSpeed = new Dictionary<GeogPosition, double>();
            List<GeogPosition> recommendedPath = new List<GeogPosition>();
            HashSet<GeogPosition> closedSet = new HashSet<GeogPosition>();
            Dictionary<GeogPosition, double> openSet = new Dictionary<GeogPosition, double>();
            openSet.Add(ptA, 0);
            cameFrom = new Dictionary<GeogPosition, GeogPosition>();
            // G is the real cost
            GScore = GetScore();
            GScore[ptA] = 0;
            // F = G + H (H is the heuristic (ground right line distance))
            FScore = GetScore();
            FScore[ptA] = 0;

            if (IsRouteOptimisationEnabled)
            {
                int iter = 0;
                while (openSet.Count > 0)
                {
                    iter++;
                    var item = openSet.OrderBy(p => FScore[p.Key]).FirstOrDefault();

                    if (item.Key == ptB)
                    {
                        recommendedPath = RebuildPth(cameFrom, item.Key);
                        var t = recommendedPath.Count > 0 ? GScore[recommendedPath[0]] : 0;
                        return recommendedPath;
                    }

                    // Remove current from openSet
                    openSet.Remove(item.Key);

                    // Get neighbours of current
                    HashSet<GeogPosition> neighbours = graph[item.Key];

                    if (!closedSet.Contains(item.Key))
                    {

                        // The start node has no incoming leg. Giving it a weight of 0 keeps the
                        // summation below from failing on a missing key.
                        if (!TrueWeightedScore.ContainsKey(item.Key))
                        {
                            TrueWeightedScore[item.Key] = 0;
                        }

                        foreach (GeogPosition neighbour in neighbours)
                        {
                            // Each of the current's neighbours
                            try
                            {
                                if (neighbour != ptA)
                                {
                                    double tentativeLength = item.Key.RLDistTo(neighbour);

                                    double pathLength = 0;

                                    // Rebuilt for every neighbour. Summing the stored leg weights
                                    // along the back-chain stands in for elapsed hours, because G
                                    // is a distance in this search.
                                    recommendedPath = RebuildPth(cameFrom, item.Key);

                                    if (recommendedPath.Count > 0)
                                    {
                                        foreach (GeogPosition pt in recommendedPath)
                                        {
                                            pathLength += TrueWeightedScore[pt];
                                        }
                                    }

                                    double legDuration = tentativeLength / expectedLegSpeed;

                                    // The sum excludes the start node and adds this leg's own
                                    // duration, mirroring the time estimate in AStar.
                                    DateTime currentTme = startTme.AddHours(legDuration + pathLength);

                                    double legSpeed = tentativeLength / expectedLegSpeed;
                                    #region Sea drag calculation
                                    if (WindOptimisationEnabled)
                                    {
                                        WindMeasurement windMeasurement = GetWindMeasurement(item.Key, currentTme);
                                        if (windMeasurement != null)
                                        {
                                            legSpeed = windMeasurement.GetOptimisationWeight(item.Key, neighbour, expectedLegSpeed, expectedDisplacement, length, cbCoef, isUnderBallast);

                                        }
                                    }
                                    #endregion
                                    #region Current Drag Calculation
                                    if (CurrentOptimisationEnabled)
                                    {
                                        CurrentMeasurement currentMeasurement = GetCurrentMeasurement(item.Key, currentTme);
                                        TideMeasurementCurrent currentResult = new TideMeasurementCurrent();
                                        double gcdist = tentativeLength / legSpeed;
                                        legSpeed = currentResult.GetOptimisationWeight(item.Key, neighbour, gcdist, currentMeasurement.Sog, currentMeasurement.Cog);
                                    }
                                    #endregion


                                    // distance up to now + from current to neighbour
                                    double tentativeGScore = GScore[item.Key] + tentativeLength;

                                    // Only a strictly shorter distance replaces the predecessor;
                                    // the weather weights have no influence on this test.
                                    if (tentativeGScore < GScore[neighbour])
                                    {
                                        // This path is better than any previous one. Record it!
                                        cameFrom[neighbour] = item.Key;
                                        GScore[neighbour] = tentativeGScore;

                                        // Straight remaining distance never exceeds the true
                                        // remaining distance along the grid, so the first time the
                                        // goal is popped it carries the lowest distance found.
                                        FScore[neighbour] = GScore[neighbour] + neighbour.RLDistTo(ptB);


                                        // Saved so that later expansions can sum these weights
                                        // into an elapsed-time estimate and the caller can inspect
                                        // them.
                                        TrueWeightedScore[neighbour] = legSpeed;

                                        double adjustedSpeed = tentativeLength / legSpeed;
                                        AdjustedSpeed[item.Key] = adjustedSpeed;
                                    }



                                    if (!openSet.ContainsKey(neighbour))
                                    {
                                        // Discover a new node
                                        openSet[neighbour] = FScore[neighbour];

                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                ExceptionHandler exceptionHandler = new ExceptionHandler(ex);
                            }
                        }
                    }

                    closedSet.Add(item.Key);
                }
            }
            return recommendedPath;
        }


        /// <summary>
        /// Get takes in a grib record and interpolates the lat/long into the resolution required (0.5, 0.5)
        /// </summary>
        /// <param name="position"></param>
        /// <param name="lookupDateTime"></param>
        private WindMeasurement GetWindMeasurement(GeogPosition position, DateTime lookupDateTime)
        {
            WindMeasurement wm = null;
            try
            {

                // With no record near the requested time, the else branch below returns zero wind
                // instead of null.
                Grib2Record nearestGribRecord = GribManager.GetNearest(lookupDateTime);
                if (nearestGribRecord != null)
                {
                    // Prepares the wind data from the record nearest in time, then reads its
                    // per-position readings keyed by grid position.
                    Grib2Record wind = GribManager.IntiliaseWindRecords(nearestGribRecord);

                    string windTime = (string)(new GribDateTimeConverter().Convert(nearestGribRecord, nearestGribRecord.GetType(), null, System.Globalization.CultureInfo.CurrentCulture));
                    DateTime windDateTime = DateTime.Parse(windTime);
                    ConcurrentDictionary<GeogPosition, WindMeasurementGribRecord> windMesaurementDic = GribManager.GetWindMeasureMentDic(wind);

                    // If you can find it then your days are done
                    double cellRoundedOffLatitude = (Math.Round(position.Latitude * 2, 0)) * 0.5;
                    // Snaps to the nearest half degree: 51.3 × 2 = 102.6, which rounds to 103 and
                    // gives 51.5. Math.Round rounds midpoints to even, so 51.25 × 2 = 102.5 rounds
                    // to 102 and gives 51.0.
                    double cellRoundOffLongitude = (Math.Round(position.Longitude * 2, 0)) * 0.5;
                    GeogPosition exactPoint = new GeogPosition(cellRoundedOffLatitude, cellRoundOffLongitude, true);
                    if (windMesaurementDic.ContainsKey(exactPoint))
                    {
                        wm = windMesaurementDic[exactPoint];
                    }

                    // If you cant find it then you have to interpolate between nearby points
                    else
                    {
                        // Grid indices of the cell containing the position, taken from the U-wind
                        // interpolator. That interpolator defines the lattice, and the cell
                        // corners are looked up with the same indices.
                        int i = readingsInterpolatorUWind.GetX((float)position.Longitude);
                        int j = readingsInterpolatorUWind.GetY((float)position.Latitude);
                        GeogPosition bottomLeft = readingsInterpolatorUWind.LookUpGeogPosition(i, j);
                        GeogPosition topRight = readingsInterpolatorUWind.LookUpGeogPosition(i + 1, j + 1);

                        double uWindResult = 0d;
                        double vWindResult = 0d;
                        // When either corner reading is missing, both components stay 0 and a calm
                        // measurement is returned.
                        if (windMesaurementDic.ContainsKey(bottomLeft) && windMesaurementDic.ContainsKey(topRight))
                        {
                            WindMeasurement bottomLeftReading = windMesaurementDic[bottomLeft];
                            WindMeasurement topRightReading = windMesaurementDic[topRight];
                            // Fraction of a cell width from the bottom-left corner. For example, a
                            // 0.2° offset with Dx = 0.5 gives 0.4. U is interpolated only along
                            // longitude and V only along latitude, both between the bottom-left
                            // and top-right corners.
                            double deltaX = Math.Abs((bottomLeft.Longitude - position.Longitude) / readingsInterpolatorUWind.Dx);
                            uWindResult = bottomLeftReading.UWind + ReadingsInterpolator.GetDiff(bottomLeftReading.UWind, topRightReading.UWind) * deltaX;
                            double deltaY = Math.Abs((position.Latitude - bottomLeft.Latitude) / readingsInterpolatorVWind.Dy);
                            vWindResult = bottomLeftReading.VWind + ReadingsInterpolator.GetDiff(bottomLeftReading.VWind, topRightReading.VWind) * deltaY;
                        }
                        // A fresh measurement carrying just the two interpolated components, built
                        // in place of a stored grid record.
                        wm = new WindMeasurement();
                        wm.UWind = uWindResult;
                        wm.VWind = vWindResult;
                    }
                }
                else
                {
                    // No record near this time means no wind influence, so a zero-wind measurement
                    // is returned.
                    wm = new WindMeasurement();
                    wm.UWind = 0d;
                    wm.VWind = 0d;
                }

            }
            catch (Exception ex)
            {
                // After an exception, wm keeps whatever it held, which is null if the failure came
                // before any assignment. AStar checks for that null.
                new ExceptionHandler(ex);
            }
            return wm;
        }

        private CurrentMeasurement GetCurrentMeasurement(GeogPosition position, DateTime lookupDateTime)
        {
            // Returned unchanged when no record or no matching cell is found, so callers always
            // get a non-null measurement.
            CurrentMeasurement resultantCurrentMeasurement = new CurrentMeasurement();

                Grib2Record nearestGribRecord = GribManager.GetNearest(lookupDateTime);
                if (nearestGribRecord != null)
                {
                    var currents = GribManager.InitialiseCurrentsRecords(nearestGribRecord);

                    ConcurrentDictionary<GeogPosition, CurrentMeasurement> currentMesaurementDic = GribManager.GetCurrentMeasurement(currents);

                    // Latitude snaps to whole degrees, and longitude snaps to even degrees via
                    // halving, rounding and doubling. With midpoint-to-even rounding, 3.2 becomes
                    // 4 and 5.0 also becomes 4 (2.5 rounds to 2).
                    double cellRoundedOffLatitude = Math.Round(position.Latitude, 0);
                    double cellRoundOffLongitude = Math.Round(position.Longitude * 0.5, 0) * 2;
                    GeogPosition exactPoint = new GeogPosition(cellRoundedOffLatitude, cellRoundOffLongitude, true);

                    // Only an exact lattice hit is used; there is no interpolation for currents.
                    if (currentMesaurementDic.ContainsKey(exactPoint))
                    {
                        resultantCurrentMeasurement = currentMesaurementDic[exactPoint];
                    }
                }


            return resultantCurrentMeasurement;
        }

        /// <summary>
        /// Follows back-links from the given node and collects each node that has a predecessor.
        /// The result runs goal-first and leaves out the node at the end of the chain, which for a
        /// search is the start vertex. A node with no back-link gives an empty list.
        /// </summary>
        private List<GeogPosition> RebuildPth(Dictionary<GeogPosition, GeogPosition> cameFrom, GeogPosition start)
        {
            List<GeogPosition> path = new List<GeogPosition>();
            GeogPosition current = start;
            try
            {
                // Stops at the first node with no recorded predecessor.
                while (cameFrom.ContainsKey(current))
                {
                    path.Add(current);
                    current = cameFrom[current];
                }
            }
            catch
            {
            }
            return path;

        }

        /// <summary>
        /// Sums rhumb-line distances between consecutive positions. An empty list or a single
        /// position gives 0, because the loop bound is then negative or zero.
        /// </summary>
        public double PathLength(List<GeogPosition> path)
        {
            double len = 0;
            double d = 0;
            // The bound stops one element short, so every pair i, i + 1 stays in range.
            for (int i = 0; i <= path.Count - 2; i++)
            {
                d = path[i].RLDistTo(path[i + 1]);
                len = len + d;
            }
            return len;
        }

        /// <summary>
        /// Builds the vertex set from graph keys plus their neighbour sets. Within the grid built
        /// by InitialiseGraph every neighbour is also a key, so the result equals the key set.
        /// </summary>
        private HashSet<GeogPosition> GetAllGraphVertex()
        {
            // An empty cache is treated like a missing one, which is how Clear forces a rebuild
            // for a new graph.
            if (allVertex == null || allVertex.Count == 0)
            {
                allVertex = new HashSet<GeogPosition>();
                foreach (GeogPosition v in graph.Keys)
                {
                    allVertex.Add(v);
                    foreach (GeogPosition au in graph[v])
                    {
                        allVertex.Add(au);
                    }
                }
            }
            return allVertex;
        }

        /// <summary>
        /// Adjacency map from each grid position to its up-to-eight adjacent grid positions. It is
        /// shared by the searches and rebuilt by each InitialiseGraph call.
        /// </summary>
        Dictionary<GeogPosition, HashSet<GeogPosition>> graph = new Dictionary<GeogPosition, HashSet<GeogPosition>>();

        /// <summary>
        /// Splits the great-circle track into waypoints and lays a row of 2 × (longitudeLength /
        /// gridSize) + 1 points through each one. It then links every point to its adjacent points
        /// in the same and neighbouring rows. Dictionary.Add throws if two generated grid points
        /// compare equal.
        /// </summary>
        private void InitialiseGraph(GeogPosition pta, GeogPosition ptb, double gridSize = 30 , double longitudeLength = 600)
        {
            Clear();
            // get the waypoints

            int nWayPoints = (int)(pta.GCDistTo(ptb) / gridSize) + 1;

            List<GeogPosition> gps = pta.GCSplitWayPointsTo(ptb, nWayPoints);

            // Integer division: 600 / 30 gives 20 steps each side, so each row has 41 points. A
            // spacing larger than the half width gives 0 steps and rows of a single point.
            int gridHalfLength = (int)(longitudeLength / gridSize);
            int gridLength = (gridHalfLength * 2) + 1;
            // create dictionary for n vertexes for each of where there're GC waypoints
            int j = 0;
            Dictionary<int, GeogPosition[]> grid = new Dictionary<int, GeogPosition[]>();
            foreach (var gp in gps)
            {
                var grids = new GeogPosition[gridLength];
                // With 20 steps of 30, the first point is offset 600 along bearing 180. The loop
                // then steps back along bearing 0, reaching the waypoint at index 20 and ending
                // 600 past it.
                double westwardDistance = gridHalfLength * gridSize;

                // create the end node of the string
                GeogPosition westwardGridPoint = gp.RLDestination(180d, westwardDistance);

                // Row index 0 is the far end; the points are stored in step order so that adjacent
                // indices are adjacent on the ground.
                grids[0] = westwardGridPoint;
                // create a string of points from the end node, one grid size apart
		for (int i = 1; i < gridLength; i++)
                {
                    westwardGridPoint = westwardGridPoint.RLDestination(0, gridSize);
                    grids[i] = westwardGridPoint;
                }
                grid.Add(j, grids);
                j++;
            }

            // Row i comes from waypoint i and column z is the step along the row. Neighbours are
            // the cells at most one row and one column away.
            for (int i = 0; i < j; i++)
            {
                for (int z = 0; z < gridLength; z++)
                {
                    // this point
                    GeogPosition gridPoint = grid[i][z];

                    int n = 1;

                    //prepare to create a neighbour set
                    HashSet<GeogPosition> neightbourSet = new HashSet<GeogPosition>();
                    // Indices outside the grid are skipped. A corner cell such as (0, 0) gets only
                    // (0, 1), (1, 0) and (1, 1), edge cells get five and interior cells get eight.
                    for (int k = i - n; k <= i + n; k++)
                    {
                        if (k > -1 && k < j)
                        {
                            for (int w = z - n; w <= z + n; w++)
                            {
                                // Excludes the cell itself, so no node is its own neighbour.
                                if (w > -1 && w < gridLength)
                                    if (k != i || w != z)
                                    {
                                        //get the neighbour
                                        GeogPosition gridPoint2 = grid[k][w];
                                        neightbourSet.Add(gridPoint2);
                                    }
                            }
                        }
                    }
                    // populate the grid
                    graph.Add(gridPoint, neightbourSet);
                }
            }
        }

        /// <summary>
        /// Empties the cached vertex set in place rather than nulling it, which GetAllGraphVertex
        /// treats as a signal to rebuild.
        /// </summary>
        private void Clear()
        {
            if (allVertex != null) allVertex.Clear();
            graph.Clear();
        }

        /// <summary>
        /// Seeds a cost table with positive infinity for every vertex. Every vertex is then
        /// present, so the searches can index GScore and FScore without key checks.
        /// </summary>
        private Dictionary<GeogPosition, double> GetScore()
        {
            Dictionary<GeogPosition, double> scores = new Dictionary<GeogPosition, double>();
            foreach (GeogPosition v in GetAllGraphVertex())
            {
                scores.Add(v, double.PositiveInfinity);
            }
            return scores;
        }

        /// <summary>
        /// The searches go through this property to reach the manager passed to the constructor.
        /// </summary>
        private IGribManager GribManager
        {
            get { return gribManager; }
        }
    }
}
