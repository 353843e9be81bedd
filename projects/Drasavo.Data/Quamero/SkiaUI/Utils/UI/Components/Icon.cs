/*
 * Fixed-size square element that draws one path with one paint, shifted to its bounds' top-left
 * corner.
 */
using Quamero.SkiaUI.Utils.UI.Components.Generic;
using SkiaSharp;

namespace Quamero.SkiaUI.Utils.UI.Components
{
    public class Icon : UIElement
    {
        public SKPath Path { get; set; }
        public SKPaint Paint { get; set; }
        public int Size { get; } = 24;

        public Icon(SKPath path, SKPaint paint)
        {
            Path = path;
            Paint = paint;

            // Side is 24 scaled by Density, e.g. 48 at density 2; the origin stays 0,0 until a
            // parent's layout moves it.
            Bounds = SKRect.Create(0, 0, (float)(Size * Density), (float)(Size * Density));
        }

        public override void Render(SKCanvas canvas)
        {
            canvas.Save();
            canvas.Translate(Bounds.Left, Bounds.Top);
            canvas.DrawPath(Path, Paint);
            canvas.Restore();
        }
    }
}
