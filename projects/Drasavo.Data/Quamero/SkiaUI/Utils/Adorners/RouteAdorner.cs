/*
 * Draws each route of a route collection onto a SkiaSharp canvas as a chart overlay: a shaded
 * cross-track zone, the leg lines, waypoint symbols, help lines at the selected waypoint, leg
 * labels with course and distance, wheel-over arcs, and highlights where the route leaves the
 * operational area. Render visits the routes one by one, first counting the route's in-view
 * waypoints into a shared field, then clipping the canvas and calling DrawRoute, which stacks the
 * layers in a fixed order. The zone, the leg lines and the out-of-area highlights are each drawn
 * three times, at longitude offsets 0, -360 and +360. Pixel positions come from GISView, and most
 * pens come from AdornerHelper.
 */
using Drasavo;
using Drasavo.Data;
using Drasavo.Data.General;
using Drasavo.Data.Navigation;
using Line = Quamero.GlobeViewer.GlobeView.GlobeData.Line;
using Drasavo.Data.S52;
using Drasavo.IO.Spatial;
using Drasavo.Navigation;
using Drasavo.Quamero;
using Quamero.GlobeViewer.GlobeView;
using static Quamero.GlobeViewer.GlobeView.GlobeData;
using Quamero.SkiaUI.GlobeViewer;
using Quamero.SkiaUI.S57ENCProvider;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using System.Text;

namespace Quamero.SkiaUI.Utils.Adorners
{
    public class RouteAdorner : MouseAdornerBase
    {
        public bool IsTextEnabled { get; set; } = true;
        /// <summary>
        /// The routes that Render walks. A null collection draws nothing.
        /// </summary>
        private RouteCollection allRoutes;
        private bool isPlotHelpLinesVisible = true;
        private bool isWaypointNotesVisible;
        private DateTime simulationTime;
        private bool showSimulatedTime;
        /// <summary>
        /// Set by GetInBoundsCount for the route being drawn and read by PlotRoutePoints, which
        /// draws leg labels only while it is below 50. It must therefore be refreshed before each
        /// route's DrawRoute.
        /// </summary>
        private int inBoundsCount;
        /// <summary>
        /// Kept so DrawRoute can ask for the parts of a route that lie outside the operational
        /// area.
        /// </summary>
        private GlobePresenter presenter;

        public RouteAdorner(GlobePresenter presenter)
            : base(presenter)
        {
            this.presenter = presenter;
            this.CrossTrackDisplayEnabled = true;

            allRoutes = new RouteCollection();

            // Cross-track outline: a dark green antialiased stroke, 1.5 px wide.
            CrossTrackPen = new SKPaint();
            CrossTrackPen.IsStroke = true;
            CrossTrackPen.Color = SKColors.DarkGreen;
            CrossTrackPen.StrokeWidth = 1.5F;
            CrossTrackPen.IsAntialias = true;
            CrossTrackBrush = new SKPaint();
            var color = SKColors.DarkGreen;
            // The fill uses the same dark green with alpha 25 of 255, about 10% opacity, so the
            // chart stays visible under the zone.
            CrossTrackBrush.Color = new SKColor(color.Red, color.Green, color.Blue,25);
            CrossTrackBrush.StrokeWidth = 1F;
            CrossTrackBrush.IsStroke = false;
        }

        public SKPaint CrossTrackBrush { get; set; }

        public SKPaint CrossTrackPen { get; set; }

        public bool CrossTrackDisplayEnabled { get; set; }

        public RouteCollection AllRoutes
        {
            get
            {
                return allRoutes;
            }
            set
            {
                allRoutes = value;
            }
        }

        public Action DisplayRoutePointEditor { get; set; }

        public bool IsPlotHelpLinesVisible
        {
            get
            {
                return isPlotHelpLinesVisible;
            }
            set
            {
                isPlotHelpLinesVisible = value;
            }
        }

        public bool IsWaypointNotesVisible
        {
            get
            {
                return isWaypointNotesVisible;
            }
            set
            {
                isWaypointNotesVisible = value;
            }
        }

        /// <summary>
        /// Stores the time and raises the flag, then requests a redraw so the next Render uses the
        /// new time.
        /// </summary>
        public void SetSimulationTime(DateTime simulationTime)
        {
            this.simulationTime = simulationTime;
            this.showSimulatedTime = true;
            this.InvalidateVisual();
        }

