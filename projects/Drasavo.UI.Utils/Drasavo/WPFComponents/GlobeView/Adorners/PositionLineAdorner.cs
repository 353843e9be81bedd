/*
 * Draws manual position lines on a globe canvas and marks where the selected one crosses the
 * others. Ranges are drawn as circles, bearings as lines, and range-and-bearing lines as both. An
 * in-progress line is edited through the FromPoint/ToPoint screen points or the Range/Bearing
 * values, all of which are stored as geographic positions. PlotNewPostionLine moves that line into
 * the current voyage plan's collection and starts a fresh one. Each Render draws the in-progress
 * line once ToPoint has been set, then every saved line, then recomputes the selected line's
 * crossings in pixel space and labels them "Fix n" or "EP n".
 */
using Drasavo.Data.Navigation;
using Drasavo.Data.VoyagePlan;
using Drasavo.IO.Spatial;
using Drasavo.Navigation;
using Quamero.SkiaUI.GlobeViewer;
using Quamero.SkiaUI.S57ENCProvider;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Numerics;
using System.Windows.Media;
using Drasavo.Data;
using Drasavo.Data.S52;
using Drasavo.UI.Utils;

namespace Drasavo.WPFComponents.GlobeView.Adorners
{
    /// <summary>
    /// Besides drawing, it exposes the in-progress line's range and bearing as notifying properties
    /// so bound controls can show and edit them.
    /// </summary>
    public class PositionLineAdorner : AdornerBase, INotifyPropertyChanged
    {
        /// <summary>
        /// The line being edited; it is swapped for a fresh instance after each plot, so callers
        /// should read it through CurrentPositionLine each time rather than keep a reference.
        /// </summary>
        private PositionLine currentPositionLine = new PositionLine();
        Brush brush = Brushes.Transparent;
        Vector2 fromPoint = new Vector2(0, 0);
        Vector2 toPoint = new Vector2(0, 0);

        GlobePresenter presenter;
        public Action OnPlotNewLine;
        /// <summary>
        /// Set only by the ToPoint setter and reset by Clear, so the in-progress line is not drawn
        /// until a second point exists.
        /// </summary>
        bool drawFlag = false;

        /// <summary>
        /// Holds whichever instance was constructed last; each new adorner overwrites it.
        /// </summary>
        public static PositionLineAdorner TheAdorner { get; private set; }

        public PositionLineAdorner(GlobePresenter presenter) : base(presenter)
        {
            this.presenter = presenter;
            TheAdorner = this;
        }

        public GlobePresenter GlobePresenter => presenter;

