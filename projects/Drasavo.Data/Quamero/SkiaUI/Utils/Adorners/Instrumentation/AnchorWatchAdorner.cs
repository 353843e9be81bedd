/*
 * Draws the anchor watch ring around the anchor position that the instrument panel's callback
 * supplies, and marks the anchor with a symbol. PlotAnchorZone returns early unless the panel, its
 * anchor watch and the enabled setting are all present. It then uses the danger pen when the alarm
 * is set. DrawRangeRing turns the configured range in metres into a pixel radius, draws the ring
 * and keeps the same circle in DetectionZone.
 */
using Drasavo.Data.Navigation;
using Drasavo.Data.S52;
using Drasavo.IO.NMEA.Instruments;
using Quamero.SkiaUI.GlobeViewer;
using Quamero.SkiaUI.S57ENCProvider;
using SkiaSharp;

namespace Quamero.SkiaUI.Utils.Adorners.Instrumentation
{
    public class AnchorWatchAdorner : AdornerBase
    {
        /// <summary>
        /// The constructor sets this, so it refers to the most recently constructed adorner.
        /// </summary>
        public static AnchorWatchAdorner TheAdorner;
        /// <summary>
        /// A pixel-space circle that holds only the most recently drawn ring; it is empty until the
        /// first draw.
        /// </summary>
        private SKPath DetectionZone { get; set; }
        public SKPaint Pen;

        public AnchorWatchAdorner(GlobePresenter globePresenter) : base(globePresenter)
        {
            AnchorWatchAdorner.TheAdorner = this;
            DetectionZone = new SKPath();
            Pen = AdornerHelper.PenProvider("SOLD-3", S52Brush.SCITL);
        }

        public void PlotAnchorZone(SKCanvas drawingContext)
        {
            if (InstrumentPanel.TheInstrumentPanel == null || InstrumentPanel.TheInstrumentPanel.AnchorWatch == null ||
                !InstrumentPanel.TheInstrumentPanel.RouterConfig.AnchorWatchEnabled)
            {
                return;
            }

            if (InstrumentPanel.TheInstrumentPanel.AnchorWatch.AlarmSet)
            {
                DrawRangeRing(drawingContext, AdornerHelper.DangerPen,
                    InstrumentPanel.TheInstrumentPanel.RouterConfig.AnchorZoneRange);
            }
            else
            {
                DrawRangeRing(drawingContext, Pen,
                    InstrumentPanel.TheInstrumentPanel.RouterConfig.AnchorZoneRange);
            }
        }

        public override void Render(SKCanvas drawingContext)
        {
            PlotAnchorZone(drawingContext);
        }

        /// <summary>
        /// Returns true as soon as any vertex of the path lies inside the last drawn ring. Only the
        /// path's points are tested.
        /// </summary>
        private bool FillIntersects(SKPath path)
        {
            foreach (var point in path.Points)
            {
                if (DetectionZone.Contains(point.X, point.Y))
                {
                    return true;
                }
            }

            return false;
        }

        private void DrawRangeRing(SKCanvas drawingContext, SKPaint pen, double metres)
        {
            // One nautical mile is one minute of latitude, so nm / 60 is the range in degrees. For
            // example, half a nautical mile puts the test point 0.5 / 60 ≈ 0.00833 degrees north
            // of the anchor.
            var nm = metres / GeogPosition.METERSinNAUTICALMILE;
            if (InstrumentPanel.TheInstrumentPanel == null) return;
            var deref = InstrumentPanel.OnGetAnchorPosition;
            if (deref == null) return;
            var position = deref.Invoke();
            if (position == null) return;
            if (GISView == null) return;
            var lat = (float)(position.Latitude + nm / 60);
            var textPoint = new Quamero.GlobeViewer.GlobeView.GlobeData.TextPoint(lat, position.Longitude);
            var anchorPoint = GISView.GetPixelPoint(position.Point);
            var point = new Drasavo.IO.Spatial.GPoint(textPoint.Longitude, textPoint.Latitude);
            var nPoint = GISView.GetPixelPoint(point);

            // The radius is the straight pixel distance from the anchor to the projected northern
            // point, so it follows the current zoom.
            var width = System.Math.Abs(nPoint.X - anchorPoint.X);
            var height = System.Math.Abs(nPoint.Y - anchorPoint.Y);
            var radius = System.Math.Sqrt((width * width) + (height * height));

            drawingContext.DrawCircle(anchorPoint.X, anchorPoint.Y, (float)radius, pen);
            // Resetting first stops the zone from building up circles from earlier frames.
            DetectionZone.Reset();
            DetectionZone.AddCircle(anchorPoint.X, anchorPoint.Y, (float)radius);

            // The symbol is drawn after the ring so it sits on top, and the alarm state picks
            // which symbol name is requested.
            SimpleSymbolPresenter symbol = null;
            if (InstrumentPanel.TheInstrumentPanel.AnchorWatch.AlarmSet)
            {
                symbol =
                    (SimpleSymbolPresenter)AdornerHelper.GetWayPointRotationPresenter("JJACHAREDNGHL", 0);
            }
            else
            {
                symbol =
                    (SimpleSymbolPresenter)AdornerHelper.GetWayPointRotationPresenter("JJACHARE", 0);
            }

            symbol.RenderToScreen(drawingContext, new Quamero.GlobeViewer.GlobeView.GlobeData.TextPoint(position.Latitude, position.Longitude));
        }
    }
}
