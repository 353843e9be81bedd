/*
 * Measures rhumb-line range and bearing on the chart and draws the result over the globe view with
 * SkiaSharp. Callers feed screen points through FromPoint, ToPoint or AddPoint; each setter
 * converts the point to a geographic position and raises a redraw. Render then picks one of two
 * paths by the mouse tool mode: in RangeAndBearing mode it draws a single from-to measurement with
 * a range circle, and in any other mode it draws the legs joining the points collected by
 * AddPoint, labelling each with its running total. Every line and label is drawn three times,
 * shifted by 0, +360 and -360 degrees of longitude, so it still shows when the view wraps past the
 * antimeridian.
 */
using Drasavo.Data;
using Drasavo.Data.Navigation;
using Drasavo.Data.S52;
using Drasavo.IO.Spatial;
using Quamero.GlobeViewer.GlobeView;
using static Quamero.GlobeViewer.GlobeView.GlobeData;
using Quamero.SkiaUI.GlobeViewer;
using Quamero.SkiaUI.S57ENCProvider;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Numerics;
using System.Text;

namespace Quamero.SkiaUI.Utils.Adorners
{
    /// <summary>
    /// Adorner for Range and Bearing (rhumb line) between two positions
    /// </summary>
    public class RangeBearingAdorner : AdornerBase, INotifyPropertyChanged
    {
        /// <summary>
        /// Positions collected by AddPoint, in the order they were added; outside RangeAndBearing
        /// mode, Render draws one leg between each consecutive pair.
        /// </summary>
        private readonly List<GeogPosition> points = new List<GeogPosition>();
        /// <summary>
        /// Geographic copies of the screen points, refreshed by the FromPoint and ToPoint setters;
        /// only RangeAndBearing mode reads these two directly.
        /// </summary>
        private GeogPosition fromGeog;
        private GeogPosition toGeog;
        private Point fromPoint = new Point(0, 0);
        private Point toPoint = new Point(0, 0);
        /// <summary>
        /// Chooses the branch taken in Render; it changes only through SetMouseMode, so until that
        /// is called it holds the enum's default value.
        /// </summary>
        private MouseToolMode mouseToolMode;

        public RangeBearingAdorner(GlobePresenter presenter) : base(presenter)
        {
            // The static handle points at the most recently constructed instance, so a second
            // adorner replaces the first.
            TheAdorner = this;
        }

