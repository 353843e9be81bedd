/*
 * Draws own-ship information on the chart each frame: the vessel symbol (a scaled outline when
 * zoomed in far enough, plus a minimised heading and beam symbol), an optional secondary fix, the
 * course-and-speed vector with minute ticks, a line joining the logged track to the live fix,
 * past-track timestamp markers, and an intercept point towards a selected target. Render is the
 * single entry point; it reads all live data from the InstrumentPanel singleton and fans out to
 * the Plot methods. The own-ship fix and vector are also drawn at longitude offsets of ±360
 * degrees, which places copies one world-width east or west. Paints are cached lazily in fields
 * and cleared on theme change, so the next access rebuilds them with the new theme.
 */
using System;
using System.Linq;
using System.Numerics;
using System.Xml.Serialization;
using System.Runtime.CompilerServices;
using static Quamero.GlobeViewer.GlobeView.GlobeData;
using Quamero.GlobeViewer.GlobeView;
using Quamero.SkiaUI.S57ENCProvider;
using Quamero.SkiaUI.GlobeViewer;
using SkiaSharp;
using Quamero.SkiaUI.Utils.Adorners.Instrumentation;
using Drasavo.Data.General;
using Drasavo.Data.Navigation;
using Drasavo.Data.S52;
using Drasavo.IO.NMEA.DataModel;
using Drasavo.IO.NMEA.Instruments;
using Drasavo.IO.Spatial;

namespace Quamero.SkiaUI.Utils.Adorners.Instrumentation
{
    public class PlotFixAdorner : AdornerBase
    {
        /// <summary>
        /// Holds the most recently constructed instance; each construction overwrites it, so only
        /// the last adorner is reachable through it.
        /// </summary>
        public static PlotFixAdorner TheAdorner;

        /// <summary>
        /// Cached paints, created on first access by the matching properties below and reset to
        /// null by ThemeChanged.
        /// </summary>
        SKPaint pasTrackBrush;
        SKPaint pastTrackPen;

        SKPaint pastTrack2Brush;
        SKPaint pastTrack2Pen;

        GlobePresenter presenter;

        public PlotFixAdorner(GlobePresenter presenter):base(presenter)
        {
            this.presenter = presenter;
            // Subscribing here lets every theme change null the cached paints so the getters
            // recreate them with the new theme.
            AdornerHelper.OnThemeChange += ThemeChanged;
            TheAdorner = this;
        }

        /// <summary>
        /// Only invalidates the caches; the theme name is not used, and new paints are built on the
        /// next property access.
        /// </summary>
        public void ThemeChanged(string theme)
        {
            pasTrackBrush = null;
            pastTrackPen = null;
            pastTrack2Brush = null;
            pastTrack2Pen = null;
        }

        /// <summary>
        /// Grey fill, used for the position-source label text drawn by PlotPositionSource.
        /// </summary>
        public SKPaint PastTrackBrush { get {
                if (pasTrackBrush == null)
                {
                    pasTrackBrush = ENCTheme.Brush(S52Brush.GREYS.ToString(), 0)();
                }
                return pasTrackBrush;
        }

        }
        /// <summary>
        /// Grey pen for the primary ("Ownship") track line drawn by PlotTrackHistory.
        /// </summary>
        public SKPaint  PastTrackPen
        {
            get
            {
                if (pastTrackPen == null)
                {
                    pastTrackPen = AdornerHelper.PenProvider("SOLD-1",S52Brush.GREYS);
                }

                return pastTrackPen;
        } }

        public SKPaint PastTrack2Brush
        {
            get
            {
                if (pastTrack2Brush == null)
                {
                    pastTrack2Brush = ENCTheme.Brush(S52Brush.DALIT.ToString(), 0)();
                }
                return pastTrack2Brush;
            }

        }
        /// <summary>
        /// DALIT pen for the secondary ("Ownship2") track line drawn by PlotFix2.
        /// </summary>
        public SKPaint PastTrack2Pen
        {
            get
            {
                if (pastTrack2Pen == null)
                {
                    pastTrack2Pen = AdornerHelper.PenProvider("SOLD-1", S52Brush.DALIT);
                }

                return pastTrack2Pen;
            }
        }

