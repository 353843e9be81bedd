/*
 * An element that reports its bounding rectangle and draws itself on a canvas.
 */
using SkiaSharp;

namespace Quamero.SkiaUI.Utils.UI.Components.Generic
{
    public interface IUIElement
    {
        SKRect Bounds { get; }
        void Render(SKCanvas canvas);
    }
}
