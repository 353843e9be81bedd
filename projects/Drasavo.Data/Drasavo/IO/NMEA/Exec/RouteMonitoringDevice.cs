/*
 * Runs a timer-driven watch over own ship's projected track. Each tick it reads the latest
 * own-ship fix and vector, projects a look-ahead leg along the course, and finds hazardous chart
 * features and mariner objects within the proximity limit of that leg. The check goes either to an
 * external S-100 leg monitor or to an ENCValidator over the S-57 cells the leg crosses. Results
 * land in shared state: resultsSet, annotationPointResults and lineResults. ProcessResults then
 * turns them into alarms, warnings and cautions and resets alerts that were not raised again. The
 * cell list is refreshed on cycles where cycleCount is zero.
 */
using Drasavo.Data;
using Drasavo.Data.ENC;
using Drasavo.Data.ENC.SQLDB;
using Drasavo.Data.General;
using Drasavo.Data.IHO;
using Drasavo.Data.Navigation;
using Drasavo.Data.Query;
using Drasavo.Data.S52;
using Drasavo.Data.ValueConverters;
using Drasavo.IO.NMEA.AlarmHandling;
using Drasavo.IO.NMEA.Instruments;
using Drasavo.IO.Spatial;
using Newtonsoft.Json;
using Quamero.Data.IHO;
using Quamero.Data.IHO.Model;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Json = Newtonsoft.Json;

namespace Drasavo.IO.NMEA.Exec
{
    /// <summary>
    /// Both the timer path and the public getters read the same result fields, so callers see
    /// whatever the last completed cycle left.
    /// </summary>
    public class RouteMonitoringDevice : AbstractExecDevice, INotifyPropertyChanged
    {

        #region members
        /// <summary>
        /// Written by CheckWarnings from the own-ship target; GetBounds reads it as the centre of
        /// the search box.
        /// </summary>
        public IFix CurrentFix;
        /// <summary>
        /// Re-queried when cycleCount is zero or the list is null, then reused between those
        /// refreshes.
        /// </summary>
        private IEnumerable<IS57ENC> planCells = null;
        /// <summary>
        /// Replaced by a fresh bag at the start of every CheckWarnings, so it holds only the
        /// current cycle's detected annotations.
        /// </summary>
        public ConcurrentBag<AnnotationPoint> MarinerAnnotationsDetected = new ConcurrentBag<AnnotationPoint>();
        public ConcurrentBag<Line> MarinerLinesDetected = new ConcurrentBag<Line>();
        private ITargetHandler onTarget;
        private MercatorProjection projection;
        private Dateline dateline;
        private HashSet<String> aioReferenceCells = new HashSet<string>();
        private bool block_further = false;
        /// <summary>
        /// Counts ProcessResults calls up to three and then drops back to zero; zero also triggers
        /// a plan-cell refresh in CheckWarnings.
        /// </summary>
        private int cycleCount = 0;
        /// <summary>
        /// Number of alerts raised by the previous ProcessResults call, used to detect a change in
        /// count.
        /// </summary>
        private int previousAdded;
        private bool usingTime;
        private double proximityLimit;
        private double lookaheadDistance;
        private double lookaheadTime;
        private string lookaheadDistanceUnits = "NM";
        private bool isEnabled = true;
        private const string cUnderKeelAlarm = "Under-keel warning";
        private string underKeelBelowSafety = null;
        /// <summary>
        /// Per-cell map of flagged features to the point pairs where they were hit. It is filled by
        /// ValidateRegion or replaced wholesale by OnGetResults.
        /// </summary>
        private ConcurrentDictionary<IDataSetDiscovery, Dictionary<ICellFeature, HashSet<PointPair>>> resultsSet = new ConcurrentDictionary<IDataSetDiscovery, Dictionary<ICellFeature, HashSet<PointPair>>>();
        private List<AnnotationPoint> annotationPointResults = null;
        private List<Line> lineResults = null;
        /// <summary>
        /// Corners of the last search box. Stays null until GetBounds runs with a current vector.
        /// </summary>
        private List<GPoint> points = null;
        private bool using100CellValidator = false;
        #endregion