        /// <summary>
        /// Resolves to the global instrument panel on every access, so it can be null until that
        /// panel exists; Render checks for that before drawing anything.
        /// </summary>
        public InstrumentPanel InstrumentPanel => InstrumentPanel.TheInstrumentPanel;

        public override void Render(SKCanvas sKCanvas)
        {
            // Nothing is drawn without an instrument panel and at least one fix.
            if (InstrumentPanel != null)
            {
                IFix lastFix = InstrumentPanel.LastFix;
                if(lastFix != null)
                {
                   
                    // The fix, vector and track drawing needs the waypoint-presenter callback,
                    // which PlotSimplifiedFix and PlotFix2 call for the OWNSHP02 symbol; without
                    // it that block is skipped, but the intercept below is still drawn.
                    if (AdornerHelper.OnGetWayPointPresenter != null)
                    {
                        try
                        {
                            // The secondary fix is drawn only at offset 0, never as a wrapped
                            // copy.
                            if (InstrumentPanel.RouterConfig.SecondaryPostionEnabled)
                            {
                                PlotFix2(sKCanvas, InstrumentPanel.LastFixSecondary, 0);
                            }

                            // With a heading, the ship outline is drawn once unshifted and the
                            // simplified fix at 0 plus one wrapped copy picked by
                            // Presenter.Direction: positive gives -360, zero or negative gives
                            // +360. Without a heading all three copies are drawn.
                            if (InstrumentPanel.IsHeadingAvailable)
                            {
                                var hdg = InstrumentPanel.HeadingReceiver.Heading.Reading;

                                PlotOwnShipScaled(sKCanvas, 0);

                                PlotSimplifiedFix(sKCanvas, lastFix, 0);
                                if (Presenter.Direction > 0)
                                {
                                    PlotSimplifiedFix(sKCanvas, lastFix, -360);
                                }
                                else
                                {
                                    PlotSimplifiedFix(sKCanvas, lastFix, 360);
                                }
                            }
                            else
                            {
                                PlotSimplifiedFix(sKCanvas, lastFix, 0);
                                PlotSimplifiedFix(sKCanvas, lastFix, -360);
                                PlotSimplifiedFix(sKCanvas, lastFix, 360);
                            }
                            // The vector is drawn at all three offsets whether or not a heading is
                            // available.
                            PlotVector(sKCanvas, lastFix, InstrumentPanel.VesselVector, 0);
                            PlotVector(sKCanvas, lastFix, InstrumentPanel.VesselVector, -360);
                            PlotVector(sKCanvas, lastFix, InstrumentPanel.VesselVector, 360);
                            PlotTrackHistoryTimeStamps(sKCanvas);
                        }
                        catch (Exception ex)
                        {
                            // Any failure in the drawing above is passed to ExceptionHandler, and
                            // the intercept drawing below still runs.
                            new ExceptionHandler(ex);
                        }
                    }

                    // Converts whichever target the interception manager holds into a common
                    // VesselTarget; AIS targets supply COG and SOG, while ARPA and waypoint
                    // targets supply their Vector. Any other type, or no target, leaves towards
                    // null and no intercept is drawn.
                    VesselTarget towards = null;
                    var target = InstrumentPanel?.InterceptionManager?.ToIntercept;
                    if (target is AISTarget aisTarget)
                    {
                        towards = new VesselTarget() { Name = aisTarget.Name, Fix = new Fix() { GeogPosition = aisTarget.DR }, Vector = new VesselVector() { Course = aisTarget.COG, Speed = aisTarget.SOG } };
                    }
                    if (target is ARPATarget arpaTarget)
                    {
                        // For ARPA targets, course and speed both come from the target's own
                        // vector.
                        towards = new VesselTarget() { Name = arpaTarget.Name, Fix = new Fix() { GeogPosition = arpaTarget.DR }, Vector = new VesselVector() { Course = arpaTarget.Vector.Course, Speed = arpaTarget.Vector.Speed } };
                    }

                    if (target is WaypointTarget waypointTarget)
                    {
                        // Refresh is called before DR and Vector are copied, so the copy reflects
                        // whatever Refresh updates.
                        waypointTarget.Refresh();
                        towards = new VesselTarget() { Name = waypointTarget.Name, Fix = new Fix() { GeogPosition = waypointTarget.DR }, Vector = new VesselVector() { Course = waypointTarget.Vector.Course, Speed = waypointTarget.Vector.Speed } };
                    }

                    if (towards != null)
                    {
                        // Own ship is described by the latest fix and the current vessel vector.
                        VesselTarget ownship = new VesselTarget() { Fix = lastFix, Vector = InstrumentPanel.VesselVector };

                        Interception p = InterceptCourseCalculator.GetIntercept(towards, ownship);

                        // Returning here skips only the intercept drawing, since that is the last
                        // step of Render.
                        if (p.Position.Latitude == 0 && p.Position.Longitude == 0)
                        {
                            //bad results 
                            return;
                        }

                        var penInt = AdornerHelper.PenProvider("SOLD-1", S52Brush.HRBBL);
                        var dottPen = AdornerHelper.PenProvider("DOTT-1", S52Brush.HRBBL);

                        // Target, own ship and intercept are projected to pixels; the intercept is
                        // truncated to whole pixels for the line ends, while the circle and label
                        // use the unrounded point.
                        Vector2 towardsPt = base.GISView.GetPixelPoint(towards.Fix.GeogPosition.Point);
                        SKPoint towardsPt2 = new SKPoint(towardsPt.X, towardsPt.Y);
                        Vector2 ownshipPt = base.GISView.GetPixelPoint(ownship.Fix.GeogPosition.Point);
                        SKPoint ownshipPt2 = new SKPoint(ownshipPt.X, ownshipPt.Y);

                        Vector2 optimalPt = base.GISView.GetPixelPoint(p.Position.Point);
                        SKPoint optimalPt2 = new SKPoint((float)((int)optimalPt.X), (float)((int)optimalPt.Y));
                        sKCanvas.DrawCircle(optimalPt.X, optimalPt.Y, 3, penInt);

                        // Distance is rounded to two decimals; e.g. Distance 3.456 and Time 3725
                        // give "3.46NM, ETA 01h02m".
                        var text = AdornerHelper.GetFormattedText($"{Math.Round(p.Distance, 2)}NM, ETA {FormatSeconds((int)p.Time)}", AdornerHelper.OverlayTextFontSize, "Arial");
                        sKCanvas.DrawText(text, optimalPt.X, optimalPt.Y, AdornerHelper.TextBrush);

                        // Dotted lines run from the target and from own ship to the intercept
                        // point.
                        sKCanvas.DrawLine(towardsPt2, optimalPt2, dottPen);
                        sKCanvas.DrawLine(ownshipPt2, optimalPt2, dottPen);

                    }


                }

            }
        }
        /// <summary>
        /// Splits seconds into hours and minutes, dropping leftover seconds and omitting the hours
        /// part when zero: 3725 gives "01h02m", 125 gives "02m", and 59 gives "00m".
        /// </summary>
        static string FormatSeconds(int totalSeconds)
        {
            int hours = totalSeconds / 3600;
            int minutes = (totalSeconds % 3600) / 60;

            string formattedTime = "";

            if (hours > 0)
            {
                formattedTime += $"{hours:D2}h";
            }

            formattedTime += $"{minutes:D2}m";

            return formattedTime;
        }
        public SKPath OwnShipScaledAnchorGeometry { get; set; }

