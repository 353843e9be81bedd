/*
 * Adds ApplyTransform, which renderers use to map their stored coordinates to pixels before
 * Render.
 */
using Quamero.GlobeViewer.GlobeView;
using SkiaSharp;

namespace Quamero.SkiaUI.GlobeViewer
{
    public partial interface ISkiaRendering:IRenderingBase
    {
        void ApplyTransform(Quamero.GlobeViewer.GlobeView.Transforms t);
    }
}
