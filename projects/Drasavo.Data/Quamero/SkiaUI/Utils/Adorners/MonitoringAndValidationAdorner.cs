/*
 * Draws a route safety zone and the chart features that validation flagged inside it onto a Skia
 * canvas. Validation results arrive keyed by dataset and feature and are merged into Results.
 * GatherResultsByAlertType then sorts them into danger and warning sets of areas, lines and points
 * for each dataset, plus flat sets of grid and minimum-value features. On each Render, when the
 * adorner is enabled and the view scale is at most 125000, the zone is rebuilt, either from every
 * planned leg or from the single monitored leg. The zone is drawn, areas and lines are clipped to
 * it, and points are drawn after the clip is lifted. Danger areas of all datasets are merged into
 * one path only when RefreshRequired is set, and that path and the dataset order are reused until
 * then.
 */
using Drasavo.Data.ENC;
using Drasavo.Data.IHO;
using Drasavo.Data.Navigation;
using Drasavo.Data.Query;
using Drasavo.IO.NMEA.Instruments;
using Drasavo.IO.SHP;
using Drasavo.IO.Spatial;
using Drasavo.Navigation;
using Quamero.Data.IHO.Model;
using Quamero.Data.S100;
using Quamero.Data.S101;
using Quamero.SkiaUI.GlobeViewer;
using Quamero.SkiaUI.S101ENCProvider;
using Quamero.SkiaUI.S57ENCProvider;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using SkiaSharp;
using Quamero.GlobeViewer.GlobeView;
using ValidationMode = Drasavo.Data.ENC.ENCValidator.ValidationMode;
using AlertPriority = Quamero.Data.IHO.AlertPriority;

namespace Quamero.SkiaUI.Utils.Adorners
{
    /// <summary>
    /// The ValidationMode given at construction decides whether the zone comes from the legs
    /// (Planning) or from the leg stored by UpdateMonitoringArea. It also decides whether new
    /// results replace the old ones (Monitoring) or are added to them.
    /// </summary>
    public class MonitoringAndValidationAdorner : AdornerBase
    {
        /// <summary>
        /// When null, the zone is always filled. When set, the zone is filled only while it returns
        /// true. Validation results are plotted either way.
        /// </summary>
        public Func<bool> ShowSafetyZone;
        
        private readonly SkiaHelperExtensions skiaHelperExtension;
        /// <summary>
        /// start, end and proximity are written only by UpdateMonitoringArea and are read back
        /// through StartPoint, EndPoint and Proximity when Render builds the monitored zone.
        /// </summary>
        private GPoint start;
        private GPoint end;
        private double proximity;
        private readonly ValidationMode validationMode;
        /// <summary>
        /// Dataset, then flagged feature, then point pairs. Grouping and drawing read only the
        /// dataset and feature keys.
        /// </summary>
        private readonly Dictionary<IDataSetDiscovery, Dictionary<ICellFeature, HashSet<PointPair>>> results;
        private readonly List<RouteLeg> legs = new List<RouteLeg>();
        /// <summary>
        /// The six per-dataset alert collections get a key for every grouped dataset in
        /// GatherResultsByAlertType before any feature is grouped, so the Group methods index them
        /// without checking.
        /// </summary>
        private readonly Dictionary<S100_DatasetDiscovery, HashSet<Shape>> dangerAreas = new Dictionary<S100_DatasetDiscovery, HashSet<Shape>>();
        private readonly Dictionary<S100_DatasetDiscovery, HashSet<Shape>> dangerLines = new Dictionary<S100_DatasetDiscovery, HashSet<Shape>>();
        private readonly Dictionary<S100_DatasetDiscovery, HashSet<GPoint>> dangerPoints = new Dictionary<S100_DatasetDiscovery, HashSet<GPoint>>();
        /// <summary>
        /// Holds IShape rather than Shape because S-100 GML surfaces may put GM_CircleByCenterPoint
        /// arcs here next to ordinary shapes.
        /// </summary>
        private readonly Dictionary<S100_DatasetDiscovery, HashSet<IShape>> warningAreas = new Dictionary<S100_DatasetDiscovery, HashSet<IShape>>();
        private readonly Dictionary<S100_DatasetDiscovery, HashSet<Shape>> warningLines = new Dictionary<S100_DatasetDiscovery, HashSet<Shape>>();
        private readonly Dictionary<S100_DatasetDiscovery, HashSet<GPoint>> warningPoints = new Dictionary<S100_DatasetDiscovery, HashSet<GPoint>>();
        /// <summary>
        /// Reused by every CreateMonitoringZone call and reset each time, so it holds only the most
        /// recently built leg rectangle. Outside Planning mode it is the ClipPath.
        /// </summary>
        private readonly SKPath monitorZonePath = new SKPath();
        /// <summary>
        /// In Planning mode, each leg rectangle is appended as its own contour with AddPath rather
        /// than by a boolean union.
        /// </summary>
        private readonly SKPath clipPath = new SKPath();
        private readonly HashSet<GridFeature> gridFeatures = new HashSet<GridFeature>();
        private readonly HashSet<MinValueFeature> minValueFeatures = new HashSet<MinValueFeature>();
        /// <summary>
        /// Rebuilt only on refresh, and replaced by the path that each union Op returns.
        /// </summary>
        private SKPath combinedDangerArea = new SKPath();
        /// <summary>
        /// The region inside which a dataset's danger areas are kept. It starts as the whole zone
        /// and may shrink or become empty while datasets are walked.
        /// </summary>
        private SKPath newClip;
        /// <summary>
        /// Datasets with danger-area keys, sorted by MinimumDisplayScale ascending. It is
        /// recomputed only on refresh and sets the per-dataset paint order.
        /// </summary>
        private List<S100_DatasetDiscovery> orderedCells = new List<S100_DatasetDiscovery>();
        public MonitoringAndValidationAdorner(IGISView globeView, ValidationMode validationMode, SkiaHelperExtensions skiaHelperExtension) : base(globeView) {
            this.validationMode = validationMode;
            results = new Dictionary<IDataSetDiscovery, Dictionary<ICellFeature, HashSet<PointPair>>>();
            this.skiaHelperExtension = skiaHelperExtension;
        }
     