        public  GlobePresenter Presenter { get {
                return presenter;
            }
             }

        /// <summary>
        /// The heading reading is cast to double, so it must be present; Render calls this only
        /// when IsHeadingAvailable. Returns whether the scaled outline was drawn.
        /// </summary>
        bool PlotOwnShipScaled(SKCanvas skCanvas, double  longOffset)
        {

            bool scaledDisplayed = false;
            var lastFix = InstrumentPanel.TheInstrumentPanel.LastFix;

            double hdg = 0;
            var h = InstrumentPanel.TheInstrumentPanel?.HeadingReceiver.Heading?.Reading;

            hdg = (double) h;

            // The outline is drawn once the beam spans at least 3 scaled units; e.g. beam 30 at
            // ViewScale 10000 gives 30*1000/10000 = 3, so it is drawn, while at ViewScale 20000
            // the result is 1.5 and it is not.
            if (InstrumentPanel.TheInstrumentPanel.VesselBeam * 1000 / Presenter.ViewScale >= 3.0)
            {
                scaledDisplayed = true;
                PlotOwnShip(skCanvas, hdg, lastFix);
            }

            // The position label, track line and minimised symbol are drawn whether or not the
            // scaled outline was.
            PlotPositionSource(skCanvas, lastFix);
            PlotTrackHistory(skCanvas, "Ownship", PastTrackPen, lastFix.GeogPosition, (float)longOffset);
            PlotMinimisedSymbol(skCanvas, lastFix, hdg, longOffset);
            return scaledDisplayed;
        }