        #region Constructors
        public RouteMonitoringDevice(
            int msInterval,
            ITargetHandler onTarget,
            IAlertMonitor monitor = null) :
            base(msInterval, "Route Monitor", monitor)
        {
            this.onTarget = onTarget;
            // Each of these setters calls UpdateLookAheadDistance. With time mode off, 0 NM
            // converts to 0 m, so ActiveLookAhead starts at 0 and IsEnabled is false until a
            // non-zero look-ahead is set.
            LookAheadMinutes = 0; // disable
            LookAheadDistance = 0; // disable
            LookAheadDistanceUnits = "NM";

            projection = new MercatorProjection();
            dateline = new Dateline(projection.WesternLimit, projection.EasternLimit);

            // Supplies SAFETY_CONTOUR to the validator and to the alarm-text delegate.
            Options = new S52Options();
            // Read as metres wherever it is used: OffsetBy divides it by 1000 to get km.
            proximityLimit = 100; // default
        }
        #endregion

        #region delegates
        /// <summary>
        /// When this delegate is unset or returns null, CheckWarnings falls back to every cell in
        /// Cache that has a model.
        /// </summary>
        public FindByBounds FindByBounds { get; set; }

        ///
        /// An ENC error has been detected, but actual safety settings could not be obtained
        /// minimum depth to be used as safety limit is not available.
        /// you need to supply it from you own ENC management system
        /// 
        public GetAlarmText OnGetAlarmText { get; set; }

        /// <summary>
        /// validator has finished and details are published
        /// </summary>
        public OnGetResults OnGetResults { get; set; }

        /// <summary>
        /// Invoked only on the disabled path of CheckWarnings, after the results have been emptied.
        /// </summary>
        public Action OnClearResults { get; set; }

        /// <summary>
        /// pass the box that bounds current look-ahead box
        /// </summary>
        /// <returns></returns>
        public GBounds GetBounds()
        {
            // Stays zeroed when there is no vector, or when any step below throws.
            GBounds gb = GBounds.Zeroed;
            if (CurrentVector != null)
            {
                try
                {
                    double m = 0;
                    // ActiveLookAhead is normally already in metres; the conversion keeps m
                    // consistent if the units differ.
                    Units.Distance(ActiveLookAhead, ActiveLookAheadUnits, "m", ref m);
                    double offsetBearing = CurrentVector.Course;
                    GeogPosition ownshipPosition = new GeogPosition(CurrentFix.GeogPosition);

                    // center-pt +/- 90
                    double otherOffset = 270 + offsetBearing;
                    // 270 + course points abeam to port; for a course of 45 that is 315. lonA sits
                    // ProximityLimit metres to port, and ptA is lonA moved m metres along the
                    // course.
                    GPoint lonA = OffsetBy(ownshipPosition, ProximityLimit, otherOffset);
                    GPoint ptA = OffsetBy(new GeogPosition(lonA), m, offsetBearing);

                    // Adding 180 swings the offset to the opposite beam, giving the starboard pair
                    // lonB and ptB.
                    GPoint lonB = OffsetBy(ownshipPosition, ProximityLimit, otherOffset + 180);
                    GPoint ptB = OffsetBy(new GeogPosition(lonB), m, offsetBearing);

                    // Stored in the order port start, port end, starboard start, starboard end.
                    // That is not polygon winding order.
                    points = new List<GPoint>();
                    points.Add(lonA);
                    points.Add(ptA);

                    points.Add(lonB);
                    points.Add(ptB);

                    double tl = points.Min(p => (p.x));
                    double tr = points.Max(p => (p.x));
                    double top = points.Max(p => (p.y));
                    double bottom = points.Min(p => (p.y));

                    // crosses dateline
                    if (Math.Abs(tl - tr) > 180)
                    {
                        double temp = tl;
                        tl = tr;
                        tr = temp;
                    }

                    gb.left = tl;
                    gb.right = tr;
                    gb.top = top;
                    gb.bottom = bottom;

                }
                catch (Exception ex)
                {
                    // Errors are reported here and the zeroed bounds are returned.
                    new ExceptionHandler(ex);
                }
            }
            return gb;
        }

