/*
 * Holds an ordered, observable list of route points and the voyage settings new points inherit,
 * such as speed, cross-track limit, turn radius, draft and displacement. Points come in from an
 * RTZ XML file, from the route's own XML serialization, from a raw float stream, or from the
 * insert, append and remove methods. Every structural change renumbers the affected points, sets
 * Modified, which drops the cached zone, and calls DoUpdate. DoUpdate runs the OnUpdate callback,
 * forwards the update to the owning RouteCollection and blanks both status strings. Derived views
 * include legs, map point lists, dateline-split polylines, bounds and time-based positions.
 */
using Drasavo.Data.General;
using Drasavo.IO.Spatial;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Linq;
using System.Collections.ObjectModel;
using System.IO;
using System.Xml.Serialization;
using System.Globalization;

namespace Drasavo.Data.Navigation
{
    [Serializable()]
    public class Route : ISchedule, INotifyPropertyChanged
    {
        /// <summary>
        /// Cached outline of the cross-track corridor, built on first read of Zone and cleared
        /// whenever Modified is set or a validity check fails.
        /// </summary>
        [XmlIgnore]
        List<GPoint> zone = null;

        [XmlIgnore]
        private RouteCollection routeCollection = null;

        private string description;

        private bool isAlternative = false;

        [XmlIgnore]
        private bool modified = false;

        private ObservableCollection<RoutePoint> routePoints = new ObservableCollection<RoutePoint>();

        /// <summary>
        /// Stored and exposed through InsertIndex only; nothing in this class reads it.
        /// </summary>
        [XmlIgnore]
        private int insertIndex = 0;

        /// <summary>
        /// Reference time for GetSchedulePreViewPosition, set by SetPreviewDateTime or reset to the
        /// current UTC time by ClearPreviewDataTime.
        /// </summary>
        private DateTime previewDateTime;

        private  string fileTransferStatus;

        private string applicationStatus;

        public Route() { }

        public Route(OnGetMinDepthAnnotation onGetMinDepthAnnotation)
        {
            // The delegate is only stored here; this class never invokes it.
            OnGetMinDepthAnnotation = onGetMinDepthAnnotation;
        }

        public string UniqueID { get; set; }

