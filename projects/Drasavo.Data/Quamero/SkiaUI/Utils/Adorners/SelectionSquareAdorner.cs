/*
 * Draws a dashed selection rectangle over the globe while Rectangle holds a value; setting it to
 * null hides the rectangle. The paint is built lazily and dropped on a theme change, so the next
 * draw picks up the new theme's colour.
 */
using Quamero.SkiaUI.GlobeViewer;
using Quamero.SkiaUI.S101ENCProvider;
using Quamero.SkiaUI.S57ENCProvider;
using System.Numerics;
using Drasavo.Data.S52;
using SkiaSharp;

namespace Quamero.SkiaUI.Utils.Adorners
{
    public class SelectionSquareAdorner : AdornerBase
    {
        private SKPaint paint;

        private SKRect? rectangle = null;

        public SKRect? Rectangle
        {
            get { return this.rectangle; }
            set { this.rectangle = value; }
        }

        public SelectionSquareAdorner(GlobePresenter presenter) : base(presenter)
        {
            AdornerHelper.OnThemeChange += this.ThemeChanged;
        }

        public void ThemeChanged(string theme)
        {
            // Disposing and nulling the paint makes the Paint getter rebuild it with the new
            // theme's colour.
            SafeDispose(paint);
            paint = null;
        }

        public SKPaint Paint
        {
            get
            {
                if (paint == null)
                {
                    // The colour comes from the CURSR token when a token lookup is installed,
                    // otherwise from the current ENC theme's CHGBD brush. The thick line width
                    // sets the stroke and the thin one the dash.
                    paint = new SKPaint()
                    {
                        Color = S101SkiaExtension.OnGetColourFromToken != null ? S101SkiaExtension.OnGetColourFromToken("CURSR") : ENCTheme.Brush(S52Brush.CHGBD, 0).Invoke().Color,
                        IsStroke = true,
                        StrokeWidth = (float)AdornerHelper.ThickLine,
                        PathEffect = new SKPathEffects((float)AdornerHelper.ThineLine).Dash
                    };
                }
                return paint;
            }
        }

        public override void Render(SKCanvas canvas)
        {
            if (Rectangle.HasValue)
            {
                canvas.DrawRect(Rectangle.Value, this.Paint);
            }
        }
    }
}