        /// <summary>
        /// Draws heading and beam lines through AdornerHelper, sized from the vessel's length and
        /// beam and shifted by longOffset.
        /// </summary>
        void PlotMinimisedSymbol(SKCanvas drawingContext, IFix fix, double hdg, double longOffset)
        {
            AdornerHelper.PlotVesselHeading(drawingContext, longOffset,  InstrumentPanel.VesselLength, InstrumentPanel.TheInstrumentPanel.VesselBeam, fix, hdg, base.GISView, AdornerHelper.OwnShipHeadingPen);
            AdornerHelper.PlotVesselBeamLine(drawingContext, longOffset,  InstrumentPanel.VesselLength, InstrumentPanel.TheInstrumentPanel.VesselBeam, fix, hdg, base.GISView, AdornerHelper.OwnShipHeadingPen);
        }

        /// <summary>
        /// Scales the OWNSHP05 symbol so its height matches the vessel length and its width the
        /// beam on screen, then places it relative to the fix.
        /// </summary>
        private bool PlotOwnShip(SKCanvas drawingContext, double hdg, IFix offsetFix)
        {
            double vesselLength = InstrumentPanel.VesselLength;
            double vesselWidth = InstrumentPanel.TheInstrumentPanel.VesselBeam;

            var bounds = ENCTheme.CalculateBounds("OWNSHP05");
            // The screen centre serves only as a reference point for measuring how many pixels a
            // given length covers.
            var vesselCenter = Presenter.ScreenCentre;
            GeogPosition gp = new GeogPosition(Presenter.GetGeographicPoint(vesselCenter));
            // Length is converted from metres to nautical miles before projecting along a rhumb
            // line.
            double length = vesselLength / GeogPosition.METERSinNAUTICALMILE;
            // Bearing -WorldRotation offsets the map rotation, so the projected point lies
            // vertically on screen; its pixel distance divided by the symbol height gives the
            // vertical scale.
            GeogPosition newgp = gp.RLDestination(-Presenter.WorldRotation, length);
            var newScreenPoint = Presenter.GetPixelPoint(newgp.Point);
            var sy = (vesselCenter.Y - newScreenPoint.Y) / bounds.Height;

            length = vesselWidth / GeogPosition.METERSinNAUTICALMILE;
            // Turning 90 degrees from that bearing measures the beam horizontally, divided by the
            // symbol width for the horizontal scale.
            newgp = gp.RLDestination(- Presenter.WorldRotation + 90, length);
            newScreenPoint = Presenter.GetPixelPoint(newgp.Point);
            var sx = (vesselCenter.X - newScreenPoint.X) / bounds.Width;

            double halfLength = vesselLength / 2 / GeogPosition.METERSinNAUTICALMILE;
            var sp = new SimpleSymbolPresenter("OWNSHP05", hdg, SKMatrix.CreateScale(sx, sy), Presenter);
            // The symbol is anchored half a vessel length ahead of the fix along the heading.
            var shipCenterPoint = base.GISView.GetPixelPoint(offsetFix.GeogPosition.RLDestination(hdg, halfLength).Point);
            

            sp.RenderFixed(drawingContext, (SKPoint)PointAdapter.Convert(shipCenterPoint));
            return true;
        }

