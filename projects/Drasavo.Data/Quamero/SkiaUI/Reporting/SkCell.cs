/*
 * One text cell with an optional colour and bold flag. Text starts empty. Constructors without a
 * colour leave TextColor at its default, and FieldFormat.GetColor treats SKColor.Empty as unset
 * and uses its own Default.
 */
namespace Quamero.SkiaUI.Reporting
{
    using SkiaSharp;

    public class SkCell
    {
        public SkCell()
        {
        }

        public SkCell(string text, bool isBold = false)
        {
            this.Text = text;
            this.IsBold = isBold;
        }

        public SkCell(string text, SKColor textColor, bool isBold = false)
            : this(text, isBold)
        {
            this.TextColor = textColor;
        }

        public string Text { get; set; } = string.Empty;

        public SKColor TextColor { get; set; }

        public bool IsBold { get; set; }
    }
}
