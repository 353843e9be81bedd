/*
 * Draws the rhumb-line range and bearing from own ship's last position fix to a chosen point,
 * together with a range circle and a text label. The start point is read live from
 * InstrumentPanel.TheInstrumentPanel.LastFix each time, so the drawing follows the ship; the end
 * point is set from screen coordinates through ToPoint. The end point can also be changed through
 * the Range and Bearing setters, which move it along a rhumb line from the fix. Render draws only
 * after ToPoint has set drawFlag, and only while the view, the fix and the target all exist. For
 * rhumb legs over 1000 NM, a great-circle path is added, built from split waypoints, and, as with
 * the line, everything is drawn at longitude offsets of 0, +360 and -360.
 */
using Drasavo.Data;
using Drasavo.Data.Navigation;
using Drasavo.Data.S52;
using Drasavo.IO.Spatial;
using Drasavo.IO.NMEA.Instruments;
using Quamero.GlobeViewer.GlobeView;
using static Quamero.GlobeViewer.GlobeView.GlobeData;
using Quamero.SkiaUI.GlobeViewer;
using Quamero.SkiaUI.S57ENCProvider;
using SkiaSharp;
using System;
using System.ComponentModel;
using System.Numerics;
using System.Text;

namespace Quamero.SkiaUI.Utils.Adorners
{
    /// <summary>
    /// Adorner for drawing a range, bearing and points between ownship and another waypoint
    /// </summary>
    public class RangeBearingFromOwnShipAdorner : AdornerBase, INotifyPropertyChanged
    {
        /// <summary>
        /// The target position; it changes only when ToPoint converts a screen point or when the
        /// Range or Bearing setter recomputes it.
        /// </summary>
        private GeogPosition toGeog;
        private Vector2 fromPoint = new Vector2(0, 0);
        private Vector2 toPoint = new Vector2(0, 0);
        /// <summary>
        /// Set by the ToPoint setter and cleared by Clear; Render draws nothing while it is false.
        /// </summary>
        private bool drawFlag;

        public RangeBearingFromOwnShipAdorner(GlobePresenter presenter) : base(presenter)
        {
            TheAdorner = this;
        }

        /// <summary>
        /// Gets the instance of the adorner
        /// </summary>
        public static RangeBearingFromOwnShipAdorner TheAdorner { get; private set; }

        public event PropertyChangedEventHandler PropertyChanged;

