/*
 * Adorners draw themselves onto a Skia canvas through one Render call.
 */
using SkiaSharp;

namespace Quamero.SkiaUI.GlobeViewer
{
    public interface IAdorner
    {
        void Render(SKCanvas skCanvas);
    }
}