        /// <summary>
        /// return points that make up the search region
        /// </summary>
        /// <returns></returns>
        public List<GPoint> GetMonitoredRegion()
        {
            // Returns the same list instance GetBounds built, not a copy, or null before the first
            // GetBounds.
            return points;
        }

        /// <summary>
        /// a catch-all function; can override if required.
        /// </summary>
        /// <param name="f"></param>
        /// <returns></returns>
        public AlertPriority GetAlertPriority(Feature f)
        {
            // Gives the priority for a feature's kind. Danger areas, lines and points are alarms;
            // special-condition areas are warnings or low, depending on the flag; anything else
            // stays low.
            var result = AlertPriority.Low;
            switch (f.GeometricPrimitive)
            {
                case global::Quamero.Data.IHO.GeometricPrimitive.GM_Surface:
                    if (ENCValidator.DangerAreas.Contains(f.GeoObjectLabel))
                        result = AlertPriority.Alarm;
                    else
                    if (ENCValidator.IsAreaForWhichSepecialConditionExists(f))
                    {
                        if (AreaForWhichSpecialConditionExisitIsWarnning)
                            result = AlertPriority.Warning;
                        else
                            result = AlertPriority.Low;
                    }
                    break;
                case global::Quamero.Data.IHO.GeometricPrimitive.GM_Curve:
                    if (ENCValidator.DangerLines.Contains(f.GeoObjectLabel))
                        result = AlertPriority.Alarm;
                    break;
                case global::Quamero.Data.IHO.GeometricPrimitive.GM_Point:
                    if (ENCValidator.DangerPoints.Contains(f.GeoObjectLabel))
                        result = AlertPriority.Alarm;
                    break;
                default:
                    result = AlertPriority.Low;
                    break;
            }
            return result;
        }
        #endregion

        #region inherited functions from timer classes
        public override void ExecTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Stopping first keeps ticks from overlapping while a cycle runs, since a cycle can
            // take a while with its per-cell sleeps.
            ExecTimer.Stop();
            var mTaskFactory = new TaskFactory(TaskCreationOptions.PreferFairness, TaskContinuationOptions.None);
            mTaskFactory.StartNew(() =>
            {
                this.CheckWarnings();
            }).ContinueWith((result) =>
            {
                // ContinueWith runs however the task ends, so the timer restarts even when
                // CheckWarnings throws, as the course-type check can.
                if (ExecTimer != null)
                    this.ExecTimer.Start();
            });
        }
        #endregion

        // if enabled and we have a look ahead distance then we consider this enabled
        public bool IsEnabled
        {
            // Example: isEnabled true with ActiveLookAhead 0 still reports false, so zero
            // look-ahead doubles as the off switch.
            get { return isEnabled && (ActiveLookAhead != 0); }
            set
            {
                isEnabled = value;
                NotifyPropertyChanged("IsEnabled");
            }
        }

        public Cache Cache { get; set; }
        public AbstractSQLDBManager DBM { get; set; }
        public S52Options Options { get; set; }
        public double ProximityLimit
        {
            get { return proximityLimit; }
            set
            {
                proximityLimit = value;
                NotifyPropertyChanged("ProximityLimit");
            }
        }

        /// <summary>
        /// Each look-ahead setter recomputes ActiveLookAhead at once so that IsEnabled and the
        /// search leg follow the new setting.
        /// </summary>
        public bool LookAheadUsingTime
        {
            get { return usingTime; }
            set
            {
                usingTime = value;
                UpdateLookAheadDistance();
            }
        }
        public double LookAheadMinutes
        {
            get { return lookaheadTime; }
            set
            {
                lookaheadTime = value;
                UpdateLookAheadDistance();
            }
        }
        public double LookAheadDistance
        {
            get { return lookaheadDistance; }
            set
            {
                lookaheadDistance = value;
                UpdateLookAheadDistance();
            }
        }
        public string LookAheadDistanceUnits
        {
            get { return lookaheadDistanceUnits; }
            set
            {
                lookaheadDistanceUnits = value;
                UpdateLookAheadDistance();
            }
        }

