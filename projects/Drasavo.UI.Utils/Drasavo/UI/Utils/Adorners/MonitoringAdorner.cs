/*
 * Draws the route-monitoring overlay on a SkiaSharp map canvas. The overlay is a look-ahead region
 * in front of the vessel, plus highlights for chart features, mariner annotations and mariner
 * lines that the route monitoring device reports. Render drives each frame. PlotSafetyZone first
 * builds the region both as an SKPath and as a pixel-space Clipper polygon, then SetupClipper
 * creates the projection and clipper the clipping helpers depend on, and only then are highlights
 * drawn. Area outlines are clipped against higher usage-band cells and against the region polygon,
 * converted back to geographic lines and redrawn. Area shapes are cached per cell and feature
 * across frames, and an outside-operational-area alert is set or reset on the monitor at the end.
 */
using ClipperLib;
using Drasavo.Data;
using Drasavo.Data.ENC.SQLDB;
using Drasavo.Data.Navigation;
using Drasavo.Data.Query;
using Drasavo.IO.NMEA;
using Drasavo.IO.NMEA.AlarmHandling;
using Drasavo.IO.NMEA.Exec;
using Drasavo.IO.NMEA.Instruments;
using Drasavo.IO.Spatial;
using Drasavo.IO.SHP;
using Quamero.Data.IHO;
using Quamero.GlobeViewer.GlobeView;
using static Quamero.GlobeViewer.GlobeView.GlobeData;
using Quamero.SkiaUI.GlobeViewer;
using Quamero.SkiaUI.S57ENCProvider;
using Quamero.SkiaUI.Utils.S100;
using SkiaSharp;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Windows;
using Line = Quamero.GlobeViewer.GlobeView.GlobeData.Line;
using Polygon = Quamero.GlobeViewer.GlobeView.GlobeData.Polygon;
using CellClipper = Quamero.SkiaUI.S57ENCProvider.CellClipper;

namespace Drasavo.UI.Utils.Adorners
{
  public class MonitoringAdorner : AdornerBase
  {
    /// <summary>
    /// Running totals of projected polygon and line vertices, reset to zero at the start of each
    /// Render and incremented in CreateCellPolygonGeometry and CreatePolyline.
    /// </summary>
    private long ploygonPointCount = 0;
    private long linePointCount = 0;

    /// <summary>
    /// Used by GetClippedPermiterLines to deproject clipped points; it is null until SetupClipper
    /// runs, so that method must only be called after SetupClipper.
    /// </summary>
    private Drasavo.Data.Navigation.MercatorProjection projection;
    /// <summary>
    /// Shared clipper reused by GetClippedPermiterLines, which clears it before each use;
    /// SetupClipper replaces it every frame.
    /// </summary>
    private Clipper clipper = new Clipper(0);
    /// <summary>
    /// Counts PlotHighlights calls; the area-shape cache is emptied when it reaches 100.
    /// </summary>
    private int count = 0;

    private GlobePresenter globePresenter;
    private Drasavo.IO.NMEA.Exec.RouteMonitoringDevice monitor;
    private Drasavo.IO.NMEA.Instruments.InstrumentPanel instruments;

    /// <summary>
    /// Per-cell cache of area features to their built ENCPolygon, so GetAreaShape is not rerun for
    /// the same feature on every frame.
    /// </summary>
    private ConcurrentDictionary<IS57ENC, ConcurrentDictionary<Drasavo.Data.IHO.Feature, ENCPolygon>> monitoringCellCache = new ConcurrentDictionary<IS57ENC, ConcurrentDictionary<Drasavo.Data.IHO.Feature, ENCPolygon>>();

    /// <summary>
    /// Holds the most recently constructed adorner; each constructor call overwrites it.
    /// </summary>
    public static MonitoringAdorner TheAdorner { get; private set; }

    public MonitoringAdorner(global::Quamero.SkiaUI.GlobeViewer.GlobePresenter presenter, Drasavo.IO.NMEA.Instruments.InstrumentPanel instrumentPanel) : base(presenter)
    {
      globePresenter = presenter;
      instruments = instrumentPanel;
      // Any AppConfig change is routed to OnPropertyChanged, which only reacts to
      // RouteMonitorShowSearchRegion.
      AppConfig.Current.PropertyChanged += new PropertyChangedEventHandler(OnPropertyChanged);
      TheAdorner = this;
    }