        /// <summary>
        /// Adds offset degrees to the longitude to draw a wrapped copy; the position label and
        /// track line are drawn by the calls below.
        /// </summary>
        void PlotSimplifiedFix(SKCanvas drawingContext, IFix fix, float offset)
        {
            var position = new TextPoint(fix.GeogPosition.Latitude, fix.GeogPosition.Longitude + offset);

            // The presenter comes from the callback that Render checks is set before calling this.
            var instance = AdornerHelper.OnGetWayPointPresenter("OWNSHP02");
            ((SimpleSymbolPresenter)instance).RenderToScreen(drawingContext, position);
            PlotPositionSource(drawingContext, fix);
            PlotTrackHistory(drawingContext, "Ownship", PastTrackPen,  fix.GeogPosition, offset);
        }

        /// <summary>
        /// Draws FixSource 8 pixels right of and below the fix's pixel position; it uses the
        /// unshifted position, so wrapped copies share one label location.
        /// </summary>
        void PlotPositionSource(SKCanvas sKCanvas, IFix fix)
        {
            if(InstrumentPanel.RouterConfig.DisplayPositionSourceEnabled)
            {
                var brush = AdornerHelper.BrushProvider(S52Brush.HRBBL.ToString(), 0);
                using (var text = AdornerHelper.GetFormattedText(fix.FixSource, AdornerHelper.OverlayTextFontSize, "Arial"))
                {
                    Vector2 textPt = base.GISView.GetPixelPoint(fix.GeogPosition.Point);
                    sKCanvas.DrawText(text, (textPt.X + 8), (textPt.Y + 8), PastTrackBrush);
                }
            }
        }

        /// <summary>
        /// Tolerates a null fix, labels the symbol with FixSource, and logs its track under the
        /// "Ownship2" ID with the DALIT pen; the symbol is skipped if the presenter is not a
        /// SimpleSymbolPresenter.
        /// </summary>
        void PlotFix2(SKCanvas sKCanvas, IFix fix, float  offset)
        {
            if (fix != null)
            {
                var position = new TextPoint(fix.GeogPosition.Latitude, (fix.GeogPosition.Longitude +offset));
                position.Text = fix.FixSource;
                var instance = AdornerHelper.OnGetWayPointPresenter("OWNSHP02");
                if(instance is SimpleSymbolPresenter ssp)
                {
                    ssp.RenderToScreen(sKCanvas, position);
                }
                PlotPositionSource(sKCanvas, fix);
                PlotTrackHistory(sKCanvas, "Ownship2" , PastTrack2Pen, fix.GeogPosition, offset);
            }
        }

        /// <summary>
        /// E.g. 12 knots with a 6-minute vector length gives 12*6/60 = 1.2 nautical miles along the
        /// course.
        /// </summary>
        void PlotVector(SKCanvas sKCanvas, IFix fix, IVesselVector vector, float offset)
        {
            //nmiles = speed(knots) * minutes / 60
            var vectorInNauticalMiles = vector.Speed * InstrumentPanel.RouterConfig.VectorLengthInMinutes / 60;

            var vectorPt = GeogPosition.RLDestination(fix.GeogPosition, vector.Course, vectorInNauticalMiles);
            PlotVector(sKCanvas, fix.GeogPosition, vectorPt, offset, vector);
        }

