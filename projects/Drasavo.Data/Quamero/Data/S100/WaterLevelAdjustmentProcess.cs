/*
 * Checks a route leg against a polygon called the monitoring zone. The S-102 bathymetry surfaces
 * and S-104 water-level datasets that callers register are cut down to the cells that touch the
 * zone. The shallowest depth and the lowest water-level height found are then written onto the
 * leg's start point. Callers register datasets with AddS102 and AddS104, set the zone with an
 * AddMonitoringZone overload, and then run ProcessS102 and ProcessS104, which first gather
 * matching cells into the WaterLevelAdjustment sets and then scan them. Winners are kept per cell
 * name in WaterLevelAdjustmentResults, each as a query that wraps one feature. The FindMin methods
 * are a separate path: they take charted S-101 or S-57 features, pick the one with the lowest
 * depth or vertical clearance and log it on the leg, and the depth method skips legs where S-102
 * processing succeeded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Drasavo.Data;
using Drasavo.Data.IHO;
using Drasavo.Data.Navigation;
using Drasavo.Data.Query;
using Drasavo.IO.Spatial;
using Quamero.Data.IHO;
using Quamero.Data.IHO.Data;
using Quamero.Data.IHO.Model;
using Quamero.Data.S100;
using Quamero.Data.S101;
using Quamero.Data.S102;
using Quamero.Data.S104;

namespace Quamero.Data.S100
{
    public class WaterLevelAdjustmentProcess
    {

        /// <summary>
        /// Polygon that every S-102 and S-104 cell is tested against. It is null until an
        /// AddMonitoringZone overload runs, and ProcessS102 and ProcessS104 read its Extent and
        /// Points, so one of those overloads must be called first. Each call replaces the previous
        /// zone.
        /// </summary>
        WaterLevelAdjustmentArea MonitoringZone { get; set; }

        /// <summary>
        /// Assigning through the indexer means that registering the same discovery item again
        /// replaces its surface instead of throwing.
        /// </summary>
        public void AddS102(S100_DatasetDiscovery datasetDiscoveryItem, BathymetricSurface surface)
        {         
            BathymetricSurfaces[datasetDiscoveryItem] = surface;
        }

        /// <summary>
        /// As in AddS102, a repeated discovery item replaces the earlier water level.
        /// </summary>
        public void AddS104(S100_DatasetDiscovery datasetDiscoveryItem, WaterLevel waterLevel)
        {
            WaterLevels[datasetDiscoveryItem] = waterLevel;
        }

        /// <summary>
        /// Builds a rectangle around the rhumb-line leg from startLeg to endLeg that reaches
        /// proximityLimit metres to each side and runs the full length of the leg. Example: for a
        /// leg heading 0° (north), 2 km long, with proximityLimit 500, b is 270, so p lies 500 m
        /// west of the start and pt3 lies 2 km north of p. stPtInv uses 450, the direction 90, so
        /// it lies 500 m east, and ptInv3 lies 2 km north of it. The ring start, p, pt3, ptInv3,
        /// stPtInv, start then closes back on the start point.
        /// </summary>
        public void AddMonitoringZone(GPoint startLeg, GPoint endLeg, double proximityLimit)
        {
            // Bearing of course
            var start = new GeogPosition(startLeg);
            var end = new GeogPosition(endLeg);
            var bearing = start.RLCourseTo(end);

            // Dist of leg
            var length = start.RLDistToKM(end) * 1000;
            // Adding 270 turns the course a quarter turn to the left. The sum can exceed 360, for
            // example 315 for a course of 45.
            var b = (270 + bearing);

            // This will result in a start "positive" offset point, with a zero bearing relative to the original leg 
            var p = OffsetBy(start, proximityLimit, b);
            // This will result in a  point 3,  with a zero bearing relative to the original leg
            var pt3 = OffsetBy(new GeogPosition(p), length, bearing);

            // This will result in a  point 5,  with a zero bearing relative to the original leg
            var stPtInv = OffsetBy(start, proximityLimit, b + 180);
            // This will result in a start "negative" offset point, with a zero bearing relative to the original leg 
            var ptInv3 = OffsetBy(new GeogPosition(stPtInv), length, bearing);

            //  The Clip Rectangle = stPt,p,Pt3, ptInv3,stPtInv8 stPt
            var points = new List<GPoint>();
            points.Add(start.Point);
            points.Add(p);
            points.Add(pt3);
            points.Add(ptInv3);
            points.Add(stPtInv);
            points.Add(start.Point);
            AddMonitoringZone(points.ToArray());
        }


        /// <summary>
        /// Uses the four corners of the bounds as the zone, in the order top-left, bottom-left,
        /// bottom-right, top-right, without repeating the first point as the leg overload does.
        /// </summary>
        public void AddMonitoringZone(GBounds gBounds)
        {
            var points = new List<GPoint>();
            points.Add(gBounds.TopLeft);
            points.Add(gBounds.BottomLeft);
            points.Add(gBounds.BottomRight);
            points.Add(gBounds.TopRight);
            AddMonitoringZone(points.ToArray());
        }


        /// <summary>
        /// Moves basePt m metres along the bearing on a rhumb line. RLDestinationKM takes
        /// kilometres, hence the division by 1000, so 500 m becomes 0.5 km.
        /// </summary>
        private GPoint OffsetBy(GeogPosition basePt, double m, double bearing)
        {
            return GeogPosition.RLDestinationKM(basePt, bearing, m / 1000).Point;
        }

        /// <summary>
        /// Both public overloads end here, and the new area replaces any earlier zone.
        /// </summary>
        private void AddMonitoringZone(GPoint[] points)
        {
            MonitoringZone = new WaterLevelAdjustmentArea(points);
        }

        /// <summary>
        /// Rebuilds the S-102 working set for the current zone, then finds the shallowest reading
        /// that touches the zone and records it on the leg and in WaterLevelAdjustmentResults. A
        /// null routeLeg skips all the work and returns the results as they stand. The same
        /// dictionary instance is returned, so later processing changes what the caller holds.
        /// </summary>
        public Dictionary<string, WaterlLevelAdjustmentQuery> ProcessS102(RouteLeg routeLeg, int[] timeslice = null)
        {
            if (routeLeg != null)
            {
                // -1.0 stands for "no depth yet", so the first reading inside the zone seeds the
                // minimum. GetS102MinDepthForLeg then scans the readings that the parameterless
                // ProcessS102 has just gathered.
                var minDepth = -1.0;

                // Get readings for the Monitoring Zone
                ProcessS102();

                // Find the min reading value for any time
                minDepth = GetS102MinDepthForLeg(minDepth, routeLeg, null);
            }

            return WaterLevelAdjustmentResults;
        }

        /// <summary>
        /// The WLA - extract readings from the dataset
        ///  clip those points outside of the Monitoring Zone
        /// </summary>
        public void ProcessS102()
        {
            // Clear down old analysis
            WaterLevelAdjustment.S102Readings.Clear();

            // Process surfaces 
            foreach (var surface in BathymetricSurfaces.Values)
            {
                // Process readings
                for (int i = 0; i < surface.BathymetryCoverage.Readings.Count; i++)
                {
                    // The working set is cleared before the loop, so readings from an earlier zone
                    // or dataset never carry over. Readings are kept here when their bounds meet
                    // the zone's Extent, and they are tested against the zone Points later, in
                    // GetS102MinDepthForLeg.
                    var reading = surface.BathymetryCoverage.Readings[i];
                    // Intersects
                    if (reading.GBounds.Intersects(MonitoringZone.Extent))
                    {
                        // S102Readings is a HashSet, so a reading equal to one already added, for
                        // example from a surface registered under two discovery items, is stored
                        // once.
                        WaterLevelAdjustment.S102Readings.Add(reading);
                    }
                }
            }
        }

        /// <summary>
        /// Get the  min Depth from the retrieved features
        /// </summary>
        /// <param name="features"></param>
        /// <param name="routeLeg">The route leg for which the query is being evaluated</param>
        /// <returns></returns>
        public IFeature FindMinDepthFromFeatures(IEnumerable<IFeature> features, RouteLeg routeLeg = null, int[] timeslice = null)
        {
            // The scan runs only when a leg is given and S102ProcessingSuceeded is false, so
            // charted S-101 or S-57 depths serve as a fallback for legs with no S-102 result; in
            // any other case null is returned. Each call passes in the running minimum and gets it
            // back unchanged unless the feature is shallower, so a feature wins only when its
            // value is strictly lower. Example: depths 5, 3, 7 give running values 5, 3, 3, and
            // the second feature is returned; on a tie the earlier feature is kept.
            IFeature retVal = null;

            double minDepth = -1.0;

            if (routeLeg != null && routeLeg.S102ProcessingSuceeded == false)
            {
                foreach (var feature in features)
                {
                    var currentDepth = FindMinDepthFromFeature(feature, minDepth, routeLeg, timeslice);
                    if (currentDepth > -1.0 && minDepth == -1.0)
                    {
                        minDepth = currentDepth;
                        retVal = feature;
                    }

                    else if (currentDepth < minDepth)
                    {
                        minDepth = currentDepth;
                        retVal = feature;
                    }
                }
            }
            // Result
            return retVal;
        }

        /// <summary>
        /// Returns the smaller of minDepth and this feature's minimum depth, or minDepth unchanged
        /// when the feature gives no usable depth. S-101 features count only as surfaces, through
        /// MinimumDepth, and S-57 features count only as DRGARE or DEPARE areas, through
        /// DepthRangeMinimumValue. Each time a lower value is found and a leg is given, the leg's
        /// start point takes that depth, its source and CATZOC 6, and a log line is added to
        /// ValidationSummary.
        /// </summary>
        double FindMinDepthFromFeature(IFeature feature,
                                  double minDepth = -1.0,
                                  RouteLeg routeLeg = null, 
                                  int[] timeslice = null)
        {
            string message = string.Empty;

            var s101 = feature as S101Feature;
            if (s101 != null)
            {
                if (s101.GeometricPrimitive == Quamero.Data.S101.GeometricPrimitive.Surface)
                {
                    var result = S101FeatureCodeLookups.MinimumDepth(s101);
                    // Valid result
                    if (result.Sucess)
                    {
                        if (minDepth == -1.0 || result.Value < minDepth)
                        {
                            minDepth = result.Value;
                            if (routeLeg != null)
                            {
                                routeLeg.StartPoint.MinimumChartedDepth = minDepth;
                                routeLeg.StartPoint.DepthSource = "S-101";
                                routeLeg.StartPoint.Catzoc = 6;
                                message = String.Format("Minimum Depth Lookup: Depth={0:F2}m found in feature {1} [S101]", result.Value, feature.Identifier);
                                routeLeg.StartPoint.ValidationSummary += message + Environment.NewLine;
                            }
                        }
                    }
                }
            }

            // This check runs apart from the S-101 branch and starts from minDepth as that branch
            // left it.
            var s57 = feature as Feature;
            if (s57 != null)
            {
                double depth = 0.0;
                if (s57.GeoObjectLabel == GeoObjectLabel.DRGARE ||
                    s57.GeoObjectLabel == GeoObjectLabel.DEPARE)
                {
                    if (s57.GetDoubleAttribute(IHOAttribute.DepthRangeMinimumValue, ref depth))
                    {
                        if (minDepth == -1.0 || depth < minDepth)
                        {
                            minDepth = depth;
                            if (routeLeg != null)
                            {
                                routeLeg.StartPoint.MinimumChartedDepth = minDepth;
                                routeLeg.StartPoint.DepthSource = "S57";
                                routeLeg.StartPoint.Catzoc = 6;
                                message = String.Format("Minimum Depth Lookup: Depth={0:F2}m found in feature {1} [S57]", depth, feature.Identifier);
                                routeLeg.StartPoint.ValidationSummary += message + Environment.NewLine;
                            }
                        }
                    }
                }
            }

            return minDepth;
        }

        /// <summary>
        /// Get the  min Vertical Clearance from the retrieved features
        /// </summary>
        /// <param name="features"></param>
        /// <param name="routeLeg">The route leg for which the query is being evaluated</param>
        /// <returns></returns>
        public IFeature FindMinVerticalClearanceFromFeatures(IEnumerable<IFeature> features, RouteLeg routeLeg = null)
        {
            // Unlike FindMinDepthFromFeatures, this runs for any non-null leg, whatever its S-102
            // state; with no leg it returns null. Selection works the same way: the running
            // minimum is passed in, a feature wins only when its value is strictly lower, and ties
            // keep the earlier feature.
            IFeature retVal = null;

            double minVerticalClearance = -1.0;

            if (routeLeg != null)
            {
                foreach (var feature in features)
                {
                    var current = FindMinVerticalClearanceFromFeature(feature, minVerticalClearance, routeLeg);
                    if (current > -1.0 && minVerticalClearance == -1.0)
                    {
                        minVerticalClearance = current;
                        retVal = feature;
                    }

                    else if (current < minVerticalClearance)
                    {
                        minVerticalClearance = current;
                        retVal = feature;
                    }
                }
            }
            // Result
            return retVal;
        }

        /// <summary>
        /// Returns the lower of minVerticalClearance and the clearance this feature carries, or the
        /// input unchanged. S-101 features count only as curves, through the VerticalClearance
        /// lookup, and other features count only as S-57 BRIDGE objects. A lower value found while
        /// a leg is given is written to the start point's MinimumVerticalClearance and logged.
        /// </summary>
        public double FindMinVerticalClearanceFromFeature(IFeature feature,
                                                          double minVerticalClearance = -1.0,
                                                          RouteLeg routeLeg = null)
        {
            string message = string.Empty;

            var s101 = feature as S101Feature;
            if (s101 != null)
            {
                if (s101.GeometricPrimitive == Quamero.Data.S101.GeometricPrimitive.Curve)
                {
                    var result = S101FeatureCodeLookups.VerticalClearance(s101);
                    if (result.Sucess)
                    {
                        if (minVerticalClearance == -1.0 || result.Value < minVerticalClearance)
                        {
                            minVerticalClearance = result.Value;
                            if (routeLeg != null)
                            {
                                routeLeg.StartPoint.MinimumVerticalClearance = minVerticalClearance;

                                message = String.Format("Minimum Vertical Clearance Lookup: Vertical Clearance={0:F2}m found in  {1} feature {2} [S101]",
                                    result.Value, s101.FeatureCatalogueCode, feature.Identifier);
                                routeLeg.StartPoint.ValidationSummary += message + Environment.NewLine;
                            }
                        }
                    }
                }
            }
            else
            {
                // Reached only for features that are not S101Feature.
                var s57 = feature as Feature;
                if (s57 != null)
                {
                    double value = 0.0;
                    // For a bridge, the fixed clearance, the height and the closed clearance are
                    // read in that order, and each can lower the running value, so the result is
                    // the smallest of those present. Example: with no earlier minimum, fixed 12,
                    // height 15 and closed 8 give 12, then stay at 12, then drop to 8.
                    if (s57.GeoObjectLabel == GeoObjectLabel.BRIDGE)
                    {
                        if (s57.GetDoubleAttribute(IHOAttribute.verticalClearanceFixed, ref value))
                        {
                            if (minVerticalClearance == -1.0 || value < minVerticalClearance)
                            {
                                minVerticalClearance = value;
                                if (routeLeg != null)
                                {
                                    routeLeg.StartPoint.MinimumVerticalClearance = minVerticalClearance;

                                    message = String.Format("Minimum Vertical Clearance Lookup: Vertical Clearance Safe={0:F2}m found in feature {1} [S57]",
                                        minVerticalClearance, feature.Identifier);
                                    routeLeg.StartPoint.ValidationSummary += message + Environment.NewLine;
                                }
                            }
                        }

                        if (s57.GetDoubleAttribute(IHOAttribute.height, ref value))
                        {
                            if (minVerticalClearance == -1.0 || value < minVerticalClearance)
                            {
                                minVerticalClearance = value;
                                if (routeLeg != null)
                                {
                                    routeLeg.StartPoint.MinimumVerticalClearance = minVerticalClearance;

                                    message = String.Format("Minimum Vertical Clearance Lookup: Vertical Clearance={0:F2}m found in feature {1} [S57]",
                                        value, feature.Identifier);
                                    routeLeg.StartPoint.ValidationSummary += message + Environment.NewLine;
                                }
                            }
                        }

                        if (s57.GetDoubleAttribute(IHOAttribute.verticalClearanceClosed, ref value))
                        {
                            if (minVerticalClearance == -1.0 || value < minVerticalClearance)
                            {
                                minVerticalClearance = value;
                                if (routeLeg != null)
                                {
                                    routeLeg.StartPoint.MinimumVerticalClearance = minVerticalClearance;

                                    message = String.Format("Minimum Vertical Clearance Lookup: Vertical Clearance Closed={0:F2}m found in feature {1} [S57]",
                                        minVerticalClearance, feature.Identifier);
                                    routeLeg.StartPoint.ValidationSummary += message + Environment.NewLine;
                                }
                            }
                        }
                    }
                }
            }

            return minVerticalClearance;
        }


        /// <summary>
        /// Process all of the WL Readings and summarise the Min WL found in the dataset
        /// </summary>
        /// <param name="routeLeg"></param>
        public void ProcessS104(RouteLeg routeLeg, int[] timeslice = null)
        {
            // Clear down old analysis
            WaterLevelAdjustment.WaterLevels.Clear();

            // Works in two phases. First, each registered dataset that has any cell, at any
            // timestamp, whose bounds meet the zone's Extent is added to the WaterLevels working
            // set. A break on a hit ends only the innermost loop, so a dataset can be added more
            // than once, and the HashSet keeps one copy. Second, only when both a leg and a
            // timeslice are given, the cells of those datasets at each requested timestep are
            // tested against the zone Points, and each hit is logged.
            bool analysisPerformed = false;
            // Process surfaces 
            foreach (var wl in WaterLevels.Values)
            {
                foreach (var timestamp in wl.Values.Keys)
                {
                    var readings = wl.Values[timestamp];
                    // Process colums
                    var columns = readings.GetUpperBound(0);
                    var rows = readings.GetUpperBound(1);
                    // GetUpperBound gives the last index inclusive, so each loop runs from
                    // GetLowerBound of the same dimension up to it with <=.
                    var rowmin = readings.GetLowerBound(0);
                    for (; rowmin <= columns; rowmin++)
                    {
                        var colmin = readings.GetLowerBound(1);
                        for (; colmin <= rows; colmin++)
                        {
                            if (readings[rowmin, colmin].GBounds.Intersects(MonitoringZone.Extent))
                            {
                                analysisPerformed = false;
                                WaterLevelAdjustment.WaterLevels.Add(wl);
                                break;
                            }

                            if (analysisPerformed)
                            {
                                break;
                            }
                        }
                    }

                    if (analysisPerformed)
                    {
                        break; // Only Interested in the first instance
                    }
                }
            }

            string message = String.Empty;
            // The second phase needs both values: timeslice supplies the timestep keys, and
            // routeLeg receives the log lines and the result.
            if (routeLeg != null && timeslice != null)
            {
                message = "S104 Record: analysed";
                routeLeg.StartPoint.ValidationSummary += message + Environment.NewLine;


                  // Shared across all datasets and time steps, so it ends up as the lowest height
                  // overall.
                  S104Reading bestReading = null;
                  // Follows the same -1.0 convention as the depth scans: the first cell that meets
                  // the zone seeds the value, and later cells replace it only when strictly lower.
                  double retVal = -1.0;
                // Iterate through the WL results - Figure the height for each timestep
                foreach (var wl in WaterLevelAdjustment.WaterLevels)
                {
                    foreach (var timestep in timeslice)
                    {
                        // Values is indexed directly, so every timestep in timeslice must be a key
                        // of every selected dataset, or the dictionary throws
                        // KeyNotFoundException.
                        var readings = wl.Values[timestep];
                        var columns = readings.GetUpperBound(0);
                        var rows = readings.GetUpperBound(1);
                        bool considered = false;

                        // Columns
                        var colmin = readings.GetLowerBound(0);
                        // Every cell per time step that intersects the zone polygon is compared.
                        for (; colmin <= columns; colmin++)
                        {
                            // Rows
                            for (var rowMin = readings.GetLowerBound(1); rowMin <= rows; rowMin++)
                            {
                                var reading = readings[colmin, rowMin];
                                
                                // This pass tests the zone Points rather than the Extent used in
                                // the first phase, so a dataset admitted there may still add no
                                // cell here.
                                if (reading.GBounds.Intersects(this.MonitoringZone.Points))
                                {
                                    message = String.Format("Time={0} considered, Height={1:F2}, Trend={2}", timestep, reading.waterLevelHeight, S104Reading.GetTrendDescription(reading.waterLevelTrend));

                                    routeLeg.StartPoint.ValidationSummary += message + Environment.NewLine;

                                    // Example: heights of 1.8 at timestep 3 and 1.2 at timestep 4
                                    // leave the 1.2 reading as bestReading.
                                    if (retVal == -1.0 || reading.waterLevelHeight < retVal)
                                    {
                                        bestReading = reading;
                                        retVal = reading.waterLevelHeight;
                                    }
                                    considered = true;
                                }
                            }
                        }
                    }
                }

                // Stays null when no cell met the zone, and then only the log lines are added to
                // the leg.
                if (bestReading != null)
                {
                    message = String.Format("Worst Case Time={0} found, Height={1:F2}, Trend={2}", bestReading, bestReading.waterLevelHeight, S104Reading.GetTrendDescription(bestReading.waterLevelTrend));
                    routeLeg.StartPoint.ValidationSummary += message + Environment.NewLine;
                    // The tide height and position come from the single lowest reading. UpdateWLA
                    // then stores that reading as a result under its cell name.
                    routeLeg.StartPoint.Tide.Height = bestReading.waterLevelHeight;
                    routeLeg.StartPoint.Tide.GeogPosition = bestReading.GeogPosition;
                    UpdateWLA(bestReading);
                }
            }
        }

        /// <summary>
        /// Scans the S-102 working set for readings whose bounds meet the zone Points and keeps the
        /// shallowest one, starting from the minDepth passed in. With -1.0 the first hit seeds the
        /// minimum; otherwise only strictly lower readings count, and found stays false when there
        /// are none. Example: from -1.0 with depths 4.2, 3.1, 3.1 the result is 3.1 from whichever
        /// 3.1 reading is enumerated first, since HashSet enumeration order is not specified.
        /// </summary>
        private double GetS102MinDepthForLeg(double minDepth, RouteLeg routeLeg, int[] timeslice = null)
        {

            // Find the min reading for this leg of the voyage          
            string message = String.Empty;

            bool found = false;
            // These defaults matter only when no reading is chosen, and in that case nothing below
            // reads them.
            var cellname = "WLA";
            int i = 0;
            PointPair pair = null;
            S102Reading bestReading = null;
            foreach (var reading in WaterLevelAdjustment.S102Readings)
            {
                if (reading.GBounds.Intersects(MonitoringZone.Points))
                {
                    // Seeding from the first hit here leaves the next check false for the same
                    // reading, because its depth is not below itself.
                    if (minDepth == -1.0)
                    {
                        minDepth = reading.depth;
                        message = String.Format("S102 Record: Depth={0:F2}, Uncertainty={1}", reading.depth, reading.uncertainty);
                        found = true;
                        cellname = reading.CellName;
                        i = reading.i;
                        pair = new PointPair(reading.GeogPosition.Point, reading.GeogPosition.Point);
                        bestReading = reading;
                    }

                    if (reading.depth < minDepth)
                    {
                        minDepth = reading.depth;
                        message = String.Format("S102 Record: Depth={0:F2}, Uncertainty={1}", reading.depth, reading.uncertainty);
                        found = true;
                        cellname = reading.CellName;
                        i = reading.i;
                        pair = new PointPair(reading.GeogPosition.Point, reading.GeogPosition.Point);
                        bestReading = reading;
                    }
                }
            }

            // A result is recorded only when a leg is given. Setting S102ProcessingSuceeded makes
            // FindMinDepthFromFeatures skip the charted-feature fallback for this leg, and CATZOC
            // 1 is written here where the charted paths write 6.
            if (found && routeLeg != null)
            {
                routeLeg.StartPoint.ValidationSummary += message + Environment.NewLine;
                routeLeg.StartPoint.MinimumChartedDepth = minDepth;
                routeLeg.StartPoint.DepthSource = "S-102";
                routeLeg.StartPoint.Catzoc = 1;
                routeLeg.S102ProcessingSuceeded = true;
                // pair is set together with found, so this holds whenever a reading was chosen.
                if (pair != null)
                {
                    // The query holds one feature and one point pair whose two ends are both the
                    // reading's position. Storing by CellName replaces any earlier result for that
                    // cell, including one made by UpdateWLA.
                    WaterLevelAdjustmentS102Feature f = new WaterLevelAdjustmentS102Feature(cellname, i, bestReading.GeogPosition);
                    f.Reading = bestReading;
                    f.Value = bestReading.depth;
                    f.DisplayText = string.Format("Min depth found for leg {0} = {1:F2}m  [S102]", routeLeg.Number, bestReading.depth);

                    var query = new WaterlLevelAdjustmentQuery(f);
                    query.ResultsForFeature(f).Add(pair);
                    WaterLevelAdjustmentResults[f.CellName] = query;
                }
            }

            return minDepth;
        }

        /// <summary>
        /// Returns the readings at the position from the first dataset enumerated in WaterLevels
        /// only, keyed as GetReadingsAt returns them. With no datasets the empty dictionary is
        /// returned.
        /// </summary>
        private Dictionary<int, S104Reading> GetS104ForPosition(GeogPosition geogPosition)
        {
            Dictionary<int, S104Reading> retVal = new Dictionary<int, S104Reading>();

            foreach (var ds in WaterLevels.Keys)
            {
                retVal = WaterLevels[ds].GetReadingsAt(geogPosition.Point);
                break;
            }

            return retVal;
        }

        /// <summary>
        /// Wraps one S-104 reading as a result feature and stores its query under the reading's
        /// cell name. This replaces any entry already under that name, including an S-102 result.
        /// Unlike the S-102 result, no point pair is added to the query.
        /// </summary>
        public void UpdateWLA(S104Reading s104Reading)
        {
            WaterLevelAdjustmentS104Feature f = new WaterLevelAdjustmentS104Feature(s104Reading.CellName, 
                                                                                    s104Reading.i, 
                                                                                    s104Reading.GeogPosition);
            f.Value = s104Reading.waterLevelHeight;
            var query = new WaterlLevelAdjustmentQuery(f);
            f.DisplayText = String.Format("Min tidal height found for leg {0:F2}m [S104]", s104Reading.waterLevelHeight);
            WaterLevelAdjustmentResults[f.CellName] = query;
        }

        /// <summary>
        /// Takes the first key that the reading dictionary enumerates, which need not be the
        /// earliest or the lowest, and stores that reading the same way UpdateWLA does. Nothing is
        /// stored when the position has no readings.
        /// </summary>
        public void UpdateWLAForPosition(GeogPosition queryPosition)
        {
            // Get Readings
            Dictionary<int, S104Reading> s104Readings = GetS104ForPosition(queryPosition);
            if (s104Readings.Count > 0)
            {
                var timestamp = s104Readings.Keys.FirstOrDefault();
                var s104Reading = s104Readings[timestamp];
                WaterLevelAdjustmentS104Feature f = new WaterLevelAdjustmentS104Feature(s104Reading.CellName, 
                                                                                        s104Reading.i, 
                                                                                        s104Reading.GeogPosition);
                f.Value = s104Reading.waterLevelHeight;
                var query = new WaterlLevelAdjustmentQuery(f);
                f.DisplayText = String.Format("Min tidal height found for leg {0:F2}m [S104]", s104Reading.waterLevelHeight);
                WaterLevelAdjustmentResults[f.CellName] = query;
            }
        }

        /// <summary>
        /// Clear down
        /// </summary>
        public void Clear()
        {
            // Empties the registered datasets and the results. MonitoringZone and the
            // WaterLevelAdjustment working sets are not reset here, but ProcessS102 and
            // ProcessS104 clear their own sets at the start of each run.
            BathymetricSurfaces.Clear();
            WaterLevels.Clear();
            ClippedFeaturePerimeters.Clear();
            WaterLevelAdjustmentResults.Clear();
        }

        public Dictionary<IFeature, List<GPoint>> ClippedFeaturePerimeters { get; private set; } 
            = new Dictionary<IFeature, List<GPoint>>(); 

        /// <summary>
        /// Holds the cells found in the zone. ProcessS102 and ProcessS104 refill it, and
        /// GetS102MinDepthForLeg and the second phase of ProcessS104 read it.
        /// </summary>
        WaterLevelAdjustment WaterLevelAdjustment { get; set; } = new WaterLevelAdjustment();


        /// <summary>
        /// Keyed by discovery item, and ProcessS102 scans every surface registered here.
        /// </summary>
        public Dictionary<S100_DatasetDiscovery, BathymetricSurface> BathymetricSurfaces { get; set; } 
            = new Dictionary<S100_DatasetDiscovery, BathymetricSurface>();

        /// <summary>
        /// The first phase of ProcessS104 scans every dataset here, while GetS104ForPosition uses
        /// only the first one.
        /// </summary>
        public Dictionary<S100_DatasetDiscovery, WaterLevel> WaterLevels { get; set; } 
            = new Dictionary<S100_DatasetDiscovery, WaterLevel>();

        /// <summary>
        /// Keyed by cell name, so S-102 and S-104 results for the same cell overwrite each other.
        /// ProcessS102 returns this same instance.
        /// </summary>
        public Dictionary<string, WaterlLevelAdjustmentQuery> WaterLevelAdjustmentResults { get; private set; } 
            = new Dictionary<string, WaterlLevelAdjustmentQuery>();
    }
}
