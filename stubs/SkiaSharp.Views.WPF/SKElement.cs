// Stand-in for SkiaSharp.Views.WPF.SKElement (the SkiaSharp.Views packages are not served here): a WPF
// element that, on every render, wraps a WriteableBitmap's pixels in an SKSurface, lets the
// PaintSurface handlers draw into it, and shows the bitmap.
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using SkiaSharp.Views.Desktop;

namespace SkiaSharp.Views.WPF
{
    public class SKElement : FrameworkElement
    {
        private WriteableBitmap bitmap;

        public event EventHandler<SKPaintSurfaceEventArgs> PaintSurface;

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            var scale = PresentationSource.FromVisual(this)?.CompositionTarget?.TransformToDevice.M11 ?? 1.0;
            int width = (int)(ActualWidth * scale);
            int height = (int)(ActualHeight * scale);
            if (width <= 0 || height <= 0)
            {
                return;
            }

            if (bitmap == null || bitmap.PixelWidth != width || bitmap.PixelHeight != height)
            {
                bitmap = new WriteableBitmap(width, height, 96 * scale, 96 * scale, PixelFormats.Pbgra32, null);
            }

            var info = new SKImageInfo(width, height, SKColorType.Bgra8888, SKAlphaType.Premul);
            bitmap.Lock();
            using (var surface = SKSurface.Create(info, bitmap.BackBuffer, bitmap.BackBufferStride))
            {
                PaintSurface?.Invoke(this, new SKPaintSurfaceEventArgs(surface, info));
                surface.Canvas.Flush();
            }
            bitmap.AddDirtyRect(new Int32Rect(0, 0, width, height));
            bitmap.Unlock();
            drawingContext.DrawImage(bitmap, new Rect(0, 0, ActualWidth, ActualHeight));
        }
    }
}