        /// <summary>
        /// Import the first descending route from an RTZ file.
        /// </summary>
        /// <param name="fileName">FilePath to RTZ file.</param>
        public void ImportRTZ(string fileName)
        {
            // Uses the collection's own Clear, so OnClear is not raised and UniqueID is kept,
            // unlike Route.Clear.
            RoutePoints.Clear();
            try
            {
                XDocument document = XDocument.Load(fileName);
                XNamespace rootNamespace = null;
                try
                {
                    // A document without a root element throws here; the handler reports it and
                    // the rest of the import falls back to the default RTZ namespace below.
                    rootNamespace = (XNamespace)document.Root.Name.Namespace.NamespaceName;
                }
                catch (Exception ex)
                {
                    new ExceptionHandler(ex);
                }

                if (rootNamespace == null)
                {
                    rootNamespace = (XNamespace)"http://www.cirm.org/RTZ/1/0";
                }

                var routeInfos = from info in
                 document.Descendants(rootNamespace + "routeInfo")
                                 select info;
                string routeName = "";
                // When several routeInfo elements exist, the last one's routeName wins; a
                // routeInfo lacking that attribute throws and the outer catch abandons the whole
                // import.
                foreach (var id in routeInfos)
                {
                    routeName = id.Attribute("routeName").Value;
                }
                Description = routeName;
                // A name that trims to exactly "to" is replaced by the file name without its
                // extension, for example "C:\routes\North.rtz" gives "North".
                if (routeName.Trim() == "to")
                {
                    Description = System.IO.Path.GetFileNameWithoutExtension(fileName);
                }
                // These three are declared outside the waypoint loop, so a waypoint with no radius
                // attribute or no position element reuses the values parsed for the waypoint
                // before it.
                double radius = 0;
                double lon = 0; double lat = 0;
                var waypoints = from wpt in
                 document.Descendants(rootNamespace + "waypoint")
                                select wpt;
                foreach (var rt in waypoints)
                {
                    // Each waypoint has its own try block, so a failure is reported and the loop
                    // moves on to the next waypoint.
                    try
                    {
                        if (rt.Attribute("radius") != null)
                        {
                            double.TryParse(
                                 rt.Attribute("radius").Value,
                                 NumberStyles.Number,
                                 CultureInfo.InvariantCulture, out radius);
                        }
                        // Only the last position element inside a waypoint takes effect, because
                        // each one overwrites lon and lat.
                        foreach (var pos in rt.Descendants(rootNamespace + "position"))
                        {
                            double.TryParse(
                             pos.Attribute("lon").Value,
                             NumberStyles.Number,
                             CultureInfo.InvariantCulture, out lon);
                            double.TryParse(
                                   pos.Attribute("lat").Value,
                                   NumberStyles.Number,
                                   CultureInfo.InvariantCulture, out lat);
                        }

                        // AddRoutePoint already places the point at the end of the list; the
                        // Append call further down finds it as the last point, so it is not added
                        // twice, but Append still raises OnInsertPoint and DoUpdate for it.
                        RoutePoint rp = AddRoutePoint(lat, lon);
                        rp.Radius = radius;
                        foreach (var eleg in rt.Descendants(rootNamespace + "leg"))
                        {
                            // RTZ leg data sits on the waypoint where a leg ends, while this model
                            // keeps leg settings on the start point, so they are written to the
                            // previous point; the first waypoint's leg data is ignored.
                            if (rp.PreviousRoutePoint != null)
                            {
                                // Only an "orthodrome" geometry type, compared case-insensitively,
                                // switches the leg to great circle; any other value leaves the
                                // default calculation type.
                                if (eleg.Attribute("geometryType") != null && eleg.Attribute("geometryType").Value.ToLower().Equals("orthodrome"))
                                {
                                    rp.PreviousRoutePoint.CalculationType = CalculationType.GreatCircle;
                                }

                                double xtd;
                                if (eleg.Attribute("starboardXTD") != null &&
                                    Double.TryParse(
                                     eleg.Attribute("starboardXTD").Value,
                                     NumberStyles.Number,
                                     CultureInfo.InvariantCulture, out xtd)
                                   )
                                {
                                    // RTZ gives cross-track distances in nautical miles; they are
                                    // stored in metres, so an XTD of 0.1 becomes 0.1 ×
                                    // METERSinNAUTICALMILE. The starboard value also sets the
                                    // general CrossTrackLimit.
                                    rp.PreviousRoutePoint.CrossTrackLimit = xtd * GeogPosition.METERSinNAUTICALMILE;
                                    rp.PreviousRoutePoint.CrossTrackLimitStbd = xtd * GeogPosition.METERSinNAUTICALMILE;
                                }

                                if (eleg.Attribute("portsideXTD") != null &&
                                    Double.TryParse(
                                     eleg.Attribute("portsideXTD").Value,
                                     NumberStyles.Number,
                                     CultureInfo.InvariantCulture, out xtd) &&
                                    Double.TryParse(
                                     eleg.Attribute("portsideXTD").Value,
                                     NumberStyles.Number,
                                     CultureInfo.InvariantCulture, out xtd)
                                   )
                                {
                                    // The port value only sets the port limit and leaves the
                                    // general CrossTrackLimit as the starboard value set it.
                                    rp.PreviousRoutePoint.CrossTrackLimitPort = xtd * GeogPosition.METERSinNAUTICALMILE;
                                }
                            }
                        }

                        Append(rp);
                    }

                    catch (Exception ex)
                    {
                        new ExceptionHandler(ex);
                    }
                }

            }

            catch (Exception ex)
            {
                new ExceptionHandler(ex);
            }
        }

        [XmlIgnore]
        public List<GPoint> Zone
        {
            get
            {
                // The zone is built once and reused until something sets the field back to null,
                // which happens through Modified or through a failing IsValid or IsValidated
                // check.
                if (zone == null)
                {
                    zone = new List<GPoint>();
                    MercatorProjection projection = new MercatorProjection();
                    WheelOverHelper woh = new WheelOverHelper(projection);
                    if (zone != null)
                    {
                        // Port and starboard widths come from each point's own side-specific
                        // limits, and the same Mercator projection is shared with the wheel-over
                        // helper so both work in one plane.
                        RouteZoneBuilder rzb = new RouteZoneBuilder(
                                    p => p.CrossTrackLimitPort,
                                    p => p.CrossTrackLimitStbd,
                                    woh,
                                    projection
                                );

                        // Both callbacks feed the same list, so the port and starboard outlines
                        // end up in a single point sequence in the order the builder emits them.
                        rzb.BuildRouteZoneGeometry(this, zone.Add, zone.Add);
                    }
                }
                return zone;
            }
        }

        [XmlIgnore]
        public RouteCollection RouteCollection { get { return routeCollection; } set { routeCollection = value; } }