        /// <summary>
        /// Invoked at the top of every Render, before the enabled and scale checks.
        /// </summary>
        public Action OnEnabled { get; set; }
        public ValidationMode ValidationMode { get { return validationMode; } }

        /// <summary>
        /// In Monitoring mode each call starts from nothing: Clear drops zone, legs, results and
        /// grouped sets, and grouping plus a redraw follow at once. In other modes results
        /// accumulate and wait for CompletePlanValidation. Example: if feature F already holds {a}
        /// and the call brings F with {a, b}, F ends with {a, b}.
        /// </summary>
        public void AddValidationResults(Dictionary<IDataSetDiscovery, Dictionary<ICellFeature, HashSet<PointPair>>> results) {
            if (ValidationMode == ValidationMode.Monitoring) {
                Clear();
                Results.Clear();
            }
            foreach (var result in results)
            {
                // A dataset with no features never gets a key, so it is never grouped or painted.
                if (!result.Value.Any())
                    continue;
                if (!Results.ContainsKey(result.Key))
                    Results.Add(result.Key, new Dictionary<ICellFeature, HashSet<PointPair>>());
                var obstacles = Results[result.Key];
                var items = result.Value;
                foreach (var item in items) {
                    var dangerKey = item.Key;
                    var dangerValue = item.Value;
                    HashSet<PointPair> dangers;
                    if (!obstacles.TryGetValue(dangerKey, out dangers))
                    {
                        // The first time a feature is seen, the incoming set instance itself is
                        // stored, so later merges for that feature add into the caller's set
                        // object.
                        obstacles[dangerKey] = dangerValue;    
                    }
                    else {
                        foreach (var danger in dangerValue) {
                            dangers.Add(danger);
                        }
                    }
                }
            }

            if (ValidationMode == ValidationMode.Monitoring)
                CompletePlanValidation();
        }
        
        /// <summary>
        /// Adds into the existing alert sets without clearing them first. In Planning mode no
        /// redraw is requested here, so the caller has to trigger one.
        /// </summary>
        public void CompletePlanValidation() {
            GatherResultsByAlertType();
            if(ValidationMode != ValidationMode.Planning)
                InvalidateVisual();
        }

        /// <summary>
        /// Resets all state, loads the route's legs, then merges and groups the results.
        /// </summary>
        public void AddRouteValidationResults(Route route, Dictionary<IDataSetDiscovery, Dictionary<ICellFeature, HashSet<PointPair>>> results) {
            Results.Clear();
            Legs.Clear();
            Clear();
            // Legs are added after Clear because Clear also empties Legs.
            foreach (var leg in route.Legs) {
                AddSafetyZoneLeg(leg);
            }
            AddValidationResults(results);
            CompletePlanValidation();
        }

        public Dictionary<IDataSetDiscovery, Dictionary<ICellFeature, HashSet<PointPair>>> Results => results;

        public override void Render(SKCanvas sKCanvas) {
            if (OnEnabled != null)
                OnEnabled();
            // Nothing is drawn above scale 125000: at 1:100000 the zone and results are drawn, at
            // 1:150000 nothing is. Planning rebuilds the zone from the legs every frame so pixel
            // coordinates follow panning and zooming.
            if (IsEnabled && GISView.ViewScale <= 125000) {
                if (ValidationMode == ValidationMode.Planning) {
                    GenerateSafetyZone();
                }
                else if (InstrumentPanel.TheInstrumentPanel != null && InstrumentPanel.TheInstrumentPanel.RouteMonitoring.IsEnabled) {
                    CreateMonitoringZone(StartPoint, EndPoint, Proximity);
                }
                // The zone is filled first so the clipped results are painted over it.
                PlotSafetyZone(sKCanvas);
                PlotValidationResults(sKCanvas);
            }
        }

        /// <summary>
        /// Only stores the leg. The zone is built from these values at the next Render.
        /// </summary>
        public void UpdateMonitoringArea(GPoint startLeg, GPoint endLeg, double proximityLimit) {
            start = startLeg;
            end = endLeg;
            proximity = proximityLimit;
        }

        /// <summary>
        /// When true, paths are built in projected coordinates that do not depend on the view and
        /// are converted to pixels at each draw. When false, paths hold pixel positions from the
        /// view at build time.
        /// </summary>
        public bool UseProjectedCoOrds { get; set; }