        public IGlobeCanvas GlobeCanvas => presenter.Canvas;

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        public void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(info));
        }

        /// <summary>
        /// Resolved from AdornerHelper on every access using the S52 cursor colour; it paints the
        /// time labels.
        /// </summary>
        public SKPaint Brush => AdornerHelper.BrushProvider(S52Brush.CURSR.ToString(), 0);

        /// <summary>
        /// Solid pen in the same cursor colour, used for the lines, circles and arrows.
        /// </summary>
        public SKPaint Pen => AdornerHelper.PenProvider("SOLD-1", S52Brush.CURSR);

        public Vector2 FromPoint
        {
            get { return fromPoint; }
            // Converts the screen point to a geographic From position when a GIS view is attached;
            // Range and Bearing are notified even when no view is present.
            set
            {
                fromPoint = value;
                if (GISView != null)
                {
                    var geogPt = GISView.GetGeographicPoint(fromPoint);
                    CurrentPositionLine.From = new GeogPosition(geogPt);
                }

                NotifyPropertyChanged("Range");
                NotifyPropertyChanged("Bearing");

                InvalidateVisual();
            }
        }
        public Vector2 ToPoint
        {
            get { return toPoint; }
            // Unlike FromPoint, notifications and drawFlag happen only when a GIS view is
            // attached, so without a view the in-progress line never becomes visible.
            set
            {
                toPoint = value;
                if (GISView != null)
                {
                    var geogPt = GISView.GetGeographicPoint(toPoint);

                    CurrentPositionLine.To = new GeogPosition(geogPt);

                    NotifyPropertyChanged("Range");
                    NotifyPropertyChanged("Bearing");

                    drawFlag = true;
                    InvalidateVisual();
                }
            }
        }




        /// <summary>
        /// Reads through to the current voyage plan on every access, so switching plans changes
        /// which lines are drawn and searched for intersections.
        /// </summary>
        public PositionLineCollection PositionLineCollection => VoyagePlan.CurrentPlan.PositionLines;

        public PositionLine CurrentPositionLine => currentPositionLine;

        PositionLine selected;

        public PositionLine Selected
        {
            get { return selected; }
            // Setting a selection triggers a repaint, and Render then rebuilds the intersections
            // for that line.
            set
            {
                selected = value;
                InvalidateVisual();
            }
        }

        /// <summary>
        /// Order matters here: the finished line is stamped and stored before currentPositionLine
        /// is replaced. The replacement inherits the previous plot type, so consecutive plots keep
        /// the same mode.
        /// </summary>
        public void PlotNewPostionLine()
        {
            var currentPlotType = currentPositionLine.PlotType;
            currentPositionLine.TimeStamp = DateTime.Now;
            PositionLineCollection.Add(currentPositionLine);
            selected = currentPositionLine;

            currentPositionLine = new PositionLine();
            currentPositionLine.PlotType = currentPlotType;

            // Clear resets drawFlag, hiding the fresh empty line, and sets the selection back to
            // null, overwriting the assignment made above.
            Clear();
            if (OnPlotNewLine != null)
                OnPlotNewLine();
        }

        public double Range
        {
            // Rhumb-line distance from From to To; this is treated as nautical miles elsewhere in
            // the file, where values above 1 are shown in NM. Returns 0 whenever either end is
            // missing.
            get
            {
                if (CurrentPositionLine != null && CurrentPositionLine.From != null && CurrentPositionLine.To != null)
                    return CurrentPositionLine.From.RLDistTo(CurrentPositionLine.To);
                return 0;
            }
            // Keeps To fixed and moves From so the line gets the new length on the same bearing.
            // From lies on the reciprocal bearing from To, so for example Bearing 45 gives a base
            // bearing of 225, and From becomes the point value NM from To along 225.
            set
            {
                double baseBearing = Bearing;
                baseBearing -= 180;
                if (baseBearing < 0)
                    baseBearing += 360;

                if (CurrentPositionLine != null && CurrentPositionLine.From != null && CurrentPositionLine.To != null)
                    CurrentPositionLine.From = CurrentPositionLine.To.RLDestination(baseBearing, value);


                InvalidateVisual();
            }
        }

        /// <summary>
        /// Rhumb-line course from From towards To, in degrees; returns 0 when either end is
        /// missing.
        /// </summary>
        public double Bearing
        {
            get
            {
                if (CurrentPositionLine != null && CurrentPositionLine.From != null && CurrentPositionLine.To != null)
                    return CurrentPositionLine.From.RLCourseTo(CurrentPositionLine.To);
                return 0;
            }
            set
            {
                // Maps 360 to 0.01 and 0 to 360 before taking the reciprocal. An input of 0
                // therefore gives a base bearing of 180, and an input of 360 gives 0.01 - 180 +
                // 360 = 180.01.
                double baseBearing = value;

                if (baseBearing == 360)
                    baseBearing = 0.01;
                else if (baseBearing == 0)
                    baseBearing = 360;

                // Reciprocal bearing wrapped into 0..360, for example 90 becomes 270, because From
                // is placed back from the fixed To point.
                baseBearing -= 180;
                if (baseBearing < 0)
                    baseBearing += 360;

                // Captured before From moves, so the line keeps its current length while rotating
                // about To.
                var baseRange = Range;

                if (CurrentPositionLine != null && CurrentPositionLine.From != null && CurrentPositionLine.To != null)
                    CurrentPositionLine.From = CurrentPositionLine.To.RLDestination(baseBearing, baseRange);

                InvalidateVisual();
            }
        }

        /// <summary>
        /// Hides the in-progress line and drops the selection; the saved lines are still drawn.
        /// </summary>
        public void Clear()
        {
            selected = null;
            drawFlag = false;
            InvalidateVisual();
        }
        /// <summary>
        /// Keyed by intersection pixel position rounded to whole pixels. Each value lists the lines
        /// recorded as passing through that pixel, with one entry per hit, so the same line can
        /// appear more than once.
        /// </summary>
        Dictionary<KeyValuePair<int, int>, List<PositionLine>> intersections;

        public Dictionary<KeyValuePair<int, int>, List<PositionLine>> Intersections => intersections;

        /// <summary>
        /// Precondition: Intersections must already exist, which only FindIntersections ensures;
        /// before the first call it is null. Rounding merges nearby points, for example (100.4,
        /// 50.6) and (99.6, 51.2) both become key (100, 51) and so share one list.
        /// </summary>
        public void AddIntersections(List<GPoint> intersectionPoints, PositionLine pl)
        {
            foreach (var ip in intersectionPoints)
            {
                var key = new KeyValuePair<int, int>((int)(Math.Round(ip.x)), (int)Math.Round(ip.y));

                if (Intersections.TryGetValue(key, out List<PositionLine> getValue))
                {
                    getValue.Add(pl);
                }
                else
                {
                    getValue = new List<PositionLine>();
                    getValue.Add(pl);
                    Intersections.Add(key, getValue);
                }
            }
        }

        /// <summary>
        /// Rebuilds the dictionary from scratch on each call so crossings from an earlier selection
        /// or map view do not linger. Every other saved line is tested against the given line, with
        /// the test chosen from the pair of plot types.
        /// </summary>
        void FindIntersections(PositionLine positionLine)
        {
            intersections = new Dictionary<KeyValuePair<int, int>, List<PositionLine>>();
            var positionLineCollection = from pl in PositionLineCollection select pl;


            List<GPoint> intersectionPoints;
            // A range-and-bearing line records its own From point, the end of its bearing where
            // the range is measured, as a point of its own.
            if (positionLine.PlotType == ManualPlot.RngBrg)
            {
                intersectionPoints = GetIntersectionsRangeBearing(positionLine);

                AddIntersections(intersectionPoints, positionLine);
            }

            foreach (var pl in positionLineCollection)
            {
                if (positionLine == pl)
                    continue;

                // When a line has a run line, the run line's geometry is used in its place, but
                // the branch is still chosen by the original line's plot type. The entry is stored
                // against pl, the other line, not the selected one.
                var pl1 = positionLine.RunLine == null ? positionLine : positionLine.RunLine;
                var pl2 = pl.RunLine == null ? pl : pl.RunLine;

                switch (positionLine.PlotType)
                {
                    case ManualPlot.Range:
                        switch (pl.PlotType)
                        {
                            case ManualPlot.Bearing:
                                intersectionPoints = GetIntersectionsRangeBearing(pl1, pl2);
                                AddIntersections(intersectionPoints, pl);
                                break;
                            case ManualPlot.Range:
                                intersectionPoints = GetIntersectionsRangeRange(pl1, pl2);
                                AddIntersections(intersectionPoints, pl);
                                break;
                            case ManualPlot.RngBrg:
                                intersectionPoints = GetIntersectionsRangeBearing(pl1, pl2);
                                AddIntersections(intersectionPoints, pl);

                                intersectionPoints = GetIntersectionsRangeRange(pl1, pl2);
                                AddIntersections(intersectionPoints, pl);
                                break;
                        }
                        break;
                    case ManualPlot.Bearing:
                        switch (pl.PlotType)
                        {
                            case ManualPlot.Bearing:
                                intersectionPoints = GetIntersectionsBearingBearing(pl1, pl2);
                                AddIntersections(intersectionPoints, pl);
                                break;
                            case ManualPlot.Range:
                                // Arguments are swapped so the range line comes first, because the
                                // first argument supplies the circle and the second supplies the
                                // straight line.
                                intersectionPoints = GetIntersectionsRangeBearing(pl2, pl1);
                                AddIntersections(intersectionPoints, pl);
                                break;
                            case ManualPlot.RngBrg:
                                intersectionPoints = GetIntersectionsBearingBearing(pl1, pl2);
                                AddIntersections(intersectionPoints, pl);

                                intersectionPoints = GetIntersectionsRangeBearing(pl2, pl1);
                                AddIntersections(intersectionPoints, pl);
                                break;
                        }
                        break;
                    case ManualPlot.RngBrg:
                        switch (pl.PlotType)
                        {
                            case ManualPlot.Bearing:
                                intersectionPoints = GetIntersectionsBearingBearing(pl1, pl2);
                                AddIntersections(intersectionPoints, pl);

                                intersectionPoints = GetIntersectionsRangeBearing(pl1, pl2);
                                AddIntersections(intersectionPoints, pl);
                                break;
                            case ManualPlot.Range:
                                intersectionPoints = GetIntersectionsRangeBearing(pl2, pl1);
                                AddIntersections(intersectionPoints, pl);

                                intersectionPoints = GetIntersectionsRangeRange(pl1, pl2);
                                AddIntersections(intersectionPoints, pl);
                                break;
                            case ManualPlot.RngBrg:
                                // For two range-and-bearing lines, only the other line's own From
                                // point is recorded, rather than a computed crossing.
                                intersectionPoints = GetIntersectionsRangeBearing(pl2);
                                AddIntersections(intersectionPoints, pl);
                                break;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Builds a circle from pl1's To and From pixel points, the same pair the range circle is
        /// drawn from, and a line y = mx + c through pl2's two pixel points. It returns their
        /// crossings. Nothing is computed when pl2 is a pure range or lacks an end, and any
        /// exception is swallowed, leaving the list empty.
        /// </summary>
        List<GPoint> GetIntersectionsRangeBearing(PositionLine pl1, PositionLine pl2)
        {
            var intersectionPoints = new List<GPoint>();

            try
            {
                var tempToPoint = GISView.GetPixelPoint(pl1.To.Point);
                var tempFromPoint = GISView.GetPixelPoint(pl1.From.Point);
                var eqCircle = new EquationOfCircle(PointAdapter.ConvertToGPoint(tempToPoint), PointAdapter.ConvertToGPoint(tempFromPoint));
                if (pl2.PlotType != ManualPlot.Range)
                {
                    if (pl2.From != null && pl2.To != null)
                    {
                        tempToPoint = GISView.GetPixelPoint(pl2.To.Point);
                        tempFromPoint = GISView.GetPixelPoint(pl2.From.Point);
                        GPoint toPixelToP = PointAdapter.ConvertToGPoint(tempToPoint);
                        GPoint fromPixelP = PointAdapter.ConvertToGPoint(tempFromPoint);
                        var slope = EquationOfLine.GetGradient(toPixelToP, fromPixelP);
                        var constant = EquationOfLine.GetC(toPixelToP, slope);
                        intersectionPoints = eqCircle.GetIntersectionWithLine(slope, constant);
                    }
                }
            }
            catch { }

            return intersectionPoints;
        }

        /// <summary>
        /// Returns at most one point, the pixel position of a range-and-bearing line's From end,
        /// and an empty list for any other plot type.
        /// </summary>
        List<GPoint> GetIntersectionsRangeBearing(PositionLine pl1)
        {
            var intersectionPoints = new List<GPoint>();

            if (pl1.PlotType == ManualPlot.RngBrg)
            {
                if (pl1.From != null)
                {
                    Vector2 tempFromPoint = GISView.GetPixelPoint(pl1.From.Point);
                    intersectionPoints.Add(PointAdapter.ConvertToGPoint(tempFromPoint));
                }
            }

            return intersectionPoints;
        }
        /// <summary>
        /// Intersects the two lines in slope-intercept form in pixel space. No exceptions are
        /// caught here, so pl1 must have both ends set; pl2 is skipped when it is a range or lacks
        /// an end.
        /// </summary>
        List<GPoint> GetIntersectionsBearingBearing(PositionLine pl1, PositionLine pl2)
        {
            var intersectionPoints = new List<GPoint>();

            var tempFromPoint = GISView.GetPixelPoint(pl1.From.Point);
            var tempToPoint = GISView.GetPixelPoint(pl1.To.Point);

            var slope = EquationOfLine.GetGradient(PointAdapter.ConvertToGPoint(tempFromPoint), PointAdapter.ConvertToGPoint(tempToPoint));
            var constant = EquationOfLine.GetC(PointAdapter.ConvertToGPoint(tempFromPoint), slope);
            if (pl2.PlotType != ManualPlot.Range)
            {
                if (pl2.From != null && pl2.To != null)
                {
                    var fromPixelFromP = GISView.GetPixelPoint(pl2.From.Point);
                    tempToPoint = GISView.GetPixelPoint(pl2.To.Point);
                    var fromPixelToP = PointAdapter.ConvertToGPoint(tempToPoint);

                    double slope1 = EquationOfLine.GetGradient(PointAdapter.ConvertToGPoint(fromPixelFromP), fromPixelToP);
                    var constant1 = EquationOfLine.GetC(PointAdapter.ConvertToGPoint(fromPixelFromP), slope1);

                    intersectionPoints = EquationOfLine.GetInterSections(slope, constant, slope1, constant1);
                }
            }

            return intersectionPoints;
        }

        /// <summary>
        /// Builds one circle for each line from its To and From pixel points and returns where they
        /// cross. pl2 is skipped when it is a pure bearing, and any exception yields an empty list.
        /// </summary>
        List<GPoint> GetIntersectionsRangeRange(PositionLine pl1, PositionLine pl2)
        {
            var intersectionPoints = new List<GPoint>();

            try
            {
                var tempToPoint = GISView.GetPixelPoint(pl1.To.Point);
                var tempFromPoint = GISView.GetPixelPoint(pl1.From.Point);
                var eqCircle1 = new EquationOfCircle(PointAdapter.ConvertToGPoint(tempToPoint), PointAdapter.ConvertToGPoint(tempFromPoint));
                if (pl2.PlotType != ManualPlot.Bearing)
                {
                    if (pl2.From != null && pl2.To != null)
                    {
                        tempToPoint = GISView.GetPixelPoint(pl2.To.Point);
                        tempFromPoint = GISView.GetPixelPoint(pl2.From.Point);
                        var eqCircle2 = new EquationOfCircle(PointAdapter.ConvertToGPoint(tempToPoint), PointAdapter.ConvertToGPoint(tempFromPoint));

                        intersectionPoints = eqCircle1.GetIntersectionWithCircle(eqCircle2);
                    }
                }
            }
            catch { }

            return intersectionPoints;
        }


        /// <summary>
        /// Draws in a fixed order: the in-progress line (only after ToPoint is set), then every
        /// saved line, then the selected line's intersection markers on top.
        /// </summary>
        public override void Render(SKCanvas drawingContext)
        {
            if (GISView != null)
            {
                if (drawFlag)
                {
                    PlotRangeBearing(drawingContext, CurrentPositionLine);
                }

                foreach (PositionLine positionLine in PositionLineCollection)
                {
                    PlotRangeBearing(drawingContext, positionLine);
                }
                if (Selected != null)
                {
                    // Recomputed on every repaint because the keys are pixel positions, which
                    // change whenever the view pans or zooms.
                    FindIntersections(Selected);
                    if (Intersections != null)
                    {
                        int i = 1;
                        foreach (KeyValuePair<int, int> point in Intersections.Keys)
                        {
                            // The rounded key is turned back into a geographic point so the marker
                            // symbol is placed in map coordinates.
                            Vector2 pixelPoint = new(point.Key, point.Value);
                            var geogPt = GISView.GetGeographicPoint(pixelPoint);
                            ((SimpleSymbolPresenter)AdornerHelper.OnGetWayPointPresenter("POSITN02"))
                                         .RenderToScreen(drawingContext, new global::Quamero.GlobeViewer.GlobeView.GlobeData.TextPoint(geogPt.y, geogPt.x));

                            // A pixel reached by more than one entry is labelled "Fix n" and a
                            // single hit is labelled "EP n". n follows the dictionary's
                            // enumeration order, starting at 1.
                            SKTextBlob formattedText;
                            if (Intersections[point].Count() > 1)
                                formattedText = AdornerHelper.GetFormattedText(string.Format("Fix {0}", i), AdornerHelper.OverlayTextFontSize, "Arial");
                            else
                                formattedText = AdornerHelper.GetFormattedText(string.Format("EP {0}", i), AdornerHelper.OverlayTextFontSize, "Arial");

                            AdornerHelper.PlotPointText(drawingContext, formattedText, PointAdapter.Convert(pixelPoint), -16, 16);
                            i++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds the measurement label and then draws the line three times, shifted by -360, 0 and
        /// +360 degrees of longitude, so a copy also appears on neighbouring repeats of the map.
        /// Run lines get no measurement label.
        /// </summary>
        void PlotRangeBearing(SKCanvas drawingContext, PositionLine line)
        {
            GeogPosition geogPos1 = line.From;
            var geogPos2 = line.To;
            if (geogPos1 != null && geogPos2 != null)
            {
                int fontSize = AdornerHelper.OverlayTextFontSize;

                SKTextBlob formattedText = null;
                string distanceText = string.Empty;

                var courseTo = geogPos1.RLCourseTo(geogPos2);
                var distTo = geogPos1.RLDistTo(geogPos2);
                if (!line.IsRunLine)
                {
                    switch (line.PlotType)
                    {
                        case ManualPlot.Range:
                            // Distances above 1 NM are shown in NM; shorter ones are converted to
                            // metres via CONSTS.M_PER_NM, so 0.5 NM is shown as 0.5 times that
                            // constant with the suffix "m".
                            if (distTo > 1)
                                distanceText = string.Format("{0:0.0} {1}", distTo, "NM");
                            else
                                distanceText = string.Format("{0:0.0} {1}", distTo * CONSTS.M_PER_NM, "m");
                            break;
                        case ManualPlot.Bearing:
                            distanceText = string.Format("{0:0.0} {1}", courseTo, "°T");
                            break;
                        case ManualPlot.RngBrg:
                            if (distTo > 1)
                                distanceText = string.Format("{0:0.0} {3} x {1:0.0} {2} ", courseTo, distTo, "NM", "°T");
                            else
                                distanceText = string.Format("{0:0.0} {3} x {1:0.0} {2}", courseTo, distTo * CONSTS.M_PER_NM, "m", "°T");
                            break;
                    }
                    formattedText = AdornerHelper.GetFormattedText(distanceText, fontSize, "Arial");
                }
                PlotRangeBearing(drawingContext, formattedText, line, 0);
                PlotRangeBearing(drawingContext, formattedText, line, 360);
                PlotRangeBearing(drawingContext, formattedText, line, -360);
            }
        }

        /// <summary>
        /// Draws one copy of a line at the given longitude offset. It draws the time label at the
        /// midpoint, both end symbols, the measurement label at From, bearing arrows, the straight
        /// segment for bearings, and the circle for ranges. It then recurses into any run line.
        /// </summary>
        void PlotRangeBearing(SKCanvas drawingContext, SKTextBlob formattedText, PositionLine line, float longOffset)
        {
            var geogPos1 = line.From;
            var geogPos2 = line.To;

            GPoint geogPt1 = new GPoint(geogPos1.Longitude + longOffset, geogPos1.Latitude);
            GPoint geogPt2 = new GPoint(geogPos2.Longitude + longOffset, geogPos2.Latitude);
            if (GISView != null)
            {
                var tempFromPoint = GISView.GetPixelPoint(geogPt1);
                var tempToPoint = GISView.GetPixelPoint(geogPt2);

                // Half the pixel offset from To to From; added to To it gives the midpoint. For
                // example From (100, 200) and To (300, 400) give offsets (-100, -100) and a
                // midpoint of (200, 300).
                float distanceX = (tempFromPoint.X - tempToPoint.X) / 2;
                float distanceY = (tempFromPoint.Y - tempToPoint.Y) / 2;

                SKPoint posMiddle = new SKPoint((tempToPoint.X + distanceX), (tempToPoint.Y + distanceY));

                string strText = string.Empty;
                if (line.IsRunLine)
                    strText = string.Format("TPL {0}", line.TimeStamp.ToShortTimeString());
                else
                    strText = string.Format("{0}", line.TimeStamp.ToShortTimeString());

                SKTextBlob formattedTextTime = AdornerHelper.GetFormattedText(strText, AdornerHelper.OverlayTextFontSize, "Arial");

                // The midpoint is adjusted by AdornerHelper using the line's rhumb-line length
                // before the time text is drawn there.
                var posMiddle1 = AdornerHelper.CalcTextPoint(posMiddle, geogPos1.RLDistTo(geogPos2));
                drawingContext.DrawText(formattedTextTime, posMiddle1.X, posMiddle1.Y, Brush);


                PlotPoint(drawingContext, geogPos2);
                PlotPoint(drawingContext, geogPos1);

                AdornerHelper.PlotPointText(drawingContext, formattedText, PointAdapter.Convert(tempFromPoint));
                if (line.PlotType == ManualPlot.Bearing)
                {
                    AdornerHelper.PlotPositionLineArrow(drawingContext, Pen, PointAdapter.Convert(tempFromPoint), line.Bearing);
                    AdornerHelper.PlotPositionLineArrow(drawingContext, Pen, PointAdapter.Convert(tempToPoint), line.ReverseBearing);
                    if (line.IsRunLine)
                    {
                        // Offsets of 20 pixels along the bearing, used to draw a second pair of
                        // arrows on run lines. Y is subtracted at From because screen Y grows
                        // downward; for bearing 90, dx is 20 and dy is about 0, so the extra arrow
                        // sits 20 pixels right of From.
                        distanceY = (float)(20 * Math.Cos(line.Bearing * (Math.PI / 180.0d)));
                        distanceX = (float)((20) * Math.Sin(line.Bearing * (Math.PI / 180.0d)));
                        SKPoint tempPt1 = new SKPoint(tempFromPoint.X + distanceX, tempFromPoint.Y - distanceY);
                        AdornerHelper.PlotPositionLineArrow(drawingContext, Pen, tempPt1, line.Bearing);

                        SKPoint tempPt2 = new SKPoint(tempToPoint.X - distanceX, tempToPoint.Y + distanceY);
                        AdornerHelper.PlotPositionLineArrow(drawingContext, Pen, tempPt2, line.ReverseBearing);
                    }
                }
                if (line.PlotType == ManualPlot.Bearing ||
                    line.PlotType == ManualPlot.RngBrg)
                {
                    AdornerHelper.PlotLine(drawingContext, Pen, PointAdapter.Convert(tempFromPoint), PointAdapter.Convert(tempToPoint));
                }
                if (line.PlotType == ManualPlot.Range ||
                    line.PlotType == ManualPlot.RngBrg)
                {
                    // The range circle is centred on To with a radius equal to the on-screen
                    // distance to From. For example To (100, 100) and From (103, 104) give a
                    // radius of 5 pixels.
                    distanceX = (float)Math.Abs(tempToPoint.X - tempFromPoint.X);
                    distanceY = (float)Math.Abs(tempToPoint.Y - tempFromPoint.Y);

                    float distance = (float)Math.Sqrt(distanceX * distanceX + distanceY * distanceY);
                    drawingContext.DrawCircle(PointAdapter.Convert(tempToPoint), distance, Pen);
                }
            }

            // The run line goes through the two-argument overload, so it gets its own three
            // longitude copies inside each copy of its parent.
            if (line.RunLine != null)
                PlotRangeBearing(drawingContext, line.RunLine);
        }

        /// <summary>
        /// Prefers the symbol from the waypoint presenter callback when one is registered, passing
        /// latitude first. Only without that callback does it convert to pixels and draw a plain
        /// waypoint. The longitude offset of the calling copy is not applied here.
        /// </summary>
        void PlotPoint(SKCanvas drawingContext, GeogPosition geogPt)
        {
            if (AdornerHelper.OnGetWayPointPresenter != null)
            {
                ((SimpleSymbolPresenter)AdornerHelper.OnGetWayPointPresenter("EBLVRM11"))
                             .RenderToScreen(drawingContext, new global::Quamero.GlobeViewer.GlobeView.GlobeData.TextPoint((float)geogPt.Latitude, (float)geogPt.Longitude));
                return;
            }

            GPoint tempFromPoint = new GPoint(geogPt.Longitude, geogPt.Latitude);
            var posFrom = PointAdapter.Convert(GISView.GetPixelPoint(tempFromPoint));
            AdornerHelper.PlotWayPoint(drawingContext, posFrom);
        }

        /// <summary>
        /// Same as the GeogPosition overload, but takes a GPoint whose y is latitude and x is
        /// longitude.
        /// </summary>
        void PlotPoint(SKCanvas drawingContext, GPoint gPoint)
        {
            if (AdornerHelper.OnGetWayPointPresenter != null)
            {
                ((SimpleSymbolPresenter)AdornerHelper.OnGetWayPointPresenter("EBLVRM11"))
                             .RenderToScreen(drawingContext, new global::Quamero.GlobeViewer.GlobeView.GlobeData.TextPoint((float)gPoint.y, (float)gPoint.x));
                return;
            }

            var posFrom = PointAdapter.Convert(GISView.GetPixelPoint(gPoint));
            AdornerHelper.PlotWayPoint(drawingContext, posFrom);
        }
        #endregion
    }
}