        /// <summary>
        /// determines whether a special condition area alert is a warning
        /// or a caution
        /// </summary>
        public bool AreaForWhichSpecialConditionExisitIsWarnning { get; set; }

        public IVesselVector CurrentVector { get; set; }

        /// <summary>
        /// Always metres once UpdateLookAheadDistance has succeeded. It keeps its previous value
        /// when a conversion fails.
        /// </summary>
        public double ActiveLookAhead { get; private set; }
        public string ActiveLookAheadUnits { get; private set; }

        public IEnumerable<IDataSetDiscovery> ErrorCells
        {
            get
            {
                // Exposes the live key collection of the concurrent dictionary, which may change
                // while the next cycle runs.
                return resultsSet.Keys;
            }
        }

        public IEnumerable<IS57ENC> S57ErrorCells
        {
            get
            {
                // Keeps only the S-57 cells; other data-set types in the results are skipped.
                HashSet<IS57ENC> encs = new HashSet<IS57ENC>();
                foreach (var k in ErrorCells)
                {
                    var enc = k as IS57ENC;
                    if (enc != null)
                        encs.Add(enc);
                }
                return encs;
            }
        }

        public Dictionary<Feature, HashSet<PointPair>> ResultsForCell(IS57ENC cell)
        {
            Dictionary<Feature, HashSet<PointPair>> res = new Dictionary<Feature, HashSet<PointPair>>();
            try
            {
                Dictionary<ICellFeature, HashSet<PointPair>> permitsByFeature = null;
                // Looks the cell up by its IDataSetDiscovery identity; a cell with no entry yields
                // an empty dictionary.
                if (resultsSet.TryGetValue((IDataSetDiscovery)cell, out permitsByFeature))
                {
                    foreach (var fp in permitsByFeature)
                    {
                        res[fp.Key as Feature] = fp.Value;
                    }
                }
            }
            catch { }

            // Any exception is swallowed, and the entries copied so far are returned.
            return res;
        }

        public List<AnnotationPoint> ErrorAnnotations
        {
            get
            {
                // Null until the mariner-object validator has run, and set back to null when
                // monitoring is disabled.
                return annotationPointResults;
            }
        }
        public List<Line> ErrorLines
        {
            get
            {
                return lineResults;
            }
        }

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        public void NotifyPropertyChanged(String info)
        {
            // Copying is not done here, so the handler is read twice.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
        #endregion

        #region private methods
        private GPoint OffsetBy(GeogPosition basePt, double m, double bearing)
        {
            // Converts metres to km for the rhumb-line destination.
            var pt = GeogPosition.RLDestinationKM(basePt, bearing, m / 1000, false);
            return pt.Point;
        }

        private void CheckWarnings()
        {
            bool doUpdate = false;

            ITarget target = null;
            if (onTarget != null)
            { target = onTarget.GetOwnLatest(); }
            if (target == null)
                return;

            IFix fix = target.Fix;
            IVesselVector vector = target.Vector;

            // Both fix and vector are required. The fix anchors the leg and the vector gives its
            // course and speed.
            if (target.Fix == null || target.Vector == null)
                    return;

            CurrentFix = target.Fix;
            CurrentVector = target.Vector;

            // A null CourseType is accepted. Any other label than true degrees throws outside the
            // try below, so it is not reported by ExceptionHandler.
            if (CurrentVector.CourseType != null && CurrentVector.CourseType != "° (true)" && CurrentVector.CourseType != "°T")
                throw new ArgumentException("Vector course must be true degrees. Currently " + CurrentVector.CourseType);

            // we always have to clear ...
            MarinerAnnotationsDetected = new ConcurrentBag<AnnotationPoint>();
            MarinerLinesDetected = new ConcurrentBag<Line>();

            // Disabled path: results are emptied, and ProcessResults then resets every alert not
            // raised again, which with empty results is all of them.
            if (!IsEnabled)
            {
                resultsSet.Clear();
                annotationPointResults = null;
                lineResults = null;
                if (OnClearResults != null)
                    OnClearResults();
                this.ProcessResults();

                // The safety-contour and under-keel alarms are reset by name here as well.
                this.ResetAlert(AlertType.UnderKeel, cUnderKeelAlarm);
                this.ResetAlert(AlertType.UnderKeel, "SafetyContour");

                // always update as so we can change look-ahead distance / proximity
                this.UpdateLookAheadDistance();
                return;
            }
            try
            {
                if (this.block_further)
                    return;
                if (DBM == null)
                    return;
                if (Cache == null)
                    return;
                // GetBounds is only called through FindByBounds, so points is refreshed only when
                // that delegate is set.
                if (((cycleCount == 0) || (planCells == null)))
                {
                    if (this.FindByBounds != null)
                        this.planCells = this.FindByBounds(this.GetBounds());
                    // we are using defaults
                    if (planCells == null)
                        this.planCells = Cache.CellsWithModels().Select(c => c.ENC);
                }

                // create the navigation span
                GeogPosition to = this.LookAheadLimit(fix, vector);
                if (to == null)
                    return;

                // The leg checked runs from the present position to the look-ahead point.
                this.ValidateRegion(this.planCells, fix.GeogPosition.Point, to.Point);
                // True when listeners should refresh, as decided in ProcessResults.
                doUpdate = ProcessResults();
                NotifyPropertyChanged("MonitoringComplete");
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex);
            }

            // OnUpdate fires only after a successful cycle that asked for an update.
            if (doUpdate)
            if (OnUpdate != null)
                OnUpdate();
        }

