/*
 * Places a prepared SkiaSymbol in screen space. Both points start at the given position, and
 * ApplyTransform maps the unchanging projected point through the full transform into PixelPoint.
 * Render then draws the symbol there and does nothing when no symbol was given.
 */
using Quamero.GlobeViewer.GlobeView;
using Quamero.SkiaUI.GlobeViewer;
using SkiaSharp;

using static Quamero.SkiaUI.GlobeViewer.AbstractSkiaRendering;

namespace Quamero.SkiaUI.S101ENCProvider
{
    public struct S100SymbolRendering : ISkiaRendering
    {
        public SKPoint ProjectedPoint { get; private set; }
        public SKPoint PixelPoint { get; private set; }
        public int DisplayPriority { get; set; }
        public RenderingType RenderingType { get; set; }

        private readonly SkiaSymbol skiaSymbol;

        public S100SymbolRendering(SkiaSymbol skiaSymbol, SKPoint point)
        {
            this.skiaSymbol = skiaSymbol;
            ProjectedPoint = point;
            PixelPoint = point;
            DisplayPriority = 0;
            RenderingType = RenderingType.ScreenSpace;
        }

        public void ApplyTransform(Transforms t)
        {
            SKMatrix matrix = MediaConverter.Matrix(t.full);
            PixelPoint = matrix.MapPoint(ProjectedPoint);
        }

        public void Render(SKCanvas canvas)
        {
            // A default-constructed struct has a null symbol, so this check turns rendering into a
            // no-op.
            if (skiaSymbol is not null)
            {
                skiaSymbol.Draw(canvas, PixelPoint.X, PixelPoint.Y);
            }
        }
    }
}