        [XmlIgnore]
        public int Number
        {
            get
            {
                // One-based position in the owning collection, for example 3 for the third route;
                // -1 when the route has no collection.
                if (routeCollection != null)
                {
                    return routeCollection.IndexOf(this) + 1;
                }
                return -1;
            }
        }

        public string Description
        {
            get
            {
                return description;
            }
            set
            {
                description = value;
                NotifyPropertyChanged("Description");
            }
        }

        public bool IsAlternative
        {
            get
            {
                return isAlternative;
            }
            set
            {
                // Making this route primary first marks every route in the collection, this one
                // included, as alternative, then this route's own flag is written, so at most this
                // route stays primary. Each nested assignment passes true, so the loop does not
                // recurse further.
                if (!value && RouteCollection != null)
                {
                    foreach (Route rt in RouteCollection)
                    {
                        rt.IsAlternative = true;
                    }
                }
                isAlternative = value;
                DoUpdate();
            }
        }

        public bool IsPrimary { get { return !isAlternative; } }

        /// <summary>
        /// Monitoring needs all three: primary, every leg validated and every turn valid.
        /// </summary>
        public bool CanMonitor { get { return IsPrimary && IsValidated && IsValid; } }

        [XmlIgnore]
        public OnGetMinDepthAnnotation OnGetMinDepthAnnotation { get; set; }

        [XmlIgnore]
        public bool IsValid
        {
            get
            {
                // An empty route counts as valid; the first invalid turn also drops the cached
                // zone.
                bool valid = true;
                foreach (RoutePoint p in RoutePoints)
                {
                    if (!p.IsTurnValid)
                    {
                        valid = false;
                        zone = null;
                        break;
                    }
                }
                return valid;
            }
        }

        [XmlIgnore]
        public bool IsValidated
        {
            get
            {
                // Unlike IsValid, an empty route is never validated.
                bool validated = RoutePoints.Count > 0;
                foreach (RoutePoint p in RoutePoints)
                {
                    if (!p.IsLegValidated)
                    {
                        validated = false;
                        zone = null;
                        break;
                    }
                }
                return validated;
            }
            set
            {
                // Only false has an effect, clearing every leg's validation flag; assigning true
                // changes nothing.
                if (!value)
                {
                    foreach (RoutePoint rp in RoutePoints)
                    {
                        rp.IsLegValidated = false;
                    }
                }
            }
        }

        #region (de)serialization

        public ObservableCollection<RoutePoint> RoutePoints
        {
            get
            {
                return routePoints;
            }
            set
            {
                routePoints = value;
            }
        }

        /// <summary>
        /// Any change flag write, even setting it to false after a save, throws away the cached
        /// zone so the next Zone read rebuilds it.
        /// </summary>
        public bool Modified { get { return modified; } set { zone = null; modified = value; } }

        public int InsertIndex { get { return insertIndex; } set { insertIndex = value; } }

        public int SelectedCrossTrackRoutePointIndex { get; set; }

        [XmlIgnore]
        public RoutePoint SelectedCrossTrackRoutePoint
        {
            get
            {
                // An index at or past Count gives null; a negative index, such as the -1 the
                // setter stores for a point not in the route, also gives null through the indexer.
                if (SelectedCrossTrackRoutePointIndex >= Count) { return null; }
                return this[SelectedCrossTrackRoutePointIndex];
            }
            set
            {
                SelectedCrossTrackRoutePointIndex = IndexOf(value);
            }
        }

        [XmlIgnore]
        public RoutePoint SelectedRoutePoint { get; set; }

        public DateTime ETD { get; set; }

        [XmlIgnore]
        public DateTime ETA
        {
            get
            {
                // The route's ETA is the last point's ETA, or the departure time when there are no
                // points.
                if (routePoints.Count > 0)
                {
                    return routePoints[routePoints.Count - 1].ETA;
                }
                return ETD;
            }
        }

        [XmlIgnore]
        public Func<RoutePoint, (double squatLow, double squatHigh)> CalcSquat { get; set; }

        public double ExpectedSpeed { get; set; }

        public double CrossTrackLimit { get; set; }

        public double VesselTurnRadius { get; set; }

        public double Draft { get; set; }

        public double Displacement { get; set; }

        [XmlIgnore]
        public Action OnUpdate { get; set; }

        [XmlIgnore]
        public Action OnClear { get; set; }

        [XmlIgnore]
        public OnModifyPoint OnInsertPoint { get; set; }

        [XmlIgnore]
        public OnModifyPoint OnRemovePoint { get; set; }

        #endregion

        #region Collection

        [XmlIgnore]
        public int Count { get { return routePoints.Count; } }