    public GlobePresenter GlobePresenter
    {
      get
      {
        return globePresenter;
      }
    }

    public SKPaint SafetyZoneBrush
    {
      get
      {
        return AdornerHelper.SafetyZoneBrush;
      }
    }

    public SKPaint SafetyZonePen
    {
      get
      {
        return AdornerHelper.SafetyZonePen;
      }
    }

    public SKPaint WarningOuterPen
    {
      get
      {
        return AdornerHelper.WarningOuterPen;
      }
    }

    public SKPaint WarningInnerPen
    {
      get
      {
        return AdornerHelper.WarningInnerPen;
      }
    }

    public SKPaint AlarmBrush
    {
      get
      {
        return AdornerHelper.AlarmBrush;
      }
    }

    public SKPaint AlarmPen
    {
      get
      {
        return AdornerHelper.AlarmPen;
      }
    }

    public global::Quamero.SkiaUI.S57ENCProvider.ENCManager ENCManager { get; set; }

    public Drasavo.IO.NMEA.Exec.RouteMonitoringDevice Monitor
    {
      get
      {
        return monitor;
      }
      set
      {
        // The handler is detached from the old device before attaching to the new one, so
        // replacing or resetting Monitor never leaves duplicate or stale subscriptions.
        if (monitor != null)
        {
          monitor.PropertyChanged -= new PropertyChangedEventHandler(OnPropertyChanged);
        }
        monitor = value;
        if (monitor != null)
        {
          monitor.PropertyChanged += new PropertyChangedEventHandler(OnPropertyChanged);
        }
      }
    }

    public Drasavo.IO.NMEA.Instruments.InstrumentPanel Instruments
    {
      get
      {
        return instruments;
      }
    }

    private SKPath monitorRegionGeom = new SKPath();

    public override void Render(SKCanvas sKCanvas)
    {
      // When the device is using the S-100 cell validator, this adorner draws nothing at all.
      if (Monitor != null && Monitor.Using100CellValidator == true)
      {
        return;
      }
      ploygonPointCount = 0;
      linePointCount = 0;
      // The region is only drawn at scales larger than 1:500000; for example 250000 passes while
      // 1000000 does not.
      bool showSearchRegion = globePresenter.MapScale < 500000;
      IFix fix = instruments.LastFix;
      // Nothing is drawn without a fix, an attached and enabled monitor, and a qualifying scale.
      if (fix != null && monitor != null && monitor.IsEnabled && showSearchRegion)
      {
        try
        {
          // Must run first: it fills monitorRegionGeom, monitorRegionPoly and IsSaftetyZoneInView,
          // which every later step reads.
          PlotSafetyZone(sKCanvas, fix, 0);
          // Creates the projection needed by GetClippedPermiterLines; calling the highlight
          // methods before this would dereference a null projection.
          SetupClipper();
          if (IsSaftetyZoneInView == true)
          {
            // Area features go through the cached, cell-clipped path, while lines and points use
            // the simpler per-feature drawing.
            PlotHighlights(sKCanvas, 0, GeometricPrimitive.Area);
            PlotHighlightsOld(sKCanvas, 0, GeometricPrimitive.Line);
            PlotHighlightsOld(sKCanvas, 0, GeometricPrimitive.Point);
            HighlightMarinerAnnotations(sKCanvas);
            HighlightMarinerLines(sKCanvas, 0);
          }
          // This local count is separate from the count field used by PlotHighlights.
          int count = HighlightOutSideOperational(sKCanvas);
          string key = "OutSideOperationalArea";
          // A positive count raises a caution under a fixed key, and zero clears that same key, so
          // the alert follows the latest frame.
          if (count > 0)
          {
            monitor.SetCaution(AlertType.OutSideOperationalArea, key, "All or part of monitored region is outside the operational area.");
          }
          else
          {
            monitor.ResetAlert(AlertType.OutSideOperationalArea, key);
          }
        }
        catch { }
      }
    }

    private bool IsSaftetyZoneInView { get; set; }

    private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      // Only look-ahead changes on the current monitor and the search-region display setting
      // trigger a redraw; other property changes are ignored.
      if ((sender == monitor && e.PropertyName == "ActiveLookAhead") ||
        (sender == AppConfig.Current && e.PropertyName == "RouteMonitorShowSearchRegion"))
      {
        RefreshAdorner();
      }
    }

