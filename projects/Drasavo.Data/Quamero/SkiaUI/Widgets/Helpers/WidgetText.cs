/*
 * Wraps one string with its paint and an Arial font, and keeps its measured width and height so
 * callers can place the text by size. The Set overloads change style, colour or alignment and
 * return the same object so calls can be chained.
 */
using SkiaSharp;

namespace Quamero.SkiaUI.Widgets.Helpers
{
    public class WidgetText
    {
        public WidgetText(string text,float fontSize,SKPaint paint)
        {
            this.Text = text;
            this.Paint = paint;
            this.Font = new SKFont(SKTypeface.FromFamilyName("Arial", SKFontStyle.Normal),fontSize);
            this.Font.MeasureText(text,out var bounds);
            this.Width = (int)bounds.Width;
            this.Height = (int)bounds.Height;
        }
        
        public string Text { get; set; }
        
        public int Width { get; set; }

        public int Height { get; set; }

        public SKPaint Paint { get; set; }

        public SKFont Font { get; set; }

        public SKTextAlign Align { get; set; }

        /// <summary>
        /// A new style changes glyph sizes, so the text is measured again. Width and Height are
        /// truncated to int.
        /// </summary>
        public WidgetText Set(SKFontStyle fontStyle)
        {
            this.Font.Typeface = SKTypeface.FromFamilyName("Arial", fontStyle);
            this.Font.MeasureText(this.Text, out var bounds);
            this.Width = (int)bounds.Width;
            this.Height = (int)bounds.Height;
            return this;
        }
        public WidgetText Set(SKColor colour)
        {
            this.Paint.Color = colour;
            return this;

        }
        public WidgetText Set(SKTextAlign align)
        {
            this.Align=align;
            return this;
        }

        /// <summary>
        /// Disposes the paint, typeface and font; the object cannot be drawn or measured after
        /// this.
        /// </summary>
        public void Dispose()
        {
            this.Paint.Dispose();
            this.Paint = null;
            this.Font.Typeface.Dispose();
            this.Font.Dispose();
            this.Font = null;
        }
    }
}