        /// <summary>
        /// Draws the vector as a dashed line and, when long enough on screen, adds one-minute and
        /// six-minute tick symbols along it.
        /// </summary>
        void PlotVector(SKCanvas sKCanvas, GeogPosition fromPt, GeogPosition  toPt, double longOffset, IVesselVector vector)
        {
            // Model the stroke on an AIS vector arrow display using the "DASH1" style...
            var knobPen = AdornerHelper.PenProvider("DASH-1", S52Brush.HRBBL);

            // Only the end point passes through DenormaliseForDisplay relative to the start before
            // both are shifted by longOffset; the tick positions below are computed from fromPt
            // without it.
            var newToGPoint = AdornerHelper.DenormaliseForDisplay(fromPt.Point, toPt.Point, 0);

            var fromGPoint = fromPt.Point.Clone(longOffset, 0);
            var toGPoint = newToGPoint.Clone(longOffset, 0);

            if (GISView != null)
            {
                // Convert the positions to coordinates on the display
                Vector2 fromScreenPoint = GISView.GetPixelPoint(fromGPoint);
                Vector2 toScreenPoint = GISView.GetPixelPoint(toGPoint);

                SKPoint fromScreenPointSK = new SKPoint()
                {
                    X = fromScreenPoint.X,
                    Y = fromScreenPoint.Y
                };
                SKPoint toScreenPointSK = new SKPoint()
                {
                    X = toScreenPoint.X,
                    Y = toScreenPoint.Y
                };
                AdornerHelper.PlotLine(sKCanvas, knobPen, fromScreenPointSK, toScreenPointSK);

                var dx = toScreenPointSK.X - fromScreenPointSK.X;
                var dy = toScreenPointSK.Y - fromScreenPointSK.Y;

                var strokeLength = Math.Sqrt(dx * dx + dy * dy);

                // Ticks are drawn only when the on-screen line exceeds 50 pixels, so short vectors
                // stay plain lines.
                if (strokeLength > 50)
                {

                    // One-minute ticks at each whole minute short of the full length; e.g. with 20
                    // minutes they fall at minutes 1 to 19, each at i/60*speed nautical miles.
                    for (int i = 1; i < InstrumentPanel.RouterConfig.VectorLengthInMinutes; i++)
                    {
                        var vectorInNauticalMiles = (((double)i) / 60) * vector.Speed;

                        var pt = GeogPosition.RLDestination(fromPt, vector.Course, vectorInNauticalMiles);


                        var newTextPoint = new TextPoint(pt.Latitude, pt.Longitude);

                        var offsetTextPoint = new TextPoint(newTextPoint.Latitude, newTextPoint.Longitude + longOffset);

                        // With ApplyHeading the tick is drawn at rotation 0, otherwise it is
                        // rotated to the vector's course.
                        if (InstrumentPanel.ApplyHeading)
                        {
                            ((SimpleSymbolPresenter)AdornerHelper.GetWayPointRotationPresenter("OSPONE02", 0)).RenderToScreen(sKCanvas, offsetTextPoint);
                        }
                        else
                        {
                            ((SimpleSymbolPresenter)AdornerHelper.GetWayPointRotationPresenter("OSPONE02", vector.Course)).RenderToScreen(sKCanvas, offsetTextPoint);
                        }

                    }
                    // Six-minute ticks drawn over the one-minute ones; with 20 minutes they fall
                    // at 6, 12 and 18.
                    for (int i = 6; i < InstrumentPanel.RouterConfig.VectorLengthInMinutes; i += 6)
                    {
                        var vectorInNauticalMiles = (((double)i) / 60) * vector.Speed;

                        var pt = GeogPosition.RLDestination(fromPt, vector.Course, vectorInNauticalMiles);


                        var newTextPoint = new TextPoint(pt.Latitude, pt.Longitude);

                        var offsetTextPoint = new TextPoint(newTextPoint.Latitude, newTextPoint.Longitude + longOffset);

                        if (InstrumentPanel.ApplyHeading)
                        {
                            ((SimpleSymbolPresenter)AdornerHelper.GetWayPointRotationPresenter("OSPSIX02", 0)).RenderToScreen(sKCanvas, offsetTextPoint);
                        }
                        else
                        {
                            ((SimpleSymbolPresenter)AdornerHelper.GetWayPointRotationPresenter("OSPSIX02",  vector.Course)).RenderToScreen(sKCanvas, offsetTextPoint);
                        }

                    }
                }
            }
        }


        