    /// <summary>
    /// Returns the point m metres from basePt along a rhumb line on the given bearing; the metres
    /// are converted to kilometres for RLDestinationKM.
    /// </summary>
    private GPoint OffsetBy(GeogPosition basePt, double m, double bearing)
    {
      GeogPosition pp = Drasavo.Data.Navigation.GeogPosition.RLDestinationKM(basePt, bearing, m / 1000.0);
      return pp.Point;
    }

    /// <summary>
    /// Pixel-space outline of the monitored region, with the vessel point repeated at the end; it
    /// is the clip polygon for every Clipper call in this class.
    /// </summary>
    List<IntPoint> monitorRegionPoly = null;
    List<IntPoint> monitorRegionProjetedPoly = null;

    private void PlotSafetyZone(SKCanvas drawingContext, IFix fix, double longOffset)
    {
      // Both the path and the polygons are rebuilt from scratch each frame, because the vessel and
      // view move between renders.
      this.monitorRegionGeom.Reset();
      monitorRegionPoly = null;
      monitorRegionPoly = new List<IntPoint>();
      monitorRegionProjetedPoly = new List<IntPoint>();
      double distnace = 0;
      // Converts ActiveLookAhead from its own units to metres through the ref argument; for
      // example 1 nautical mile becomes 1852.
      Drasavo.Data.Navigation.Units.Distance(monitor.ActiveLookAhead, monitor.ActiveLookAheadUnits, "m", ref distnace);
      double course = instruments.VesselVector.Course;

      GeogPosition pos = new GeogPosition(fix.GeogPosition);

      pos.Longitude += longOffset;

      Vector2 point = GISView.GetPixelPoint(pos.Point);
      this.monitorRegionGeom.MoveTo(point.X, point.Y);
      // Pixel coordinates are truncated to whole numbers for Clipper, so all clipping is accurate
      // to about one pixel.
      IntPoint startingPoint = new IntPoint((long)point.X, (long)point.Y);
      monitorRegionPoly.Add(startingPoint);
      // Course plus 270 points to the port beam; with course 0 this is 270, due west of the
      // vessel.
      double bearing = 270 + course;
      // Port corner at ProximityLimit metres abeam; with a 100 m limit and course 0, it lies 100 m
      // west of the vessel.
      GPoint s = OffsetBy(pos, monitor.ProximityLimit, bearing);
      Vector2 point2 = GISView.GetPixelPoint(s);
      this.monitorRegionGeom.LineTo(point2.X, point2.Y);
      monitorRegionPoly.Add(new IntPoint((long)point2.X, (long)point2.Y));

      // Port corner projected forward along the course by the look-ahead distance; with the 1852 m
      // example it lies 100 m west and 1852 m ahead.
      GPoint e = OffsetBy(new GeogPosition(s), distnace, course);
      Vector2 point3 = GISView.GetPixelPoint(e);
      this.monitorRegionGeom.LineTo(point3.X, point3.Y);
      monitorRegionPoly.Add(new IntPoint((long)point3.X, (long)point3.Y));
      // Adding 180 to the port bearing gives the starboard beam, so e1 mirrors s across the
      // vessel's track.
      GPoint e1 = OffsetBy(pos, monitor.ProximityLimit, bearing + 180);
      GPoint e2 = OffsetBy(new GeogPosition(e1), distnace, course);
      Vector2 point4 = GISView.GetPixelPoint(e2);
      this.monitorRegionGeom.LineTo(point4.X, point4.Y);
      monitorRegionPoly.Add(new IntPoint((long)point4.X, (long)point4.Y));

      // The path ends at the starboard beam corner; together with the vessel point this gives a
      // five-vertex region: vessel, port, port ahead, starboard ahead, starboard.
      Vector2 point5 = GISView.GetPixelPoint(e1);
      this.monitorRegionGeom.LineTo(point5.X, point5.Y);
      monitorRegionPoly.Add(new IntPoint((long)point5.X, (long)point5.Y));

      // Closes the Clipper polygon explicitly by repeating the vessel point; the SKPath is left
      // open.
      monitorRegionPoly.Add(startingPoint);
      GBounds renderCorner = GISView.GetPixelBounds();
      // The vessel position and the four outer corners are tested. A zone that crosses the view
      // with all of these off screen counts as not in view.
      IsSaftetyZoneInView = renderCorner.Contains(point.X, point.Y) || renderCorner.Contains(point2.X, point2.Y) || renderCorner.Contains(point3.X, point3.Y) || renderCorner.Contains(point5.X, point5.Y) || renderCorner.Contains(point4.X, point4.Y);
      // Builds a second copy of the region in projected map coordinates by passing each pixel
      // vertex through GetProjectedPoint.
      foreach (IntPoint p in monitorRegionPoly)
      {
        Vector2 projetedPoint = GISView.GetProjectedPoint(new Vector2(p.X, p.Y));
        IntPoint pp = new IntPoint((long)projetedPoint.X, (long)projetedPoint.Y);
        monitorRegionProjetedPoly.Add(pp);
      }

      // Only the drawing depends on this setting; the region polygons above are still built,
      // because highlight clipping needs them.
      if (AppConfig.Current.RouteMonitorShowSearchRegion == true)
      {
        drawingContext.DrawPath(this.monitorRegionGeom, SafetyZoneBrush);
        drawingContext.DrawPath(this.monitorRegionGeom, SafetyZonePen);
      }
    }

