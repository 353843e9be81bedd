/*
 * Single-line text element that measures its text once at construction to size its bounds, then
 * draws the text inside those bounds.
 */
using Quamero.SkiaUI.Utils.UI.Components.Generic;
using SkiaSharp;

namespace Quamero.SkiaUI.Utils.UI.Components
{
    public class Label : UIElement
    {
        public string Value { get; set; } = "";
        public double Size { get; set; } = 14;
        public SKFont Font { get; set; }
        public SKPaint Paint { get; set; }

        public Label(string value, SKPaint paint)
        {
            Value = value;
            Paint = paint;

            CalculateBounds();
        }

        public Label(string value, double fontSize, SKPaint paint)
        {
            Value = value;
            Size = fontSize;
            Paint = paint;

            CalculateBounds();
        }

        public override void Render(SKCanvas canvas)
        {
            // Baseline is placed at Top plus the font size minus the descent metric; e.g. Top 10,
            // size 28 and descent 6 put it at 32.
            canvas.DrawText(Value, Bounds.Left, Bounds.Top + Font.Size - Font.Metrics.Descent, Font, Paint);
        }

        private void CalculateBounds()
        {
            // Only the constructors call this, so later changes to Value, Size or Density leave
            // Font and Bounds as they were; the font size is Size times Density, e.g. 14 becomes
            // 28 at density 2.
            Font = new SKFont(SKTypeface.Default, (float)(Size * Density));
            Font.MeasureText(Value, out var rect);
            Bounds = SKRect.Create(0, 0, rect.Width, rect.Height);
        }
    }
}