        [XmlIgnore]
        public RoutePoint this[int i]
        {
            get
            {
                // Reads outside the range return null instead of throwing, while the setter writes
                // straight into the collection without a range check.
                if (i > -1 && i < routePoints.Count())
                {
                    return routePoints[i];
                }
                return null;
            }
            set
            {
                routePoints[i] = value;
            }
        }

        #endregion

        #region manipulation

        [XmlIgnore]
        public bool CrossesDateLine
        {
            get
            {
                bool splitOnDateLine = false;
                // Checks each consecutive pair and stops at the first crossing; a route of zero or
                // one points never crosses.
                for (int i = 0; i < routePoints.Count - 1; i++)
                {
                    RoutePoint previous = this[i]; RoutePoint next = this[i + 1];

                    splitOnDateLine = RouteCrossesDateLine(previous, next);
                    if (splitOnDateLine)
                    {
                        break;
                    }
                }

                return splitOnDateLine;
            }
        }

        [XmlIgnore]
        public List<RouteLeg> Legs
        {
            get
            {
                var routeLegs = new List<RouteLeg>();
                // n points give n-1 legs, rebuilt on each read; each leg takes its proximity from
                // its start point's cross-track limit.
                for (int i = 0; i < this.Count; i++)
                {
                    if (i > 0)
                    {
                        var routeLeg = new RouteLeg(this);
                        routeLeg.StartPoint = this[i - 1];
                        routeLeg.EndPoint = this[i];
                        routeLeg.Proximity = routeLeg.StartPoint.CrossTrackLimit;
                        routeLegs.Add(routeLeg);
                    }
                }
                return routeLegs;
            }
        }

        public GPoint TopLeft
        {
            get
            {
                // Needs at least one point, as LINQ Min and Max throw on an empty sequence.
                // Normalised longitudes keep dateline routes contiguous: points at 170 and -170
                // become 170 and 190, so left is 170, not -170.
                var minX = GetNormalisedLongitude().Min();
                var topY = this.routePoints.Max(rt => rt.Latitude);
                return new GPoint(minX, topY);
            }
        }

        public GPoint BottomRight
        {
            get
            {
                var maxX = GetNormalisedLongitude().Max();
                var bottomY = this.routePoints.Min(rt => rt.Latitude);
                return new GPoint(maxX, bottomY);
            }
        }

        private DateTime DateTime { get { return previewDateTime; } }

        public void SetPreviewDateTime(DateTime dateTime)
        {
            previewDateTime = dateTime;
        }

        public void ClearPreviewDataTime()
        {
            // Resetting means previewing the current UTC time.
            previewDateTime = DateTime.UtcNow;
        }

        public (GeogPosition, double) GetSchedulePreViewPosition()
        {
            double brg = 0;
            // Finds the first point whose ETA is not before the preview time. If no such point
            // exists, or the preview time falls before the first point's ETA, the result is (null,
            // 0).
            foreach (RoutePoint p in routePoints)
            {
                if (p.ETA >= PreViewDateTime)
                {
                    //exact waypoint
                    if (p.ETA == PreViewDateTime)
                    {
                        brg = p.NextCourse;
                        return (p, brg);
                    }

                    //in between waypoints
                    if (p.PreviousRoutePoint != null)
                    {
                        // Dead reckoning along the previous leg: with the previous ETA at 10:00, a
                        // speed of 12 and a preview time of 10:30, the position lies 12 × 0.5 = 6
                        // distance units along that leg's course.
                        var t = PreViewDateTime.Subtract(p.PreviousRoutePoint.ETA);
                        if (t.TotalHours > 0)
                        {
                            var dist = t.TotalHours * p.PreviousRoutePoint.ExpectedSpeed;
                            var x = GeogPosition.RLDestination(p.PreviousRoutePoint, p.PreviousRoutePoint.NextCourse, dist);
                            brg = p.PreviousRoutePoint.NextCourse;
                            return (x, brg);
                        }
                    }
                }
            }
            return (null, brg);
        }

        public DateTime PreViewDateTime { get { return DateTime; } }


        #endregion

        #region methodes

        public override string ToString()
        {
            return string.Format("{0}. {1} waypoints. IsPrimary: {2}", Description, routePoints.Count, IsPrimary);
        }

