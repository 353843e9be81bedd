/*
 * Draws one fixed outline, parsed from SVG path data, onto the canvas at the same place on every
 * render. The view passed to the constructor goes only to the base class; Render uses just the
 * canvas it is given.
 */
using Quamero.GlobeViewer.GlobeView;
using SkiaSharp;
using Quamero.SkiaUI.GlobeViewer;

namespace Quamero.SkiaUI.Utils.Adorners
{
    /// <summary>
    /// Test adorner.
    /// Draws a test shape at a fixed position on the canvas.
    /// </summary>
    public class CustomTestAdorner : AdornerBase
    {
        public CustomTestAdorner(IGISView gISView) : base(gISView)
        {
        }

        public override void Render(SKCanvas sKCanvas)
        {
            using (var paint = new SKPaint
            {
                Color = SKColors.DeepSkyBlue,
                StrokeWidth = 3
            })
            {
                using (var path = SKPath.ParseSvgPathData("M 1,3.9 L 5.5,1 10.05,4 10,11 1,11 1,3.98 5.5,7 10,4"))
                {
                    // Scale is applied before translation, so path coordinates are multiplied by
                    // 10 and then shifted by 100 on each axis: the start point (1, 3.9) ends up at
                    // (110, 139).
                    path.Transform(SKMatrix.CreateScale(10, 10));
                    path.Transform(SKMatrix.CreateTranslation(100, 100));
                    sKCanvas.DrawPath(path, paint);
                }
            }

            using (var paint = new SKPaint
            {
                Color = SKColors.DeepPink,
                StrokeWidth = 10,
            })
            {

            }
        }

    }
}