        public static RangeBearingAdorner TheAdorner { get; private set; }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Each notification also invalidates the visual, so one setter call can request several
        /// redraws.
        /// </summary>
        public void NotifyPropertyChanged(string info)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(info));
            InvalidateVisual();
        }

        public SKPaint Brush => AdornerHelper.BrushProvider.Invoke(S52Brush.FAIRWY.ToString(), 0);

        /// <summary>
        /// A new stroke paint is built on every access, taking its colour from Brush and its width
        /// from AdornerHelper.ThickLine.
        /// </summary>
        public SKPaint Pen => new SKPaint
        {
            Color = Brush.Color,
            StrokeWidth = AdornerHelper.ThickLine,
            IsStroke = true,
            IsAntialias = true
        };

        /// <summary>
        /// Point where the Range Bearing is measured from (in Screen coordinates)
        /// Converts this point into geographic coordinates and calculates the Range and Bearing to the ToPoint
        /// </summary>
        public Point FromPoint
        {
            get
            {
                return fromPoint;
            }
            set
            {
                fromPoint = value;

                // convert to geo coordinates and save the geographic fromPoint
                GPoint point = GISView.GetGeographicPoint(new Vector2((float) fromPoint.X, (float) fromPoint.Y));
                // Unlike ToPoint, this conversion runs without checking GISView for null.
                fromGeog = new GeogPosition(point);

                NotifyPropertyChanged("Range");
                NotifyPropertyChanged("Bearing");
                InvalidateVisual();
            }
        }

        /// <summary>
        /// Point where the Range Bearing is measured to (in Screen coordinates)
        /// Converts this point into geographic coordinates and calculates the Range and Bearing from the FromPoint
        /// </summary>
        public Point ToPoint
        {
            get
            {
                return toPoint;
            }
            set
            {
                toPoint = value;
                // Without a GISView, toGeog keeps its previous value even though the screen point
                // has changed.
                if (GISView != null)
                {
                    GPoint toPointGeog = GISView.GetGeographicPoint(toPoint.X, toPoint.Y);
                    toGeog = new GeogPosition(toPointGeog);
                }

                NotifyPropertyChanged("Range");
                NotifyPropertyChanged("Bearing");
                InvalidateVisual();
            }
        }

        public void AddPoint(Point pointCurrent)
        {
            // The FromPoint setter must run first because it is what refreshes fromGeog, which the
            // next line appends to the route.
            FromPoint = pointCurrent;
            points.Add(new GeogPosition(fromGeog));
        }
        public GeogPosition FromGeog => fromGeog;

        /// <summary>
        /// A request flag that is honoured lazily: the next Render sees it, calls Clear, and Clear
        /// sets it back to false.
        /// </summary>
        public bool ResetPoints { get; set; } = false;

        /// <summary>
        /// Resets only the screen from point and the collected route; fromGeog and toGeog keep
        /// their values.
        /// </summary>
        public void Clear()
        {
            fromPoint = new Point(0, 0);
            points.Clear();
            ResetPoints = false;
            InvalidateVisual();
        }
        public override void Render(SKCanvas drawingContext)
        {
            if (ResetPoints)
            {
                Clear();
            }

            // RangeAndBearing mode draws a single measurement, and it needs both ends to have been
            // set at least once.
            if (mouseToolMode == MouseToolMode.RangeAndBearing)
            {
                if (FromGeog != null && toGeog != null)
                {
                    PlotRangeBearing(drawingContext, FromGeog, toGeog);
                }
            }
            else
            {
                if (points.Count > 1)
                {
                    // Passed by ref so that each leg adds its rhumb distance; with legs of 3 NM
                    // and 4.5 NM, the second label reads TOTAL: 07.5NM.
                    double totalDistance = 0;
                    GeogPosition fromPoint = points[0];
                    for (int i = 1; i < points.Count; i++)
                    {
                        PlotRangeBearing(drawingContext, fromPoint, points[i], ref totalDistance);
                        fromPoint = points[i];
                    }
                }
                else if (points.Count == 1)
                {
                    // A lone point has no leg to measure yet, so only its marker is drawn.
                    PlotPoint(drawingContext, points[0]);
                }
            }
        }

        public void SetMouseMode(MouseToolMode mouseToolMode)
        {
            this.mouseToolMode = mouseToolMode;
        }

        /// <summary>
        /// Builds a one-line label: course 7.04 and distance 12.345 NM give "007.0 °T  x 12.3 NM",
        /// and a distance under 1 NM is multiplied by METERSinNAUTICALMILE and shown in m.
        /// </summary>
        private void PlotRangeBearing(SKCanvas skCanvas, GeogPosition fromGeog, GeogPosition toGeog)
        {
            string formattedText = "";

            double rlCourse = fromGeog.RLCourseTo(toGeog);
            double rlDist = fromGeog.RLDistTo(toGeog); // nm

            StringBuilder sb = new StringBuilder();
            if (rlDist < 1)
            {
                sb.AppendLine(string.Format("{0:000.0} {2}  x {1:0.0} {3}", rlCourse, rlDist * GeogPosition.METERSinNAUTICALMILE, "°T", "m"));
            }
            else
            {
                sb.AppendLine(string.Format("{0:000.0} {2}  x {1:0.0} {3}", rlCourse, rlDist, "°T", "NM"));
            }

            formattedText = sb.ToString();
            // The three longitude offsets draw the same line in the centre copy of the world and
            // in the copies one full turn east and west.
            PlotRangeBearing(skCanvas, formattedText, rlCourse, fromGeog, toGeog, 0);
            PlotRangeBearing(skCanvas, formattedText, rlCourse, fromGeog, toGeog, 360);
            PlotRangeBearing(skCanvas, formattedText, rlCourse, fromGeog, toGeog, -360);
        }

        private void PlotRangeBearing(SKCanvas skCanvas, GeogPosition fromGeog, GeogPosition toGeog, ref double totalDistance)
        {
            string formattedText = "";

            double rlCourse = fromGeog.RLCourseTo(toGeog);
            double rlDist = fromGeog.RLDistTo(toGeog); // nm

            // Adds this leg to the caller's running total before the label is built, so the total
            // includes the leg being drawn.
            totalDistance = totalDistance + rlDist;

            StringBuilder sb = new StringBuilder();
            if (rlDist < 1)
            {
                sb.AppendLine(string.Format("{0:000.0} {2}  x {1:0.0} {3}", rlCourse, rlDist * GeogPosition.METERSinNAUTICALMILE, "°T", "m"));
            }
            else
            {
                sb.AppendLine(string.Format("{0:000.0} {2}  x {1:0.0} {3}", rlCourse, rlDist, "°T", "NM"));
            }

            // The total always uses NM with at least two integer digits: 5.2 gives "TOTAL:
            // 05.2NM".
            sb.AppendLine(string.Format("TOTAL: {0:00.0}{1}", totalDistance, "NM"));
            // For rhumb legs over 1000 NM, the label adds the great-circle distance for
            // comparison.
            if (rlDist > 1000)
            {
                double gcDist = fromGeog.GCDistTo(toGeog);
                sb.AppendLine(string.Format("GCDist = {0:0.0} {1} ", gcDist, "NM"));
            }

            formattedText = sb.ToString();
            PlotRangeBearing(skCanvas, formattedText, rlCourse, fromGeog, toGeog, 0);
            PlotRangeBearing(skCanvas, formattedText, rlCourse, fromGeog, toGeog, 360);
            PlotRangeBearing(skCanvas, formattedText, rlCourse, fromGeog, toGeog, -360);
        }

        /// <summary>
        /// Plot the range and Bearing along with the line.
        /// The line is drawn repeatedly in case it wraps the globe.
        /// </summary>
        private void PlotRangeBearing(SKCanvas skCanvas, string formattedText, double rlCourse,
            GeogPosition fromGeog, GeogPosition toGeog, float longOffset)
        {
            // Longitude is shifted by longOffset before projection, which moves the drawing onto a
            // wrapped copy of the map; latitude is unchanged.
            GPoint fromPosition = new GPoint(fromGeog.Longitude + longOffset, fromGeog.Latitude);
            GPoint toPosition = new GPoint(toGeog.Longitude + longOffset, toGeog.Latitude);
            SKPoint fromPointCurrent = PointAdapter.Convert(GISView.GetPixelPoint(fromPosition));
            SKPoint toPointCurrent = PointAdapter.Convert(GISView.GetPixelPoint(toPosition));
            SKPoint fromPointScaled = new SKPoint(fromPointCurrent.X, fromPointCurrent.Y);
            SKPoint toPointScaled = new SKPoint(toPointCurrent.X, toPointCurrent.Y);

            PlotPoint(skCanvas, toGeog);

            double rlDist = fromGeog.RLDistTo(toGeog);
            AdornerHelper.PlotLine(skCanvas, Pen, fromPointCurrent, toPointCurrent); ;

            PlotPoint(skCanvas, fromGeog);
            AdornerHelper.DrawText(formattedText, toPointCurrent, AdornerHelper.TextBrush, skCanvas, "Arial", AdornerHelper.OverlayTextFontSize, 0);

            // The range circle is centred on the from point, and its radius is the pixel distance
            // to the to point, so it passes through the to point on screen.
            if (mouseToolMode == MouseToolMode.RangeAndBearing)
            {
                var dx1 = Math.Abs(toPointScaled.X - fromPointScaled.X);
                var dy1 = Math.Abs(toPointScaled.Y - fromPointScaled.Y);
                var radius = Math.Sqrt(dx1 * dx1 + dy1 * dy1);
                skCanvas.DrawCircle(fromPointScaled.X, fromPointScaled.Y, (float) radius, Pen);
            }

        }

        /// <summary>
        /// Draw a Round waypoint button if user selects a waypoint from the avaliable Waypoints OR
        /// Draw a small diamond shaped waypoint if user creates a point by clicking with the left mouse button
        /// </summary>
        private void PlotPoint(SKCanvas drawingContext, GeogPosition geogPt)
        {
            // With a waypoint presenter available, the EBLVRM11 symbol is rendered; TextPoint
            // takes latitude first, the reverse of GPoint's longitude-first order.
            if (AdornerHelper.OnGetWayPointPresenter != null)
            {
                TextPoint ptBearingPoint = new TextPoint((float) geogPt.Latitude, (float) geogPt.Longitude);
                SimpleSymbolPresenter presenter = (SimpleSymbolPresenter)AdornerHelper.OnGetWayPointPresenter("EBLVRM11");
                presenter.RenderToScreen(drawingContext, ptBearingPoint);
            }
            else
            {
                // Without a presenter, the position is projected to pixels and drawn as a plain
                // waypoint marker.
                GPoint descriptionLocationDetails = new GPoint(geogPt.Longitude, geogPt.Latitude);
                var descPtPixel = GISView.GetPixelPoint(descriptionLocationDetails);
                AdornerHelper.PlotWayPoint(drawingContext, PointAdapter.Convert(descPtPixel));
            }

        }
    }
}