        /// <summary>
        /// Get an estimated position at a certain time..
        /// </summary>
        /// <param name="dateTime"></param>
        /// <returns></returns>
        public GeogPosition GetPositionAtTime(DateTime dateTime)
        {
            GeogPosition position = null;
            // Hours since departure, walked leg by leg. With legs of 10 and 20 at speed 10 the
            // intervals are 1 h and 2 h; at 1.5 h the first leg is passed, trueTime becomes 1, and
            // the result lies 0.5 × 10 = 5 along the second leg's course. A time past the last leg
            // gives null.
            var difference = dateTime - ETD;
            var timespan = difference.TotalHours;
            var trueTime = 0.0;
            foreach (RoutePoint p in this.RoutePoints)
            {
                var interval = p.NextDistToGo / p.ExpectedSpeed;
                if (trueTime + interval > timespan)
                {
                    var remainder = (timespan - trueTime);
                    var distanceTravelled = p.ExpectedSpeed * remainder;
                    position = p.RLDestination(p.NextCourse, distanceTravelled);
                    break;
                }
                else
                {
                    trueTime += interval;
                }
            }
            return position;
        }

        public RoutePoint NewRoutePoint(double latitude, double longitude)
        {
            // New points inherit the route-wide defaults; the vessel turn radius becomes the
            // point's own turn radius.
            var ret = new RoutePoint(latitude, longitude, this)
            {
                ExpectedSpeed = ExpectedSpeed,
                CrossTrackLimit = CrossTrackLimit,
                Radius = VesselTurnRadius,
                ExpectedDisplacement = Displacement,
                ExpectedDraft = Draft
            };

            return ret;
        }

        public void Insert(int index, RoutePoint routePoint)
        {
            routePoint.Route = this;
            // Past the first slot, insertion is skipped when the point is already at that index or
            // already follows the point there; at index 0 only the first case is checked. The
            // renumbering, Modified flag, OnInsertPoint and DoUpdate below still run in both
            // cases.
            if (index > 0)
            {
                var r = routePoints[index];
                if (r != routePoint && r.NextRoutePoint != routePoint)
                {
                    routePoints.Insert(index, routePoint);
                }
            }
            else
            {
                if (routePoints[index] != routePoint)
                {
                    routePoints.Insert(index, routePoint);
                }
            }
            // Renumbering starts one before the insertion, clamped to 0, because the predecessor's
            // links to its next point change too.
            ResetIndex(index - 1);
            this.Modified = true;
            if (OnInsertPoint != null)
            {
                OnInsertPoint(routePoint);
            }
            DoUpdate();
        }

        public void Append(RoutePoint routePoint)
        {
            routePoint.Route = this;
            var lastPoint = routePoints.LastOrDefault();
            // A point already last is not appended again, and an empty list always takes the
            // point. Either way, listeners get OnInsertPoint and DoUpdate.
            if (lastPoint != null)
            {
                if (routePoint != lastPoint)
                {
                    routePoints.Add(routePoint);
                }
            }
            else if (IndexOf(routePoint) < 0)
            {
                routePoints.Add(routePoint);
            }
            // Only the new last point and the one before it need renumbering.
            ResetIndex(routePoints.Count - 2);
            this.Modified = true;
            if (OnInsertPoint != null)
            {
                OnInsertPoint(routePoint);
            }
            DoUpdate();
        }

        public void Add(object obj)
        {
            RoutePoint point = obj as RoutePoint;
            // Anything that is not a RoutePoint, null included, is silently ignored.
            if (point != null) { Append(point); }
        }

        /// <summary>
        /// Create a point in the route at the specified position.
        /// </summary>
        /// <param name="latitude"></param>
        /// <param name="longitude"></param>
        public RoutePoint AddRoutePoint(double latitude, double longitude)
        {
            // When an existing point compares equal with ==, the coordinates pass through
            // GeogPosition.Verify and a new point is built from the result. Unlike Append, this
            // path does not raise OnInsertPoint.
            RoutePoint rp = NewRoutePoint(latitude, longitude);
            var ret = routePoints.FirstOrDefault(r => r == rp);
            if (ret != null)
            {
                //point already exists..slight adjust
                var verifyPosition = GeogPosition.Verify(new GeogPosition(latitude, longitude, true));
                rp = NewRoutePoint(verifyPosition.Latitude, verifyPosition.Longitude);
            }

            routePoints.Add(rp);
            ResetIndex(routePoints.Count - 2);
            this.Modified = true;
            DoUpdate();
            return rp;
        }

        public int IndexOf(RoutePoint routePoint)
        {
            int Index = -1;
            try
            {
                Index = routePoints.IndexOf(routePoint);
            }
            catch
            {
                new ExceptionHandler(new Exception("RoutePoint not in Route"));
            }
            return Index;
        }

