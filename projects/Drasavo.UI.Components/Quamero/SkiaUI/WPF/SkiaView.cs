using SkiaSharp.Views.WPF;

namespace Quamero.SkiaUI.WPF
{
    /// <summary>
    /// A plain Skia drawing surface: the panels add one and draw their previews in its
    /// PaintSurface handler.
    /// </summary>
    public class SkiaView : SKElement
    {
    }
}
