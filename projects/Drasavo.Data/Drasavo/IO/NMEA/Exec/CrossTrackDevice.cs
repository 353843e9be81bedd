/*
 * Checks the latest position fix against the active route leg on a timer and raises
 * course-alteration and cross-track alerts. Each timer tick runs CheckWarnings off the timer
 * thread. CheckWarnings reads the latest fix, picks the start point of the current leg, then
 * builds a ClosestApproach tester over that leg's Mercator-projected points along with a steering
 * limit on it. It then compares the fix's closest approach with that limit and with the alert
 * threshold. The results are kept in properties and status fields, which GetAPBMmessage turns into
 * an NMEA APB sentence, while the closest point and the PassedWheelOver flags carry state between
 * ticks until Reset clears it.
 */
using Drasavo.Data.Navigation;
using Drasavo.Data.Query;
using Drasavo.IO.NMEA.AlarmHandling;
using Drasavo.IO.NMEA.Exec;
using Drasavo.IO.NMEA.Instruments;
using Drasavo.IO.Spatial;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Drasavo.IO.NMEA.Exec
{
    public class CrossTrackDevice : AbstractExecDevice, INotifyPropertyChanged
    {
        /// <summary>
        /// The default threshold of 500 only lasts until AutoSelect or ManualSelect replaces it
        /// with the selected point's CrossTrackLimit.
        /// </summary>
        public CrossTrackDevice(int msInterval, IFixHandler onFix, double alertThreshold = 500.0, IAlertMonitor monitor = null) : base(msInterval, "Monitoring", monitor)
        {
            this.onFix = onFix;
            this.AlertThreshold = alertThreshold;
            // Legs, fixes and wheel-over points all go through this one projection, so tester
            // coordinates and fix coordinates can be compared directly.
            projection = new MercatorProjection();
            dateline = new Dateline(projection.WesternLimit, projection.EasternLimit);
        }

        /* Events */

        public new event PropertyChangedEventHandler PropertyChanged;

        /* Members */

        Route route;

        /// <summary>
        /// Route point nearest the fix, kept between ticks. While it is set, GetSelectedRoutePoint
        /// searches only this point and its neighbours instead of the whole route.
        /// </summary>
        RoutePoint closest;

        Route previousRoute;

        /// <summary>
        /// When true, CheckWarnings stops auto-selecting. Only Reset clears it, and only when
        /// OverrideAutoSelect is false.
        /// </summary>
        bool isManualSelect;

        IFixHandler onFix;

        double alertThreshold;

        RoutePoint selectedRoutePoint;

        GPoint projectedPt;

        /// <summary>
        /// Closest-approach tester for the selected leg. It is null when there is no selection or
        /// no next point, and CheckWarnings then skips all deviation checks.
        /// </summary>
        ClosestApproach tester;

        /// <summary>
        /// Parameter value along the tester's reference line. Once a fix projects at or beyond it,
        /// the course-alteration warning fires.
        /// </summary>
        double steeringAlertLimit;

        GPoint wheelOverPt;

        MercatorProjection projection;

        Dateline dateline;

        /// <summary>
        /// Written to the APB arrival-circle field; CheckWarnings sets it to "A" only while the
        /// validated-route course-alteration warning is active.
        /// </summary>
        string statusArrivalCircle = "V"; // "V" void, "A" Activated

        string statusPassedPerpenndicular = "V";


        /// <summary>
        /// Assigning here does not rebuild the tester or the threshold; AutoSelect and ManualSelect
        /// do both.
        /// </summary>
        public RoutePoint SelectedRoutePoint
        {
            get => selectedRoutePoint;
            set
            {
                selectedRoutePoint = value;
            }
        }

        public Route Route
        {
            // Whenever the panel delegate is set, each read replaces the stored route with the
            // delegate's result. A value given to the setter therefore lasts only until the next
            // read, and every read calls the delegate again.
            get
            {
                if (InstrumentPanel.OnGetSelectedRoute != null)
                {
                    route = InstrumentPanel.OnGetSelectedRoute();
                }

                return route;
            }
            set
            {
                route = value;
            }
        }

        public double AlertThreshold
        {
            get => alertThreshold;

            set
            {
                alertThreshold = value;
            }
        }

        /// <summary>
        /// Set to the negated signed distance from CheckWarnings. It is forced to 0 while the fix
        /// is still short of the first waypoint on a rhumb-line leg.
        /// </summary>
        public double CrossTrackDeviation { get; private set; }

        public TrafficLight TrafficLight { get; set; }

        public double DistanceToWaypoint { get; private set; }

        public double RangeToWaypoint { get; private set; }

        public double BrgToWaypoint { get; private set; }

        /// <summary>
        /// Returns an empty string when nothing is selected. Otherwise it builds a checksummed APB
        /// sentence from the last values CheckWarnings stored, without computing anything new.
        /// </summary>
        public string GetAPBMmessage()
        {
            string msg = string.Empty;

            if (selectedRoutePoint != null)
            {
                // Example: a deviation of minus two METERSinNAUTICALMILE gives xte -2, which is
                // printed as 2.00 with direction R. Zero or a positive value gives L.
                double xte = CrossTrackDeviation / GeogPosition.METERSinNAUTICALMILE;
                string dirXTE = xte < 0 ? "R" : "L"; // L/C/R
                string units = "N"; // "N" 
                double courseFrWptToWpt = 0.0;

                if (selectedRoutePoint != null)
                {
                    courseFrWptToWpt = selectedRoutePoint.NextCourse;
                }

                int identifOfNextWpt = selectedRoutePoint.Number;

                double brgFrPosToWpt = BrgToWaypoint;
                string brgplusminus = "T"; // "T"
                string statusData = "A"; // Navigation Receiver Warning A or V
                string statusCycleLock = "A"; // Cycle Lock status "A" Data Valid "V" invalid

                // AA APB sentence “A” = Yes (Arrival Circle) 
                // A APB sentence “A” = Yes (perpendicular passed at waypoint)

                var fix = onFix.GetLatest();
                // Without a fix or a fix mode, both status fields stay "A". With a mode, that mode
                // is sent as the status and the cycle-lock field becomes "A" only for modes "A" or
                // "D".
                if (fix != null)
                {
                    if (fix.Mode != null)
                    {
                        statusData = fix.Mode;

                        statusCycleLock = statusData.Equals("A") || statusData.Equals("D") ? "A" : "V";
                    }
                }

                // The bearing from the position to the waypoint fills both bearing slots, each
                // followed by "T", and the number of the selected point is sent as the waypoint
                // identifier.
                msg = $"${InstrumentPanel.TheInstrumentPanel.RouterConfig.Src}APB,{statusCycleLock},A,{Math.Abs(xte):0.00},{dirXTE},{units},{statusArrivalCircle},{statusPassedPerpenndicular},{courseFrWptToWpt:0.00},{brgplusminus},{identifOfNextWpt},{brgFrPosToWpt:0.00},{brgplusminus},{brgFrPosToWpt:0.00},{brgplusminus},{statusData}";

                msg = new NmeaHelper().AddChecksum(msg);
            }

            return msg;
        }

        /// <summary>
        /// Notifies the client that the data has been updated
        /// </summary>
        /// <param name="info">The parameter name</param>
        public void NotifyPropertyChanged(string info)
        {
            (PropertyChanged)?.Invoke(this, new PropertyChangedEventArgs(info));
        }


        /// <summary>
        /// Stopping the timer first keeps the next tick from starting while CheckWarnings is still
        /// running on the task.
        /// </summary>
        public override void ExecTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            ExecTimer.Stop();

            new System.Threading.Tasks.TaskFactory(
                System.Threading.Tasks.TaskCreationOptions.PreferFairness,
                System.Threading.Tasks.TaskContinuationOptions.None
                ).StartNew(() =>
               {
                   CheckWarnings();
               }
                ).ContinueWith(
                    x =>
                    {
                        // The continuation runs whether or not the task faulted, so the timer
                        // restarts unless ExecTimer has been cleared in the meantime.
                        if (ExecTimer != null)
                            ExecTimer.Start();
                    }
                );
        }

        void MakeTester()
        {
            // Cleared first, so a selection without a next point leaves no tester from an earlier
            // leg.
            tester = null;

            if ((Route != null) && (selectedRoutePoint != null))
            {
                var nextPt = selectedRoutePoint.NextRoutePoint;

                if (nextPt != null)
                {
                    // Rhumb-line legs use the segment points the route point gives for its next
                    // leg. Other legs are split into great-circle waypoints and each one is
                    // projected.
                    if (selectedRoutePoint.CalculationType == CalculationType.RhumbLine)
                    {
                        tester = new ClosestApproach(
                            selectedRoutePoint.GetNextLegSegmentPoints(projection),
                            projection,
                            null);
                    }
                    else
                    {
                        tester = new ClosestApproach(
                            selectedRoutePoint.GCSplitWayPointsTo(nextPt)
                                              .Select(pt => projection.Project(pt.Point)),
                            projection,
                            null);
                    }

                    // Must run after the tester exists, because the steering limit is read from
                    // the tester's reference line.
                    CalculateWheelOverDetails(nextPt);

                }
            }
        }

        /// <summary>
        /// Returns the route point that starts the leg the fix is on. Routes with fewer than two
        /// points, or a null fix, get back the stored closest point unchanged, which may be null.
        /// </summary>
        public RoutePoint GetSelectedRoutePoint(IFix fix)
        {
            GeogPosition wheelOver = closest;

            if ((Route != null) && (Route.Count >= 2) && (fix != null))
            {
                // The first search, or any search after Reset, scans the whole route. Later
                // searches look only at the previous, current and next points, so the selection
                // moves one leg at a time.
                if (closest == null)
                {
                    GetClosestPoint(fix, ref closest, ref wheelOver, Route.RoutePoints);
                }
                else
                {
                    List<RoutePoint> subset = new List<RoutePoint>();

                    if (closest.PreviousRoutePoint != null)
                        subset.Add(closest.PreviousRoutePoint);

                    subset.Add(closest);

                    if (closest.NextRoutePoint != null)
                        subset.Add(closest.NextRoutePoint);

                    GetClosestPointTrackingPassed(fix, ref closest, ref wheelOver, subset);
                }

                if (closest != null)
                {
                    // When the last point is nearest, the leg ending at it is chosen. When the
                    // first point is nearest, the leg starting at it is chosen.
                    if (closest.NextRoutePoint == null)
                    {
                        return closest.PreviousRoutePoint;
                    }
                    if (closest.PreviousRoutePoint == null)
                    {
                        return closest;
                    }

                    // For a turning point, the leg beyond it is chosen only after CheckWarnings
                    // has marked its wheel-over as passed.
                    if (closest.Radius != 0)
                    {
                        if (closest.PassedWheelOver)
                        {
                            return closest;
                        }

                        return closest.PreviousRoutePoint;

                    }
                    else
                    {
                        try
                        {
                            // Margin is the previous point's CrossTrackLimit divided by 3704.
                            double halfWayRadiusNM = closest.PreviousRoutePoint.CrossTrackLimit / 3704;

                            double distFrClosestToPreviousRP = fix.GeogPosition.RLDistTo(closest.PreviousRoutePoint);

                            double distFrPreviousToClosestPt = closest.RLDistTo(closest.PreviousRoutePoint);

                            // Example: a leg length of 10, a fix 9.6 from the previous point and a
                            // margin of 0.5 give 10.1 > 10, so the leg starting at closest is
                            // chosen; at 9.4 the earlier leg stays.
                            if ((distFrClosestToPreviousRP + halfWayRadiusNM) > distFrPreviousToClosestPt)
                            {
                                return closest;
                            }
                            else
                                return closest.PreviousRoutePoint;
                        }
                        catch (Exception exc)
                        {
                            // After an exception is handled, control falls through and the stored
                            // closest point is returned.
                            new Drasavo.Data.General.ExceptionHandler(exc);
                        }

                    }
                }
            }

            return closest;
        }

        /// <summary>
        /// Full scan. A turning point is measured by the first point of its next leg segment,
        /// deprojected as latitude y and longitude x, and a point without a radius is measured by
        /// itself. An empty list yields null.
        /// </summary>
        void GetClosestPoint(IFix fix, ref RoutePoint closest, ref GeogPosition wheelOver, IEnumerable<RoutePoint> RoutePoints)
        {
            closest = RoutePoints.FirstOrDefault();

            wheelOver = closest;

            // Start value large enough that any real rhumb-line distance replaces it.
            double closestRange = 99999999;

            foreach (RoutePoint routePoint in RoutePoints)
            {
                GeogPosition pt;

                if (routePoint.Radius != 0)
                {
                    var wheelOverPoint = projection.Deproject(routePoint.GetNextLegSegmentPoints(projection).FirstOrDefault());
                    pt = new GeogPosition(wheelOverPoint.y, wheelOverPoint.x);
                }
                else
                    pt = routePoint;

                double range = pt.RLDistTo(fix.GeogPosition);

                if (range < closestRange)
                {
                    closestRange = range;
                    closest = routePoint;
                    wheelOver = pt;
                }
            }

        }

        /// <summary>
        /// Same scan as GetClosestPoint, but a point with a predecessor qualifies only after that
        /// predecessor's wheel-over is passed. If nothing qualifies, the first list entry is kept.
        /// </summary>
        void GetClosestPointTrackingPassed(IFix fix, ref RoutePoint closest, ref GeogPosition wheelOver, IEnumerable<RoutePoint> RoutePoints)
        {
            RoutePoint next = null;

            // When the list or the fix is null, the search is skipped and the caller's closest is
            // set to null.
            if (RoutePoints != null && fix != null)
            {
                try
                {
                    next = RoutePoints.FirstOrDefault();

                    wheelOver = next;

                    double closestRange = 99999999;

                    foreach (RoutePoint routePoint in RoutePoints)
                    {
                        if (routePoint != null)
                        {
                            GeogPosition pt;

                            if (routePoint.Radius != 0)
                            {
                                var next_ = projection.Deproject(routePoint.GetNextLegSegmentPoints(projection).FirstOrDefault());

                                pt = new GeogPosition(next_.y, next_.x);
                            }
                            else
                                pt = routePoint;

                            double range = pt.RLDistTo(fix.GeogPosition);

                            if (routePoint.PreviousRoutePoint != null)
                            {
                                if (range < closestRange && routePoint.PreviousRoutePoint.PassedWheelOver)
                                {
                                    closestRange = range;
                                    next = routePoint;
                                    wheelOver = pt;
                                }
                            }
                            else
                            {
                                if (range < closestRange)
                                {
                                    closestRange = range;
                                    next = routePoint;
                                    wheelOver = pt;
                                }
                            }
                        }
                    }
                }
                catch (Exception exc)
                {
                    new Drasavo.Data.General.ExceptionHandler(exc);
                }
            }

            // Also runs after a handled exception, writing back the best point found so far.
            closest = next;
        }

        /// <summary>
        /// Null clears the selection without touching the tester or the threshold.
        /// </summary>
        public void AutoSelect(RoutePoint pt)
        {
            selectedRoutePoint = pt;

            if (selectedRoutePoint != null)
            {
                projectedPt = projection.Project(selectedRoutePoint.Point);

                // Must precede MakeTester, because CalculateWheelOverDetails uses alertThreshold
                // to place the fallback wheel-over point.
                AlertThreshold = SelectedRoutePoint.CrossTrackLimit;

                MakeTester();

            }
        }

        public void ManualSelect(RoutePoint pt)
        {
            // Pins this point until Reset. Unlike AutoSelect, this path has no null check on pt.
            isManualSelect = true;

            selectedRoutePoint = pt;

            projectedPt = projection.Project(selectedRoutePoint.Point);

            AlertThreshold = SelectedRoutePoint.CrossTrackLimit;

            MakeTester();
        }

        public bool OverrideAutoSelect { get; set; }

        /// <summary>
        /// Clears the tracked closest point and any manual selection so the next tick searches the
        /// whole route again. Nothing is cleared while OverrideAutoSelect is true.
        /// </summary>
        public override void Reset()
        {
            if (!OverrideAutoSelect)
            {
                closest = null;
                isManualSelect = false;
            }
        }

        public RoutePoint Closest
        {
            get => closest;
        }

        /// <summary>
        /// Runs every tick. It refreshes the selection, then evaluates alerts, deviation, and range
        /// and bearing to the next waypoint; exceptions are handled here, and OnUpdate is raised in
        /// every case.
        /// </summary>
        public void CheckWarnings()
        {
            try
            {
                IFix fix = null;

                if (Route != null)
                {
                    if (onFix != null)
                    {
                        fix = onFix.GetLatest();
                        if (fix != null)
                        {

                            // On a route change, the Reset handler moves from the old route's
                            // OnUpdate to the new route's. This keeps edits to the active route
                            // restarting the search without stacking handlers.
                            if (Route != previousRoute)
                            {
                                if (previousRoute != null)
                                    previousRoute.OnUpdate -= Reset;

                                Route.OnUpdate += Reset;

                                Reset();
                            }

                            previousRoute = Route;

                            if (!isManualSelect)
                            {
                                var selectedPoint = GetSelectedRoutePoint(fix);

                                AutoSelect(selectedPoint);
                            }
                        }
                    }

                    if (fix != null && tester != null)
                    {
                        // The fix is projected so it shares the tester's coordinates. The raw
                        // result distance is in projected units until it is corrected.
                        var projected_PtFix = projection.Project(fix.GeogPosition.Point);
                        double fix_X = projected_PtFix.x;
                        double fix_Y = projected_PtFix.y;

                        var result = tester.PointClosestApproach(fix_X, fix_Y, "CheckWarnings");

                        bool warningActivated = false;

                        if (result != null)
                        {
                            // Replaces distance and signedDistance with 1000 times the rhumb-line
                            // distance from the fix to the deprojected closest point, keeping the
                            // sign. A zero sign becomes negative.
                            CorrectMercatorDistortion(result, fix.GeogPosition);

                            // PassedWheelOver is set on closest even when the route is not
                            // validated. That flag lets GetClosestPointTrackingPassed and
                            // GetSelectedRoutePoint advance to the next leg.
                            if (result.parameter >= steeringAlertLimit)
                            {

                                TrafficLight = TrafficLight.Full;

                                if (Route.IsValidated)
                                {
                                    var alert = SetWarning(AlertType.AlterCourse, Name, "Approach critical point");

                                    alert.IsCategoryA = true;

                                    warningActivated = true;

                                    statusArrivalCircle = "A";

                                }
                                else
                                {
                                    ResetAlert(AlertType.AlterCourse, Name);

                                    statusArrivalCircle = "V";
                                }

                                if (closest != null)
                                {
                                    closest.PassedWheelOver = true;
                                }

                            }
                            else
                            {
                                ResetAlert(AlertType.AlterCourse, Name);

                                statusArrivalCircle = "V";
                            }

                            // When both checks trip on a validated route, Empty replaces Full
                            // because it is assigned last.
                            if (result.distance > alertThreshold)
                            {
                                TrafficLight = TrafficLight.Empty;

                                if (Route.IsValidated)
                                {
                                    SetAlarm(AlertType.XTE, Name, "Deviation from route.", true);

                                    warningActivated = true;

                                    statusPassedPerpenndicular = "V";
                                }
                                else
                                {
                                    ResetAlert(AlertType.XTE, Name);

                                    statusPassedPerpenndicular = "V";

                                }
                            }
                            else
                            {
                                ResetAlert(AlertType.XTE, Name);

                                statusPassedPerpenndicular = "V";
                            }
                        }

                        // On a route that is not validated, Full or Empty is overwritten here, so
                        // the light shows only validated warnings.
                        if (!warningActivated)
                        {
                            TrafficLight = TrafficLight.Unknown;
                        }

                        if (result != null)
                        {
                            // Example: a corrected signedDistance of 120 gives a deviation of
                            // -120, which APB reports as R.
                            CrossTrackDeviation = -result.signedDistance;
                        }

                        NotifyPropertyChanged("CrossTrackDeviation");


                        if (selectedRoutePoint != null && selectedRoutePoint.NextRoutePoint != null)
                        {
                            var nextPt = selectedRoutePoint.NextRoutePoint;

                            BrgToWaypoint = fix.GeogPosition.RLCourseTo(selectedRoutePoint.NextRoutePoint);

                            RangeToWaypoint = fix.GeogPosition.RLDistTo(selectedRoutePoint.NextRoutePoint);

                            if (SelectedRoutePoint.CalculationType == CalculationType.GreatCircle)
                            {
                                DistanceToWaypoint = 1000 * fix.GeogPosition.GCDistToKM(nextPt);
                            }
                            else
                            {
                                GeogPosition routePointPair;

                                // The rhumb-line target is the next point itself when it ends the
                                // route or has no radius. Otherwise it is that point's first
                                // wheel-over point.
                                if (nextPt.NextRoutePoint == null)
                                    routePointPair = nextPt;
                                else if (nextPt.Radius == 0)
                                    routePointPair = nextPt;
                                else
                                {
                                    var wheelOver = nextPt.GetWheelOverPoints(projection).FirstOrDefault();
                                    routePointPair = new GeogPosition(wheelOver.y, wheelOver.x);
                                }

                                DistanceToWaypoint = 1000 * fix.GeogPosition.RLDistToKM(routePointPair);

                                // Margin is half the selected point's CrossTrackLimit.
                                double halfWayRadiusNM = SelectedRoutePoint.CrossTrackLimit / 2.0;

                                // Example: a leg of 5000 and a limit of 400 give 5200. A fix at
                                // 5300 from the target is still before the first waypoint, so the
                                // deviation is zeroed and IsPassedFirstWayPoint is false.
                                if ((1000 * SelectedRoutePoint.RLDistToKM(routePointPair) + halfWayRadiusNM) < DistanceToWaypoint)
                                {
                                    CrossTrackDeviation = 0;

                                    IsPassedFirstWayPoint = false;

                                    NotifyPropertyChanged("CrossTrackDeviation");
                                }
                                else
                                    IsPassedFirstWayPoint = true;
                            }

                            NotifyPropertyChanged("DistanceToWayPoint");

                        }

                    }
                }
            }
            catch (Exception exc)
            {
                new Drasavo.Data.General.ExceptionHandler(exc);
            }

            OnUpdate?.Invoke();
        }

        public bool IsPassedFirstWayPoint { get; set; }

        /// <summary>
        /// Sets wheelOverPt and steeringAlertLimit for the leg ending at nextPt. It relies on
        /// tester being non-null, which MakeTester guarantees.
        /// </summary>
        void CalculateWheelOverDetails(RoutePoint nextPt)
        {
            WheelOverHelper helper = new WheelOverHelper(projection);

            var result = helper.CalculateWheelOverPoints(nextPt, out wheelOverPt, out GPoint cornerStart, out GPoint cornerEnd);

            switch (result)
            {
                case WheelOverResult.ArcTooLarge:
                    // Limit is the last index of the reference line.
                    steeringAlertLimit = tester.ReferenceLine.Count() - 1;
                    break;
                // A valid wheel-over point is projected onto the leg, and its parameter becomes
                // the limit.
                case WheelOverResult.Valid:

                    // the ClosestApproach result.parameter is the distance along the reference line (straightLine) from the 1st wp 
                    // to the perpendicular intersection of the steerpoint.  

                    steeringAlertLimit = tester.PointClosestApproach(wheelOverPt.x, wheelOverPt.y, "CalculateWheelOverDetails").parameter;
                    break;

                // For any other outcome, a point alertThreshold/1000 back from nextPt toward the
                // selected point is used. With a threshold of 500, 0.5 is passed to
                // RLDestinationKM.
                default:

                    if (selectedRoutePoint.CalculationType == CalculationType.GreatCircle)
                    {
                        // On great-circle legs the course back is taken toward the second point of
                        // a ten-way split from nextPt, so it follows the curve near the waypoint.
                        var pts = nextPt.GCSplitWayPointsTo(selectedRoutePoint, 10);

                        double wheelOverBrg = nextPt.RLCourseTo(pts[1]);

                        var destPoint = GeogPosition.RLDestinationKM(nextPt, wheelOverBrg, (alertThreshold / 1000.0), true);

                        wheelOverPt = projection.Project(destPoint.Point);
                    }
                    else
                    {
                        double wheelOverBrg = nextPt.RLCourseTo(selectedRoutePoint);

                        var destPoint = GeogPosition.RLDestinationKM(nextPt, wheelOverBrg, (alertThreshold / 1000.0), true);

                        wheelOverPt = projection.Project(destPoint.Point);
                    }

                    steeringAlertLimit = tester.PointClosestApproach(wheelOverPt.x, wheelOverPt.y, "CalculateWheelOverDetails").parameter;
                    break;
            }
        }

        /// <summary>
        /// Correct the distance for the distortion of unprojected straight lines on a mercator projection
        /// </summary>
        /// <param name="result">The RL axis result from the ClosestApproach</param>
        /// <param name="fix">The position of the fix</param>
        void CorrectMercatorDistortion(ClosestApproach.Result result, GeogPosition fix)
        {
            // Deproject the closest point on the route
            GPoint deprojPt = projection.Deproject(result.closestPoint);

            // From that we calculate the rhumb line distance from the fix
            result.distance = 1000 * fix.RLRawDistToKM(new GeogPosition(deprojPt));

            // And correct the signed distance

            if (result.signedDistance > 0)
                result.signedDistance = result.distance;
            else
                result.signedDistance = -result.distance;
        }



    }
}