        public void Remove(RoutePoint routePoint)
        {
            this.Modified = true;
            // The predecessor's index is taken before removal so renumbering starts at the point
            // whose next link changes; a first point with no predecessor gives -1, which
            // ResetIndex clamps to 0.
            var i = this.IndexOf(routePoint.PreviousRoutePoint);
            routePoints.Remove(routePoint);
            ResetIndex(i);
            NotifyPropertyChanged("RoutePoints");
            if (OnRemovePoint != null) { OnRemovePoint(routePoint); }
            DoUpdate();
        }

        private void ResetIndex(int index)
        {
            int ix = index;
            // Each point from the clamped start to the end recomputes its own index-dependent
            // data; points before it are left unchanged.
            if (ix < 0) { ix = 0; }
            for (int i = ix; i < routePoints.Count(); i++)
            {
                routePoints[i].ResetIndex();
            }
        }

        public void Clear()
        {
            this.routePoints.Clear();
            if (OnClear != null)
            {
                OnClear();
            }
            this.Modified = true;
            // A cleared route no longer carries its identifier, and OnClear runs before listeners
            // get the general update.
            this.UniqueID = "";
            DoUpdate();
        }
        #endregion

        #region filestream
        public void LoadFromFile(string fileName)
        {
            if (File.Exists(fileName))
            {
                try
                {
                    FileStream fs = new FileStream(fileName, FileMode.Open);
                    ReadFromStream(fs);
                    fs.Close();
                }
                catch (UnauthorizedAccessException)
                {
                }
                // Runs even when access was denied and nothing was read, so the route always
                // reports unmodified after a load attempt on an existing file.
                this.Modified = false;
            }
        }

        public void ReadFromStream(Stream fs)
        {
            try
            {
                XmlSerializer ser = new XmlSerializer(typeof(Route));
                // Only the points are taken from the deserialized route; its description, ETD and
                // other serialized settings are not copied onto this instance. A failed read is
                // reported and leaves the current points untouched, as clearing happens after
                // deserialization succeeds.
                Route route = (Route)ser.Deserialize(fs);
                this.RoutePoints.Clear();
                foreach (RoutePoint rp in route.RoutePoints)
                {
                    this.RoutePoints.Add(rp);
                }
                DoUpdate();
            }
            catch (Exception)
            {
                new ExceptionHandler(new Exception("Error reading Route from stream"));
            }
        }

        /// <summary>
        /// Chosen over the Stream overload for FileStream arguments, as SaveToFile passes one.
        /// Errors are reported with a fixed message in place of the original exception.
        /// </summary>
        public void WriteToStream(FileStream fs)
        {
            try
            {
                XmlSerializer ser = new
                XmlSerializer(typeof(Route));
                ser.Serialize(fs, this);
            }
            catch (Exception)
            {
                new ExceptionHandler(new Exception("Error writing Route to stream"));
            }
        }

        public void WriteToStream(Stream s)
        {
            try
            {
                XmlSerializer ser = new XmlSerializer(typeof(Route));
                ser.Serialize(s, this);
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex);
            }
        }