        /// <summary>
        /// Clears only the flag. The stored time is kept, and a redraw is requested.
        /// </summary>
        public void ClearSimulation()
        {
            this.showSimulatedTime = false;
            this.InvalidateVisual();
        }

        /// <summary>
        /// Finds the last waypoint whose ETA is before simulationTime and works out the position
        /// reached on its outgoing leg by that time. The position is placed in a TextPoint labelled
        /// "Simulated".
        /// </summary>
        private void PlotSimulatedTime(Route route, SKCanvas drawingContext)
        {
            RoutePoint rp = null;
            TimeSpan timeFromLastWpt = new TimeSpan(0);
            // Waypoints are assumed to be in ETA order. The loop stops at the first point whose
            // ETA is at or after the simulation time. If the first point already qualifies, rp
            // stays null and nothing is computed.
            foreach (RoutePoint point in route.RoutePoints)
            {
                if (point.ETA >= this.simulationTime)
                {
                    break;
                }
                rp = point;
                timeFromLastWpt = this.simulationTime.Subtract(point.ETA);
            }

            if (rp != null)
            {
                try
                {
                    // Elapsed hours times the speed give the distance. Seconds are dropped. For
                    // example, 1 day 2 h 30 min at 10 kn gives (24 + 2 + 0.5) × 10 = 265 NM.
                    double nauticalMiles = (((timeFromLastWpt.Days * 24) + timeFromLastWpt.Hours) + (timeFromLastWpt.Minutes / 60.0)) * rp.ExpectedSpeed;
                    GeogPosition _position;
                    // The leg follows the waypoint's own calculation type: a great-circle
                    // destination for GreatCircle, otherwise a rhumb line, along NextCourse.
                    if (rp.CalculationType == CalculationType.GreatCircle)
                    {
                        _position = GeogPosition.GCDestination(rp, rp.NextCourse, nauticalMiles);
                    }
                    else
                    {
                        _position = GeogPosition.RLDestination(rp, rp.NextCourse, nauticalMiles);
                    }

                    var sim = new TextPoint(_position.Latitude, _position.Longitude);
                    sim.Text = "Simulated";
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Each route is drawn inside its own Save/Restore pair and its own try block. An exception
        /// in one route goes to ExceptionHandler, and the remaining routes are still drawn.
        /// </summary>
        public override void Render(SKCanvas skCanvas)
        {
            if (allRoutes != null)
            {
                foreach (var route in allRoutes)
                {
                    try
                    {
                        // This runs before DrawRoute so that inBoundsCount matches this route when
                        // PlotRoutePoints reads it.
                        GetInBoundsCount(route);

                        if (route == null) { continue; }

                        skCanvas.Save();
                        try
                        {
                            // Intersects the clip with its current bounds. The finally block's
                            // Restore undoes any clip or state change made while drawing, even
                            // after a throw.
                            skCanvas.ClipRect(skCanvas.LocalClipBounds, SKClipOperation.Intersect);
                            DrawRoute(route, skCanvas);
                        }
                        finally
                        {
                            skCanvas.Restore();
                        }
                    }
                    catch (System.Exception e)
                    {
                        new ExceptionHandler(e, "Route adorner");
                    }
                }
            }
        }

        /// <summary>
        /// Returns how many pixels one nautical-mile rhumb-line step along the bearing covers at
        /// basePt. For example, if the step spans 5 px, a later 12 NM length becomes 60 px. The
        /// result depends on position and bearing, because the pixel mapping is not uniform.
        /// </summary>
        private double GetPixelScale(GPoint basePt, double bearing = 0)
        {
            var position = new GeogPosition(basePt);
            var baseP = PointAdapter.Convert(GISView.GetPixelPoint(basePt));
            var destP = PointAdapter.Convert(GISView.GetPixelPoint(position.RLDestination(bearing,1).Point));
            return SKPoint.Distance(baseP, destP);
        }

        /// <summary>
        /// Counts the route's waypoints whose pixel position lies inside GISView's pixel bounds.
        /// Each point is Mercator-projected first and then mapped from projected to pixel space.
        /// The count is stored in inBoundsCount and also returned.
        /// </summary>
        private int GetInBoundsCount(Route route)
        {
            MercatorProjection _projection = new MercatorProjection();
            GBounds bounds = GISView.GetPixelBounds();
            inBoundsCount = 0;
            for (int i = 0; i < route.Count; i++)
            {
                RoutePoint node = route[i];
                Vector2 point = GISView.GetPixelPointFromProjected(_projection.Project(node.Point));
                if (bounds.Contains(point.X, point.Y))
                {
                    inBoundsCount++;
                }
            }

            return inBoundsCount;
        }

        /// <summary>
        /// Layers are drawn bottom to top: the cross-track zone (if enabled), the leg lines at
        /// three longitude offsets, the waypoint symbols and labels, and the help lines at the
        /// selected waypoint. The operational-area check and the simulation step are skipped while
        /// PerformanceTuner reports that the user is interacting.
        /// </summary>
        private void DrawRoute(Route route, SKCanvas skCanvas)
        {
            if (route != null)
            {
                // The route's InsertIndex is reset to 0 on every draw.
                route.InsertIndex = 0;
                if (CrossTrackDisplayEnabled)
                {
                    this.PlotRouteCrossTrackGeometry(route, skCanvas);
                }
                this.PlotRouteGeometry(route, skCanvas, 0.0);
                this.PlotRouteGeometry(route, skCanvas, 360.0);
                this.PlotRouteGeometry(route, skCanvas, -360.0);
                this.PlotRoutePoints(route, skCanvas, 0);
                this.PlotHelpLines(route.SelectedRoutePoint, skCanvas, 0);
                if (!PerformanceTuner.IsUserInteracting)
                {
                    // Asks the presenter for the parts of the route, as geographic points, that
                    // fall outside the operational area. Each returned line is highlighted.
                    var lines = presenter.GetClippedLinesOutSideOperationalArea(route.AsGPPoints(false));
                    foreach (var line in lines)
                    {
                        PlotRouteValidationHighlightOutSideOperationalArea(line, skCanvas);
                    }

                    this.PlotSimulatedTime(route, skCanvas);
                }
            }
        }

        private void PlotRouteValidationHighlightOutSideOperationalArea(Line line, SKCanvas drawingContext)
        {
            this.PlotRouteValidationHighlightOutSideOperationalArea(line, drawingContext, 0);
            this.PlotRouteValidationHighlightOutSideOperationalArea(line, drawingContext, -360);
            this.PlotRouteValidationHighlightOutSideOperationalArea(line, drawingContext, 360);
        }

        /// <summary>
        /// Turns the clipped line into a temporary Route, reading y as latitude and x as longitude,
        /// so that the same zone builder as the cross-track display can outline it. Lines with
        /// fewer than two points are skipped.
        /// </summary>
        private void PlotRouteValidationHighlightOutSideOperationalArea(Line line, SKCanvas drawingContext, int offset)
        {
            Route route = new Route();
            foreach (var point in line.GPoints)
            {
                route.AddRoutePoint(point.y, point.x);
            }
            WheelOverHelper _wheelOverProj = new WheelOverHelper(GlobeData.Projection);

            if (route.Count < 2)
            {
                return;
            }
            using (var n = new SKPath())
            {
                // Both width selectors return CrossTrackLimit, so the zone is built from that
                // value on both sides of the track.
                var builder = new RouteZoneGeometryBuilder(p => p.CrossTrackLimit, p => p.CrossTrackLimit, _wheelOverProj, GlobeData.Projection);
                builder.BuildRouteZoneGeometry(
                    route,
                    (p) => { n.MoveTo(PointAdapter.Convert(GISView.GetPixelPoint(p.Clone(offset, 0)))); },
                    (p) => { n.LineTo(PointAdapter.Convert(GISView.GetPixelPoint(p.Clone(offset, 0)))); });

                // The path is stroked twice, with the second pen drawn over the first one. Unlike
                // the cross-track zone, this path is not closed or filled.
                var sKPaint = AdornerHelper.PenProvider("SOLD-2", S52Brush.SAFEA);
                drawingContext.DrawPath(n, sKPaint);
                sKPaint = AdornerHelper.PenProvider("SOLD-1", S52Brush.ROUTE4);
                drawingContext.DrawPath(n, sKPaint);
            }
        }

        /// <summary>
        /// Draws dotted guide lines at the selected waypoint. One runs along the incoming leg's
        /// course from the first wheel-over point. The other crosses it at right angles. Nothing is
        /// drawn when help lines are hidden, no waypoint is selected, or the waypoint has no
        /// predecessor.
        /// </summary>
        protected void PlotHelpLines(RoutePoint rp, SKCanvas canvas, int offsetLong)
        {
            // This is the larger clip dimension. It caps the guide length so the line never
            // exceeds one view span.
            float maxDimPix = Math.Max(canvas.LocalClipBounds.Width, canvas.LocalClipBounds.Height);
            if (this.IsPlotHelpLinesVisible && rp != null)
            {
                var _pen = AdornerHelper.PenProvider("DOTT-2", S52Brush.CHGRD);

                if (rp.PreviousRoutePoint != null)
                {
                    double bearing = rp.PreviousRoutePoint.NextCourse;
                    var refPoint = rp.GetWheelOverPoints(new MercatorProjection()).FirstOrDefault();
                    var pixelScale = this.GetPixelScale(refPoint, bearing);
                    // The target length is 12 NM converted to pixels and then capped. With 5 px/NM
                    // and an 800 px view, the length is 60 px and geogLength is 12 NM. With 100
                    // px/NM, 1200 px is capped to 800, so geogLength becomes 8 NM.
                    var d =(float)(12 * pixelScale);
                    var pixelLength = Math.Min(d, maxDimPix);
                    var geogLength = pixelLength / pixelScale;
                    var rlDest = GeogPosition.RLDestination(rp, bearing, geogLength);
                    var gDest = new GPoint(rlDest.Longitude, rlDest.Latitude);
                    // The destination is denormalised against the reference point before it is
                    // converted to pixels.
                    var displayDest = AdornerHelper.DenormaliseForDisplay(refPoint, gDest,0);
                    var rotatedFrom = PointAdapter.Convert(GISView.GetPixelPoint(refPoint.Clone(offsetLong, 0)));
                    var rotatedTo = PointAdapter.Convert(GISView.GetPixelPoint(displayDest.Clone(offsetLong, 0)));
                    AdornerHelper.PlotLine(canvas, _pen, rotatedFrom, rotatedTo);

                    // helper lines perpendicular to forward course at waypoint
                    var direction = SKPoint.Normalize(rotatedTo - rotatedFrom);
                    // Rotating the unit direction (x, y) to (-y, x) gives the screen-space
                    // perpendicular. It is scaled by pixelLength on each side of the start point.
                    var perpendiculatDirection = new SKPoint(-direction.Y, direction.X);

                    var vector = new SKPoint(perpendiculatDirection.X * pixelLength, perpendiculatDirection.Y * pixelLength);
                    var point1 = rotatedFrom + vector;
                    var point2 = rotatedFrom - vector;
                    AdornerHelper.PlotLongLine(canvas, _pen, point1, point2, 1000);
                }
            }
        }

        /// <summary>
        /// Draws the zone at longitude offsets 0, -360 and +360.
        /// </summary>
        protected void PlotRouteCrossTrackGeometry(Route route, SKCanvas drawingContext)
        {
            this.PlotRouteCrossTrackGeometry(route, drawingContext, 0);
            this.PlotRouteCrossTrackGeometry(route, drawingContext, -360);
            this.PlotRouteCrossTrackGeometry(route, drawingContext, 360);
        }

        /// <summary>
        /// Builds the cross-track corridor through the zone builder. The builder's move and line
        /// callbacks are turned into pixel path commands at the given longitude offset. The path is
        /// closed, filled with CrossTrackBrush, and then stroked with CrossTrackPen so the outline
        /// sits on top. Routes with fewer than two points draw nothing.
        /// </summary>
        private void PlotRouteCrossTrackGeometry(Route route, SKCanvas drawingContext, double offset)
        {
            var _wheelOverProj = new WheelOverHelper(GlobeData.Projection);
            if (route.Count < 2)
            {
                return;
            }
            using (SKPath n = new SKPath())
            {
                var builder = new RouteZoneGeometryBuilder(p => p.CrossTrackLimit, p => p.CrossTrackLimit, _wheelOverProj, GlobeData.Projection);
                builder.BuildRouteZoneGeometry(
                    route,
                    (p) => { n.MoveTo(PointAdapter.Convert(GISView.GetPixelPoint(p.Clone(offset, 0)))); },
                    (p) => { n.LineTo(PointAdapter.Convert(GISView.GetPixelPoint(p.Clone(offset, 0)))); });
                n.Close();
                drawingContext.DrawPath(n, CrossTrackBrush);
                drawingContext.DrawPath(n, CrossTrackPen);
            }

        }

        /// <summary>
        /// Pen choice: a monitorable route gets RoutePen, otherwise a primary route gets
        /// RoutePenUnvalidated, and any other route gets AlternativeRoutePen. The path is drawn
        /// only if at least one segment was added.
        /// </summary>
        private void PlotRouteGeometry(Route route, SKCanvas canvas, double longOffset)
        {
            SKPaint pen;
            if (route.CanMonitor)
            {
                pen = AdornerHelper.RoutePen;
            }
            else if (route.IsPrimary)
            {
                pen = AdornerHelper.RoutePenUnvalidated;
            }
            else
            {
                pen = AdornerHelper.AlternativeRoutePen;
            }

            using (var routePath = new SKPath())
            {
                this.AddRouteLineStreamGeometry(route, canvas, pen, routePath, longOffset);

                if (!routePath.IsEmpty)
                {
                    canvas.DrawPath(routePath, pen);
                }
            }
        }

        /// <summary>
        /// Adds one segment per consecutive pair of waypoints. Four points give legs 0–1, 1–2 and
        /// 2–3, and the last point starts no leg.
        /// </summary>
        private void AddRouteLineStreamGeometry(Route route, SKCanvas drawingContext, SKPaint pen, SKPath routePath, double offsetLong)
        {
            for (int j = 0; j < route.Count; j++)
            {
                RoutePoint from = route[j];

                if (j < (route.Count - 1))
                {
                    this.AddRouteLineSegments(from, route[j + 1], drawingContext, routePath, offsetLong);
                }
            }
        }

        /// <summary>
        /// The leg's calculation type is taken from its starting waypoint.
        /// </summary>
        private void AddRouteLineSegments(RoutePoint fromWpt, RoutePoint toWpt, SKCanvas canvas, SKPath routePath, double longOffset)
        {
            // For great-circle legs, the end point is denormalised against the start and wrapped
            // in a new RoutePoint, which is then split into sub-segments. Rhumb-line legs pass the
            // original points straight to AdornerHelper.
            GPoint to = AdornerHelper.DenormaliseForDisplay(fromWpt.Point, toWpt.Point,0);
            RoutePoint p = new RoutePoint(to);
            if (fromWpt.CalculationType == CalculationType.GreatCircle)
            {
                this.DrawSplitGCGeom(fromWpt, p, routePath, canvas.LocalClipBounds, longOffset);
                return;
            }
            AdornerHelper.AddRouteLineSegment(fromWpt.Point, toWpt.Point, routePath, GISView, canvas.LocalClipBounds, longOffset);
        }

        /// <summary>
        /// Draws each waypoint's symbol at its own position and, for routes with fewer than 50
        /// in-view waypoints, the label for the leg it starts. The fill paint takes its colour from
        /// the same pen choice as PlotRouteGeometry.
        /// </summary>
        private void PlotRoutePoints(Route route, SKCanvas sKCanvas, int offsetLong)
        {
            GBounds viewBounds = this.GISView.GetPixelBounds();
            SKPaint pen;
            if (route.CanMonitor)
            {
                pen = AdornerHelper.RoutePen;
            }
            else if (route.IsPrimary)
            {
                pen = AdornerHelper.RoutePenUnvalidated;
            }
            else
            {
                pen = AdornerHelper.AlternativeRoutePen;
            }
            using (var drawingContext = new SKPaint())
            {
                drawingContext.Color = pen.Color;
                drawingContext.IsStroke = false;
                for (int i = 0; i < route.Count; i++)
                {
                    RoutePoint fromWpt = route[i];
                    if (i < (route.Count - 1))
                    {
                        RoutePoint toWpt = route[i + 1];
                        Vector2 pt = this.GISView.GetPixelPoint(fromWpt.Point);
                        Vector2 vector = this.GISView.GetPixelPoint(toWpt.Point);
                        // A waypoint is skipped, symbol and label together, when both ends of its
                        // outgoing leg are outside the view. The final waypoint has no outgoing
                        // leg, so it is never skipped here.
                        if (!viewBounds.Contains(pt.X, pt.Y) && !viewBounds.Contains(vector.X, vector.Y))
                        {
                            continue;
                        }
                    }
                    var p = new TextPoint((float)fromWpt.Latitude, (float)fromWpt.Longitude + offsetLong);
                    p.Text = "";

                    // The symbol is drawn only when the presenter for the waypoint's S57 symbol is
                    // a SimpleSymbolPresenter.
                    var presenter = AdornerHelper.OnGetWayPointPresenter(fromWpt.S57Symbol) as SimpleSymbolPresenter;
                    if (presenter != null)
                    {
                        presenter.RenderToScreen(sKCanvas, p);
                    }

                    if (this.inBoundsCount < 50)
                    {
                        if (i < (route.Count - 1))
                        {
                            RoutePoint toWpt = route[i + 1];
                            PlotRouteLegInfo(sKCanvas, drawingContext, fromWpt, toWpt, offsetLong, viewBounds);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs the base update, requests a redraw, and then calls OnMSIUpdate if one is set.
        /// </summary>
        public override void DoUpdate()
        {
            base.DoUpdate();
            this.InvalidateVisual();
            OnMSIUpdate?.Invoke();
        }

        public Action OnMSIUpdate { get; set; }

        /// <summary>
        /// Labels a leg with its rhumb-line course and distance at the middle of its visible part,
        /// plus waypoint labels at the ends. It also draws the wheel-over arc at the end waypoint
        /// for legs that are not great circle. It returns early if GISView is null, text is
        /// disabled, or the leg's pixel segment does not intersect the view.
        /// </summary>
        private void PlotRouteLegInfo(SKCanvas canvas, SKPaint sKPaint, RoutePoint fromWpt, RoutePoint toWpt, float longOffset, GBounds pixelBounds)
        {
            int size = AdornerHelper.OverlayTextFontSize;
            // Leg text is drawn 3 points larger than the overlay text font size.
            size = size + 3;
            if (this.GISView != null && IsTextEnabled)
            {
                if (canvas != null)
                {
                    GPoint to = AdornerHelper.DenormaliseForDisplay(fromWpt.Point, toWpt.Point,0);
                    GPoint from = fromWpt.Point.Clone(longOffset, 0);
                    GPoint toPlus1 = to.Clone(longOffset, 0);
                    SKPoint from2 = PointAdapter.Convert(GISView.GetPixelPoint(from));
                    SKPoint to2 = PointAdapter.Convert(GISView.GetPixelPoint(toPlus1));

                    GPoint pixelFrom = new GPoint(from2.X, from2.Y);
                    GPoint pixelTo = new GPoint(to2.X, to2.Y);
                    if (!pixelBounds.Intersects(pixelFrom, pixelTo))
                    {
                        return;
                    }
                    if (fromWpt.CalculationType != CalculationType.GreatCircle)
                    {
                        this.DrawWheelOverTrack(canvas, toWpt, longOffset);
                    }
                    double dx = (from2.X - to2.X) / 2f;
                    double dy = (from2.Y - to2.Y) / 2f;
                    Point pixelFromText = new Point(from2.X, from2.Y);
                    Point pixelToText = new Point(to2.X, to2.Y);

                    SKPaint routePen;
                    if (fromWpt.Route.CanMonitor)
                    {
                        routePen = AdornerHelper.RouteBrush;
                    }
                    else
                    {
                        routePen = AdornerHelper.AlternativeRouteBrush;
                    }

                    double m = EquationOfLine.GetGradient(pixelFrom, pixelTo);
                    // An endpoint outside the view is moved to where the leg's line crosses a view
                    // edge. The label then stays centred on the on-screen part of the leg.
                    if (!pixelBounds.Contains(pixelFrom))
                    {
                        GPoint intersects = GetIntersect(pixelBounds, pixelFrom, m, new GPoint(-1.0, -1.0));
                        pixelFromText = new Point(intersects.x, intersects.y);
                    }
                    if (!pixelBounds.Contains(pixelTo))
                    {
                        GPoint num = GetIntersect(pixelBounds, pixelTo, m, new GPoint(-1.0, -1.0));
                        pixelToText = new Point(num.x, num.y);
                    }
                    dx = (pixelFromText.X - pixelToText.X) / 2.0;
                    dy = (pixelFromText.Y - pixelToText.Y) / 2.0;

                    // This is the midpoint of the two text points. For example, with from
                    // (100,100) and to (300,200), dx = -100 and dy = -50, so the midpoint is
                    // (200,150).
                    var textMidPoint = new SKPoint((float)(pixelToText.X + dx), (float)(pixelToText.Y + dy));
                    double rotAngle = fromWpt.RLCourseTo(toWpt);

                    double nmDistTo = fromWpt.NextDistToGo;
                    var sb = new StringBuilder();
                    // For example, a course of 45.2 and 12 NM produces "045.2 °T x 12.0 NM". The
                    // distance is the start waypoint's NextDistToGo.
                    sb.AppendLine($"{rotAngle:000.0} °T x {nmDistTo:0.0} NM ");
                    // For legs longer than 1000 NM, the great-circle distance is added on a second
                    // line.
                    if (nmDistTo>1000)
                    {
                        double gcDistance = fromWpt.GCDistTo(toWpt);
                        sb.AppendLine($" GCDist = {gcDistance:0.0} NM ");
                    }
                    string text2 = sb.ToString();
                    SKPoint localCanvasCentrePoint = AdornerHelper.CalcTextPoint(textMidPoint, rotAngle);
                    AdornerHelper.DrawText(text2, localCanvasCentrePoint, sKPaint, canvas, "Arial", size, 0);
                    // apply heading for this first point
                    string flux = this.IsWaypointNotesVisible ? $"W{fromWpt.Number}{Environment.NewLine} {fromWpt.Text} " : $"W{fromWpt.Number} ";
                    localCanvasCentrePoint = AdornerHelper.CalcTextPoint(from2, rotAngle);
                    AdornerHelper.DrawText(flux, localCanvasCentrePoint, sKPaint, canvas, "Arial", size, 0);
                    // The end waypoint is labelled only when its Number equals its route's Count.
                    // Any other end waypoint is labelled as the start of its own leg.
                    if (toWpt.Route.Count == toWpt.Number)
                    {
                        string flux2 = this.IsWaypointNotesVisible ? $"W{toWpt.Number}{Environment.NewLine} {toWpt.Text} " : $"W{toWpt.Number} ";
                        localCanvasCentrePoint = AdornerHelper.CalcTextPoint(to2, rotAngle);
                        AdornerHelper.DrawText(flux2, localCanvasCentrePoint, sKPaint, canvas, "Arial", size, 0);
                    }
                }
            }
        }

        /// <summary>
        /// Finds where the line through planPoint with gradient m meets a view edge. The edges are
        /// tried in order: bottom, top, right, left. Each later edge is tried only if the earlier
        /// result is still outside the bounds and planPoint lies beyond that edge. If no edge gives
        /// a point inside, the passed-in sentinel (-1,-1) comes back.
        /// </summary>
        private static GPoint GetIntersect(GBounds pixelBounds, GPoint planPoint, double m, GPoint intersects)
        {
            if (planPoint.y < pixelBounds.bottom)
            {
                intersects = EquationOfLine.IntersectionX(planPoint, pixelBounds.bottom, m);
            }
            if (!pixelBounds.Contains(intersects) && (planPoint.y > pixelBounds.top))
            {
                intersects = EquationOfLine.IntersectionX(planPoint, pixelBounds.top, m);
            }
            if (!pixelBounds.Contains(intersects) && (planPoint.x > pixelBounds.right))
            {
                intersects = EquationOfLine.IntersectionY(planPoint, pixelBounds.right, m);
            }
            if (!pixelBounds.Contains(intersects) && (planPoint.x < pixelBounds.left))
            {
                intersects = EquationOfLine.IntersectionY(planPoint, pixelBounds.left, m);
            }
            return intersects;
        }

        /// <summary>
        /// Computes the wheel-over arc for wpt and draws it as a polyline from its first to its
        /// last point, with a marker at the start. Nothing is drawn unless the helper reports
        /// WheelOverDetected.
        /// </summary>
        private void DrawWheelOverTrack(SKCanvas drawingContext, RoutePoint wpt, double geographicOffset)
        {
            List<GPoint> geographicArcPoints = new List<GPoint>();
            WheelOverHelper arc = new WheelOverHelper(GlobeData.Projection);
            WheelOverResult result = arc.CalculateWheelOverArc(wpt, geographicArcPoints, 20);
            double longOffset;
            // The arc points are fed to GetPixelPointFromProjected, so they are in projected
            // units. The geographic longitude offset is therefore projected first, and its x is
            // used as the shift.
            var offsetPoint = GlobeData.Projection.Project(new GPoint(geographicOffset, 0));
            longOffset = offsetPoint.x;
            if (result == WheelOverResult.WheelOverDetected)
            {
                GPoint point = geographicArcPoints[0];
                GPoint projectedArcPoint = point.Clone(longOffset,0);
                SKPoint startPt = PointAdapter.Convert(GISView.GetPixelPointFromProjected(projectedArcPoint));
                point = geographicArcPoints.Last();
                projectedArcPoint = point.Clone(longOffset,0);
                // The first and last arc points were already captured as the path's start and end.
                // Removing them leaves only the interior points for the LineTo loop.
                geographicArcPoints.RemoveAt(0);
                geographicArcPoints.RemoveAt(geographicArcPoints.Count - 1);
                using (SKPath route = new SKPath())
                {
                    route.MoveTo(startPt);
                    foreach (GPoint projectedDraw in geographicArcPoints)
                    {
                        var offsetPt2 = projectedDraw.Clone(longOffset, 0);
                        route.LineTo(PointAdapter.Convert(GISView.GetPixelPointFromProjected(offsetPt2)));
                    }
                    route.LineTo(PointAdapter.Convert(GISView.GetPixelPointFromProjected(projectedArcPoint)));
                    using (SKPaint pen = new SKPaint())
                    {
                        pen.Color = AdornerHelper.AlternativeRouteBrush.Color;
                        pen.StrokeWidth = 1;
                        pen.IsStroke = true;
                        drawingContext.DrawPath(route, pen);
                        DrawWheelOverStartMarker(drawingContext, wpt, startPt);
                    }
                }
            }
        }

        /// <summary>
        /// Converts the arc's pixel start back to a geographic point and draws the rotated
        /// wheel-over symbol there. The symbol is aligned to the waypoint's NextCourse, adjusted
        /// for head-up display.
        /// </summary>
        private void DrawWheelOverStartMarker(SKCanvas dc, RoutePoint wpt, SKPoint startPt)
        {
            double bearing = wpt.NextCourse;
            var geogFrom = GISView.GetGeographicPoint(PointAdapter.ConvertToVector2(startPt));
            
            var tc = new TextPoint(geogFrom.y, geogFrom.x);
            
            var rotationAngle2 = AdornerHelper.ApplyHeadUpRotation((bearing));
            var pres = AdornerHelper.GetWayPointRotationPresenter("JJWHOV01", rotationAngle2);
            var simPres = pres as SimpleSymbolPresenter;
            if(simPres!=null)
            {
                // The marker is drawn only when the presenter is a SimpleSymbolPresenter.
                simPres.RenderToScreen(dc, tc);
            }
        }

        /// <summary>
        /// Splits the great-circle leg into intermediate waypoints and adds a straight segment
        /// between each consecutive pair. For N returned points, that gives N-1 segments. The given
        /// longitude offset and pixel bounds are passed to each segment.
        /// </summary>
        private void DrawSplitGCGeom(RoutePoint fromWpt, RoutePoint toWpt, SKPath routePath, SKRect pixelBounds, double longOffset)
        {
            var list = fromWpt.GCSplitWayPointsTo(toWpt, 10).ToList();

            for (int i = 1; i < list.Count; i++)
            {
                GPoint gp1 = list[i - 1].Point.Clone(0, 0);
                GPoint gp2 = list[i].Point.Clone(0, 0);

                AdornerHelper.AddRouteLineSegment(gp1, gp2, routePath, GISView, pixelBounds, longOffset);
            }
        }

    }
}
