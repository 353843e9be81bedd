/*
 * Parses the icon path data into SKPath objects, scales them by the current Density, and pairs
 * them with a stroke paint set coloured per notification category. GetCategoryIcon hands out new
 * Icon objects that share these path and paint instances, so editing or disposing one affects
 * every icon built from it.
 */
using Quamero.SkiaUI.Utils.UI.Components;
using Quamero.SkiaUI.Utils.UI.Components.Generic;
using SkiaSharp;

namespace Quamero.SkiaUI.Utils.UI.UIHelpers
{
    public class QuameroIcons
    {
        string eye = "M 0 12 C 6 0 18 0 24 12 C 18 24 6 24 0 12 M 6 12 A 6 6 90 0 0 18 12 A 6 6 90 0 0 6 12";

        public string eye_through = "M 0 12 C 6 0 18 0 24 12 C 18 24 6 24 0 12 M 6 12 A 6 6 90 0 0 18 12 A 6 6 90 0 0 6 12 M 21 3 L 3 21";

        public string info = "M 12 19 L 12 18 M 1 12 A 1 1 0 0 0 23 12 A 1 1 0 0 0 1 12 M 12 14 L 12 5";

        public string process = "M 1 12 C 1 6 6 1 12 1 M 1 12 A 1 1 0 0 0 23 12 M 19 12 A 1 1 0 0 0 5 12 M 12 19 C 16 19 19 16 19 12";

        public string bug = "M 0 0 M 6 16 A 1 1 0 0 0 18 16 L 18 10 A 1 1 0 0 0 6 10 L 6 10 L 6 16 M 2 9 L 6 9 M 2 13 L 6 13 M 2 17 L 6 17 M 22 9 L 18 9 M 22 13 L 18 13 M 22 17 L 18 17 M 10 12 L 14 12 M 10 16 L 14 16 M 9 5 L 6 3 M 15 5 L 18 3 M 24 0";

        public SkiaSharp.SKPath Eye { get; }
        public SkiaSharp.SKPath EyeThrough { get; }
        public SkiaSharp.SKPath Info { get; }
        public SkiaSharp.SKPath Process { get; }
        public SkiaSharp.SKPath Bug { get; }

        public QuameroPaints PAINTS { get; }

        public QuameroIcons()
        {
            Eye = SkiaSharp.SKPath.ParseSvgPathData(eye);
            EyeThrough = SkiaSharp.SKPath.ParseSvgPathData(eye_through);
            Info = SkiaSharp.SKPath.ParseSvgPathData(info);
            Process = SkiaSharp.SKPath.ParseSvgPathData(process);
            Bug = SkiaSharp.SKPath.ParseSvgPathData(bug);

            // Density is read once here, so it must be set before construction; at density 2 a
            // point at 12,12 moves to 24,24, in step with Icon's 48-unit bounds.
            if (UIElement.Density != 1)
            {
                var matrix = SKMatrix.CreateScale((float)UIElement.Density, (float)UIElement.Density);
                Eye.Transform(ref matrix);
                EyeThrough.Transform(ref matrix);
                Info.Transform(ref matrix);
                Process.Transform(ref matrix);
                Bug.Transform(ref matrix);
            }

            // Stroke width is 1.5 scaled by Density, e.g. 3 at density 2; QuameroPaints clones
            // this paint per colour, so every category paint strokes rather than fills.
            PAINTS = new QuameroPaints(new SKPaint
            {
                IsAntialias = true,
                Style = SKPaintStyle.Stroke,
                StrokeWidth = (float)(1.5f * UIElement.Density),
                StrokeJoin = SKStrokeJoin.Round,
                StrokeCap = SKStrokeCap.Round
            });
        }

        public Icon GetCategoryIcon(Category category)
        {
            // Every category uses the Info path and differs only in paint; an unlisted category
            // falls back to the debug paint.
            switch (category)
            {
                case Category.INFO: return new Icon(Info, PAINTS.Info);
                case Category.WARNING: return new Icon(Info, PAINTS.Warning);
                case Category.ERROR: return new Icon(Info, PAINTS.Error);
                case Category.DEBUG: return new Icon(Info, PAINTS.Debug);
                default: return new Icon(Info, PAINTS.Debug);
            }
        }
    }
}