    private void PlotHighlightsOld(SKCanvas skCanvas, double longOffset, GeometricPrimitive geomType)
    {
      try
      {
        if (geomType == GeometricPrimitive.Line)
        {
          // Line highlights are clipped to the region shape on the canvas; the matching Restore is
          // in the finally block, so the clip cannot leak into later drawing even if an exception
          // is thrown.
          skCanvas.Save();
          skCanvas.ClipPath(monitorRegionGeom);
        }
        // Cells are visited in ascending usage band, so highlights from higher-band cells are
        // drawn later, on top.
        foreach (IS57ENC cell in monitor.S57ErrorCells.OrderBy(c => c.UsageBand))
        {
          Dictionary<Drasavo.Data.IHO.Feature, HashSet<PointPair>> results = monitor.ResultsForCell(cell);
          foreach (var item in results)
          {
            if (item.Key.GeometricPrimitive == geomType)
            {
              AlertPriority priority = monitor.GetAlertPriority(item.Key);
              switch (item.Key.GeometricPrimitive)
              {
                case GeometricPrimitive.Point:
                  HighlightPoint(skCanvas, priority, item.Key, item.Value, longOffset);
                  break;
                case GeometricPrimitive.Line:
                  HighlightLine(skCanvas, priority, item.Key, item.Value, longOffset);
                  break;
              }
            }
          }
        }
      }
      catch
      {
      }
      finally
      {
        if (geomType == GeometricPrimitive.Line)
        {
          skCanvas.Restore();
        }
      }
    }

