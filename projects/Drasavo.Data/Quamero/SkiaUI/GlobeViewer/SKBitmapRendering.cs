/*
 * Draws a raster image anchored at its projected start point. ApplyTransform maps that point to
 * pixels and, for stretched images, also maps the extents corner to build the destination
 * rectangle that Render draws into with Paint; unstretched images are drawn at natural size at the
 * mapped start point without Paint.
 */
using Quamero.GlobeViewer.GlobeView;
using Drasavo.Data;
using SkiaSharp;
using static Quamero.GlobeViewer.GlobeView.GlobeData;

namespace Quamero.SkiaUI.GlobeViewer
{
    public class SKBitmapRendering : ISkiaRendering
    {
        public int DisplayPriority { get; set; }
        public RenderingType RenderingType { get; set; }
        public SKBitmap Bitmap { get; set; }
        public SKPaint Paint { get; set; }
        public SKPoint PlacementPoint { get; set; }
        public Image Image { get; set; }
        public SKRect DestinationRect { get; set; }
        public SKPoint FromPixelPoint { get; set; }

        public SKBitmapRendering(Image image, SKBitmap bitmap, SKPaint paint)
        {
            PlacementPoint = new SKPoint((float)image.ImageInfo.StartPoint.X, (float)image.ImageInfo.StartPoint.Y);
            Bitmap = bitmap;
            Image = image;
            Paint = paint;
            DisplayPriority = 0;
            RenderingType = RenderingType.Raster;
        }

        public void ApplyTransform(Transforms t)
        {
            var transform = MediaConverter.Matrix(t.full);
            FromPixelPoint = transform.MapPoint(PlacementPoint);
            if (Image.StretchToFit)
            {
                // Extents is mapped through the transform as a coordinate, not used as a size;
                // when it is absent, the bitmap's pixel width and height are used as that
                // coordinate.
                Point extents = Image.ImageInfo.Extents ?? new Point { X = Bitmap.Width, Y = Bitmap.Height };
                var pt = new SKPoint((float)extents.X, (float)extents.Y);
                var toPixel = transform.MapPoint(pt);
                // Example: a start that maps to (10, 20) and extents that map to (110, 70) give a
                // destination 100 wide and 50 high.
                DestinationRect = new SKRect(
                    FromPixelPoint.X,
                    FromPixelPoint.Y,
                    toPixel.X,
                    toPixel.Y
                    );
            }
        }
        public void Render(SKCanvas canvas)
        {
            if(Image.StretchToFit)
            {
                canvas.DrawBitmap(Bitmap,DestinationRect,this.Paint);
            }
            else
            {
                canvas.DrawBitmap(Bitmap, FromPixelPoint);
            }
        }
    }
}
