/*
 * Draws a bitmap icon centred on the pixel position of its projected start point, at a fixed pixel
 * size taken from the image extents or, when there are none, from the bitmap size.
 */
using Quamero.GlobeViewer.GlobeView;
using Drasavo.Data;
using SkiaSharp;
using GlobeData = Quamero.GlobeViewer.GlobeView.GlobeData;
using static Quamero.GlobeViewer.GlobeView.GlobeData;

namespace Quamero.SkiaUI.GlobeViewer
{
    public class SKIconRendering : ISkiaRendering
    {
        readonly SKBitmap bitmap;
        readonly Image image;
        SKRect targetRect;
        readonly SKPoint placementPoint;

        public SKIconRendering(Image image, SKBitmap bitmap)
        {
            placementPoint = new SKPoint((float)image.ImageInfo.StartPoint.X, (float)image.ImageInfo.StartPoint.Y);
            this.bitmap = bitmap;
            this.image = image;
        }

        public int DisplayPriority { get; set; }

        public RenderingType RenderingType => RenderingType.Raster;

        public void ApplyTransform(Transforms t)
        {
            var transform = MediaConverter.Matrix(t.full);
            var toPixel = transform.MapPoint(placementPoint);
            var extents = image.ImageInfo.Extents ?? new Point { X = bitmap.Width, Y = bitmap.Height };
            // Extents are used as a pixel size and are not mapped: a placement at pixel (100, 50)
            // with extents 20 by 10 gives the rectangle from (90, 45) to (110, 55).
            var targetPoint = new SKPoint(toPixel.X - (float)extents.X / 2f, toPixel.Y - (float)extents.Y / 2f);
            targetRect = new SKRect(
                targetPoint.X,
                targetPoint.Y,
                targetPoint.X + (float)extents.X,
                targetPoint.Y + (float)extents.Y
            );
        }
        public void Render(SKCanvas canvas)
        {
            // Until ApplyTransform runs, targetRect is the default empty rectangle.
            canvas.DrawBitmap(bitmap, targetRect);
        }
    }
}