    private void PlotHighlights(SKCanvas drawingContext, double longOffset, GeometricPrimitive geomType)
    {
      try
      {
        if (geomType == GeometricPrimitive.Line)
        {
          drawingContext.Save();
          drawingContext.ClipPath(monitorRegionGeom);
        }
        ConcurrentDictionary<Drasavo.Data.IHO.Feature, ENCPolygon> cellFeatureCache = null;
        ConcurrentBag<IS57ENC> cells = new ConcurrentBag<IS57ENC>();
        // For each error cell, area outlines are split into alarm and caution lists, then each
        // list is clipped and drawn separately.
        foreach (IS57ENC cell in monitor.S57ErrorCells.OrderBy(c => c.UsageBand))
        {
          // Creates an empty feature cache on first sight of a cell; later frames reuse the built
          // shapes.
          if (monitoringCellCache.TryGetValue(cell, out cellFeatureCache) == false)
          {
            cellFeatureCache = new ConcurrentDictionary<Drasavo.Data.IHO.Feature, ENCPolygon>();
            monitoringCellCache.TryAdd(cell, cellFeatureCache);
          }
          cells.Add(cell);
          Dictionary<Drasavo.Data.IHO.Feature, HashSet<PointPair>> results = monitor.ResultsForCell(cell);
          List<Line> warningLines = new List<Line>();
          List<Line> alerLines = new List<Line>();
          foreach (var item in results)
          {
            if (item.Key.GeometricPrimitive == geomType)
            {
              AlertPriority priority = monitor.GetAlertPriority(item.Key);
              switch (item.Key.GeometricPrimitive)
              {
                case GeometricPrimitive.Area:
                  ENCPolygon enc = null;
                  // The area shape is built once per cell and feature, then served from the cache
                  // until a stale-cell eviction or the 100-call reset.
                  if (!cellFeatureCache.TryGetValue(item.Key, out enc))
                  {
                    enc = ENCShapeBuilder.GetAreaShape(item.Key);
                    cellFeatureCache.TryAdd(item.Key, enc);
                  }
                  // Only the outer perimeter of each area is collected; Alarm goes to the alarm
                  // list and every other priority to the caution list.
                  if (priority == AlertPriority.Alarm)
                    alerLines.Add(enc.Perimeter);
                  else
                    warningLines.Add(enc.Perimeter);
                  break;
                case GeometricPrimitive.Line:
                  HighlightLine(drawingContext, priority, item.Key, item.Value, longOffset);
                  break;
                case GeometricPrimitive.Point:
                  HighlightPoint(drawingContext, priority, item.Key, item.Value, longOffset);
                  break;
              }

            }
          }
          foreach (var staleCell in monitoringCellCache.Keys.Except(cells))
          {
            if (monitoringCellCache.TryRemove(staleCell, out cellFeatureCache))
            {
              cellFeatureCache.Clear();
            }
          }
          // Alarm perimeters are clipped against higher-band cells, combined, clipped to the
          // region polygon, turned back into polygons and then filled and stroked.
          foreach (var cellClippedLines in CellClipper.CombinePolygons(this.ClippByCell(cell, alerLines), true))
          {
            foreach (var line in this.GetClippedLine(cellClippedLines.Perimeter))
            {
              Polygon polygon = new Polygon(line);
              foreach (var geom in CreateCellPolygonGeometry(polygon))
              {
                HighlightArea(drawingContext, AlertPriority.Alarm, geom);
              }
            }
          }
          foreach (var cellClippedLines in CellClipper.CombinePolygons(this.ClippByCell(cell, warningLines), true))
          {
            foreach (var line in this.GetClippedLine(cellClippedLines.Perimeter))
            {
              Polygon polygon = new Polygon(line);
              foreach (var geom in CreateCellPolygonGeometry(polygon))
              {
                HighlightArea(drawingContext, AlertPriority.CAUTION, geom);
              }
            }
          }
        }
        // Every 100th call empties the whole shape cache, so area shapes are rebuilt from the
        // chart data on the next frame.
        count++;
        if (count >= 100)
        {
          monitoringCellCache.Clear();
          count = 0;
          System.Diagnostics.Debug.WriteLine("Cache cleard");
        }
      }
      catch
      {
      }
      finally
      {
        // Restores the canvas only when a clip was pushed, mirroring the Save at the start.
        if (geomType == GeometricPrimitive.Line)
        {
          drawingContext.Restore();
        }
      }
    }

    private List<Drasavo.IO.SHP.Shape> GetENCShape(IS57ENC enc)
    {
      using (MemoryStream ms = new MemoryStream(enc.Geom))
      {
        ShapeFileReader shape = new ShapeFileReader();
        while (ms.Position < ms.Length)
        {
          try
          {
            shape.ReadRecord(ms);
          }
          catch
          {
            break;
          }
        }
        return shape.Shapes;
      }
    }

    /// <summary>
    /// Takes ownership of geom and disposes it after drawing; callers must not use the path
    /// afterwards. Priorities other than the three handled here draw nothing.
    /// </summary>
    private void HighlightArea(SKCanvas drawingContext, global::Quamero.Data.IHO.AlertPriority priority, SKPath geom)
    {
      // Cautions are drawn as two strokes, outer then inner, while alarms are filled and then
      // outlined.
      using (geom)
      {
        switch (priority)
        {
          case AlertPriority.ALERT_APPROACHING:
          case AlertPriority.CAUTION:
            drawingContext.DrawPath(geom, WarningOuterPen);
            drawingContext.DrawPath(geom, WarningInnerPen);
            break;
          case AlertPriority.Alarm:
            drawingContext.DrawPath(geom, AlarmBrush);
            drawingContext.DrawPath(geom, AlarmPen);
            break;
        }
      }
    }

