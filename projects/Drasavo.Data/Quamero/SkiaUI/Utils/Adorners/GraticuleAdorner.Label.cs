using SkiaSharp;

namespace Quamero.SkiaUI.Utils.Adorners
{
    public partial class GraticuleAdorner
    {
        // --- label drawing
        /// <summary>
        /// Draws the label text in the adorner's font family and size with its top-left at the
        /// label position.
        /// </summary>
        private void DrawLabel(SKCanvas canvas, SKPaint brush, GraticuleLabel label)
        {
            using (var typeface = SKTypeface.FromFamilyName(this.FontFamily))
            using (var font = new SKFont(typeface, this.FontSize))
            {
                canvas.DrawText(label.Label, label.Position.X, label.Position.Y + this.FontSize, font, brush);
            }
        }
    }
}
