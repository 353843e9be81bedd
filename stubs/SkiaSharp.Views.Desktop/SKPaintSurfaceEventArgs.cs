// Stand-in for SkiaSharp.Views.Desktop.SKPaintSurfaceEventArgs (the SkiaSharp.Views packages are not
// served here): the surface a view hands its PaintSurface handlers, with the size of its pixels.
using System;

namespace SkiaSharp.Views.Desktop
{
    public class SKPaintSurfaceEventArgs : EventArgs
    {
        public SKPaintSurfaceEventArgs(SKSurface surface, SKImageInfo info)
        {
            Surface = surface;
            Info = info;
        }

        public SKSurface Surface { get; }

        public SKImageInfo Info { get; }
    }
}