        /// <summary>
        /// Builds a rectangle along a rhumb-line leg, proximityLimit metres to each side. angle =
        /// 270 + course points left of track and angle + 180 points right. Example: a due-north leg
        /// of 2000 m with 500 m proximity gives P1 500 m west of start, P3 2000 m north of P1, P2
        /// 500 m east, and P4 2000 m north of P2. The outline runs start, P1, P3, P4, P2, so start
        /// is the midpoint of the rear edge.
        /// </summary>
        public SKPath CreateMonitoringZone(GPoint startLeg, GPoint endLeg, double proximityLimit = 500) {
            // Built with a null argument and used only in the projected branch.
            var projectedConverter = new ProjectedShapeConverter(null);
            // Resetting discards the previous leg, so AddSafetyZone copies the path into clipPath
            // before the next build.
            monitorZonePath.Reset();
            var start = new GeogPosition(startLeg);
            var end = new GeogPosition(endLeg);
            var courseTo = start.RLCourseTo(end);
            // RLDistToKM gives kilometres. Multiplying by 1000 matches OffsetBy, which takes
            // metres.
            var dist = start.RLDistToKM(end) * 1000;
            var pt1 = GISView.GetPixelPoint(start.Point);
            // Bearings can exceed 360 here (for a course of 200, angle is 470 and angle + 180 is
            // 650) and are passed unchanged to RLDestinationKM.
            var angle = 270 + courseTo;
            var mltP1 = OffsetBy(start, proximityLimit, angle);
            var pt2 = GISView.GetPixelPoint(mltP1);
            // P3 and P4 are offset from the side points along the leg's course by the leg's
            // length, which keeps the far edge parallel to the track.
            var mltP3 = OffsetBy(new GeogPosition(mltP1), dist, courseTo);
            var pt3 = GISView.GetPixelPoint(mltP3);
            var mltP2 = OffsetBy(start, proximityLimit, angle + 180);
            var mltP4 = OffsetBy(new GeogPosition(mltP2), dist, courseTo);
            var pt4 = GISView.GetPixelPoint(mltP4);
            var pt5 = GISView.GetPixelPoint(mltP2);
            // The contour is not closed explicitly. Filling and clipping treat it as closed.
            if (UseProjectedCoOrds)
            {
                monitorZonePath.MoveTo(projectedConverter.GetProjectedPoint(start.Point));
                monitorZonePath.LineTo(projectedConverter.GetProjectedPoint(mltP1));
                monitorZonePath.LineTo(projectedConverter.GetProjectedPoint(mltP3));
                monitorZonePath.LineTo(projectedConverter.GetProjectedPoint(mltP4));
                monitorZonePath.LineTo(projectedConverter.GetProjectedPoint(mltP2));
            }
            else
            {
                monitorZonePath.MoveTo(pt1.Convert());
                monitorZonePath.LineTo(pt2.X, pt2.Y);
                monitorZonePath.LineTo(pt3.X, pt3.Y);
                monitorZonePath.LineTo(pt4.X, pt4.Y);
                monitorZonePath.LineTo(pt5.X, pt5.Y);
            }

            return monitorZonePath;
        }

        /// <summary>
        /// Planning uses the union of all leg rectangles. Other modes use the single monitored
        /// rectangle.
        /// </summary>
        public SKPath ClipPath { get { return validationMode != ValidationMode.Planning ? monitorZonePath : clipPath; } }

        public List<RouteLeg> Legs { get { return legs; } }

        public void AddSafetyZoneLeg(RouteLeg leg) {
            Legs.Add(leg);
        }

        public SkiaHelperExtensions SkiaHelperExtension => skiaHelperExtension;

        /// <summary>
        /// Rebuilds the clip from every leg on each render. Each leg's StartPoint and EndPoint must
        /// be GeogPosition instances, because the casts throw otherwise.
        /// </summary>
        private void GenerateSafetyZone() {
            if(clipPath == null)
                return;
            ClipPath.Reset();
            foreach (var leg in Legs) {
                AddSafetyZone(((GeogPosition)leg.StartPoint).Point, ((GeogPosition)leg.EndPoint).Point, leg.Proximity);
            }
        }

        /// <summary>
        /// After this call, monitorZonePath still holds this leg's rectangle, and clipPath holds it
        /// as an extra contour.
        /// </summary>
        private void AddSafetyZone(GPoint startLeg, GPoint endLeg, double proximityLimit = 500) {
            CreateMonitoringZone(startLeg, endLeg, proximityLimit);
            clipPath.AddPath(monitorZonePath);
        }

        /// <summary>
        /// If the callback exists and returns false, the zone fill is skipped. If there is no
        /// callback, the zone is filled unconditionally.
        /// </summary>
        private void PlotSafetyZone(SKCanvas canvas) {
            if (ShowSafetyZone != null)
            {
                if (ShowSafetyZone())
                {
                    using (var paint = SkiaHelperExtension.CreateSafetyZoneBrush())
                    {
                        DrawPath(canvas, paint);
                    }
                }
                return;
            }

            using (var paint = SkiaHelperExtension.CreateSafetyZoneBrush())
            {
                DrawPath(canvas, paint);
            }
        }

        /// <summary>
        /// In projected mode a temporary pixel path is made and disposed for each draw. In pixel
        /// mode ClipPath is drawn directly.
        /// </summary>
        private void DrawPath(SKCanvas canvas, SKPaint paint)
        {
            if (UseProjectedCoOrds)
            {
                var converter = new ShapeConverter(GISView);
                using (var drawingPath = converter.GetPixelPathFromProjectedPath(ClipPath))
                {
                    canvas.DrawPath(drawingPath, paint);
                }
            }
            else
            {
                canvas.DrawPath(ClipPath, paint);
            }
        }