        public void WriteToBinStream(Stream s)
        {
            try
            {
                // Each point takes 8 bytes, latitude then longitude as 32-bit floats, so precision
                // is reduced and no other point data is written.
                BinaryWriter bw = new BinaryWriter(s);
                foreach (RoutePoint p in RoutePoints)
                {
                    var lat = (float)p.Latitude;
                    var lon = (float)p.Longitude;
                    bw.Write(lat);
                    bw.Write(lon);
                }
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex);
            }
        }

        public void ReadFromBinStream(Stream s)
        {
            try
            {
                BinaryReader br = new BinaryReader(s);
                routePoints.Clear();
                // Reads float pairs back in the same order. The points are added straight to the
                // list, without a route reference, renumbering, Modified flag or DoUpdate.
                while (s.Position < (s.Length - 1))
                {
                    var lat = (double)br.ReadSingle();
                    var lon = (double)br.ReadSingle();
                    var p = new RoutePoint(lat, lon);
                    routePoints.Add(p);
                }
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex);
            }
        }

        public void SaveToFile(string fileName)
        {
            try
            {
                // FileMode.Create truncates an existing file. WriteToStream catches its own
                // errors, so Modified is cleared even if serialization failed.
                using (FileStream fs = new FileStream(fileName, FileMode.Create))
                {
                    WriteToStream(fs);
                    fs.Close();
                }
                this.Modified = false;
            }
            catch (UnauthorizedAccessException)
            {
                new ExceptionHandler(new Exception("Error saving Route to file - access denied"));
            }
        }

        #endregion

        #region Utilities

        public void Reverse()
        {
            // Assigns a new collection instance, so handlers attached to the previous
            // ObservableCollection stay on that one.
            routePoints = new ObservableCollection<RoutePoint>(routePoints.Reverse());

            foreach (RoutePoint rp in routePoints)
            {
                rp.ResetIndex();
            }
            // Leg limits live on a leg's start point, so after reversal each point takes the limit
            // of the point now after it. Limits a, b, c on A, B, C become b, a, c on C, B, A: leg
            // C→B keeps b and B→A keeps a, while the last point picks up the wrapped value c.
            var xtds = routePoints.Select(rp => rp.CrossTrackLimit).ToArray();

            var rotated = new double[xtds.Length];
            for (int i = 0; i < xtds.Length; i++)
            {
                rotated[i] = xtds[(i + 1) % xtds.Length];
            }

            for (int i = 0; i < routePoints.Count; i++)
            {
                routePoints[i].CrossTrackLimit = rotated[i];
            }
            this.Modified = true;
            DoUpdate();
        }

        public IEnumerable<GPoint> AsGPPoints(bool dynamicDistance = false)
        {
            double x, y;
            List<GPoint> points = new List<GPoint>();
            foreach (RoutePoint p in routePoints)
            {
                x = p.Longitude;
                y = p.Latitude;
                var v = new GPoint(x, y);
                points.Add(v);
                if (p.CalculationType == CalculationType.GreatCircle && p.NextRoutePoint != null)
                {
                    // Great-circle legs get intermediate points, 10 segments by default. In
                    // dynamic mode the count is NextDistToGo / 500 rounded, for example 2600 gives
                    // 5.
                    int segs = 10;

                    if (dynamicDistance)
                    {
                        segs = Convert.ToInt32(Math.Round((p.NextDistToGo / 500)));
                    }
                    List<GeogPosition> positions = p.GCSplitWayPointsTo(p.NextRoutePoint, segs);
                    foreach (GeogPosition position in positions)
                    {
                        x = position.Longitude;
                        y = position.Latitude;
                        GPoint pt = new GPoint(x, y);
                        points.Add(pt);
                    }
                }
            }
            return points;
        }

        public Dictionary<int, List<GPoint>> AsLegGPPoints()
        {
            Dictionary<int, List<GPoint>> legGPPoints = new Dictionary<int, List<GPoint>>();
            double x, y;
            foreach (RoutePoint rp in routePoints)
            {
                var points = new List<GPoint>();
                // Keyed by each point's Number. The GC split's first and last positions are
                // skipped, as they coincide with the leg's own endpoints.
                legGPPoints[rp.Number] = points;
                x = rp.Longitude;
                y = rp.Latitude;
                GPoint v = new GPoint(x, y);
                points.Add(v);
                if (rp.CalculationType == CalculationType.GreatCircle && rp.NextRoutePoint != null)
                {
                    List<GeogPosition> splitPositions = rp.GCSplitWayPointsTo(rp.NextRoutePoint, 10);
                    for (int i = 1; i < splitPositions.Count() - 1; i++)
                    {
                        GeogPosition position = splitPositions[i];

                        x = position.Longitude;
                        y = position.Latitude;
                        var pos = new GPoint(x, y);
                        points.Add(pos);
                    }
                }
            }
            return legGPPoints;
        }

        public string FileTransferStatus
        {
            get
            {
                return fileTransferStatus;
            }
            set
            {
                fileTransferStatus = value;
                // Status setters use the notify method that does not call DoUpdate; DoUpdate
                // itself writes these two properties, so the other notifier would recurse without
                // end.
                NotifyFileStatusPropertyChanged("FileTransferStatus");
            }
        }

        public string ApplicationStatus
        {
            get
            {
                return applicationStatus;
            }

            set
            {
                applicationStatus = value;
                NotifyFileStatusPropertyChanged("ApplicationStatus");
            }
        }

        public IEnumerable<GPoint> AsNormalisedGPPoints
        {
            get
            {
                double x, y;
                List<GPoint> points = new List<GPoint>();
                foreach (RoutePoint p in routePoints)
                {
                    // Longitudes pass through GeogPosition.NormalizeAngle360 so a map can draw
                    // dateline routes without wrapping.
                    x = GeogPosition.NormalizeAngle360(p.Longitude);
                    y = p.Latitude;
                    var v = new GPoint(x, y);
                    points.Add(v);
                }
                return points;
            }
        }

        public List<IEnumerable<GPoint>> DateLineSplit()
        {
            List<IEnumerable<GPoint>> splitter = new List<IEnumerable<GPoint>>();

            var current = new List<GPoint>();
            splitter.Add(current);
            bool crossesBorder = false;

            for (int i = 0; i < routePoints.Count - 1; i++)
            {
                RoutePoint previous = this[i];
                RoutePoint next = this[i + 1];

                current.Add(new GPoint(previous.Longitude, previous.Latitude));
                crossesBorder = false;
                // On a crossing, the far point is added to the current piece shifted by ±360 so
                // the line runs off the map edge, and a new piece starts. From 170 to -170 the
                // piece ends at 190, and the next piece starts at -170 when the loop adds that
                // point as previous.
                if (RouteCrossesDateLine(previous, next))
                {
                    crossesBorder = true;
                    if (previous.Longitude < 0)
                    {
                        GPoint gp = new GPoint(next.Longitude - 360, next.Latitude);
                        current.Add(gp);
                    }
                    else
                    {
                        GPoint gp = new GPoint(next.Longitude + 360, next.Latitude);
                        current.Add(gp);
                    }
                    current = new List<GPoint>();
                    splitter.Add(current);
                }
            }

            //Adds the last one
            if (!crossesBorder)
            {
                RoutePoint last = routePoints[routePoints.Count - 1];
                GPoint gp = new GPoint(last.Longitude, last.Latitude);
                current.Add(gp);
            }

            return splitter;
        }

        public string CreateDescription()
        {
            // The number is zero-padded to three digits, for example 7 gives "Route_007".
            return string.Format("Route_{0}", Number.ToString().PadLeft(3, '0'));
        }

        public Route Clone()
        {
            // Only ETD, the positions, speed, draft and displacement carry over. Cross-track
            // limits, turn radius, calculation type and the route-level defaults come from a fresh
            // Route, and the clone has no collection.
            var ret = new Route();
            ret.ETD = this.ETD;
            foreach (RoutePoint rp in this.RoutePoints)
            {
                var nRp = ret.AddRoutePoint(rp.Latitude, rp.Longitude);
                nRp.ExpectedSpeed = rp.ExpectedSpeed;
                nRp.ExpectedDraft = rp.ExpectedDraft;
                nRp.ExpectedDisplacement = rp.ExpectedDisplacement;
            }
            return ret;
        }

        #endregion

        #region privates
        private List<double> GetNormalisedLongitude()
        {
            double x;
            List<double> sortedList = new List<double>();
            foreach (RoutePoint p in routePoints)
            {
                x = p.Longitude;
                double margin = 0;
                // Longitudes below -90 are moved up by 360 (for example -170 becomes 190).
                // Positive values come back unchanged after the add-and-subtract, and values from
                // -90 to 0 stay as they are.
                if (x < -90 || x > 0)
                {
                    margin = p.Longitude + 360;
                    x = margin > 360 ? margin - 360 : margin;
                    sortedList.Add(x);
                }
                else
                {
                    sortedList.Add(x);
                }
            }
            return sortedList;
        }

        private bool RouteCrossesDateLine(RoutePoint frm, RoutePoint to)
        {
            bool crossover = false;
            if (frm.Longitude < 0 && to.Longitude < 0)
            {
                crossover = false;
            }

            // A pair with both longitudes positive never counts as a crossing; the earlier
            // both-negative check leaves the flag false and falls through to here.
            if (frm.Longitude > 0 && to.Longitude > 0)
            {
                crossover = false;
            }
            else if (GeogPosition.DLong(frm.Longitude, 180) < 90 && GeogPosition.DLong(to.Longitude, 180) < 90)
            {
                // Reaching this point means at least one longitude is not positive, so these
                // branches flag a pair whose signs differ and whose longitudes both give a DLong
                // value under 90 from 180, such as 170 and -170.
                if (frm.Longitude < 180 && to.Longitude > 0) { crossover = true; }
                else if (to.Longitude < 180 && frm.Longitude > 0) { crossover = true; }
            }
            return crossover;
        }

        #endregion

        internal void DoUpdate()
        {
            // Order matters for listeners: the route's own callback, then the collection, then
            // clearing the two status strings, which raises their change notifications.
            if (OnUpdate != null) { OnUpdate(); }
            if (this.RouteCollection != null) { this.RouteCollection.DoUpdate(); }

            this.FileTransferStatus = string.Empty;
            this.ApplicationStatus = string.Empty;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
            // Every property change notified this way also triggers a full DoUpdate, so setting
            // Description updates the owning collection too.
            DoUpdate();
        }

        public void NotifyFileStatusPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

    }
}
