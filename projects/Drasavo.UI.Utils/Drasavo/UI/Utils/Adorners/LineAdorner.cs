/*
 * Draws a collection of lines on a Skia globe view as a mouse adorner. Render walks the collection
 * when IsShowing is set and gets a cached paint for each line from GetPaint. It strokes each line
 * at offsets 0, 360 and -360, and for complete lines it also fills the shape with a translucent
 * copy of that paint and labels it at its centre. The most recently constructed instance is
 * published through the static TheAdorner, and ThemeChanged passes theme changes on to each line.
 */
using Drasavo.Data;
using Drasavo.Data.General;
using Drasavo.Data.Navigation;
using Drasavo.Data.S52;
using Quamero.SkiaUI.GlobeViewer;
using SkiaSharp;
using System;

namespace Drasavo.UI.Utils.Adorners
{
    public class LineAdorner : MouseAdornerBase
    {
        /// <summary>
        /// Each constructor call overwrites this, so TheAdorner returns the most recently
        /// constructed adorner, or null before any exists.
        /// </summary>
        private static LineAdorner theAdorner;

        private LineCollection linesCollection;

        public LineAdorner(GlobePresenter presenter, LineCollection linesCollection) : base(presenter)
        {
            theAdorner = this;
            this.linesCollection = linesCollection;
        }

        #region public methods

        public static LineAdorner TheAdorner
        {
            get
            {
                return theAdorner;
            }
        }

        /// <summary>
        /// Only notifies each line; nothing happens when no collection was given.
        /// </summary>
        public void ThemeChanged(string theme)
        {
            if (linesCollection == null)
                return;

            foreach (var line in linesCollection)
            {
                line.ThemeChanged();
            }
        }

        /// <summary>
        /// Builds the paint once and caches it on the line, so later calls return the cache. With
        /// no cache and an empty colour nothing is built and null is returned, which Render skips.
        /// Danger-highlighted lines cache the LITRD brush from AdornerHelper instead of the built
        /// paint. Errors from colour parsing or the brush provider go to ExceptionHandler, and
        /// whatever is cached at that point is returned.
        /// </summary>
        public SKPaint GetPaint(Line line)
        {
            try
            {
                if (line.BrushCache == null && !string.IsNullOrEmpty(line.ColourString))
                {
                    var paint = new SKPaint
                    {
                        StrokeWidth = (float)line.Thickness,
                        Style = SKPaintStyle.Stroke,
                        StrokeCap = SKStrokeCap.Round,
                        StrokeJoin = SKStrokeJoin.Round
                    };

                    paint.Color = SKColor.Parse(line.ColourString);

                    line.BrushCache = line.IsDangerHighlight ? AdornerHelper.BrushProvider(S52Brush.LITRD.ToString(), 0) : paint;

                    var effects = new global::Quamero.SkiaUI.S101ENCProvider.SKPathEffects((float)line.Thickness);

                    // Dash, Dot and DashDot set a matching path effect on the built paint; any
                    // other style keeps a solid stroke.
                    switch (line.LineStyle)
                    {
                        case LineStyle.Dash:
                            paint.PathEffect = effects.Dash;
                            break;
                        case LineStyle.Dot:
                            paint.PathEffect = effects.Dot;
                            break;
                        case LineStyle.DashDot:
                            paint.PathEffect = effects.DashDot;
                            break;
                    }
                }
            }

            catch (Exception e)
            {
                new ExceptionHandler(e);
            }
            return (SKPaint)line.BrushCache;
        }

        public LineCollection LinesCollection
        {
            get
            {
                return linesCollection;
            }
        }

        public bool IsShowing { get; set; }

        public Action DisplayLinePointEditor { get; set; }

        public override void Render(SKCanvas canvas)
        {
            if (LinesCollection == null || !IsShowing)
                return;

            foreach (var line in LinesCollection)
            {
                var paint = GetPaint(line);

                // While nothing is selected, the first line visited becomes the selected one, even
                // when it has no paint.
                if(LinesCollection.SelectedLine == null)
                {
                    LinesCollection.SelectedLine = line;
                }

                // A line without a colour has no paint; DrawPath throws on a null paint.
                if (paint == null)
                    continue;

                DrawLine(canvas, paint, line);

                // A complete line gets a filled, labelled shape drawn after its stroke.
                if (line.IsComplete)
                    DrawPolygon(canvas, paint, line);
            }
        }

        #endregion

        #region private methods

        /// <summary>
        /// Plots the line at offsets 0, 360 and -360; the returned paths are only disposed.
        /// </summary>
        private void DrawLine(SKCanvas canvas, SKPaint paint, Line line)
        {
            using (var path = AdornerHelper.PlotLine(GISView, canvas, paint, line, 0))
            using (AdornerHelper.PlotLine(GISView, canvas, paint, line, 360))
            using (AdornerHelper.PlotLine(GISView, canvas, paint, line, -360))
            {
                return;
            }
        }

        private void DrawPolygon(SKCanvas canvas, SKPaint paint, Line line)
        {
            // A clone is used so the line's cached stroke paint keeps its colour and style. The
            // clone becomes a fill whose alpha comes from line.Opacity.
            var p = paint.Clone();
            p.Color = MediaConverter.AddAlphaTo(p.Color, (int)line.Opacity);
            p.IsStroke = false;
            p.StrokeWidth = 0;

            using (var path = AdornerHelper.PlotLine(GISView, canvas, p, line, 0))
            {
                // Each copy is labelled at the centre of its own path bounds, so every plotted
                // copy carries the name.
                var midPoint = new System.Numerics.Vector2(path.Bounds.MidX, path.Bounds.MidY);
                PlotText(canvas, midPoint, line.ObjectName);
            }
            using (var path = AdornerHelper.PlotLine(GISView, canvas, p, line, 360))
            {
                var midPoint = new System.Numerics.Vector2(path.Bounds.MidX, path.Bounds.MidY);
                PlotText(canvas, midPoint, line.ObjectName);
            }
            using (var path = AdornerHelper.PlotLine(GISView, canvas, p, line, -360))
            {
                var midPoint = new System.Numerics.Vector2(path.Bounds.MidX, path.Bounds.MidY);
                PlotText(canvas, midPoint, line.ObjectName);
            }
        }

        /// <summary>
        /// midPoint is a Vector2 struct, so the shift changes only this local copy. It moves by
        /// TextOffset to the right and up, since Skia's y grows downward, which keeps the label off
        /// the exact centre. Empty names draw nothing, and drawing errors go to ExceptionHandler.
        /// </summary>
        private void PlotText(SKCanvas canvas, System.Numerics.Vector2 midPoint, string text)
        {
            if (!string.IsNullOrEmpty(text))
            {
                try
                {
                    var formattedText = AdornerHelper.GetFormattedText(string.Format("{0}", text), AdornerHelper.OverlayTextFontSize, "Arial");

                    midPoint.X += AdornerHelper.TextOffset;
                    midPoint.Y -= AdornerHelper.TextOffset;

                    canvas.DrawText(formattedText, midPoint.X, midPoint.Y, AdornerHelper.TextBrush);
                }

                catch (Exception e)
                {
                    new ExceptionHandler(e);
                }
            }
        }

        #endregion
    }
}