    private void HighlightLine(SKCanvas drawingContext, global::Quamero.Data.IHO.AlertPriority priority, Drasavo.Data.IHO.Feature feature, HashSet<PointPair> errors, double longOffset)
    {
      // Traffic separation scheme boundary lines get warning strokes but are skipped entirely at
      // Alarm priority.
      bool isTssd = feature.GeoObjectLabel == global::Quamero.Data.IHO.GeoObjectLabel.TSSBND;
      foreach (var l in ENCShapeBuilder.BuildLine(feature.IsLocatedBy))
      {
        if (l != null)
        {
          using (SKPath geom = CreatePolyline(l, longOffset))
          {
            switch (priority)
            {
              case AlertPriority.ALERT_APPROACHING:
              case AlertPriority.CAUTION:
                drawingContext.DrawPath(geom, WarningOuterPen);
                drawingContext.DrawPath(geom, WarningInnerPen);
                break;
              case AlertPriority.Alarm:
                // continue leaves the using block, so the path is still disposed before the next
                // line is processed.
                if (isTssd)
                  continue;
                drawingContext.DrawPath(geom, AlarmPen);
                break;
            }
          }
        }
      }
    }

    private void HighlightPoint(SKCanvas drawingContext, global::Quamero.Data.IHO.AlertPriority priority, Drasavo.Data.IHO.Feature feature, HashSet<PointPair> errors, double longOffset)
    {
      if (feature.GeoObjectLabel == GeoObjectLabel.DGIHAZ_)
      {
        Drasavo.Data.IHO.IHOENCDataModel.GetShape(feature);
        return;
      }
      // Each point of the feature shape gets a highlight symbol at its pixel position, chosen by
      // priority; Alarm uses DNGHILIT and the two warning priorities use JJWRNHILIT.
      foreach (GPoint p in Drasavo.Data.IHO.IHOENCDataModel.GetShape(feature).Points)
      {
        Vector2 point = GISView.GetPixelPoint(p);
        SKPoint pp = new SKPoint(point.X, point.Y);
        switch (priority)
        {
          case AlertPriority.ALERT_APPROACHING:
          case AlertPriority.CAUTION:
            SKPicture pictWarn = ENCTheme.SymbolAsDrawing("JJWRNHILIT", 0);
            drawingContext.DrawPicture(pictWarn, pp);
            break;
          case AlertPriority.Alarm:
            SKPicture pict = ENCTheme.SymbolAsDrawing("DNGHILIT", 0);
            drawingContext.DrawPicture(pict, pp);
            break;
        }
      }
    }

    private void HighlightMarinerAnnotations(SKCanvas drawingContext)
    {
      // Every mariner annotation reported by the monitor gets the same warning symbol, whatever
      // its priority.
      foreach (AnnotationPoint annoPoint in Monitor.MarinerAnnotationsDetected)
      {
        HighlightAnnotationPoint(drawingContext, annoPoint);
      }
    }

    private void HighlightAnnotationPoint(SKCanvas drawingContext, AnnotationPoint point)
    {
      Vector2 pixelPoint = GISView.GetPixelPoint(point.Point);
      SKPicture pictWarn = ENCTheme.SymbolAsDrawing("JJWRNHILIT", 0);
      drawingContext.DrawPicture(pictWarn, pixelPoint.X, pixelPoint.Y);
    }

    /// <summary>
    /// Mariner lines are first clipped to the region polygon, then drawn with the warning strokes.
    /// </summary>
    private void HighlightMarinerLines(SKCanvas drawingContext, double longOffset)
    {
      List<Line> lines = HighlightMarinerLines();
      PlotHighlightLine(drawingContext, longOffset, lines);
    }

    private int HighlightOutSideOperational(SKCanvas drawingContext)
    {
      return 0;
    }

    private List<global::Quamero.GlobeViewer.GlobeView.GlobeData.Line> HighlightOutSideOperationalAreaNorth()
    {
      List<IntPoint> polyline = new List<IntPoint>();
      foreach (var point in globePresenter.GetOutsideOperationalAreaNorth())
      {
        Vector2 pixelPoint = GISView.GetPixelPoint(point);
        polyline.Add(new IntPoint((long)pixelPoint.X, (long)pixelPoint.Y));
      }
      return this.GetClippedPermiterLines(polyline);
    }

