/*
 * Draws past vessel tracks on a globe viewer: own-ship tracks logged as "Ownship" and "Ownship2"
 * go onto one layer, and non-sleeping AIS targets onto another. Track records are read from the
 * vessel track logger under Cache.Lock and turned into polylines plus per-record track-point
 * markers, which are drawn by presenters built lazily from theme pens. AddLayers must run first,
 * because the drawing methods skip a layer that is still null. ShowTracks then resets and refills
 * both layers, and a theme change drops every pen and presenter and redraws. Own-ship polylines
 * are cached per vessel ID in 100-point segments, so later redraws extend them instead of
 * rebuilding them, until own-ship tracks are hidden.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Drasavo.Data;
using Drasavo.Data.IHO;
using Drasavo.Data.Navigation;
using Drasavo.Data.S52;
using Drasavo.IO.NMEA;
using Drasavo.IO.NMEA.DataModel;
using Drasavo.IO.NMEA.Instruments;
using Quamero.GlobeViewer.GlobeView;
using static Quamero.GlobeViewer.GlobeView.GlobeData;
using Line = Quamero.GlobeViewer.GlobeView.GlobeData.Line;
using Quamero.SkiaUI.GlobeViewer;
using Quamero.SkiaUI.Utils.LayerProviders;
using Quamero.SkiaUI.Utils.S100;
using SkiaSharp;

namespace Drasavo.UI.Utils.LayerProviders
{
    public class PastTrackLayerProvider : LayerProviderBase
    {
        /// <summary>
        /// Set by the constructor, so each newly created instance replaces the previous one here.
        /// </summary>
        public static PastTrackLayerProvider TheLayerProvider;

        private bool visible = false;
        private bool isTimeStampVisible;
        private SKPaint pastTrack;
        private SKPaint pastTrack2;
        private SkiaGlobeObjectPresenter pastTrackLinePresenter;
        private SkiaGlobeObjectPresenter pastTrackLinePresenter2;
        private SkiaGlobeTextPointPresenter pastTrackTextPresenter;
        private SkiaGlobeTextPointPresenter pastTrackTextPresenter2;
        private SKPaint pastTrackTargetPen;
        /// <summary>
        /// Per vessel ID, time-stamp points indexed like the track records, so redraws reuse them
        /// instead of creating new ones.
        /// </summary>
        private Dictionary<string, List<TextPoint>> trackTimestampeCache = new Dictionary<string, List<TextPoint>>();
        /// <summary>
        /// Per vessel ID, completed own-ship polyline segments kept across redraws; ShowOwnShip
        /// clears both caches whenever own-ship tracks are hidden or the layer is missing.
        /// </summary>
        private Dictionary<string, List<Line>> trackSegmentCache = new Dictionary<string, List<Line>>();
        private Layer ownShipLayer, aisShipLayer;

        /// <summary>
        /// Maps each own-ship track record to its time-stamp point. ShowTracks and ShowTracksAsync
        /// empty it, and AddTimeStampMarker refills it while drawing; AIS records plotted by
        /// PlotTrack are not added.
        /// </summary>
        public ConcurrentDictionary<ITrackHistory, TextPoint> History = new ConcurrentDictionary<ITrackHistory, TextPoint>();

        public PastTrackLayerProvider(IS100GlobeViewer globeViewer) : base(globeViewer)
        {
            PastTrackLayerProvider.TheLayerProvider = this;

            // ThemeChanged drops the cached pens and presenters and then redraws.
            AdornerHelper.OnThemeChange += ThemeChanged;
        }

        public bool IsVisible
        {
            get { return this.visible; }
            set
            {
                this.visible = value;
                // The setter only raises the notification; it does not redraw the tracks itself.
                NotifyPropertyChanged(nameof(IsVisible));
            }
        }

        public bool IsTimeStampVisible
        {
            get { return this.isTimeStampVisible; }
            set
            {
                this.isTimeStampVisible = value;
                NotifyPropertyChanged(nameof(IsTimeStampVisible));
            }
        }

        /// <summary>
        /// Creates and registers the AIS layer, then the own-ship layer. InitialisePresenters comes
        /// last, so the redraw it triggers through ThemeChanged finds both layers in place.
        /// </summary>
        public override void AddLayers()
        {
            aisShipLayer = new Layer("aisPastTrack")
            { 
                ViewScaleMin = 0,
                ViewScaleMax = 1000000000, 
                Visible = true,
            };
            this.GlobeViewer.GlobeController.TheGlobe.AddLayer(aisShipLayer);
            ownShipLayer = new Layer("PastTrack")
            { 
                ViewScaleMin = 0,
                ViewScaleMax = 1000000000,
                Visible = true,
            };
            this.GlobeViewer.GlobeController.TheGlobe.AddLayer(ownShipLayer);
            InitialisePresenters();
        }

        /// <summary>
        /// The single | evaluates both ShowOwnShip and ShowAISTracks even when the first returns
        /// true, whereas || would skip AIS. The layers are refreshed when either method drew
        /// something or forceUpdate is set.
        /// </summary>
        public void ShowTracks(bool forceUpdate = false)
        {
            this.History.Clear();
            if (ShowOwnShip() | ShowAISTracks() | forceUpdate)
                GlobeViewer.GlobeController.LayerManager.RefreshLayers();
        }

        /// <summary>
        /// Runs both drawing methods on a thread-pool task. The async wrappers contain no await, so
        /// each one draws synchronously when called and returns a completed task, and the
        /// one-second Wait calls return at once.
        /// </summary>
        public void ShowTracksAsync(bool forceUpdate = false)
        {
            this.History.Clear();
            Task.Run(() =>
            {
                var ownship = ShowOwnShipAsync();
                var ais = ShowAISTracksAsync();

                ownship.Wait(1000);
                ais.Wait(1000);

                ownship.ContinueWith(a =>
                {
                    ais.ContinueWith(b =>
                    {
                        var c = a.Result | b.Result | forceUpdate;

                    });
                });
            });
        }

        /// <summary>
        /// With no await, this runs ShowAISTracks on the calling thread and wraps its result in a
        /// completed task.
        /// </summary>
        private async Task<bool> ShowAISTracksAsync()
        {
            return ShowAISTracks();
        }

        /// <summary>
        /// When the panel, router config and layer all exist, the AIS layer is reset and its
        /// visibility follows IsAISVisible. True is returned whenever AIS is visible and targets
        /// are tracked, even if there is no receiver or tracker to draw from.
        /// </summary>
        private bool ShowAISTracks()
        {
            if (InstrumentPanel.TheInstrumentPanel != null &&
                InstrumentPanel.TheInstrumentPanel.RouterConfig != null &&
                aisShipLayer!= null)
            {
                aisShipLayer.Reset();

                aisShipLayer.Visible = InstrumentPanel.TheInstrumentPanel.RouterConfig.IsAISVisible;
                if (InstrumentPanel.TheInstrumentPanel.RouterConfig.IsAISVisible &&
                    InstrumentPanel.TheInstrumentPanel.RouterConfig.IsTrackingAISTargets)
                {

                    if (InstrumentPanel.TheInstrumentPanel.AISReceiver != null &&
                        InstrumentPanel.TheInstrumentPanel.AISReceiver.AISTracker != null)
                    {
                        var trackList = InstrumentPanel.TheInstrumentPanel.AISReceiver.AISTracker.TrackList;
                        if (trackList != null)
                        {
                            foreach (var track in trackList)
                            {
                                if (!track.IsSleeping)
                                {
                                    // AIS records are looked up by this key; for example, MMSI
                                    // 123456789 gives "AIS 123456789".
                                    var key = string.Format("AIS {0}", track.MMSI);

                                    PlotTrack(aisShipLayer, PastTrackLinePresenter, key);
                                }
                            }
                        }
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Draws one vessel's whole history as a single polyline, with no dateline unwrapping and
        /// no segmenting. Each record also gets a marker rotated by its course for head-up display,
        /// shown only while VisibilityTimeMarks holds.
        /// </summary>
        private void PlotTrack(Layer layer, GlobeObjectPresenter presenter, string key)
        {
            // The using block disposes the suppressor even if plotting throws.
            using (layer.ModifiedSuppressor())
            {
                var timeStamps = new List<TextPoint>();
                var history = GetShipTrack(key);
                var lb = new LineBuilder();
                foreach (var th in history)
                {
                    lb.AddPoint((float)th.Latitude, (float)th.Longitude);
                    var tp = new TextPoint(th.Latitude, th.Longitude);
                    tp.Text = th.Log_Time.ToShortTimeString();

                    var trkPoint = new PointCollection(string.Empty, 1);
                    trkPoint[0] = tp;

                    var presenterTrkPoint = new TrackPointPresenter(InstrumentPanel.ApplyHeadUpRotation(th.CoG), th);
                    presenterTrkPoint.VisibilityCheck = this.VisibilityTimeMarks;
                    trkPoint.Presenter = presenterTrkPoint;

                    layer.AddPoints(trkPoint);

                    timeStamps.Add(tp);
                }

                // The line is added only when at least one record exists, so a vessel with no
                // history adds nothing.
                var segment = new Line(lb);
                if (segment.PointCount > 0)
                {
                    var maxLon = segment.Points.Max(tp => tp.Longitude);
                    var minLon = segment.Points.Min(tp => tp.Longitude);
                    var maxLat = segment.Points.Max(tp => tp.Latitude);
                    var minLat = segment.Points.Min(tp => tp.Latitude);

                    // Argument order is minimum longitude, maximum latitude, maximum longitude,
                    // minimum latitude. For example, points (lat 10, lon 20) and (lat 12, lon 18)
                    // give Bounds(18, 12, 20, 10).
                    segment.Bounds = new Bounds(minLon, maxLat, maxLon, minLat);
                    layer.AddLine(segment, presenter);
                }
            }
        }

        /// <summary>
        /// Draws one own-ship track in segments split every segmentLength records, reusing this
        /// vessel's cached segments and rebuilding only the tail. It also adds a marker per record
        /// and then the whole time-stamp list.
        /// </summary>
        private void ShowOwnshipTrack(string vesselID, GlobeObjectPresenter trackLinePresenter, GlobeTextPointPresenter timeStampresenter)
        {
            // Segment breaks fall on record indices that are multiples of this value.
            var segmentLength = 100;

            List<Line> lines = null;
            if (!trackSegmentCache.TryGetValue(vesselID, out lines))
            {
                lines = new List<Line>();
                trackSegmentCache.Add(vesselID, lines);
            }

            List<TextPoint> timestampList = null;
            if (!trackTimestampeCache.TryGetValue(vesselID, out timestampList))
            {
                timestampList = new List<TextPoint>();
                trackTimestampeCache.Add(vesselID, timestampList);
            }

            Line incompleteSegment = null;
            using (ownShipLayer.ModifiedSuppressor())
            {
                var lb = new LineBuilder();

                var dateline = new Dateline(-180, 180);
                var isFirstPoint = true;
                var lastLongitude = 0.0;

                // cntr counts the segments already finished, and a record is drawn afresh when its
                // index / segmentLength equals cntr. With an empty cache every record qualifies
                // and the whole track is built; with two cached segments only records 200 to 299
                // go into the new tail.
                var cntr = lines.Count;
                var previouslyEmpty = cntr == 0;
                var track = GetShipTrack(vesselID).ToList();
                for (int trackCntr = track.Count, i = 0; i < trackCntr; i++)
                {
                    var pointExists = false;
                    var th = track[i];

                    // When the cache started empty, lines.Count can never exceed cntr, because
                    // each added segment also increments cntr, so this branch admits every record.
                    if (previouslyEmpty && lines.Count <= cntr)
                        pointExists = true;
                    else if ((i / segmentLength) == cntr)
                        pointExists = true;

                    TextPoint tp;
                    if (pointExists)
                    {
                        // A segment's first point is taken without dateline correction and sets
                        // the longitude reference. The continue skips the segment-closing check
                        // for it.
                        if (isFirstPoint)
                        {
                            lb.AddPoint((float)th.Latitude, (float)th.Longitude);
                            isFirstPoint = false;
                            lastLongitude = (float)th.Longitude;

                            #region Timestamp stuff
                            // Time-stamp points are cached by record index, so a redraw reuses the
                            // existing TextPoint objects and creates new ones only for new
                            // records.
                            if (timestampList.Count <= i)
                            {
                                tp = new TextPoint(th.Latitude, th.Longitude);
                                tp.Text = th.Log_Time.ToShortTimeString();
                                timestampList.Add(tp);
                            }
                            else
                                tp = timestampList[i];

                            AddTimeStampMarker(tp, th);
                            #endregion
                            continue;
                        }

                        var latitude = th.Latitude;
                        var longitude = th.Longitude;
                        // Unwraps a dateline crossing by adding or subtracting the dateline's
                        // range, so the polyline continues instead of jumping. lastLongitude keeps
                        // the unwrapped value, so later points stay on the same side.
                        var crossing = dateline.NumericalCrossing(lastLongitude, longitude);

                        if (crossing != DatelineCrossing.None)
                        {
                            if (crossing == DatelineCrossing.WestToEast)
                                longitude = longitude + (float)dateline.Range;
                            else
                                longitude = longitude - (float)dateline.Range;
                        }

                        lb.AddPoint(latitude, longitude);
                        lastLongitude = longitude;

                        // At each multiple of segmentLength the current segment is closed, and it
                        // includes this record. For example, with a fresh cache, record 100 ends
                        // the segment covering records 0 to 100.
                        if (i % segmentLength == 0)
                        {
                            if (lb.PointCount > 0)
                            {
                                var segment = lb.ToPolyline();
                                lines.Add(segment);
                            }

                            isFirstPoint = true;
                            lb = new LineBuilder();
                            cntr++;
                            // Stepping i back makes the loop revisit this record as the first
                            // point of the next segment, so consecutive segments share an endpoint
                            // and leave no gap.
                            i -= 1;
                        }
                    }

                    #region Timestamp stuff
                    // This also runs for records outside the redrawn range, so they still get a
                    // marker even though their line comes from the cache.
                    if (timestampList.Count <= i)
                    {
                        tp = new TextPoint(th.Latitude, th.Longitude);
                        tp.Text = th.Log_Time.ToShortTimeString();
                        timestampList.Add(tp);
                    }
                    else
                        tp = timestampList[i];

                    AddTimeStampMarker(tp, th);
                    #endregion
                }

                if (lb.PointCount > 0)
                {
                    var line = lines.LastOrDefault();
                    if (line != null)
                    {
                        var p = line.Points.LastOrDefault();
                        // Moves the tail's first point onto the last point of the last cached
                        // segment, so the tail joins it exactly.
                        lb.SetPoint(0, p.Latitude, p.Longitude);
                    }
                    incompleteSegment = lb.ToPolyline();

                    // A tail of exactly segmentLength points is cached as a finished segment. A
                    // shorter tail is drawn but rebuilt on the next call.
                    if (lb.PointCount == segmentLength)
                    {
                        lines.Add(incompleteSegment);
                        incompleteSegment = null;
                    }
                }
            }

            // Cached segments are added again on every call, because ShowOwnShip resets the layer
            // before drawing.
            foreach (Line line in lines)
                ownShipLayer.AddLine(line, trackLinePresenter);

            if (incompleteSegment != null)
                ownShipLayer.AddLine(incompleteSegment, trackLinePresenter);

            PresentTimeStamps(timeStampresenter, timestampList);
        }

        /// <summary>
        /// Adds the whole list as one collection; its text presenter shows it only while
        /// VisibilityTimeText holds.
        /// </summary>
        private void PresentTimeStamps(GlobeTextPointPresenter timeStampresenter,
            List<TextPoint> pointList)
        {
            var tscol = new PointCollection("Track", pointList);
            tscol.Presenter = timeStampresenter;
            ownShipLayer.AddPoints(tscol);
        }

        private async Task<bool> ShowOwnShipAsync()
        {
            return ShowOwnShip();
        }

        /// <summary>
        /// A hidden track or a missing layer clears both caches, so the next visible draw rebuilds
        /// every segment from the log.
        /// </summary>
        private bool ShowOwnShip()
        {
            if (ownShipLayer != null)
            {
                ownShipLayer.Reset();

                ownShipLayer.Visible = IsVisible;
                if (IsVisible)
                {
                    // Two logged vessel IDs, each with its own cache entries and pen colour.
                    ShowOwnshipTrack("Ownship", PastTrackLinePresenter, PastTrackTextPresenter);
                    ShowOwnshipTrack("Ownship2", PastTrackLinePresenter2, PastTrackTextPresenter2);
                    return true;
                }
            }
            ClearCache();
            return false;
        }

        public void ClearCache()
        {
            trackSegmentCache.Clear();
            trackTimestampeCache.Clear();
        }

        private void AddTimeStampMarker(TextPoint tp, ITrackHistory thp)
        {
            // The indexer overwrites an existing entry for the same record, where Add would fail
            // on a duplicate.
            this.History[thp] = tp;

            var trkPoint = new PointCollection("Track", 1);
            trkPoint[0] = tp;

            var presenterTrkPoint = new TrackPointPresenter(InstrumentPanel.ApplyHeadUpRotation(thp.CoG), thp);
            presenterTrkPoint.VisibilityCheck = this.VisibilityTimeMarks;
            trkPoint.Presenter = presenterTrkPoint;

            ownShipLayer.AddPoints(trkPoint);
        }

        /// <summary>
        /// Markers show below zoom level 5 and text only below 4, so at zoom 4 the markers appear
        /// without their labels.
        /// </summary>
        public bool VisibilityTimeMarks()
        {
            return this.IsTimeStampVisible && GlobeViewer.GlobeController.GlobePresenter.ZoomLevel < 5;
        }

        public bool VisibilityTimeText()
        {
            return this.IsTimeStampVisible && GlobeViewer.GlobeController.GlobePresenter.ZoomLevel < 4;
        }

        /// <summary>
        /// Copies the matching records into a new list while holding Cache.Lock, so the query is
        /// enumerated inside the lock and callers get a snapshot. Vessel IDs compare
        /// case-insensitively, and without an instrument panel the list is empty.
        /// </summary>
        private IEnumerable<ITrackHistory> GetShipTrack(string shipID)
        {
            List<ITrackHistory> thplist = new List<ITrackHistory>();
            if (InstrumentPanel.TheInstrumentPanel != null)
            {
                lock (Cache.Lock)
                {
                    var tracklist = InstrumentPanel.TheInstrumentPanel.VesselTrackLogger.DB.TrackHistory.Where((th) => shipID.Equals(th.Vessel_ID, StringComparison.OrdinalIgnoreCase));
                    thplist.AddRange(tracklist);
                }
            }
            return thplist;
        }

        private void InitialisePresenters()
        {
            ThemeChanged();
        }

        /// <summary>
        /// Pens and presenters are created on first access and rebuilt after ThemeChanged nulls
        /// them, so they pick up the current theme.
        /// </summary>
        public SKPaint PastTrackPen
        {
            get
            {
                if (this.pastTrack == null)
                    pastTrack = AdornerHelper.PenProvider("SOLD-2", S52Brush.CHGRD);
                return pastTrack;
            }
        }

        public SKPaint PastTrack2Pen
        {
            get
            {
                if (this.pastTrack2 == null)
                    pastTrack2 = AdornerHelper.PenProvider("SOLD-2", S52Brush.GREEN);
                return pastTrack2;
            }
        }

        public SkiaGlobeObjectPresenter PastTrackLinePresenter
        {
            get
            {
                if (this.pastTrackLinePresenter == null)
                    pastTrackLinePresenter = new SkiaGlobeObjectPresenter(null, PastTrackPen);
                return pastTrackLinePresenter;
            }
        }

        public SkiaGlobeObjectPresenter PastTrackLinePresenter2
        {
            get
            {
                if (this.pastTrackLinePresenter2 == null)
                    pastTrackLinePresenter2 = new SkiaGlobeObjectPresenter(null, PastTrack2Pen);
                return pastTrackLinePresenter2;
            }
        }

        /// <summary>
        /// The text presenter receives its visibility check here, so a rebuilt presenter keeps the
        /// zoom rule.
        /// </summary>
        public SkiaGlobeTextPointPresenter PastTrackTextPresenter
        {
            get
            {
                if (this.pastTrackTextPresenter == null)
                {
                    pastTrackTextPresenter = new SkiaGlobeTextPointPresenter(PastTrackPen);
                    pastTrackTextPresenter.VisibilityCheck = this.VisibilityTimeText;
                }
                return pastTrackTextPresenter;
            }
        }

        public SkiaGlobeTextPointPresenter PastTrackTextPresenter2
        {
            get
            {
                if (this.pastTrackTextPresenter2 == null)
                {
                    pastTrackTextPresenter2 = new SkiaGlobeTextPointPresenter(PastTrack2Pen);
                    pastTrackTextPresenter2.VisibilityCheck = this.VisibilityTimeText;
                }
                return pastTrackTextPresenter2;
            }
        }

        public SKPaint PastTrackTargetPen
        {
            get
            {
                if (this.pastTrackTargetPen == null)
                    pastTrackTargetPen = AdornerHelper.PenProvider("DOTT-2", S52Brush.SILVR);
                return pastTrackTargetPen;
            }
        }

        /// <summary>
        /// Nulls every cached pen and presenter first, then redraws through ShowTracks, whose
        /// drawing reads the properties and rebuilds them for the current theme. Redrawing before
        /// nulling would leave the layers using old-theme objects.
        /// </summary>
        public void ThemeChanged(string theme = null)
        {
            pastTrack = null;
            pastTrack2 = null;
            pastTrackLinePresenter = null;
            pastTrackLinePresenter2 = null;
            pastTrackTextPresenter2 = null;
            pastTrackTextPresenter = null;
            pastTrackTargetPen = null;
            ShowTracks();
        }
    }
}