        /// <summary>
        /// Joins the last logged point for vesselID to the current position, both shifted by
        /// longOffset, so the logged track reaches the live fix. Does nothing when tracking is off,
        /// no logger exists or nothing is logged yet; failures go to ExceptionHandler.
        /// </summary>
        public void PlotTrackHistory(SKCanvas sKCanvas, string vesselID, SKPaint pen, GeogPosition toPt, float longOffset)
        {
            try
            {
                if (InstrumentPanel.RouterConfig.OwnVesselTrackingEnabled)
                {
                    if (InstrumentPanel.VesselTrackLogger != null)
                    {
                        var lastPt = InstrumentPanel.VesselTrackLogger.LastTrackPoint(vesselID);
                        if (lastPt != null)
                        {
                            var fromGPoint = lastPt.GeogPosition.Point.Clone(longOffset, 0);
                            var toGPoint = toPt.Point.Clone(longOffset, 0);

                            if (GISView != null)
                            {
                                // Convert the positions to coordinates on the display
                                SKPoint fromScreenPoint = PointAdapter.Convert(GISView.GetPixelPoint(fromGPoint));
                                SKPoint toScreenPoint = PointAdapter.Convert(GISView.GetPixelPoint(toGPoint));
                                AdornerHelper.PlotLine(sKCanvas, pen, fromScreenPoint, toScreenPoint);
                            }
                        }
                    }
                }

            }
            catch (Exception e)
            {
                new ExceptionHandler(e);
            }
        }


        void PlotTrackHistoryTimeStamps(SKCanvas sKCanvas)
        {
            // Any exception ends the marker drawing without being reported.
            try
            {
                var minimumScale = 45000;
                // Markers are drawn only at ViewScale 45000 or below, and only when the past-track
                // layer and its timestamps are visible.
                var plotTimeStamps = Presenter.ViewScale <= minimumScale;

                var provider = Drasavo.UI.Utils.LayerProviders.PastTrackLayerProvider.TheLayerProvider;
                if (provider != null && provider.IsVisible && provider.IsTimeStampVisible && plotTimeStamps)
                {
                    var viewBounds = GISView.GetPixelBounds();

                    int i = 0;
                    // Keys are sorted newest first and copied into a list, so the loop enumerates
                    // a snapshot and the most recent markers are drawn first.
                    foreach ( var time in provider.History.Keys.OrderByDescending(t => t.Time_Stamp).ToList())
                    {


                        var labelPt = provider.History[time];
                        // Clears the text on the stored history point itself, so markers are drawn
                        // without labels.
                        labelPt.Text = string.Empty;
                        var spt = new GPoint(labelPt.Projected.X, labelPt.Projected.Y);
                        var projectedPt = GISView.GetPixelPointFromProjected(spt);


                        // Off-screen points are skipped and do not count towards the cap.
                        if (viewBounds.Contains(projectedPt.X, projectedPt.Y))
                        {

                            // Marker rotation is the course over ground adjusted for head-up
                            // display; secondary-fix points use PASTRK04, all others PASTRK01.
                            var targetHdg = InstrumentPanel.ApplyHeadUpRotation( time.CoG,0);
                            if (time.Vessel_ID == "Ownship2")
                            {
                                ((SimpleSymbolPresenter)AdornerHelper.GetWayPointRotationPresenter("PASTRK04", targetHdg)).RenderToScreen(sKCanvas, labelPt);
                            }
                            else
                            {
                                ((SimpleSymbolPresenter)AdornerHelper.GetWayPointRotationPresenter("PASTRK01", targetHdg)).RenderToScreen(sKCanvas, labelPt);
                            }
                            i++;

                        }
                        // The check follows the increment, so the loop stops after the 501st drawn
                        // marker.
                        if (i  > 500)
                        {
                            break;
                        }
                    }

                }

            }
            catch
            {

            }
        }
        
    }
}
