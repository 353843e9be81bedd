/*
 * Declares Skia drawing contracts: objects that render to a canvas, ones that also carry a pixel
 * position, and text renderers that take a style and a point.
 */
using Quamero.GlobeViewer.GlobeView;
using SkiaSharp;

namespace Quamero.SkiaUI.GlobeViewer
{
    public partial interface ISkiaRendering : IRenderingBase
    {
        void Render(SKCanvas canvas);
    }

    public interface ISkiaRenderingWithPosition : ISkiaRendering
    {
        SKPoint PixelPoint { get; set; }
    }

    public interface ITextRendering
    {
        void RenderText(string text, Drasavo.Data.Media.ITextStyle textStyle, SKCanvas sKCanvas, SKPoint skPoint);
    }
}
