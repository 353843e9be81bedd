/*
 * Draws danger lines on a globe view: an optional Selected line first, then every danger line in
 * the current voyage plan, each as a segment with an arrow and a midpoint label. Each line's
 * geographic end positions are turned into pixels through GISView, and lines shorter than 2 mm on
 * screen are skipped. NotifyPropertyChanged both raises PropertyChanged and requests a redraw, so
 * callers change properties and then notify to refresh the drawing.
 */
using System.ComponentModel;
using Drasavo.Data.General;
using Drasavo.Data.Navigation;
using Drasavo.Data.VoyagePlan;
using Quamero.GlobeViewer.GlobeView;
using Quamero.SkiaUI.GlobeViewer;
using SkiaSharp;

namespace Drasavo.UI.Utils.Adorners
{
    public class DangerLineAdorner : AdornerBase, INotifyPropertyChanged
    {
        /// <summary>
        /// Each constructor call overwrites this, so it refers to the most recently created
        /// adorner.
        /// </summary>
        public static DangerLineAdorner TheAdorner { get; private set; }

        public DangerLineAdorner(GlobePresenter adornedElement) : base(adornedElement)
        {
            TheAdorner = this;
            SelectedLineType = DangerLineType.NotLessThan;
        }

        public DangerLineType SelectedLineType { get; set; }
        public DangerLine Selected { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// InvalidateVisual follows the event so Render runs again with the new values.
        /// </summary>
        public void NotifyPropertyChanged(string info)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(info));
            InvalidateVisual();
        }

        public override void Render(SKCanvas drawingContext)
        {
            // Nothing is drawn until GISView is set, because every plotted point comes from it.
            if (GISView != null)
            {
                if(Selected != null)
                {
                    PlotDangerLine(drawingContext, Selected);
                }

                foreach (var dl in VoyagePlan.CurrentPlan.DangerLines)
                {
                    PlotDangerLine(drawingContext, dl);
                }
            }
        }

        private void PlotDangerLine(SKCanvas drawingContext, DangerLine dl)
        {
            try
            {
                // A line missing either end position is skipped silently.
                if (dl != null && dl.Position != null && dl.ToPosition != null)
                {
                    var point = GISView.GetPixelPoint(dl.Position.Point);
                    var toPoint = GISView.GetPixelPoint(dl.ToPosition.Point);
                    var distance = AdornerHelper.DistanceBetween(PointAdapter.Convert(point), PointAdapter.Convert(toPoint));
                    // Pixels divided by pixels per millimetre; with 96 DPI and an InchToMM of
                    // 25.4, a 10-pixel line gives about 2.6 mm and is drawn.
                    var dangerusDistance = distance / (SystemInfo.Primary.GetScreenDPI() / SystemInfo.Primary.InchToMM);

                    if (dangerusDistance > 2) // if dangerLine distance < 2 mm, we to not plot
                    {
                        var pen = AdornerHelper.DangerPen;

                        AdornerHelper.PlotLine(drawingContext, pen, PointAdapter.Convert(point), PointAdapter.Convert(toPoint));

                        // The arrow sits at the start position and is turned by Bearing.
                        AdornerHelper.PlotPositionLineArrow(drawingContext, pen, PointAdapter.Convert(point), dl.Bearing);

                        // This finds the midpoint: point (100,40) and toPoint (60,20) give
                        // (80,30).
                        var hAdd = (point.X - toPoint.X) / 2;
                        var vAdd = (point.Y - toPoint.Y) / 2;
                        var formPoint = new SKPoint((float)(toPoint.X + hAdd), (float)(toPoint.Y + vAdd));

                        var fontSize = AdornerHelper.OverlayTextFontSize;
                        var text = string.Empty;

                        // Labels read NLT for NotLessThan and NMT for any other type, with
                        // ReverseBearing rounded to whole degrees.
                        if (dl.LineType == DangerLineType.NotLessThan)
                        {
                            text = $"NLT {dl.ReverseBearing:0} °T";
                        }
                        else
                        {
                            text = $"NMT {dl.ReverseBearing:0} °T";
                        }

                        var textPoint = AdornerHelper.CalcTextPoint(formPoint, dl.Bearing);

                        using (var formText = AdornerHelper.GetFormattedText(text, fontSize))
                        {
                            // A failed text draw is ignored, so the line and arrow still show.
                            try
                            {
                                drawingContext.DrawText(formText, textPoint.X, textPoint.Y, AdornerHelper.DangerBrush);
                            }
                            catch
                            {
                            }
                        }
                    }

                }
            }
            catch(System.Exception exc)
            {
                // Errors are caught per line, so Render carries on with the remaining lines.
                _ = new ExceptionHandler(exc);
            }
        }
    }
}