    private List<global::Quamero.GlobeViewer.GlobeView.GlobeData.Line> HighlightMarinerLines()
    {
      List<List<IntPoint>> linesSegments = new List<List<IntPoint>>();
      foreach (var lineData in Monitor.MarinerLinesDetected)
      {
        List<IntPoint> lineSegment = new List<IntPoint>();
        foreach (var point in lineData.AsGPPoints())
        {
          Vector2 pixelPoint = GISView.GetPixelPoint(point);
          lineSegment.Add(new IntPoint((long)pixelPoint.X, (long)pixelPoint.Y));
        }
        linesSegments.Add(lineSegment);
      }
      return this.GetClippedLines(linesSegments);
    }

    /// <summary>
    /// Draws each line with the outer and inner warning pens and returns how many lines were drawn;
    /// an empty list draws nothing and returns zero.
    /// </summary>
    private int PlotHighlightLine(SKCanvas drawingContext, double longOffset, List<global::Quamero.GlobeViewer.GlobeView.GlobeData.Line> lines)
    {
      int count = 0;
      foreach (var line in lines)
      {
        using (SKPath geom = CreatePolyline(line, longOffset))
        {
          drawingContext.DrawPath(geom, WarningOuterPen);
          drawingContext.DrawPath(geom, WarningInnerPen);
        }
        count++;
      }
      return count;
    }

    /// <summary>
    /// Collects the other error cells whose usage band is strictly higher than this cell's, and
    /// hands them with this cell and the lines to CellClipper.Clip. The cell itself and cells of
    /// equal or lower band are excluded.
    /// </summary>
    private List<Line> ClippByCell(IS57ENC cell, List<Line> lines)
    {
      List<IS57ENC> outCells = new List<IS57ENC>();
      foreach (IS57ENC overCell in monitor.S57ErrorCells.OrderBy(c => c.UsageBand))
      {
        if (overCell == cell)
        {
          continue;
        }
        // Strictly greater: a cell in the same usage band is never passed as an overlapping cell.
        if (overCell.UsageBand > cell.UsageBand)
        {
          outCells.Add(overCell);
        }
      }

      return new CellClipper(GISView).Clip(outCells, cell, lines);
    }

    /// <summary>
    /// Projects a geographic line to integer pixel points, then clips it as a closed polygon
    /// against the monitored region.
    /// </summary>
    private List<Line> GetClippedLine(Line line)
    {
      List<IntPoint> clipPoly = new List<IntPoint>();
      foreach (var pp in line.GPoints)
      {
        Vector2 point = GISView.GetPixelPoint(pp);
        clipPoly.Add(new IntPoint((long)point.X, (long)point.Y));
      }
      return GetClippedPermiterLines(clipPoly);
    }

    /// <summary>
    /// Intersects the closed subject polygon with monitorRegionPoly in pixel space, then converts
    /// each result ring back to geographic coordinates. Requires PlotSafetyZone and SetupClipper to
    /// have run this frame.
    /// </summary>
    private List<Line> GetClippedPermiterLines(List<IntPoint> clipPoly)
    {
      List<Line> outPolys = new List<Line>();
      // The shared clipper still holds paths from the previous call, so it is cleared before the
      // new clip and subject paths are added.
      clipper.Clear();
      clipper.AddPath(monitorRegionPoly, PolyType.ptClip, true);
      if (clipper != null)
      {
        clipper.AddPath(clipPoly, PolyType.ptSubject, true);
        List<List<IntPoint>> solution = new List<List<IntPoint>>();
        clipper.Execute(ClipType.ctIntersection, solution);
        foreach (List<IntPoint> pp in solution)
        {
          global::Quamero.GlobeViewer.GlobeView.LineBuilder builder = new global::Quamero.GlobeViewer.GlobeView.LineBuilder();
          foreach (IntPoint p in pp)
          {
            // Pixel, then projected map coordinates, then Mercator deprojection; the deprojected y
            // and x are passed to AddPoint in that order.
            Vector2 pPoint = GISView.GetProjectedPoint(new Vector2(p.X, p.Y));
            GPoint gPoint = new GPoint(pPoint.X, pPoint.Y);
            GPoint dp = projection.Deproject(gPoint);
            builder.AddPoint(dp.y, dp.x);
          }
          global::Quamero.GlobeViewer.GlobeView.GlobeData.Line tpLine = builder.ToPolyline();
          // Each result line is stored reversed, as in GetClippedLines.
          outPolys.Add(tpLine.CloneReverse());
        }
      }
      return outPolys;
    }

