/*
 * Draws a sounding symbol, looked up by key, at the screen position of a projected point.
 * ApplyTransform maps the stored projected point through the full transform into PixelPoint.
 * Render fetches the picture on every call, scales it by the symbol scale factor and puts its
 * origin there; a key with no picture draws nothing.
 */
using Drasavo.IO.Spatial;
using Quamero.GlobeViewer.GlobeView;
using Quamero.SkiaUI.GlobeViewer;
using SkiaSharp;

using static Quamero.SkiaUI.GlobeViewer.AbstractSkiaRendering;

namespace Quamero.SkiaUI.S101ENCProvider
{
    public struct S101SoundingRendering : ISkiaRendering
    {
        public SKPicture Picture { get; set; }
        public SKPoint ProjectedPoint { get; set; }
        public SKPoint PixelPoint { get; set; }
        public ISelectable DataContext { get; set; }
        private SkiaHelperExtensions SkiaHelper;
        private string symbolKey;

        public S101SoundingRendering(string symbolKey, SKPoint point, SkiaHelperExtensions skiaHelper)
        {
            Picture = null;
            DisplayPriority = 0;
            RenderingType = RenderingType.ScreenSpace;
            this.symbolKey = symbolKey;
            ProjectedPoint = point;
            SkiaHelper = skiaHelper;
            PixelPoint = point;
            DataContext = null;
        }

        public void Render(SKCanvas canvas)
        {
                         // The lookup runs on each render, and its result replaces Picture.
                         Picture = SkiaHelper.GetSkiaPicture(symbolKey);
                         if (Picture != null)
                         {
                              SKMatrix skImageTransformation
                                     = SKMatrix.CreateScaleTranslation(SkiaSymbol.ScaleFactor, SkiaSymbol.ScaleFactor, PixelPoint.X, PixelPoint.Y);
                              canvas.DrawPicture(Picture, ref skImageTransformation);
                         }
        }


        public void ApplyTransform(Transforms t)
        {
            SKMatrix matrix = MediaConverter.Matrix(t.full);
            // Reads from ProjectedPoint, so repeated transforms replace the pixel position rather
            // than add to it.
            PixelPoint = matrix.MapPoint(ProjectedPoint);
        }

        public int DisplayPriority { get; set; }
        public RenderingType RenderingType { get; set; }
    }
}
