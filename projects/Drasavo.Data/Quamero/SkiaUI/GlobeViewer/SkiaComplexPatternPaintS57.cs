/*
 * A paint that fills with a tiled picture: the constructor copies colour, style and stroke width
 * from another paint, and ApplyTransform, which needs Picture set first, builds a repeating
 * picture shader under the given transform combined with Pivot.
 */
using System;
using SkiaSharp;

namespace Quamero.SkiaUI.GlobeViewer
{
    public  class SkiaComplexPatternPaintS57 :SKPaint, IDisposable
    {
        readonly string patternSet, patternKey, fillKey;
        public SkiaComplexPatternPaintS57(SKPaint paint, string patternSet, string patternKey, string fillKey)
        {
            if (SKColor.TryParse(paint.Color.ToString(), out SKColor sKColor))
                Color = sKColor;
            Style = paint.Style;
            StrokeWidth = paint.StrokeWidth;
            this.patternSet = patternSet;
            this.patternKey = patternKey;
            this.fillKey = fillKey;
            IsAntialias = true;

        }
        public SKPicture Picture { get; set; }
        public SKMatrix Pivot { get; set; }
        public SkiaComplexPatternPaintS57 ApplyTransform(SKMatrix transform)
        {
            // Concat(transform, Pivot) applies Pivot to the pattern first and transform after it.
            transform = SKMatrix.Concat(transform, Pivot);

            StrokeWidth = Picture.CullRect.Height;
            Shader = Picture.ToShader(SKShaderTileMode.Repeat, SKShaderTileMode.Repeat, transform, Picture.CullRect);
            return this;
        }
        public new void Dispose()
        {
            Dispose(true);
        }
    }
}