        /// <summary>
        /// S-100 monitoring is tried first. The S-57 path runs only when OnMonitorLeg is unset or
        /// returns false.
        /// </summary>
        private void ValidateRegion(IEnumerable<IS57ENC> encsToTest, GPoint from, GPoint to)
        {
            // always try the new S100 cells first
            if (!DoRouteS100Monitoring(from, to, proximityLimit))
            {
                // Runs in monitoring mode, with the mariner's safety contour and proximity limit,
                // and without planning aids.
                ENCValidator v = new ENCValidator(DBM, Cache, projection, ENCValidator.ValidationMode.Monitoring);
                v.MarinersSafetyContour = Options.SAFETY_CONTOUR;
                v.ProximityLimit = proximityLimit;
                v.IncludePlanningAids = false;

                // One leg only: the current position to the look-ahead point.
                v.AddRoutePoints(
                    new GPoint[]
                        {
                        from,
                        to,
                        });

                HashSet<IS57ENC> useVector = new HashSet<IS57ENC>();
                foreach (var enc in encsToTest)
                {
                    // Coarse filter to cells the leg crosses, which CellClipper then narrows
                    // further.
                    if (DBM.TestCellCrossing(enc, from, to))
                    {
                        useVector.Add(enc);
                    }
                }

                var useVectors = CellClipper.FilteredCellsContaining(useVector, from, to);

                v.AddCells(useVectors);
                v.AddAIOReferences(useVectors);
                v.ValidateRoute();

                int cnt = 0;
                // Cleared just before being refilled, so a reader on another thread can briefly
                // see no results.
                resultsSet.Clear();
                foreach (var filteredV in useVectors)
                {
                    var res = v.ResultsForCell(filteredV);
                    if (res != null)
                    {
                        resultsSet[filteredV] = res;
                        cnt += res.Count;
                    }
                    // Pauses 50 ms per cell; ten cells add half a second to the cycle while the
                    // timer is stopped.
                    Thread.Sleep(50); // give it a go for something else
                }

                // Mariner-object checks run only on the S-57 path and only when the static
                // OnGetMarinerObjects delegate is set.
                if (InstrumentPanel.OnGetMarinerObjects != null)
                {
                    MarinerObjectsValidator m = new MarinerObjectsValidator(InstrumentPanel.OnGetMarinerObjects(), new MercatorProjection());
                    m.ProximityLimit = proximityLimit;
                    m.AddRoutePoints(new GPoint[] { from, to });
                    m.ValidateRoute();
                    annotationPointResults = m.AnnotationPointResults;
                    lineResults = m.LineResults;
                }
            }
        }

        /// <summary>
        /// When set, this handler replaces the built-in alert processing, and cycleCount never
        /// advances. Plan cells are then re-queried every cycle.
        /// </summary>
        public OnProcessResults OnProcessResults { get; set; }

