/*
 * Represents one waypoint of a route and derives its leg figures on demand from its neighbours in
 * the owning Route. Neighbour positions are cached in nextIndex and previousIndex until ResetIndex
 * or an invalidated leg clears them. Distances, courses and ETAs chain along the route: ETA walks
 * back through predecessors, the totals walk forward through successors, and a nonzero turn radius
 * bends each leg through a wheel-over arc built by WheelOverHelper. Under-keel clearance combines
 * charted depth, tide, draft corrections and company policy. DynamicDraft only changes when
 * GetUKCReport or SetDynamicDraft runs, so UnderKeelClearance and IsSafe reflect the last such
 * call.
 */
using Drasavo.Data.ENC;
using Drasavo.IO.Spatial;
using Newtonsoft.Json;
using Quamero.Data.IHO;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Drasavo.Data.Navigation
{
    /// <summary>
    /// Members marked XmlIgnore are either route-derived values or display strings, so XML
    /// serialization skips them; the rest hold the per-point settings that travel with the route.
    /// </summary>
    [Serializable()]
    public class RoutePoint : GeogPosition, System.ComponentModel.INotifyPropertyChanged, IRoutePoint
    {
        /// <summary>
        /// Chains to the GPoint constructor with a default point, so Tide, Text and the cross-track
        /// limit get the same defaults; no route is attached until Route is set.
        /// </summary>
        public RoutePoint() : this(default(GPoint)) { }


        /// <summary>
        /// Created lazily by the RouteWaypointLeg getter, or replaced by the RouteWaypointLegJson
        /// setter.
        /// </summary>
        private IRouteWaypointLeg routeWaypointLeg = null;
        [XmlIgnore]
        public string csDateFormat = "dd-MMM-yyyy HH:mm:ss";
        private CalculationType calculationType;
        /// <summary>
        /// Both densities start at 1025, which is the top of the range that the Density and
        /// DynamicDensity setters clamp to.
        /// </summary>
        private double staticDensity = 1025.0;
        private double dynamicDensity = 1025.0;
        private double crossTrackLimit;
        /// <summary>
        /// -1 is a sentinel meaning no separate limit for that side, so the side getters fall back
        /// to CrossTrackLimit.
        /// </summary>
        private double crossTrackLimitPort = -1.0;
        private double crossTrackLimitStbd = -1.0;
        /// <summary>
        /// Cached outcome of the last wheel-over arc check, read by IsTurnValid. Radius, ResetIndex
        /// and clearing IsLegValidated put it back to RecalculationNeeded.
        /// </summary>
        private WheelOverResult lastWheelOverResult = WheelOverResult.RecalculationNeeded;
        private double radius = 0.0;
        /// <summary>
        /// Default expected speed; ExpectedSpeed never reports zero or less.
        /// </summary>
        private double speed = 14;
        private double draft;
        private double displacement;
        private double minimumChartedDepth = 0.0;
        private double minVerticalClearance;
        private double canalWidth;
        private UKCCalculationType ukcCalculationType;
        private UKCCompanyPolicyType ukcComanyPolicyType;
        /// <summary>
        /// -1 means no zone of confidence has been set, which CalcCatZoc handles through its
        /// default branch.
        /// </summary>
        private int catzoc = -1;
        private double heel;
        private double swell;
        private double dynamicDraft;
        /// <summary>
        /// Cached route indices of the neighbours; -1 means not yet looked up.
        /// </summary>
        private int nextIndex = -1;
        private int previousIndex = -1;
        private bool isLegValidated;
        private Route route;
        /// <summary>
        /// Leaves Route unset. crossTrackLimit is written to the field directly rather than through
        /// the property, so the per-side limits stay at -1 and keep following it.
        /// </summary>
        public RoutePoint(GPoint point) : base(point)
        {
            this.Tide = new Tide();
            this.Text = "";
            this.crossTrackLimit = 100;
        }

        #region Constructor
        /// <summary>
        /// Public coordinate constructor; the point is not attached to any route.
        /// </summary>
        public RoutePoint(double latitude, double longitude) : this(latitude, longitude, null) { }
        /// <summary>
        /// Unlike the GPoint constructor, this leaves Text null, so ToString uses its short form
        /// until Text is set.
        /// </summary>
        internal RoutePoint(double latitude, double longitude, Route route) 
            : base(latitude, longitude, true)
        {
            this.route = route;
            this.Tide = new Tide();
            this.crossTrackLimit = 100;

        }

        /// <summary>
        /// JSON form of the leg. Reading it creates a leg first if none exists yet.
        /// </summary>
        public string RouteWaypointLegJson
        {
            get { return JsonConvert.SerializeObject(RouteWaypointLeg); }
            set 
            {
                // Null or empty input keeps the current leg. A string that fails to deserialize is
                // swallowed by the empty catch, which also keeps the current leg.
                if (!String.IsNullOrEmpty(value))
                {
                    try
                    {
                        RouteWaypointLeg leg = JsonConvert.DeserializeObject<RouteWaypointLeg>(value);
                        // The deserialized leg is bound to this point as its start before it
                        // replaces the field.
                        leg.SetStartRoutePoint(this);
                        this.routeWaypointLeg = leg;
                    }
                    catch { };
                }
            }
        }
        public IRouteWaypointLeg RouteWaypointLeg
        {
            get
            {
                // Created on first access with this point as its start, so the getter never
                // returns null.
                if (routeWaypointLeg == null)
                {
                    routeWaypointLeg = new RouteWaypointLeg(this);
                }
                return routeWaypointLeg;
            }
        }

        /// <summary>
        /// Used For Json serialisation
        /// </summary>
        [XmlIgnore]
        public double TurnRadius
        {
            get { return this.radius; }
            // Reads the field but writes through Radius, so a new value also drops the cached
            // wheel-over result and raises the Radius notification.
            set
            {
                this.Radius = value;
            }
        }

        #endregion

        /// <summary>
        /// Shallow copies this RoutePoint instance.
        /// </summary>
        /// <returns>New RoutePoint</returns>
        public RoutePoint Clone()
        {
            // MemberwiseClone copies fields only. The clone shares Route, Tide and the leg object
            // with this point, and it starts with the same cached neighbour indices and wheel-over
            // result.
            return (RoutePoint)this.MemberwiseClone();
        }

        /// <summary>
        /// Without a route nothing happens. Otherwise the route updates first, and then Modified
        /// marks this point's leg and its neighbours' legs as needing validation.
        /// </summary>
        public override void DoUpdate()
        {
            if (this.Route != null)
            {
                this.Route.DoUpdate();
                this.Modified = true;
            }
        }
        #region ToString

        /// <summary>
        /// With Number 3 and Text "Buoy" this gives "Wpt 3", two line breaks and then "Buoy".
        /// Without text it gives only "Wpt 3" and one line break.
        /// </summary>
        public override string ToString()
        {
            if (!string.IsNullOrEmpty(this.Text))
                return String.Format("Wpt {0}  {1}{2}{3}", this.Number,
                                     Environment.NewLine, Environment.NewLine, this.Text);
            else
                return String.Format("Wpt {0} {1}", this.Number, Environment.NewLine);
        }
        #endregion // ToString

        [XmlIgnore]
        public Route Route
        {
            get { return route; }
            set { route = value; }
        }
        [XmlIgnore]
        public int RouteNumber
        {
            // RouteNumber and RouteDescription read the route field directly, so they need a route
            // to be attached.
            get { return route.Number; }
        }
        [XmlIgnore]
        public string RouteDescription
        {
            get { return route.Description; }
        }
        public string Name { get; set; }
        public LegType Leg { get; set; }
        public string Text { get; set; }
        public string ValidationSummary { get; set; }
        public EngineState EngineState { get; set; }
        public EngineSpeed EngineSpeed { get; set; }
        public double UnderKeelClearance
        {
            get
            {
                // Clearance is total depth minus dynamic draft. For example, charted depth 12.0
                // and tide 1.5 give a total depth of 13.5, and a dynamic draft of 10.8 leaves 2.7.
                return this.TotalDepth - this.DynamicDraft;
            }
        }
        public double RecommendedSafetyDepth { get; set; }
        public string DepthSource { get; set; }
        public double Density
        {
            get
            {
                return this.staticDensity;
            }
            set
            {
                // Values are clamped to 995–1025: 1030 stores 1025, 990 stores 995, and 1010 is
                // stored as given.
                if (value > 1025.0)
                {
                    this.staticDensity = 1025.0;
                    return;
                }
                if (value < 995.0)
                {
                    this.staticDensity = 995.0;
                    return;
                }
                this.staticDensity = value;
            }
        }
        public double DynamicDensity
        {
            get
            {
                return this.dynamicDensity;
            }
            set
            {
                // Uses the same clamp as Density. The lower bound keeps the value positive, which
                // matters because GetUKCReport divides by it.
                if (value > 1025.0)
                {
                    this.dynamicDensity = 1025.0;
                    return;
                }
                if (value < 995.0)
                {
                    this.dynamicDensity = 995.0;
                    return;
                }
                this.dynamicDensity = value;
            }
        }
        public double Squat
        {
            get
            {
                // Item1 of the route's CalcSquat delegate. The result is 0 when the point has no
                // route or the route has no delegate.
                return this.Route?.CalcSquat?.Invoke(this).Item1 ?? 0.0;
            }
        }
        public CalculationType CalculationType
        {
            get { return calculationType; }
            set
            {
                // A notification is raised only when the value actually changes.
                if (this.calculationType != value)
                {
                    this.calculationType = value;
                    this.NotifyPropertyChanged("CalculationType");
                }
            }
        }
        public DateTime ActualArrivalTime { get; set; }
        public Tide Tide { get; set; }
        public string TidalSource { get; set; }
        public FixType FixType1 { get; set; }
        public FixType FixType2 { get; set; }
        public int ROT { get; set; }
        public int RudderAngle { get; set; }
        public int Source { get; set; }
        public double CrossTrackLimit
        {
            get { return this.crossTrackLimit; }
            set
            {
                if (this.crossTrackLimit != value)
                {
                    // Values above 3000 are capped, so setting 5000 stores 3000.
                    if (value <= 3000)
                    {
                        this.crossTrackLimit = value;
                    }
                    else
                    {
                        this.crossTrackLimit = 3000;
                    }
                    // Every change overwrites both per-side limits with the new value, which
                    // replaces any earlier asymmetric settings.
                    this.CrossTrackLimitPort = this.crossTrackLimit;
                    this.CrossTrackLimitStbd = this.crossTrackLimit;

                    this.NotifyPropertyChanged("CrossTrackLimit");
                }
            }
        }
        public double CrossTrackLimitPort
        {
            get
            {
                // While the port field holds the -1 sentinel, the symmetric limit is returned
                // instead.
                if (crossTrackLimitPort != -1)
                    return crossTrackLimitPort;
                else
                    return CrossTrackLimit;
            }
            // The per-side setters raise no property change notification.
            set { if (this.crossTrackLimitPort != value) { this.crossTrackLimitPort = value; } }
        }
        public double CrossTrackLimitStbd
        {
            get { if (crossTrackLimitStbd != -1) return crossTrackLimitStbd; else return CrossTrackLimit; }
            set { if (this.crossTrackLimitStbd != value) { this.crossTrackLimitStbd = value; } }
        }
        [XmlIgnore]
        public string FixType1Str
        {
            // This and the following Str properties give the enum names for display. They mirror
            // stored enums, which is why XML output skips them.
            get { return FixType1.ToString(); }
        }
        [XmlIgnore]
        public string FixType2Str
        {
            get { return FixType2.ToString(); }
        }
        [XmlIgnore]
        public string EngineSpeedStr
        {
            get { return EngineSpeed.ToString(); }
        }
        [XmlIgnore]
        public string EngineStateStr
        {
            get { return EngineState.ToString(); }
        }
        public double Radius
        {
            get { return this.radius; }
            set
            {
                if (this.radius != value)
                {
                    this.radius = value;
                    // A new radius changes the arc, so the cached validity is dropped and
                    // IsTurnValid recomputes it on its next read.
                    this.lastWheelOverResult = WheelOverResult.RecalculationNeeded;
                    this.NotifyPropertyChanged("Radius");
                }
            }
        }
        public double ExpectedSpeed
        {
            get
            {
                // A stored speed of zero or less reads as 0.1, so the ETA divisions that use this
                // property always get a positive speed.
                if (this.speed <= 0)
                {
                    return 0.1;
                }
                return this.speed;
            }
            set
            {
                if (this.speed != value)
                {
                    this.speed = value;
                    // The notification is raised under the name "ETA", not under the speed's own
                    // name.
                    this.NotifyPropertyChanged("ETA");
                }
            }
        }
        public double ExpectedDraft
        {
            get
            {
                return this.draft;
            }
            set
            {
                if (this.draft != value)
                {
                    this.draft = value;
                }
            }
        }
        public double ExpectedDisplacement
        {
            get
            {
                return this.displacement;
            }
            set
            {
                if (this.displacement != value)
                {
                    this.displacement = value;
                }
            }
        }
        public double MinimumChartedDepth
        {
            get
            {
                return this.minimumChartedDepth;
            }
            set
            {
                if (this.minimumChartedDepth != value)
                {
                    this.minimumChartedDepth = value;
                    // Reading Squat and discarding the value runs the route's CalcSquat delegate
                    // again for the new depth.
                    _ = this.Squat;
                }
            }
        }
        public double MinimumVerticalClearance
        {
            get { return this.minVerticalClearance; }
            set { this.minVerticalClearance = value; }
        }
        public double TotalDepth
        {
            get
            {
                // Tide is set by both constructors, so this works unless Tide is later replaced
                // with null.
                return this.Tide.Height + this.MinimumChartedDepth;
            }
        }
        public double CanalWidth
        {
            get { return this.canalWidth; }
            set { this.canalWidth = value; }
        }
        public UKCCalculationType UKCCalculationType
        {
            get { return this.ukcCalculationType; }
            set
            {
                if (this.ukcCalculationType != value)
                {
                    this.ukcCalculationType = value;
                }
            }
        }
        public UKCCompanyPolicyType UKCCompanyPolicyType
        {
            get { return this.ukcComanyPolicyType; }
            set
            {
                if (this.ukcComanyPolicyType != value)
                {
                    this.ukcComanyPolicyType = value;
                }
            }
        }
        public int Catzoc
        {
            get { return this.catzoc; }
            set
            {
                if (this.catzoc != value)
                {
                    this.catzoc = value;
                }
            }
        }
        public double Heel
        {
            get
            {
                return heel;
            }
            set
            {
                this.heel = value;
            }
        }
        public double Swell
        {
            get
            {
                return swell;
            }
            set
            {
                this.swell = value;
            }
        }
        public double DynamicDraft
        {
            get { return this.dynamicDraft; }
        }
        /// <summary>
        /// This is the only writer of dynamicDraft. GetUKCReport calls it, and UnderKeelClearance,
        /// IsSafe and CalcSafetyDepth read the stored value.
        /// </summary>
        public void SetDynamicDraft(double value)
        {
            this.dynamicDraft = value;
        }
        public string S57Symbol
        {
            get
            {
                string result = "WAYPNT01";
                // Three symbol names can result. One marks the route's selected cross-track point
                // while the route can be monitored, another marks other points in that state, and
                // a third is used whenever the route cannot be monitored. The route field is read
                // directly, so a route must be attached.
                if (route.CanMonitor)
                {
                    if (this == this.Route.SelectedCrossTrackRoutePoint)
                    {
                        result = "WAYPNT11";
                    }
                    else
                    {
                        result = "WAYPNT01";
                    }
                }
                else
                {
                    result = "WAYPNT03";
                }
                return result;

            }
        }
        public bool IsLegValidated
        {
            get { return this.isLegValidated; }
            set
            {
                this.isLegValidated = value;
                // Clearing validation also forgets the cached neighbour indices and the wheel-over
                // result, so the next reads look them up afresh. Setting true keeps the caches.
                if (!this.isLegValidated)
                {
                    this.nextIndex = -1;
                    this.previousIndex = -1;
                    this.lastWheelOverResult = WheelOverResult.RecalculationNeeded;
                }
            }
        }
        [XmlIgnore]
        public bool IsSafe
        {
            get { return this.GetIsSafe(); }
        }
        private bool GetIsSafe()
        {
            // Only strictly positive clearance counts; a clearance of exactly 0 is reported as not
            // safe.
            return (this.UnderKeelClearance > 0);
        }
        //Properties dervived from the underlying route
        [XmlIgnore]
        public int Number
        {
            get
            {
                if (this.Route != null)
                {
                    // Gives a 1-based position in the route, or -1 when no route is attached.
                    return this.Route.IndexOf(this) + 1;
                }
                return -1;
            }
        }
        [XmlIgnore]
        public RoutePoint NextRoutePoint
        {
            get
            {
                RoutePoint next = null;
                if (this.Route != null)
                {
                    //cache the index as it will not change and search will be faster on large routes
                    if (this.nextIndex == -1)
                    {
                        this.nextIndex = this.Route.IndexOf(this) + 1;
                    }
                    // The bounds check makes the last point yield null.
                    if (this.nextIndex < this.Route.Count)
                    {
                        next = this.Route[this.nextIndex];
                    }
                    // A cached index that lands back on this point yields null rather than the
                    // point itself.
                    if (this == next)
                    {
                        next = null;
                    }
                }
                return next;
            }
        }
        [XmlIgnore]
        public RoutePoint PreviousRoutePoint
        {
            get
            {
                RoutePoint previous = null;
                if (this.Route != null)
                {
                    if (this.previousIndex == -1)
                    {
                        // For the first point this stores -1 again, so the lookup repeats on every
                        // read and still returns null.
                        this.previousIndex = this.Route.IndexOf(this) - 1;
                    }
                    if (this.previousIndex > -1)
                    {
                        previous = this.Route[this.previousIndex];
                    }
                    if (this == previous)
                    {
                        previous = null;
                    }
                }
                return previous;
            }
        }
        /// <summary>
        /// If the waypoint is removed or the route reordered, calling this
        /// will force a recalculation of the next and previous route
        /// points
        /// </summary>
        public void ResetIndex()
        {
            this.nextIndex = -1;
            this.previousIndex = -1;
            this.lastWheelOverResult = WheelOverResult.RecalculationNeeded;
        }
        [XmlIgnore]
        public double NextCourse
        {
            get
            {
                // The last point has no next leg and reports 0.
                RoutePoint nextRoutePoint = this.NextRoutePoint;
                double result = 0.0;
                if (nextRoutePoint != null)
                {
                    if (this.CalculationType == CalculationType.GreatCircle)
                    {
                        // Great-circle legs are split into points with GCSplitWayPointsTo, and the
                        // rhumb-line course to the second point gives the heading of the first
                        // short segment. With fewer than two points the course falls back to the
                        // rhumb line to the next waypoint.
                        GeogPosition[] splitPoints = base.GCSplitWayPointsTo(nextRoutePoint, 10).ToArray<GeogPosition>();
                        if (splitPoints.Count<GeogPosition>() > 1)
                        {
                            result = base.RLCourseTo(splitPoints[1]);
                        }
                        else
                        {
                            result = base.RLCourseTo(nextRoutePoint);
                        }
                    }
                    else
                    {
                        result = base.RLCourseTo(nextRoutePoint);
                    }
                }
                return result;
            }
        }
        [XmlIgnore]
        public double NextRLDistToGo
        {
            get
            {
                // The leg length follows the drawn track. It runs from the end of this point's
                // wheel-over arc (when this point has a radius and a predecessor) to the start of
                // the next point's arc (when the next point has a radius and a successor), plus
                // the arc itself.
                RoutePoint nextRoutePoint = this.NextRoutePoint;
                RoutePoint previousRoutePoint = this.PreviousRoutePoint;
                double result = 0.0;
                double turnDistance = 0.0;
                if (nextRoutePoint != null)
                {
                    GeogPosition legStart;
                    if (previousRoutePoint != null && this.radius != 0.0)
                    {
                        // GetWheelOverPoints can reset Radius to 0 when the arc is too large, so
                        // reading this property can change the point.
                        List<GPoint> wheelOverPoints = this.GetWheelOverPoints(new MercatorProjection());
                        GPoint wheelOverEnd = wheelOverPoints.LastOrDefault<GPoint>();
                        // GPoint y is used as latitude and x as longitude, matching the (latitude,
                        // longitude) constructor order.
                        legStart = new GeogPosition(wheelOverEnd.y, wheelOverEnd.x, true);
                        List<GeogPosition> arcPositions = new List<GeogPosition>();
                        foreach (GPoint arcPoint in wheelOverPoints)
                        {
                            arcPositions.Add(new GeogPosition(arcPoint.y, arcPoint.x, true));
                        }
                        // The arc length is the sum of rhumb-line chords between consecutive arc
                        // points; an arc of 4 points gives 3 chords.
                        for (int i = 0; i < arcPositions.Count<GeogPosition>() - 1; i++)
                        {
                            turnDistance += arcPositions[i].RLDistTo(arcPositions[i + 1]);
                        }
                    }
                    else
                    {
                        legStart = this;
                    }
                    if (nextRoutePoint.Radius == 0.0)
                    {
                        result = legStart.RLDistTo(this.NextRoutePoint);
                    }
                    else
                    {
                        // When the next point is the last one, it has no arc, so the distance is
                        // measured from this point itself rather than from legStart.
                        if (nextRoutePoint.NextRoutePoint == null)
                        {
                            result = this.RLDistTo(this.NextRoutePoint);
                        }
                        else
                        {
                            List<GPoint> nextWheelOverPoints = nextRoutePoint.GetWheelOverPoints(new MercatorProjection());
                            if (nextWheelOverPoints != null)
                            {
                                GPoint wheelOverStart = nextWheelOverPoints.FirstOrDefault<GPoint>();
                                GeogPosition legEnd = new GeogPosition(wheelOverStart.y, wheelOverStart.x, true);
                                result = legStart.RLDistTo(legEnd);
                            }
                        }
                    }
                    // The turn distance is added after the straight part, so the arc is counted
                    // even when the straight part is short.
                    result += turnDistance;
                }
                return result;
            }
        }
        [XmlIgnore]
        public bool IsTurnValid
        {
            get
            {
                RoutePoint nextRoutePoint = this.NextRoutePoint;
                RoutePoint previousRoutePoint = this.PreviousRoutePoint;
                bool result = true;
                // Only points with both neighbours and a nonzero radius are checked; every other
                // point reports a valid turn.
                if (nextRoutePoint != null && previousRoutePoint != null)
                {
                    if (this.radius != 0.0)
                    {
                        // The stored arc result is reused until Radius, ResetIndex or
                        // IsLegValidated clears it.
                        if (this.lastWheelOverResult == WheelOverResult.RecalculationNeeded)
                        {
                            List<GPoint> wheelOverPoints = this.GetWheelOverPoints(new MercatorProjection());
                            WheelOverHelper wheelOverHelper = new WheelOverHelper(new MercatorProjection());
                            this.lastWheelOverResult = wheelOverHelper.CalculateWheelOverArc(this, wheelOverPoints, 10);
                        }
                        result = (this.lastWheelOverResult == WheelOverResult.Valid);
                    }
                }
                return result;
            }
        }
        [XmlIgnore]
        public double TotalRLDistToGo
        {
            get
            {
                // Sums straight rhumb-line distances from point to point to the end, ignoring turn
                // radii and great circles, unlike TotalDistToGo. Legs of 10, 20 and 5 give 35.
                RoutePoint routePoint = this;
                RoutePoint nextRoutePoint = routePoint.NextRoutePoint;
                double total = 0.0;
                while (nextRoutePoint != null)
                {
                    total += routePoint.RLDistTo(routePoint.NextRoutePoint);
                    routePoint = nextRoutePoint;
                    nextRoutePoint = nextRoutePoint.NextRoutePoint;
                }
                return total;
            }
        }
        [XmlIgnore]
        public double NextDistToGo
        {
            get
            {
                RoutePoint nextRoutePoint = this.NextRoutePoint;
                double result = 0.0;
                if (nextRoutePoint != null)
                {
                    // Great-circle legs use the great-circle distance and ignore radii; rhumb-line
                    // legs use NextRLDistToGo, which includes the wheel-over arcs.
                    if (this.CalculationType == CalculationType.GreatCircle)
                    {
                        result = base.GCDistTo(this.NextRoutePoint);
                    }
                    else
                    {
                        result = this.NextRLDistToGo;
                    }
                }
                return result;
            }
        }
        [XmlIgnore]
        public double TotalDistToGo
        {
            get
            {
                // Sums NextDistToGo for each remaining leg, so every leg is measured with its own
                // point's CalculationType.
                RoutePoint routePoint = this;
                RoutePoint nextRoutePoint = routePoint.NextRoutePoint;
                double total = 0.0;
                while (nextRoutePoint != null)
                {
                    total += routePoint.NextDistToGo;
                    routePoint = nextRoutePoint;
                    nextRoutePoint = nextRoutePoint.NextRoutePoint;
                }
                return total;
            }
        }
        [XmlIgnore]
        public bool Modified
        {
            set
            {
                // The route is marked first. Setting false only forwards to the route.
                if (this.Route != null)
                {
                    this.Route.Modified = value;
                }
                // A true value invalidates the legs on both sides of this point, and a Number of 0
                // skips this. Clearing this point's validation first drops its cached indices, so
                // the neighbours below are looked up from the current route order.
                if (value && this.Number != 0)
                {
                    this.IsLegValidated = false;
                    if (this.PreviousRoutePoint != null)
                    {
                        this.PreviousRoutePoint.IsLegValidated = false;
                    }
                    if (this.NextRoutePoint != null)
                    {
                        this.NextRoutePoint.IsLegValidated = false;
                    }
                }
            }
        }
        [XmlIgnore]
        public DateTime ETA
        {
            get
            {
                // The calculation recurses back to the start: the first point returns Route.ETD,
                // and each later point adds the previous leg's time at the previous point's
                // expected speed. The cost therefore grows with the point's position.
                return this.PreviousRoutePoint != null ? this.CalculateETA(this.PreviousRoutePoint.ExpectedSpeed) : this.Route.ETD;
            }
        }
        public DateTime CalculateETA(double newSpeed)
        {
            
            // For a predecessor ETA of 08:00, a previous NextDistToGo of 28 and a speed of 14, the
            // ETA is 10:00. Without a predecessor, or with a speed of zero or less, Route.ETA is
            // returned instead; a zero distance returns the predecessor's ETA.
            if (this.PreviousRoutePoint != null && 0 < newSpeed)
            {
                double dist = this.PreviousRoutePoint.NextDistToGo;
                if (dist > 0)
                {
                    double timeinHrs = dist / newSpeed;
                    return this.PreviousRoutePoint.ETA.AddHours(timeinHrs);
                }
                else
                {
                    return this.PreviousRoutePoint.ETA;
                }
            }
            return this.Route.ETA;
        }
        [XmlIgnore]
        public string ETAString
        {
            get
            {
                string str = "N/A";
                if (this.PreviousRoutePoint != null)
                {
                    // The first point shows "N/A", even though its ETA getter would return
                    // Route.ETD.
                    str = this.ETA.ToString(csDateFormat);
                }
                return str;
            }
        }
        [XmlIgnore]
        public DateTime ETANext
        {
            get
            {
                // The last point gets Route.ETD.
                return (NextRoutePoint != null) ? this.CalculateNextETA(this.ExpectedSpeed) : this.Route.ETD;
            }
        }
        public DateTime CalculateNextETA(double newSpeed)
        {
            // The next arrival is this point's ETA plus NextDistToGo divided by newSpeed. Without
            // a next point, with a speed of zero or less, or with a zero distance, Route.ETA is
            // returned.
            double dist = this.NextDistToGo;
            if (this.NextRoutePoint != null && 0 < newSpeed && dist>0 )
            {
                double timeinHrs = dist / newSpeed;
                return this.ETA.AddHours(timeinHrs);
            }
            return this.Route.ETA;
        }
        [XmlIgnore]
        public string ETANextString
        {
            get
            {
                string str = "N/A";
                if (this.NextRoutePoint != null)
                {
                    str = this.ETANext.ToString(csDateFormat);
                }
                return str;
            }
        }
        [XmlIgnore]
        public bool PassedWheelOver { get; set; }
        [XmlIgnore]
        public bool IsAcute
        {
            get
            {
                // The test is whether the leg after next turns 90° or more away from this leg.
                // With NextCourse 45, a following course of 200 counts as acute and 100 does not.
                if (this.NextRoutePoint == null)
                {
                    return false;
                }
                if (this.NextRoutePoint.NextRoutePoint == null)
                {
                    return false;
                }
                // The two branches cover whether the back half-circle straddles 0/360. NextCourse
                // 45 gives LeftAbeam 315 and RightAbeam 135, so acute means between 135 and 315.
                // NextCourse 180 gives 90 and 270, so acute means 90 or less, or 270 or more.
                if (this.RightAbeam <= this.LeftAbeam)
                {
                    if (this.NextRoutePoint.NextCourse <= this.LeftAbeam && this.NextRoutePoint.NextCourse >= this.RightAbeam)
                        return true;
                    else
                        return false;
                }
                else
                {
                    if (this.NextRoutePoint.NextCourse <= this.LeftAbeam || this.NextRoutePoint.NextCourse >= this.RightAbeam)
                        return true;
                    else
                        return false;
                }
            }
        }

        /// <summary>
        /// This is the same test as IsAcute with a chosen half-angle, and an angle of 90 matches
        /// IsAcute. With angle 60 and NextCourse 0, the bounds are 300 and 60, so any following
        /// course from 60 to 300 counts as acute.
        /// </summary>
        public bool GetIsAcute(double angle)
        {
            if (this.NextRoutePoint == null)
            {
                return false;
            }
            if (this.NextRoutePoint.NextRoutePoint == null)
            {
                return false;
            }
            double LeftAbeam = GeogPosition.NormalizeAngle360(this.NextCourse - angle);
            double RightAbeam = GeogPosition.NormalizeAngle360(this.NextCourse + angle);
            if (RightAbeam <= LeftAbeam)
            {
                if (this.NextRoutePoint.NextCourse <= LeftAbeam && this.NextRoutePoint.NextCourse >= RightAbeam)
                    return true;
                else
                    return false;
            }
            else
            {
                if (this.NextRoutePoint.NextCourse <= LeftAbeam || this.NextRoutePoint.NextCourse >= RightAbeam)
                    return true;
                else
                    return false;
            }
        }
        [XmlIgnore]
        public double LeftAbeam
        {
            get
            {
                // This leg's course rotated 90° to port and normalized; RightAbeam adds 90°
                // instead.
                return GeogPosition.NormalizeAngle360(this.NextCourse - 90);
            }
        }
        [XmlIgnore]
        public double RightAbeam
        {
            get
            {
                return GeogPosition.NormalizeAngle360(this.NextCourse + 90);
            }
        }
        /// <summary>
        /// The projected arc points are deprojected back to geographic positions, with y as
        /// latitude and x as longitude.
        /// </summary>
        public List<GPoint> GetWheelOverPoints(IProjection p)
        {
            List<GPoint> list = new List<GPoint>();
            foreach (GPoint point in this.GetWheelOverPointsProjected(p))
            {
                list.Add(p.Deproject(point));
            }
            return list;
        }
        public List<GPoint> GetWheelOverPointsProjected(IProjection p)
        {
            List<GPoint> list = new List<GPoint>();
            // With no radius, the arc collapses to a single point at the waypoint.
            if (this.Radius == 0.0)
            {
                list.Add(p.Project(this.Point));
            }
            else
            {
                WheelOverHelper wheelOverHelper = new WheelOverHelper(p);
                // An ArcTooLarge result sets Radius to 0 through its setter, which clears the
                // cached result and raises a notification. It also makes sure the list holds at
                // least the waypoint. Any other result returns whatever the helper added.
                if (wheelOverHelper.CalculateWheelOverArc(this, list, 10) == WheelOverResult.ArcTooLarge)
                {
                    this.Radius = 0.0;
                    if (list.Count == 0)
                    {
                        list.Add(p.Project(this.Point));
                    }
                }
            }
            return list;
        }
        public List<GPoint> GetNextLegSegmentPoints(IProjection p)
        {
            // Builds the projected polyline for drawing this point's leg. The first point starts
            // at its own position, later points start with their wheel-over arc, and the next
            // point's position is appended when there is one. A null projection gives an empty
            // list.
            List<GPoint> list = new List<GPoint>();
            if (p != null)
            {
                if (this.PreviousRoutePoint == null)
                {
                    list.Add(p.Project(this.Point));
                }
                else
                {
                    list.AddRange(this.GetWheelOverPointsProjected(p));
                }
                if (this.NextRoutePoint != null)
                {
                    list.Add(p.Project(this.NextRoutePoint.Point));
                }
            }
            return list;
        }
        public string GetUKCReport(BarrasFormula vesselInfo)
        {
            // A positive ExpectedDraft is used; otherwise the vessel's draught from vesselInfo.
            double staticDraft = (this.ExpectedDraft > 0.0) ? this.ExpectedDraft : vesselInfo.VesselDraught;
            double heelEffect = this.CalcHeelAffect(vesselInfo.VesselBeam);
            // This is the density correction: a draft of 10 at density 1025 over dynamic density
            // 1000 gives 10.25.
            double densityDraft = staticDraft * this.Density / this.DynamicDensity;
            double densityRatio = this.Density / this.DynamicDensity;
            // The dynamic draft is stored as a side effect, which updates UnderKeelClearance and
            // IsSafe. For example, 10.25 + heel 0.52 + swell 0.5 + squat 0.4 = 11.67.
            this.SetDynamicDraft(densityDraft + heelEffect + this.Swell + this.Squat);
            double vesselHeight = vesselInfo.VesselHeight;
            // Air draft is the vessel height minus the static draft.
            double airDraft = vesselHeight - staticDraft;
            // The Density line shows the density ratio, not either density value.
            return string.Format("\n  Charted Depth {0:F2} \n  Water Level Adjustment: {1:F2}  \n Total Depth = {2:F2} \n  Static Draft: {3:F2}  \n  Density: {4}  \n Dynamic Draft = {5:F2} \n  Squat: {6:F2}  \n Swell: {7:F2}  \n Heel: {8:F2}  \n Final Dynamic Draft = {9:F2} \n UKC = {10:F2} Air Draft{11:F2} ", new object[]
            {
                    this.MinimumChartedDepth,
                    this.Tide.Height,
                    this.TotalDepth,
                    staticDraft,
                    densityRatio,
                    densityDraft,
                    this.Squat,
                    this.Swell,
                    heelEffect,
                    this.DynamicDraft,
                    this.UnderKeelClearance,
                    airDraft
            });
        }
        public double CalculateCompanyUKCTolerance(ICompanyUKCPolicy companyPolicy)
        {
            // The result is the larger of the fixed and proportional tolerances, and a null policy
            // gives 0.
            double fixedTolerance = 0;
            double proportionalTolerance = 0;
            if (companyPolicy != null)
            {
                switch (this.UKCCompanyPolicyType)
                {
                    case UKCCompanyPolicyType.OpenSea:
                        {

                            // A percentage within 1e-6 of zero counts as unset, which leaves the
                            // proportional part at 0 so the fixed value wins.
                            if (Math.Abs(companyPolicy.CompanyUKCPolicyOpenSeaDraughtPercentage) > 0.000001)
                            {
                                // A draft of 10 with 10% gives 1.0, and against a fixed 0.5 the
                                // result is 1.0.
                                proportionalTolerance = (this.ExpectedDraft * companyPolicy.CompanyUKCPolicyOpenSeaDraughtPercentage / 100);
                            }
                            fixedTolerance = companyPolicy.CompanyUKCPolicyOpenSeaDraughtMeters;
                        }
                        break;
                    case UKCCompanyPolicyType.Coastal:
                        if (Math.Abs(companyPolicy.CompanyUKCPolicyCoastalDraughtPercentage) > 0.000001)
                        {
                            proportionalTolerance = (this.ExpectedDraft * companyPolicy.CompanyUKCPolicyCoastalDraughtPercentage / 100);
                        }
                        {

                            fixedTolerance = companyPolicy.CompanyUKCPolicyCoastalDraughtMeters;
                        }
                        break;
                    case UKCCompanyPolicyType.Approaches:
                        {

                            if (Math.Abs(companyPolicy.CompanyUKCPolicyApproachesHeel) > 0.000001)
                            {
                                // The Approaches case uses the same shape as CalcHeelAffect, but
                                // with the policy's heel angle and beam.
                                proportionalTolerance = 0.5 * companyPolicy.VesselBeam * Math.Sin(companyPolicy.CompanyUKCPolicyApproachesHeel * DEGREEStoRADIANS) + (this.ExpectedDraft * Math.Cos(companyPolicy.CompanyUKCPolicyApproachesHeel * DEGREEStoRADIANS)) - this.ExpectedDraft;
                            }
                            fixedTolerance = companyPolicy.CompanyUKCPolicyApproachesDraughtMeters;
                        }
                        break;
                    // Any other policy type uses a percentage of the beam: a beam of 30 at 2%
                    // gives 0.6.
                    default:
                        {

                            if (Math.Abs(companyPolicy.CompanyUKCPolicyBerthingBreadthPercentage) > 0.000001)
                            {
                                proportionalTolerance = companyPolicy.VesselBeam * companyPolicy.CompanyUKCPolicyBerthingBreadthPercentage / 100;
                            }
                            fixedTolerance = companyPolicy.CompanyUKCPolicyBerthingDraughtMeters;
                        }
                        break;
                }
            }
            return Math.Max(fixedTolerance, proportionalTolerance);
        }
        public double CalcHeelAffect(double vesselBeam)
        {
            // For a beam of 30, a heel of 2° and a draft of 10: 15·sin 2° ≈ 0.5235, and 10·cos 2°
            // − 10 ≈ −0.0061, so the result is ≈ 0.517. A heel of 0 gives 0.
            double beamComponent = 0.5 * vesselBeam * Math.Sin(this.Heel * DEGREEStoRADIANS);
            double draftComponent = this.ExpectedDraft * Math.Cos(this.Heel * DEGREEStoRADIANS);

            return beamComponent + draftComponent - this.ExpectedDraft;
        }
        public double CalcCatZoc()
        {
            double co_efficient_1 = 0.0;
            double co_efficient_2 = 0;

            // Values without their own case, including the unset -1, fall to the default
            // coefficients. At a charted depth of 20, A1 gives 0.5 + 0.2 = 0.7 and the default
            // gives 4 + 4 = 8.
            CATZOC cat = (CATZOC)this.Catzoc;
            switch ((int)cat)
            {
                case (int)CATZOC.A1:
                    {
                        co_efficient_1 = 0.01;
                        co_efficient_2 = 0.5;
                        break;
                    }
                case (int)CATZOC.A2:
                case (int)CATZOC.B:
                    {
                        co_efficient_1 = 0.02;
                        co_efficient_2 = 1.0;
                        break;
                    }
                case (int)CATZOC.C:
                    {
                        co_efficient_1 = 0.05;
                        co_efficient_2 = 2.0;
                        break;
                    }
                case (int)CATZOC.D:
                case (int)CATZOC.U:
                default:
                    co_efficient_1 = 0.2;
                    co_efficient_2 = 4.0;
                    break;
            }

            double result = co_efficient_2 + (this.MinimumChartedDepth * co_efficient_1);
            return result;
        }
        public double CalcSafetyDepth(ICompanyUKCPolicy companyPolicy)
        {
            double catZoc = CalcCatZoc();
            double companyUKCTolerance = this.CalculateCompanyUKCTolerance(companyPolicy);
            double safetyTolerance = catZoc + companyUKCTolerance;
            // The stored DynamicDraft is used, so GetUKCReport should run first. For example, 0.7
            // + 1.0 + 11.67 − tide 1.5 = 11.87.
            this.RecommendedSafetyDepth = (safetyTolerance + this.DynamicDraft) - this.Tide.Height;
            return this.RecommendedSafetyDepth;
        }
    }
}