        /// <summary>
        /// Save and Restore limit the zone clip to areas and lines. Points are drawn after Restore,
        /// so flagged points outside the zone still show. The clip is intersected with whatever
        /// clip the canvas already has.
        /// </summary>
        private void PlotValidationResults(SKCanvas sKCanvas) {
            sKCanvas.Save();
            if (UseProjectedCoOrds)
            {
                var converter = new ShapeConverter(GISView);
                using (var drawingPath = converter.GetPixelPathFromProjectedPath(ClipPath))
                {
                    sKCanvas.ClipPath(drawingPath);
                }
            }
            else
                sKCanvas.ClipPath(ClipPath);

            PlotAreasAndLines(sKCanvas);
            sKCanvas.Restore();
            PlotPoints(sKCanvas);
        }

        /// <summary>
        /// Resets zone geometry, legs, results, all grouped sets and the flat feature sets, and
        /// re-enables the adorner. combinedDangerArea, orderedCells and RefreshRequired are left as
        /// they are until the next refresh.
        /// </summary>
        public void Clear() {
            // ClipPath resolves by mode, so this resets clipPath in Planning mode and
            // monitorZonePath otherwise.
            ClipPath.Reset();
            monitorZonePath.Reset();
            Legs.Clear();
            Results.Clear();
            IsEnabled = true;
            dangerAreas.Clear();
            dangerLines.Clear();
            dangerPoints.Clear();
            warningAreas.Clear();
            warningLines.Clear();
            warningPoints.Clear();
            gridFeatures.Clear();
            minValueFeatures.Clear();
        }

        /// <summary>
        /// Every key in Results must be an S100_DatasetDiscovery, because both the ordering and the
        /// loop cast to it. Each feature goes to the first matching runtime type in this order:
        /// S101Feature, S-57 Feature, IGMLFeature, GridFeature, MinValueFeature. Features of any
        /// other type are ignored.
        /// </summary>
        private void GatherResultsByAlertType() {
            if (results == null) 
                return;
            
            // This order only affects grouping. Paint order comes from orderedCells, which is
            // computed on refresh.
            var dSetDiscoveries = Results.Keys.OrderBy(ds => ((S100_DatasetDiscovery) ds).DataCoverage.MinimumDisplayScale).ToList();
            if (dSetDiscoveries == null) 
                return;
            foreach (S100_DatasetDiscovery item in dSetDiscoveries) {
                // An exception stops grouping of that dataset's remaining features and is
                // swallowed, and the loop moves on to the next dataset.
                try {
                    if (!dangerAreas.ContainsKey(item))
                        dangerAreas.Add(item, new HashSet<Shape>());
                    if (!dangerLines.ContainsKey(item))
                        dangerLines.Add(item, new HashSet<Shape>());
                    if (!dangerPoints.ContainsKey(item))
                        dangerPoints.Add(item, new HashSet<GPoint>());
                    if (!warningAreas.ContainsKey(item))
                        warningAreas.Add(item, new HashSet<IShape>());
                    if (!warningLines.ContainsKey(item))
                        warningLines.Add(item, new HashSet<Shape>());
                    if (!warningPoints.ContainsKey(item))
                        warningPoints.Add(item, new HashSet<GPoint>());

                    var cellFeatures = results[item];
                    foreach (var feature in cellFeatures.Keys) {
                        var s101Feature = feature as S101Feature;
                        if (s101Feature != null) {
                            GroupS101CellFeatures(item, s101Feature);
                            continue;
                        }
                        var s57Feature = feature as Feature;
                        if (s57Feature != null) {
                            GroupS57CellFeatures(item, s57Feature);
                            continue;
                        }

                        var s100Feature = feature as IGMLFeature;
                        if (s100Feature != null) {
                            GroupS100GMLCellFeatures(item, s100Feature);
                            continue;
                        }
                        // Grid and minimum-value features are not kept per dataset. They are drawn
                        // as labelled symbols in PlotPoints.
                        var gridFeature = feature as GridFeature;
                        if(gridFeature != null) {
                            gridFeatures.Add(gridFeature);
                            continue;
                        }
                        var minValueFeature = feature as MinValueFeature;
                        if(minValueFeature != null) {
                            minValueFeatures.Add(minValueFeature);
                        }
                    }
                } catch { }
            }
        }

        /// <summary>
        /// Alarm priority goes to the danger sets, and every other priority goes to the warning
        /// sets. Areas use only the first shape, lines add every shape, and points and nodes use
        /// the first point of the first shape. Other primitives are ignored.
        /// </summary>
        private void GroupS57CellFeatures(S100_DatasetDiscovery cell, Feature s57Feature) {
            var priority = CellValidator.GetAlertPriority(s57Feature);
            var shapes = s57Feature.Shapes;
            switch (s57Feature.GeometricPrimitive) {
                case Quamero.Data.IHO.GeometricPrimitive.Area:
                    if(priority == AlertPriority.Alarm)
                        dangerAreas[cell].Add(shapes[0]);
                    else
                        warningAreas[cell].Add(shapes[0]);
                    break;
                case Quamero.Data.IHO.GeometricPrimitive.Line:
                    if (priority == AlertPriority.Alarm) {
                        foreach (var line in shapes) {
                            dangerLines[cell].Add(line);
                        }
                    }
                    else {
                        foreach (var line in shapes) {
                            warningLines[cell].Add(line);
                        }
                    }
                    break;
                case Quamero.Data.IHO.GeometricPrimitive.Point:
                case Quamero.Data.IHO.GeometricPrimitive.Node:
                    if (priority == AlertPriority.Alarm)
                        dangerPoints[cell].Add(shapes[0].Points[0]);
                    else
                        warningPoints[cell].Add(shapes[0].Points[0]);
                    break;
            }
        }

