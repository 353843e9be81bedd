/*
 * Draws one SkiaSharp path with one paint, after ApplyTransform shifts the path by the pixel
 * position of a projected placement point.
 */
using SkiaSharp;
using Quamero.GlobeViewer.GlobeView;

namespace Quamero.SkiaUI.GlobeViewer
{
    public class PathRendering : ISkiaRendering
    {
        public int DisplayPriority { get; set; }

        public RenderingType RenderingType => RenderingType.Vector;

        SKPoint pt;
        readonly SKPath sKPath;
        readonly SKPaint sKPaint;
        public PathRendering(SKPath sKPath,SKPaint sKPaint,SKPoint placementPoint)
        {
            this.sKPath = sKPath;
            this.sKPaint = sKPaint;
            DisplayPriority = 0;
            this.pt = placementPoint;
        }

        public void ApplyTransform(Transforms t)
        {
            var transform = MediaConverter.Matrix(t.full);
            // The full transform is applied only to the placement point; the path is moved by a
            // pure translation, so its shape and size stay in pixel units, and SKPath.Transform
            // edits it in place.
            var toPixel = transform.MapPoint(pt);
            var translate = SKMatrix.CreateTranslation(toPixel.X, toPixel.Y);
            sKPath.Transform(translate);
        }
        public void Render(SKCanvas canvas)
        {
            // The using block disposes the path once it is drawn.
            using (sKPath)
                canvas.DrawPath(sKPath, sKPaint);
        }
    }
}