        public void NotifyPropertyChanged(string info)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(info));
            InvalidateVisual();
        }

        /// <summary>
        /// Gets the instrument panel that provides the ownship position
        /// </summary>
        public InstrumentPanel InstrumentPanel => InstrumentPanel.TheInstrumentPanel;

        /// <summary>
        /// Gets a pen
        /// </summary>
        public SKPaint Pen => AdornerHelper.PenProvider.Invoke("SOLD-3", S52Brush.FAIRWY);

        /// <summary>
        /// Point where the Range Bearing is drawn to (in screen coordinates)
        /// Converts this point into geographic coordinates and calculates the Range and Bearing from ownship
        /// </summary>
        public Vector2 ToPoint
        {
            get
            {
                return toPoint;
            }
            set
            {
                toPoint = value;

                // convert to geo coordinates and save the geographic toPoint
                if (GISView != null)
                {
                    // Without a GISView, the screen point is stored but toGeog keeps its last
                    // value.
                    GPoint toPointGeog = GISView.GetGeographicPoint(toPoint.X, toPoint.Y);
                    toGeog = new GeogPosition(toPointGeog);
                }

                NotifyPropertyChanged("Range");
                NotifyPropertyChanged("Bearing");
                drawFlag = true;
                InvalidateVisual();
            }
        }

        public GeogPosition FromGeog
        {
            get
            {
                // Own ship's position is re-read on every access, so Range, Bearing and the
                // drawing follow the latest fix, and all of them are null or zero while there is
                // no fix.
                if (InstrumentPanel?.LastFix != null)
                    return InstrumentPanel.LastFix.GeogPosition;
                else
                    return null;
            }
        }

        public GeogPosition ToGeog
        {
            get
            {
                return toGeog;
            }
        }

        public double Range
        {
            get
            {
                // Rhumb-line distance, in the same nautical-mile unit the label uses, or 0 when
                // either end is missing.
                if ((FromGeog != null) && (ToGeog != null))
                    return FromGeog.RLDistTo(ToGeog);
                else
                    return 0;
            }

            set
            {
                // Keeps the current bearing and moves the target to the new distance along that
                // rhumb line; the screen ToPoint is not updated.
                var b = Bearing;
                toGeog = FromGeog.RLDestination(b, value);
                InvalidateVisual();
            }
        }

        public double Bearing
        {
            get
            {
                if ((FromGeog != null) && (ToGeog != null))
                    return FromGeog.RLCourseTo(ToGeog);
                else
                    return 0;
            }

            set
            {
                // An input of exactly 360 becomes 0 and an input of exactly 0 becomes 360 before
                // use; every other value passes through unchanged.
                var b = value;
                if (b == 360)
                    b = 0;
                else if (b == 0)
                    b = 360;
                // The existing range is read before toGeog is replaced, so the target moves around
                // the same distance from the fix.
                var r = Range;
                toGeog = FromGeog.RLDestination(b, r);
                InvalidateVisual();
            }
        }

        /// <summary>
        /// Clear the last range and bearing
        /// </summary>
        public void Clear()
        {
            // Turning drawFlag off hides the drawing until ToPoint is set again; toGeog itself is
            // kept.
            fromPoint = new Vector2(0, 0);
            toPoint = new Vector2(0, 0);
            drawFlag = false;
            InvalidateVisual();
        }

        public override void Render(SKCanvas drawingContext)
        {
            // Every condition is checked on each frame, because a lost fix or view stops the
            // drawing without clearing anything.
            if (drawFlag && (GISView != null) && (FromGeog != null) && (ToGeog != null))
            {
                PlotRangeBearing(drawingContext, FromGeog, ToGeog);
            }
        }

        /// <summary>
        /// Plot the range and Bearing along with the line.
        /// The line is drawn repeatedly in case it wraps the globe.
        /// </summary>
        private void PlotRangeBearing(SKCanvas skCanvas, GeogPosition fromGeog, GeogPosition toGeog)
        {
            string formattedText = "";

            double rlCourse = fromGeog.RLCourseTo(toGeog);
            double rlDist = fromGeog.RLDistTo(toGeog); // nm

            StringBuilder sb = new StringBuilder();
            // Same label rules as the route adorner: under 1 NM, the distance is converted to m,
            // otherwise it is shown in NM to one decimal place.
            if (rlDist < 1)
            {
                sb.AppendLine(string.Format("{0:000.0} {2}  x {1:0.0} {3}", rlCourse, rlDist * GeogPosition.METERSinNAUTICALMILE, "°T", "m"));
            }
            else
            {
                sb.AppendLine(string.Format("{0:000.0} {2}  x {1:0.0} {3}", rlCourse, rlDist, "°T", "NM"));
            }
            // Past 1000 NM of rhumb distance, the great-circle distance is added as a second line.
            if (rlDist > 1000)
            {
                double gcDist = fromGeog.GCDistTo(toGeog);
                sb.AppendLine(string.Format("GCDist = {0:0.0} {1} ", gcDist, "NM"));
            }

            formattedText = sb.ToString();
            // The text blob is created once, shared by all three offset copies, and disposed only
            // after the last copy is drawn.
            using (var text = AdornerHelper.GetFormattedText(formattedText, AdornerHelper.OverlayTextFontSize, "Arial"))
            {
                PlotRangeBearing(skCanvas, text, rlCourse, fromGeog, toGeog, 0);
                PlotRangeBearing(skCanvas, text, rlCourse, fromGeog, toGeog, 360);
                PlotRangeBearing(skCanvas, text, rlCourse, fromGeog, toGeog, -360);
            }
        }
        /// <summary>
        /// Plot the range and Bearing along with the line and the range circle.
        /// The line may be split up if it is a long great circle.
        /// </summary>
        private void PlotRangeBearing(SKCanvas skCanvas, SKTextBlob formattedText, double rlCourse, 
            GeogPosition fromGeog, GeogPosition toGeog, float longOffset)
        {
            GPoint fromPosition = new GPoint(fromGeog.Longitude + longOffset, fromGeog.Latitude);
            GPoint toPosition = new GPoint(toGeog.Longitude + longOffset, toGeog.Latitude);

            if (GISView != null)
            {
                Vector2 fromPointCurrent = GISView.GetPixelPoint(fromPosition);
                Vector2 toPointCurrent = GISView.GetPixelPoint(toPosition);

                SKPoint fromPoint = new SKPoint(fromPointCurrent.X, fromPointCurrent.Y);
                PlotPoint(skCanvas, toGeog);

                SKPoint toPoint = new SKPoint(toPointCurrent.X, toPointCurrent.Y);
                // The great-circle path uses the same 1000 NM threshold as the label, so the
                // label's GC line and the drawn curve appear together.
                if (fromGeog.RLDistTo(toGeog) > 1000)
                    DrawSplitGC(fromGeog, toGeog, skCanvas, longOffset);
                AdornerHelper.PlotLine(skCanvas, Pen, fromPoint, toPoint);

                PlotPoint(skCanvas, fromGeog);

                SKPoint toPointDescLabel = new SKPoint(toPointCurrent.X, toPointCurrent.Y);
                AdornerHelper.PlotPointText(skCanvas, formattedText, toPointDescLabel, 0, 0);

                // The range circle is centred on the fix, and its radius is the on-screen distance
                // to the target, so it passes through the target point.
                double dx = Math.Abs(toPoint.X - fromPoint.X);
                double dy = Math.Abs(toPoint.Y - fromPoint.Y);
                double radius = Math.Sqrt(dx * dx + dy * dy);
                skCanvas.DrawCircle(fromPoint.X, fromPoint.Y, (float) radius, Pen);
            }
        }

        /// <summary>
        /// Split a Long GC on the Globe
        /// </summary>
        private void DrawSplitGC(GeogPosition fromWpt, GeogPosition toWpt, SKCanvas drawingContext, double longOffset)
        {
            // The waypoints come from GCSplitWayPointsTo; the path starts at the from position and
            // then joins them in the order returned.
            var wayPts = fromWpt.GCSplitWayPointsTo(toWpt, 20);

            var fromPixel = GISView.GetPixelPoint(new GPoint(fromWpt.Longitude + longOffset, fromWpt.Latitude));

            using (var path = new SKPath())
            {
                var fromPt = PointAdapter.Convert(fromPixel);
                path.MoveTo(fromPt);
                foreach (var pt in wayPts)
                {
                    var waypt = pt.Point.Clone(0, 0);
                    // Each waypoint is first adjusted against the start point by
                    // DenormaliseForDisplay and then shifted by longOffset, so it lands on the
                    // same wrapped copy as the rhumb line.
                    var latLonPtDisp = AdornerHelper.DenormaliseForDisplay(fromWpt.Point, waypt, 0);
                    // get in lon/lat
                    var latLonPt = latLonPtDisp.Clone(longOffset, 0);
                    var pointPixel = PointAdapter.Convert(GISView.GetPixelPoint(latLonPt));
                    path.LineTo(pointPixel);
                }
                drawingContext.DrawPath(path, Pen);
            }
        }

        /// <summary>
        /// Draw a waypoint symbol at the given position if a waypoint presenter is available
        /// </summary>
        private void PlotPoint(SKCanvas drawingContext, GeogPosition geogPt)
        {
            // When no waypoint presenter is registered, this method draws nothing, so the end
            // points get no marker.
            if (AdornerHelper.OnGetWayPointPresenter != null )
            {
                TextPoint ptBearingPoint = new TextPoint((float) geogPt.Latitude, (float) geogPt.Longitude);
                SimpleSymbolPresenter presenter = (SimpleSymbolPresenter) AdornerHelper.OnGetWayPointPresenter("EBLVRM11");
                presenter.RenderToScreen(drawingContext, ptBearingPoint);
            }
       }
    }
}