        /// <summary>
        /// S-101 features carry one Shape, and a null shape adds nothing. Surface maps to areas,
        /// Curve to lines, and Point and Meta to the shape's first point.
        /// </summary>
        private void GroupS101CellFeatures(S100_DatasetDiscovery cell, S101Feature s101Feature) {
            var priority = CellValidator.GetAlertPriority(s101Feature);
            var shape = s101Feature.Shape;
            if (shape != null) {
                switch (s101Feature.GeometricPrimitive) {
                    case Quamero.Data.S101.GeometricPrimitive.Surface:
                        if (priority == AlertPriority.Alarm)
                            dangerAreas[cell].Add(shape);
                        else
                            warningAreas[cell].Add(shape);
                        break;
                    case Quamero.Data.S101.GeometricPrimitive.Curve:
                        if (priority == AlertPriority.Alarm)
                            dangerLines[cell].Add(shape);
                        else
                            warningLines[cell].Add(shape);
                        break;
                    case Quamero.Data.S101.GeometricPrimitive.Point:
                    case Quamero.Data.S101.GeometricPrimitive.Meta:
                        if (priority == AlertPriority.Alarm)
                            dangerPoints[cell].Add(shape.Points[0]);
                        else
                            warningPoints[cell].Add(shape.Points[0]);
                        break;
                }
            }
        }

        /// <summary>
        /// No priority is looked up, so every GML geometry becomes a warning. For a surface, the
        /// exterior must be a GM_CompositeCurve, and each of its curves is added separately.
        /// Circles are kept as GM_CircleByCenterPoint so they can be drawn as arcs. Interior
        /// boundaries are not read.
        /// </summary>
        private void GroupS100GMLCellFeatures(S100_DatasetDiscovery cell, IGMLFeature feature) {
            foreach (var item in feature.Geometries.Values) {
                var pt = item as GM_Point;
                if (pt != null) {
                    warningPoints[cell].Add(pt.AsGeogPosition.Point);
                    continue;
                }
                var line = item as GM_Curve;
                if (line != null)
                {
                    warningLines[cell].Add(((GM_Object)line).Shape);
                    continue;
                }
                var area = item as GM_Surface;
                if (area != null)
                {
                    foreach (var curve in ((GM_CompositeCurve)area.Exterior).Curves)
                    {
                        if (curve.Curve_Segment is GM_CircleByCenterPoint)
                        {
                            GM_CircleByCenterPoint circle = (GM_CircleByCenterPoint)curve.Curve_Segment;
                            warningAreas[cell].Add(circle);
                        }
                        else
                            warningAreas[cell].Add(((GM_Object)curve).Shape);
                    }
                }
            } 
        }

        /// <summary>
        /// RefreshRequired comes from AdornerBase. Between refreshes the last danger union and
        /// dataset order are reused every frame. For each dataset, danger lines are painted first,
        /// then warning areas and lines. The combined danger area is painted last, so it sits on
        /// top.
        /// </summary>
        private void PlotAreasAndLines(SKCanvas sKCanvas) {
            if(RefreshRequired) {
                GenerateSingleCombinedDangerAreaForMonitoredRegion();
                RefreshRequired = false;
            }
            foreach (var cell in orderedCells) {
               PaintCellDangers(sKCanvas, cell);
               PaintCellWarnings(sKCanvas, cell);
            }
            using (var sKPen = SkiaHelperExtension.CreateAlarmAreaBrush()) {
                using (var sKInnerPen = SkiaHelperExtension.CreateAlarmPen()) {
                    PaintArea(sKCanvas, combinedDangerArea, sKPen, sKInnerPen);
                }
            }
        }