        private bool ProcessResults()
        {
            OnProcessResults h = OnProcessResults;
            if (h != null)
                return h(resultsSet);

            // Starts from a copy of all current alerts. Each alert raised below is struck off, and
            // whatever remains is reset at the end.
            Dictionary<string, Alert> lastAlarms =
                new Dictionary<string, Alert>(AlarmDictionary);
            if (underKeelBelowSafety != null)
                lastAlarms.Remove(underKeelBelowSafety);

            // can process up to 3 cycles before
            // not updating infoPane
            int added = 0;

            foreach (var pair in resultsSet)
            {
                foreach (var perm in pair.Value)
                {
                    // Alert key made from the cell name and the feature's string form.
                    var id = pair.Key.CellName + "-" + perm.Key;
                    var enc = pair.Key as IS57ENC;
                    if (enc != null)
                    {
                        var type = GetAlertType(perm.Key as Feature);
                        var fs = ValueConverter.EnumToDisplayNameConverter(type, typeof(string));
                        var alertText = string.Empty;
                        if (OnGetAlarmText != null)
                        {
                            alertText = OnGetAlarmText(enc, perm.Key as Feature, pair.Value[perm.Key], Options.SAFETY_CONTOUR);
                        }

                        alertText = fs + " " + alertText;
                        IAlert a = null;
                        switch (type)
                        {
                            case AlertType.UnderKeel:
                                // Every under-keel feature maps onto one shared "SafetyContour"
                                // alarm, yet each still counts toward added.
                                a = this.SetAlarm(AlertType.UnderKeel, "SafetyContour", "Crossing Safety Contour", true);
                                break;
                            case AlertType.SpecialCondition:
                                if (AreaForWhichSpecialConditionExisitIsWarnning)
                                    a = this.SetWarning(type, id, alertText);
                                else
                                    a = SetCaution(type, id, alertText);
                                break;
                            default:
                                // Features with no special type are raised as
                                // crossing-navigation-hazard cautions.
                                a = this.SetCaution(AlertType.CrossingNavigationHazard, id, alertText);
                                break;
                        }
                        // Carries the feature with its point pairs, so consumers can locate the
                        // hit.
                        a.Data = perm;
                        a.IsCategoryA = true;
                        added++;
                        lastAlarms.Remove(a.Key);
                    }
                }
            }

            if (annotationPointResults != null)
            {
                foreach (var v in annotationPointResults)
                {
                    // Mariner annotations are keyed by their number, so each one keeps a stable
                    // alert across cycles.
                    string id = string.Format("Annotation-{0}", v.Number);
                    string text = v.DisplayText;
                    var a = SetWarning(AlertType.MarinerObject, id, text);
                    a.Data = v;
                    MarinerAnnotationsDetected.Add(v);
                    added++;
                    lastAlarms.Remove(a.Key);
                }
            }

            if (lineResults != null)
            {
                foreach (var v in lineResults)
                {
                    string id = string.Format("Line-{0}", v.Number);
                    string text = string.Format("{0} {1}", v.ObjectName, v.Description);
                    var a = SetWarning(AlertType.MarinerObject, id, text);
                    a.Data = v;
                    MarinerLinesDetected.Add(v);
                    added++;
                    lastAlarms.Remove(a.Key);
                }
            }

            bool update = false;
            // Example: previousAdded 4, added 4 and nothing left to reset gives false, unless this
            // is the third cycle.
            if (lastAlarms.Count != 0 || (added != previousAdded))
            {
                update = true;
            }

            previousAdded = added;
            foreach (var a in lastAlarms.Values)
            {
                // Alerts not raised again in this cycle are cleared here.
                ResetAlert(a.Type, a.ObjectID);
            }

            cycleCount++;
            // Every third call forces an update and returns the count to zero. The zero also makes
            // the next CheckWarnings re-query plan cells.
            if (cycleCount == 3)
            {
                cycleCount = 0;
                update = true;
            }
            return update;
        }

