namespace Quamero.SkiaUI.Reporting
{
    using SkiaSharp;
    using System.Collections.Generic;

    /// <summary>
    /// Column settings for one report column, keyed by its 1-based index in
    /// ReportFormat.FieldFormats; Width is in the same units as the page size.
    /// </summary>
    public class FieldFormat
    {
        public string Name = string.Empty;
        public int Width = 150;
        public bool WordWrap { get; set; } = true;
        public SKColor Default = SKColors.Black;
        /// <summary>
        /// Keyed by the exact cell text, so matching is case-sensitive and takes precedence over
        /// any colour set on the cell.
        /// </summary>
        public Dictionary<string, SKColor> ColourOverride = new Dictionary<string, SKColor>();

        /// <summary>
        /// Gets a colour for a given cell. Takes into account the colour set on the cell as well
        ///    as this Format's override
        /// </summary>
        /// <returns></returns>
        public SKColor GetColor(SkCell cell)
        {
            // check if the text would have an override.
            if (this.ColourOverride.ContainsKey(cell.Text))
            {
                return this.ColourOverride[cell.Text];
            }

            // check if the default colour is not set: if it is not set, then return
            // the defailt colour for the entire format
            if (cell.TextColor == SKColor.Empty)
            {
                // A cell built without a colour keeps SKColor.Empty, which falls back to this
                // column default.
                return this.Default;
            }

            // return the default colour for the cell
            return cell.TextColor;
        }

        public override string ToString()
        {
            return $"Name={this.Name} Width={this.Width}";
        }

        /// <summary>
        /// Gets the value to display for this field
        /// </summary>
        /// <param name="strValue">the current value</param>
        /// <returns>The value to display</returns>
        public string GetFormattedValue(string strValue)
        {
            return strValue;
        }
    }
}