        /// <summary>
        /// Paths and pens are created per frame and disposed after each draw. Warning areas and
        /// lines both get the outer pen, then the inner pen over it.
        /// </summary>
        private void PaintCellWarnings(SKCanvas sKCanvas, S100_DatasetDiscovery cell) {
            var warningAreaPaths = GetWarningAreaPaths(cell);
            foreach (var path in warningAreaPaths) {
                using (path) {
                    using (var warningPen = SkiaHelperExtension.CreateWarningOuterPen()) {
                        using (var innerPen = SkiaHelperExtension.CreateIWarningInnerPen()) {
                            PaintArea(sKCanvas, path, warningPen, innerPen);
                        }
                    }
                }
            }
            var warningLinePaths = GetWarningLinePaths(cell);
            foreach (var path in warningLinePaths) {
                using (path) {
                    using (var warningPen = SkiaHelperExtension.CreateWarningOuterPen()) {
                        using (var innerPen = SkiaHelperExtension.CreateIWarningInnerPen()) {
                            PaintLine(sKCanvas, warningPen, path, innerPen);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only danger lines are painted per dataset. Danger areas are painted once through
        /// combinedDangerArea.
        /// </summary>
        private void PaintCellDangers(SKCanvas sKCanvas, S100_DatasetDiscovery cell) {
            var dangerLinePaths = GetDangerLinePaths(cell);
            foreach (var path in dangerLinePaths) {
                using (path) {
                    using (var sKPen = SkiaHelperExtension.CreateAlarmPen()) {
                        PaintLine(sKCanvas, sKPen, path);
                    }
                }
            }
        }

        /// <summary>
        /// In projected mode the path is converted to pixels, and the converted path is drawn and
        /// then disposed.
        /// </summary>
        private void PaintArea(SKCanvas sKCanvas, SKPath path, SKPaint skPen, SKPaint innerPen = null) {
            if (UseProjectedCoOrds)
            {
                var converter = new ShapeConverter(GISView);
                using (var pixelPath = converter.GetPixelPathFromProjectedPath(path))
                {
                    sKCanvas.DrawPath(pixelPath, skPen);
                    if (innerPen != null)
                    {
                        sKCanvas.DrawPath(pixelPath, innerPen);
                    }
                }
            }
            else
            {
                sKCanvas.DrawPath(path, skPen);
                if (innerPen != null)
                {
                    sKCanvas.DrawPath(path, innerPen);
                }
            }
        }

        /// <summary>
        /// In pixel mode the path passed in is disposed here after drawing. In projected mode only
        /// the temporary pixel copy is disposed.
        /// </summary>
        private void PaintLine(SKCanvas sKCanvas, SKPaint sKPen, SKPath path, SKPaint innerPen = null) {
            if (UseProjectedCoOrds)
            {
                var converter = new ShapeConverter(GISView);
                using (var pixelPath = converter.GetPixelPathFromProjectedPath(path))
                {
                    sKCanvas.DrawPath(pixelPath, sKPen);
                    if (innerPen != null)
                    {
                        sKCanvas.DrawPath(pixelPath, innerPen);
                    }
                }
            }
            else
            {
                using (path)
                {
                    sKCanvas.DrawPath(path, sKPen);
                    if (innerPen != null)
                    {
                        sKCanvas.DrawPath(path, innerPen);
                    }
                }
            }
        }

        /// <summary>
        /// Symbols and labels are positioned from the current view on every call. Grid and
        /// minimum-value features get the INFORM01 symbol, and their DisplayText is drawn at size
        /// 30 at the same pixel point.
        /// </summary>
        private void PlotPoints(SKCanvas sKCanvas) {
            foreach (var cell in dangerPoints.Keys) {
                foreach (var pt in dangerPoints[cell]) {
                    HighlightPoint(sKCanvas, AlertPriority.Alarm, pt);
                }
            }
            foreach (var cell in warningPoints.Keys) {
                foreach (var pt in warningPoints[cell]) {
                    HighlightPoint(sKCanvas, AlertPriority.Warning, pt);
                }
            }

            foreach (var feature in gridFeatures) {
                Vector2 pixelPt;
                var waterLevelAdjustmentfeature = feature as WaterLevelAdjustmentS104Feature;
                if(waterLevelAdjustmentfeature != null) {
                    pixelPt = GISView.GetPixelPoint(((GridFeature)waterLevelAdjustmentfeature).GeogPosition.Point);
                }
                else {
                    pixelPt = GISView.GetPixelPoint(feature.GeogPosition.Point);
                }
                var point = pixelPt.Convert();

                var drawing = ENCTheme.SymbolAsDrawing("INFORM01", 0);
                sKCanvas.DrawPicture(drawing, point);

                using (var tb = AdornerHelper.GetFormattedText(feature.DisplayText, 30, "Arial"))
                {
                    sKCanvas.DrawText(tb, (float)point.X, (float)point.Y, AdornerHelper.TextBrush);
                }
            }

            foreach (var feature in minValueFeatures) {
                var point = GISView.GetPixelPoint(feature.GeogPosition.Point).Convert();
                
                var drawing = ENCTheme.SymbolAsDrawing("INFORM01", 0);
                sKCanvas.DrawPicture(drawing, point);

                using (var tb = AdornerHelper.GetFormattedText(feature.DisplayText, 30, "Arial"))
                {
                    sKCanvas.DrawText(tb, (float)point.X, (float)point.Y, AdornerHelper.TextBrush);
                }
            }
        }

        /// <summary>
        /// Warning and Precaution share the warning highlight, and Alarm uses the danger highlight.
        /// Any other priority draws nothing.
        /// </summary>
        private void HighlightPoint(SKCanvas drawingContext, AlertPriority priority, GPoint pt) {
            var point = GISView.GetPixelPoint(pt).Convert();
            if(priority == AlertPriority.Warning || priority == AlertPriority.Precaution) {
                var drawing = ENCTheme.SymbolAsDrawing("JJWRNHILIT", 0);
                drawingContext.DrawPicture(drawing, point);
            }
            else if (priority == AlertPriority.Alarm) {
                var drawing = ENCTheme.SymbolAsDrawing("DNGHILIT", 0);
                drawingContext.DrawPicture(drawing, point);
            }
        }

        /// <summary>
        /// Walks datasets from the smallest MinimumDisplayScale up and unions each one's danger
        /// areas, clipped to newClip, into combinedDangerArea. Each dataset's own areas are clipped
        /// with newClip as it stood before that dataset's coverage is considered. The walk stops
        /// once the datasets seen so far cover the whole zone, and newClip is then left empty.
        /// </summary>
        private void GenerateSingleCombinedDangerAreaForMonitoredRegion() {

            List<S100_DatasetDiscovery> discoveries = new List<S100_DatasetDiscovery>();
            combinedDangerArea.Reset();
            newClip = ClipPath;
            orderedCells = dangerAreas.Keys.OrderBy(ds => ds.DataCoverage.MinimumDisplayScale).ToList();
            if(orderedCells.Count > 0) {
                // Example: usage bands 3, 4 and 5 give 3. The datasets with bands 4 and 5 then
                // make newClip the zone minus their coverage.
                var minUsageBand = (int) orderedCells.Min(v => v.UsageBand);
                for (int i = 0; i < orderedCells.Count; i++) {
                    var cell = orderedCells[i];
                    discoveries.Add(cell);
                    using (var combinedDangerPath = CombineDangerPaths(cell)) {
                        if (combinedDangerPath == null)
                            continue;
                        combinedDangerArea = combinedDangerPath.Op(combinedDangerArea, SKPathOp.Union);
                    }
                    using (var PathFromDataSetDiscovery =CreatePathFromDataSetDiscovery(cell)) {
                        if (minUsageBand < (int) cell.UsageBand) {
                            // Each difference is taken from the full ClipPath, so newClip reflects
                            // only the latest such dataset's coverage.
                            newClip = ClipPath.Op(PathFromDataSetDiscovery, SKPathOp.Difference);
                        }
                    }

                    if(discoveries.Count > 0 && MonitorZoneIsCoveredBy(discoveries)) {
                        newClip = new SKPath();
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// May return null, and the caller skips the dataset when it does.
        /// </summary>
        private SKPath CombineDangerPaths(S100_DatasetDiscovery cell) {
            var area = GetDangerAreaPaths(cell);
            return SkiaHelperExtension.CombineClippedAreas(area, newClip);
        }

        /// <summary>
        /// Returns an empty set when the dataset has no entry. In pixel mode, polygons outside the
        /// view are dropped.
        /// </summary>
        private HashSet<SKPath> GetDangerAreaPaths(S100_DatasetDiscovery cell) {
            HashSet<SKPath> list = new HashSet<SKPath>();
            HashSet<Shape> shapes;
            if (dangerAreas.TryGetValue(cell, out shapes)) {
                foreach (var shape in shapes)
                {
                    var linePath = GetPolygonPathFromShape(shape, true);
                    if (linePath != null)
                        list.Add(linePath);
                }
            }
            return list;
        }

        /// <summary>
        /// Unions the coverage outlines of the given cells, walks consecutive entries of the
        /// union's point list as edges, and intersects each edge with the leg in pixel space. A hit
        /// counts only inside the leg's bounding box. Example: leg (0,0) to (100,0), an edge
        /// crossing at (40,0), start inside coverage: the result is endLeg then the geographic
        /// point of (40,0).
        /// </summary>
        public List<GPoint> SegmentTestLineNotCoveredBy(GPoint startLeg, GPoint endLeg, List<S100_DatasetDiscovery> cells) {
            var intersections = new List<GPoint>();
            var start = GISView.GetPixelPoint(startLeg).ConvertToGPoint();
            var end = GISView.GetPixelPoint(endLeg).ConvertToGPoint();
            var minX = Math.Min(start.x, end.x);
            var maxX = Math.Max(start.x, end.x);
            var minY = Math.Min(start.y, end.y);
            var maxY = Math.Max(start.y, end.y);

            var bounds = new GBounds(minX, minY, maxX, maxY);
            var path = new SKPath();
            for (int i = 0; i < cells.Count; i++) {
                var cell = cells[i];
                using (var cellPath = CreatePathFromDataSetDiscovery(cell)) {
                  // Op returns a new path each time, which becomes the running union.
                  path  = path.Op(cellPath, SKPathOp.Union);
                }
            }
            for (int i = 0; i < path.Points.Count() - 1; i++) {
                var p1 = new GPoint(path.Points[i].X, path.Points[i].Y);
                var p2 = new GPoint(path.Points[i + 1].X, path.Points[i + 1].Y);

                if(EquationOfLine.TryIntersect(start, end, p1, p2, out GPoint intersection) && bounds.Contains(intersection)) {
                    // One must be within
                    if (path.Contains((float)start.x, (float)start.y)) {
                        intersections.Add(endLeg);
                    }
                    else if(path.Contains((float)end.x, (float)end.y)) {
                        intersections.Add(startLeg);
                    }

                    var inter = GISView.GetGeographicPoint(intersection.x, intersection.y);
                    intersections.Add(inter);
                }
            }
            path.Dispose();
            return intersections;
        }

        // Test for complete coverage
        public bool MonitorZoneIsCoveredBy(List<S100_DatasetDiscovery> cells) {
            var complete = false;
            var path = new SKPath();
            path.AddPath(ClipPath);
            for (int i = 0; i < cells.Count; i++) {
                var cell = cells[i];
                using (var cellPath = CreatePathFromDataSetDiscovery(cell)) {
                    path = path.Op(cellPath, SKPathOp.Difference);
                }

                if (path.PointCount == 0) {
                    path.Dispose();
                    return true;
                }
            }
            path.Dispose();
            return complete;
        }

        private HashSet<SKPath> GetDangerLinePaths(S100_DatasetDiscovery cell) {
            HashSet<SKPath> list = new HashSet<SKPath>();
            HashSet<Shape> shapes;
            if (dangerLines.TryGetValue(cell, out shapes)) {
                foreach (var shape in shapes) {
                    var linePath = GetLinePathFromShape(shape, true);
                    if(linePath != null)
                        list.Add(linePath);
                }
            }
            return list;
        }

        /// <summary>
        /// Circles become arcs in pixel space: with centre (200,150) and radius 40 the bounding
        /// rectangle is (160,110) to (240,190). AddArc takes StartAngle and AngularDistance in
        /// degrees, and the arc is left open.
        /// </summary>
        private HashSet<SKPath> GetWarningAreaPaths(S100_DatasetDiscovery cell) {
            HashSet<SKPath> list = new HashSet<SKPath>();
            HashSet<IShape> shapes;
            if (warningAreas.TryGetValue(cell, out shapes)) {
                foreach (var feature in shapes) {
                    var shape = feature as Shape;
                    if (shape != null) {
                        var linePath = GetPolygonPathFromShape(shape, true);
                        if (linePath != null)
                            list.Add(linePath);
                    } else {
                        var circle = feature as GM_CircleByCenterPoint;
                        if (circle != null) {
                            var centre = GISView.GetPixelPoint(circle.Center.Point);
                            var radius = (float)GISView.GetPixelRadius(circle.Center.Point, circle.Radius);
                            var rect = new SKRect(centre.X - radius, centre.Y - radius, centre.X + radius, centre.Y + radius);
                            var skPath = new SKPath();
                            skPath.AddArc(rect, circle.StartAngle, circle.AngularDistance);
                            list.Add(skPath);
                        }
                    }
                }
            }
            return list;
        }

        private HashSet<SKPath> GetWarningLinePaths(S100_DatasetDiscovery cell) {
            HashSet<SKPath> list = new HashSet<SKPath>();
            HashSet<Shape> shapes;
            if (warningLines.TryGetValue(cell, out shapes)) {
                foreach (var shape in shapes) {
                    var linePath = GetLinePathFromShape(shape, true);
                    if (linePath != null)
                        list.Add(linePath);
                }
            }
            return list;
        }

        /// <summary>
        /// The view-intersection filter applies only in pixel mode, where a path whose points fail
        /// converter.Contains is dropped. Projected paths are never filtered.
        /// </summary>
        private SKPath GetLinePathFromShape(Shape shape, bool viewMustIntersect = false)
        {
            SKPath drawingPath = null;
            if (UseProjectedCoOrds)
            {
                var projectedConverter = new ProjectedShapeConverter(null);
                drawingPath = projectedConverter.GetLinePathFromShape(shape);
            }
            else
            {
                var converter = new ShapeConverter(GISView);
                drawingPath = converter.GetLinePathFromShape(shape);
                if (viewMustIntersect && !converter.Contains(drawingPath.Points))
                    return null;
            }

            return drawingPath;
        }

        /// <summary>
        /// Same view filter as GetLinePathFromShape, applied to a polygon path.
        /// </summary>
        private SKPath GetPolygonPathFromShape(Shape shape, bool viewMustIntersect = false)
        {
            SKPath drawingPath = null;
            if (UseProjectedCoOrds)
            {
                var projectedConverter = new ProjectedShapeConverter(null);
                drawingPath = projectedConverter.GetPolygonPathFromShape(shape);
            }
            else
            {
                var converter = new ShapeConverter(GISView);
                drawingPath = converter.GetPolygonPathFromShape(shape);
                if (viewMustIntersect && !converter.Contains(drawingPath.Points))
                    return null;
            }
            return drawingPath;
        }

        /// <summary>
        /// Turns a dataset's coverage line string into one closed polygon in pixel or projected
        /// coordinates. The caller owns and disposes the result.
        /// </summary>
        private SKPath CreatePathFromDataSetDiscovery(S100_DatasetDiscovery item)
        {
            var path = new SKPath();
            var points = GM_Point.CreatePointsFromLineString(item.DataCoverage.LineString);
            var drawingPoints = new SKPoint[points.Count];
            for (int i = 0; i < points.Count; i++)
            {
                var point = points[i];
                if (UseProjectedCoOrds)
                {
                    var projectedConverter = new ProjectedShapeConverter(null);
                    drawingPoints[i] = projectedConverter.GetProjectedPoint(point.GPoint);
                }
                else
                {
                    drawingPoints[i] = GISView.GetPixelPoint(point.GPoint).Convert();
                }
            }
            path.AddPoly(drawingPoints, true);
            return path;
        }

        /// <summary>
        /// Converts metres to kilometres for RLDestinationKM, so 500 m becomes 0.5 km.
        /// </summary>
        private GPoint OffsetBy(GeogPosition basePt, double m, double bearing)
        {
            return GeogPosition.RLDestinationKM(basePt, bearing, m / 1000, false).Point;
        }

        /// <summary>
        /// These hold the default GPoint and 0 until UpdateMonitoringArea is called.
        /// </summary>
        public GPoint StartPoint { get { return start; } }
        public GPoint EndPoint { get { return end; } }
        public double Proximity { get { return proximity; } }
    }
}