        public AlertType GetAlertType(Feature f)
        {
            // Uses the same feature-kind rules as GetAlertPriority. Danger areas, lines and points
            // give UnderKeel; special-condition areas give SpecialCondition; anything else gives
            // CrossingNavigationHazard.
            var result = AlertType.CrossingNavigationHazard;
            switch (f.GeometricPrimitive)
            {
                case global::Quamero.Data.IHO.GeometricPrimitive.GM_Surface:
                    if (ENCValidator.DangerAreas.Contains(f.GeoObjectLabel))
                        result = AlertType.UnderKeel;
                    else
                    if (ENCValidator.IsAreaForWhichSepecialConditionExists(f))
                        result = AlertType.SpecialCondition;
                    else
                        result = AlertType.CrossingNavigationHazard;
                    break;
                case global::Quamero.Data.IHO.GeometricPrimitive.GM_Curve:
                    if (ENCValidator.DangerLines.Contains(f.GeoObjectLabel))
                        result = AlertType.UnderKeel;
                    break;
                case global::Quamero.Data.IHO.GeometricPrimitive.GM_Point:
                    if (ENCValidator.DangerPoints.Contains(f.GeoObjectLabel))
                        result = AlertType.UnderKeel;
                    break;
                default:
                    result = AlertType.CrossingNavigationHazard;
                    break;
            }
            return result;
        }

        private GeogPosition LookAheadLimit(IFix fix, IVesselVector vector)
        {
            // Refreshed first so that a speed change in time mode is applied to this leg.
            this.UpdateLookAheadDistance();
            // ActiveLookAhead is in metres, hence the division by 1000 for km.
            return GeogPosition.RLDestinationKM(fix.GeogPosition, vector.Course, ActiveLookAhead / 1000.0, true);
        }

        private void UpdateLookAheadDistance()
        {
            double lookahead = 0;
            // Time mode: speed in m/s times minutes times 60. Example: 10 kn is about 5.144 m/s,
            // and 6 minutes gives 5.144 × 6 × 60 ≈ 1852 m, one nautical mile.
            if (this.LookAheadUsingTime)
            {
                double meters = 0;
                // With no vector or an unknown speed unit, it returns early and ActiveLookAhead
                // keeps its old value.
                if (CurrentVector == null
                    || !Units.Speed(CurrentVector.Speed, CurrentVector.SpeedType, "m/s", ref meters))
                    return;
                lookahead = meters * LookAheadMinutes * 60;
            }
            else
            {
                // Distance mode: converts LookAheadDistance from its units to metres. An unknown
                // unit leaves the old value in place.
                if (!Units.Distance(LookAheadDistance, LookAheadDistanceUnits, "m", ref lookahead))
                    return;
            }
            var oldActive = ActiveLookAhead;
            ActiveLookAhead = lookahead;
            ActiveLookAheadUnits = "m";
            // Listeners are notified only when the metre value actually changes.
            if (oldActive != lookahead)
            {
                NotifyPropertyChanged("ActiveLookAhead");
            }

        }

        /// <summary>
        /// usage band of the cell; paper when the cell has none
        /// </summary>
        /// <param name="cell"></param>
        /// <returns></returns>
        private UsageBand Usage(IS57ENC cell)
        {
            if (!cell.UsageBand.HasValue)
                return UsageBand.Paper;
            else
                return (UsageBand)cell.UsageBand.Value;
        }
        #endregion

        /// <summary>
        /// called in interoperability performance testing
        /// returns true if the monitor has handled the 
        /// requested monitor operation
        /// </summary>
        public MonitorLeg OnMonitorLeg { get; set; }

        /// <summary>
        /// Written only when OnMonitorLeg is set, so otherwise it keeps its last value.
        /// </summary>
        public bool Using100CellValidator
        {
            get { return using100CellValidator; }
        }

        private bool DoRouteS100Monitoring(GPoint startLeg, GPoint endLeg, double proximity)
        {
            MonitorLeg mf = OnMonitorLeg;
            if (mf != null)
            {
                // A true result means the external monitor handled the leg, and ValidateRegion
                // skips the S-57 path.
                using100CellValidator = mf(startLeg, endLeg, proximity);
                if (this.OnGetResults != null)
                    resultsSet = OnGetResults();
            }
            return using100CellValidator;
        }
    }
}
