/*
 * Groups the text drawing instructions and text style commands for one label and answers
 * ITextStyle queries from them. The text comes from the first drawing instruction, and the label
 * is visible only if every drawing instruction is visible. Each style getter looks up the first
 * style command of the matching TextStyleCommandType through GetWithFallback, and returns a fixed
 * default when there is none.
 */
namespace Quamero.Data.S101
{
    using Drasavo.Data.Media;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;

    public class S101TextDrawingInstruction : ITextStyle
    {
        public List<TextDrawingInstruction> DrawingInstructions { get; set; } = new List<TextDrawingInstruction>();

        public List<TextStyleCommand> textStyleCommands = new List<TextStyleCommand>();

        public List<TextStyleCommand> TextStyleCommands => this.textStyleCommands;

        public string GetText()
        {
            if (this.DrawingInstructions is null || this.DrawingInstructions.Count <= 0)
            {
                return string.Empty;
            }

            // This returns the part between the first and second colon, so "T:Pier 4" gives "Pier
            // 4", while a text containing a colon is cut off at that colon.
            return this.DrawingInstructions.FirstOrDefault().Parameters;
        }

        public bool IsVisible()
        {
            var allTrue = true;

            // With an empty list the loop never runs and allTrue stays true, so a label with no
            // instructions counts as visible.
            foreach (var di in this.DrawingInstructions)
            {
                if (false == di.IsVisible())
                {
                    allTrue = false;
                    break;
                }
            }

            return allTrue;
        }

        public string GetFontFamily() => "Arial";

        /// <summary>
        /// The parameter must be plain integer text, and int.Parse uses the current culture.
        /// "FontSize:12" gives 12. A command with no colon yields "", which is not null, so no
        /// fallback applies and int.Parse throws FormatException.
        /// </summary>
        public int GetFontSize() => int.Parse(GetWithFallback(TextStyleCommandType.FontSize, "10"));

        public string GetFontWeight() => GetWithFallback(TextStyleCommandType.FontWeight, "Normal");

        public string GetFontColor() => GetWithFallback(TextStyleCommandType.FontColor, "CHBLK");

        public string GetFontBackgroundColor() =>
            GetWithFallback(TextStyleCommandType.FontColorBackGroundColor, string.Empty);

        public string GetFontSlant() => GetWithFallback(TextStyleCommandType.FontSlant, "Upright");

        public string GetTextAlignHorizontal() =>
            GetWithFallback(TextStyleCommandType.TextAlignHorizontal, "Start");

        public string GetTextAlignVertical() =>
            GetWithFallback(TextStyleCommandType.TextAlignVertical, "Baseline");

        /// <summary>
        /// The value is parsed with the invariant culture, so "1.5" means one and a half in any
        /// locale.
        /// </summary>
        public double GetTextVerticalOffset() => double.Parse(GetWithFallback(TextStyleCommandType.TextVerticalOffset,
            "0"), CultureInfo.InvariantCulture);

        private string GetWithFallback(TextStyleCommandType type, string fallback)
        {
            TextStyleCommand tsc = null;

            // If textStyleCommands is null, FirstOrDefault throws ArgumentNullException, and the
            // empty catch turns that into the fallback.
            try
            {
                tsc = this.textStyleCommands.FirstOrDefault(s => s.CommandType == type);
            }
            catch
            {
            }

            // The ?? only replaces a missing command or a null Parameters. When several commands
            // share a type, the first one in the list wins.
            return tsc?.Parameters ?? fallback;
        }
    }
}
