/*
 * Draws one line of S-101 text with its own colour, font, alignment, rotation and offset. A caller
 * either maps ProjectedPoint through ApplyTransform or sets PixelPoint directly, then calls
 * Render. Render builds the font, shifts the anchor vertically according to TextAlignVertical,
 * moves by the offset and rotates. It then draws the text at the new origin with the horizontal
 * alignment.
 */
using Drasavo.Data.General;
using Quamero.Data.S101;
using Quamero.GlobeViewer.GlobeView;
using Quamero.SkiaUI.GlobeViewer;
using SkiaSharp;
using static Quamero.SkiaUI.GlobeViewer.AbstractSkiaRendering;

namespace Quamero.SkiaUI.S101ENCProvider
{
    public class S101TextRendering : ISkiaRendering
    {
        public string Text;
        public SKColor Color = SKColors.Black;
        /// <summary>
        /// Left unset, this is Skia's Left alignment.
        /// </summary>
        public SKTextAlign TextAlign;

        public int FontSize = 10;
        public string FontFamily = "Arial";
        public SKFontStyle FontStyle = SKFontStyle.Normal;
        public float Rotation;
        public string TextAlignVertical = "Bottom";
        public SKPoint Offset = new SKPoint(0, 0);

        public RenderingType RenderingType { get; set; }
            = RenderingType.Text;
        /// <summary>
        /// Leaves Text unset; only the feature and the projected point are recorded.
        /// </summary>
        public S101TextRendering(S101Feature feature, SKPoint point)
        {
            DataContext = feature;
            ProjectedPoint = point;
        }

        /// <summary>
        /// Leaves ProjectedPoint at its default, so callers position this item by setting
        /// PixelPoint.
        /// </summary>
        public S101TextRendering(string text)
        {
            Text = text;
        }

        public void ApplyTransform(Transforms t)
        {
            SKMatrix matrix = MediaConverter.Matrix(t.full);
            this.PixelPoint = matrix.MapPoint(this.ProjectedPoint);
        }

        public void Render(SKCanvas canvas)
        {
            using SKPaint textPaint = new()
            {
                Color = Color,
                IsAntialias = true
            };
            using SKTypeface typeface = SKTypeface.FromFamilyName(FontFamily, FontStyle);
            using SKFont font = new(typeface, FontSize, scaleX: 1, skewX: 0);
            // Enlarges the font by its cap height measured at the nominal size: size 10 with a cap
            // height of 7 gives 17. The alignment metrics are then read from the enlarged font.
            float ascent = (float)font.Metrics.CapHeight;
            float fontSizeBoundingBox = FontSize + ascent;
            font.Size = fontSizeBoundingBox;
            _ = font.GetFontMetrics(out SKFontMetrics metrics);
            // This changes PixelPoint itself, so the unaligned point is restored once it is used.
            SKPoint unalignedPoint = PixelPoint;
            this.AlignVertically(metrics);

            canvas.Save();
            // Offset Y points up, so it is subtracted from the downward-growing canvas Y.
            canvas.Translate(PixelPoint.X + Offset.X, PixelPoint.Y - Offset.Y);
            PixelPoint = unalignedPoint;
            // Rotation comes after translation, so the text turns about its aligned anchor.
            canvas.RotateDegrees(Rotation);
            canvas.DrawText(
                text: Text,
                x: 0,
                y: 0,
                textAlign: TextAlign,
                font: font,
                paint: textPaint);
            canvas.Restore();
        }

        /// <summary>
        /// Skia's ascent is negative and its descent positive. Top moves the baseline down by the
        /// ascent, Center by half their sum (ascent -12 and descent 3 give +4.5), and Bottom moves
        /// it up by the descent. Any other value leaves the baseline on the point.
        /// </summary>
        private void AlignVertically(SKFontMetrics metrics)
        {
            switch (TextAlignVertical)
            {
                case "Top":
                    PixelPoint = new SKPoint(PixelPoint.X, PixelPoint.Y - metrics.Ascent);
                    break;
                case "Center":
                    PixelPoint = new SKPoint(PixelPoint.X, PixelPoint.Y - (metrics.Ascent + metrics.Descent) / 2);
                    break;
                case "Bottom":
                    PixelPoint = new SKPoint(PixelPoint.X, PixelPoint.Y - metrics.Descent);
                    break;
            }
        }

        public SKPoint PixelPoint { get; set; }
        public SKPoint ProjectedPoint { get; set; }
        public int DisplayPriority { get; set; }
        public object DataContext { get; set; }
    }
}