    /// <summary>
    /// Called once per Render after PlotSafetyZone; it gives GetClippedPermiterLines a fresh
    /// projection and clipper.
    /// </summary>
    private void SetupClipper()
    {
      projection = new Drasavo.Data.Navigation.MercatorProjection();
      clipper = new Clipper(0);
    }

    /// <summary>
    /// Clips open polylines, rather than closed polygons, against the monitored region, using its
    /// own local clipper and projection so the shared field is not disturbed.
    /// </summary>
    private List<Line> GetClippedLines(List<List<IntPoint>> clipPoly)
    {
      List<Line> outLines = new List<Line>();
      Drasavo.Data.Navigation.MercatorProjection lineProjection = new Drasavo.Data.Navigation.MercatorProjection();
      Clipper lineClipper = new Clipper(0);
      // Subjects are added as open paths; Clipper returns open-path results only through a
      // PolyTree, which is why the solution below is a PolyTree and not a list.
      lineClipper.AddPaths(clipPoly, PolyType.ptSubject, false);
      lineClipper.AddPath(monitorRegionPoly, PolyType.ptClip, true);
      PolyTree solution = new PolyTree();
      // Non-zero fill is used for both subject and clip, so the closed region polygon is treated
      // as solid whatever its winding.
      lineClipper.Execute(ClipType.ctIntersection, solution, PolyFillType.pftNonZero, PolyFillType.pftNonZero);
      foreach (PolyNode node in solution.Childs)
      {
        global::Quamero.GlobeViewer.GlobeView.LineBuilder builder = new global::Quamero.GlobeViewer.GlobeView.LineBuilder();
        foreach (IntPoint p in node.Contour)
        {
          Vector2 pPoint = GISView.GetProjectedPoint(new Vector2(p.X, p.Y));
          GPoint gPoint = new GPoint(pPoint.X, pPoint.Y);
          GPoint dp = lineProjection.Deproject(gPoint);
          builder.AddPoint(dp.y, dp.x);
        }
        Line tpLine = builder.ToPolyline();
        outLines.Add(tpLine.CloneReverse());
      }
      return outLines;
    }

    /// <summary>
    /// Converts a polygon's geographic perimeter into a single pixel-space SKPath. It returns an
    /// empty list when the path has empty bounds, and otherwise a list with exactly one path.
    /// </summary>
    private List<SKPath> CreateCellPolygonGeometry(Polygon polygon)
    {
      List<SKPath> geoms = new List<SKPath>();
      List<List<SKPoint>> allPoints = new List<List<SKPoint>>();
      List<SKPoint> perimeter = new List<SKPoint>();
      foreach (TextPoint point in polygon.Perimeter.Points)
      {
        ploygonPointCount++;
        GPoint npp = new GPoint(point.Longitude, point.Latitude);
        Vector2 projectedPoint = GISView.GetPixelPoint(npp);
        perimeter.Add(new SKPoint(projectedPoint.X, projectedPoint.Y));
      }
      // Counter-clockwise perimeters are reversed, so every path handed to HighlightArea is built
      // clockwise.
      if (!polygon.Perimeter.IsClockwise)
        perimeter.Reverse();
      allPoints.Add(perimeter);
      SKPath geom = new SKPath();
      geom.AddPoly(allPoints[0].ToArray());
      polygon.Contours = geom;
      // Degenerate outlines whose pixel bounds are empty are dropped and never drawn.
      if (!geom.Bounds.IsEmpty)
        geoms.Add(geom);
      return geoms;
    }
    
    /// <summary>
    /// Builds an open, unfilled polyline in pixel space; the caller owns and must dispose the
    /// returned path.
    /// </summary>
    private SKPath CreatePolyline(Line line, double longOffset)
    {
      SKPath geom = new SKPath();
      List<SKPoint> points = new List<SKPoint>();
      foreach (TextPoint point in line.Points)
      {
        linePointCount++;
        // longOffset shifts every longitude before projection; all calls in this class pass 0.
        GPoint npp = new GPoint(point.Longitude + longOffset, point.Latitude);
        Vector2 projectedPoint = GISView.GetPixelPoint(npp);
        points.Add(new SKPoint(projectedPoint.X, projectedPoint.Y));
      }
      // The false argument keeps the path open, so the last point is not joined back to the first.
      geom.AddPoly(points.ToArray(), false);
      return geom;
    }
  }
}
