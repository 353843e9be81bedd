/*
 * Holds one text label at a projected point: ApplyTransform maps it to pixels and adds Offset, and
 * Render draws the text in Arial at the stored size and style. A label built with a paint draws
 * with that paint, while a label built with a colour creates a temporary fill paint in that colour
 * for each draw.
 */
using SkiaSharp;
using Quamero.GlobeViewer.GlobeView;

namespace Quamero.SkiaUI.GlobeViewer
{
    public struct TextRendering : ISkiaRendering
    {
        readonly float fontSize;
        readonly SKFontStyle fontStyle;
        private int displayPriority;
        public int DisplayPriority { get => displayPriority; set => displayPriority = value; }
        private SKPaint skPaint;
        public SKPaint SKPaint { get => skPaint; set => skPaint = value; }
        private SKColor skColour;
        public SKColor SKColour { get => skColour; set => skColour = value; }
        private SKPoint pixelPoint;
        public SKPoint PixelPoint { get => pixelPoint; set => pixelPoint = value; }
        private SKPoint placmentPoint;
        public SKPoint PlacmentPoint { get => placmentPoint; set => placmentPoint = value; }
        public RenderingType RenderingType => RenderingType.Special;
        private string text;
        public string Text { get => text; set => text = value; }
        public SKPoint Offset;
        /// <summary>
        /// SKColour is set to black here, but the paint-based branch of Render never reads it; the
        /// text colour comes from the paint.
        /// </summary>
        public TextRendering(string text, SKPoint point, SKPaint paint, double fontSize = 20, SKFontStyle fontStyle = null)
        {
            DisplayPriority = 0;
            PlacmentPoint = point;
            Text = text;
            this.Offset = new SKPoint(0, 0);
            PixelPoint = new SKPoint(0, 0);
            SKPaint = paint;
            SKColour = SKColors.Black;
            // Font size arrives as a double and is stored as a float; the default is 20.
            this.fontSize = (float)fontSize;
            this.fontStyle = fontStyle;
        }
        public TextRendering(string text, SKPoint point, SKColor colour, double fontSize = 20, SKFontStyle fontStyle = null)
        {
            DisplayPriority = 0;
            PlacmentPoint = point;
            Text = text;
            this.Offset = new SKPoint(0, 0);
            PixelPoint = new SKPoint(0, 0);
            SKColour = colour;
            SKPaint = null;
            this.fontSize = (float)fontSize;
            this.fontStyle = fontStyle;
        }

        public void ApplyTransform(Transforms t)
        {
            var transform = MediaConverter.Matrix(t.full);
            // Example: a placement that maps to (200, 100) with Offset (5, -3) ends at (205, 97).
            PixelPoint = transform.MapPoint(PlacmentPoint);
            PixelPoint += this.Offset;
        }

        public void Render(SKCanvas canvas)
        {
            if (string.IsNullOrEmpty(Text))
                return;
            var fontStyle = this.fontStyle == null ? SKFontStyle.Normal : this.fontStyle;
            if (SKPaint != null)
            {
                // The typeface and font are created and disposed on every Render call.
                using var typeFace = SKTypeface.FromFamilyName("Arial", fontStyle);
                using var font = new SKFont(typeFace, fontSize);
                // PixelPoint is the start of the text baseline, so the glyphs sit above it.
                canvas.DrawText(Text, PixelPoint, font, SKPaint);
            }
            else
            {

                // This paint exists only for this draw and is disposed at the end of Render.
                using var paint = new SKPaint() { Color = SKColour };
                using var typeFace = SKTypeface.FromFamilyName("Arial", fontStyle);
                using var font = new SKFont(typeFace, fontSize);
                using SKTextBlob textBlob = SKTextBlob.Create(Text,font);
                canvas.DrawText(textBlob, PixelPoint.X, PixelPoint.Y, paint);
            }
        }
    }
}
