/*
 * Carries the layout settings for one report section: page size, margins, header and footer space,
 * fonts, per-column FieldFormat entries keyed by column index, and images keyed by their display
 * rectangle. The helper methods derive the usable width and the lines per page from these numbers,
 * and fill FieldFormats with widths in proportion to text length. A section's ReportFormat travels
 * with its lines to PDFReportBuilder.AddLines.
 */
namespace Quamero.SkiaUI.Reporting
{
    using System.Collections.Generic;
    using SkiaSharp;

    public class ReportFormat
    {
        /// <summary>
        /// AutoFormatForFields and Fit2Columns use keys starting at 1; adding a field at a key that
        /// is already present replaces its format.
        /// </summary>
        public Dictionary<int, FieldFormat> FieldFormats = new Dictionary<int, FieldFormat>();
        public Dictionary<SKRect, SKImage> Images = new Dictionary<SKRect, SKImage>();
        public PDFPageOrientation Orientation;
        public float PageWidth = 612.0f;
        public float PageHeight = 792.0f;
        public float LineHeight = 20.0f;
        public float HeaderHeight = 30.0f * 3.0f;
        public float FooterHeight = 30.0f * 2.0f;
        public float MarginWidth = 30.0f;
        public float FontSizeNormal = 10.0f;
        public float FontSizeHeader = 18.0f;
        public float FontSizeTitle = 24.0f;
        public string FontFamilyName = "Arial";

        /// <summary>
        /// MarginWidth is subtracted only once, so with the defaults 612 - 30 gives 582.
        /// </summary>
        public int GetUsableWidth()
        {
            return (int)(this.PageWidth - this.MarginWidth);
        }

        /// <summary>
        /// With the defaults, (792 - 90 - 60) / 20 = 32.1, which the cast cuts down to 32 lines.
        /// </summary>
        public int GetAvailableLineCount()
        {
            return (int)((this.PageHeight - this.HeaderHeight - this.FooterHeight) / this.LineHeight);
        }

        public void AutoFormatForFields(SkCell[] fields)
        {
            int totalLength = 0;
            foreach (var field in fields)
            {
                totalLength += field.Text.Length;
            }

            // Integer division; if every field text is empty totalLength is zero and every width is zero.
            // Example: 582 / 20 characters gives 29 per character.
            int pixelsPerChar = totalLength == 0 ? 0 : (int)(this.PageWidth - this.MarginWidth) / totalLength;
            int index = 0;
            foreach (var field in fields)
            {
                // The index is raised before use, so the first field is stored under key 1.
                index++;
                int width = field.Text.Length * pixelsPerChar;
                this.AddField(index, width);
            }
        }

        public void Fit2Columns(int col1Max, int colMax2)
        {
            // Example: maxima of 10 and 20 give 582 / 30 = 19 per character, so column 1 gets 190
            // + 38 = 228 and column 2 gets 380.
            int pixelsPerChar = (int)(this.PageWidth - this.MarginWidth) / (col1Max + colMax2);

            // always give the first two columns' more width then what they calculate at....
            this.AddField(1, (col1Max * pixelsPerChar) + (pixelsPerChar * 2));
            this.AddField(2, colMax2 * pixelsPerChar);
        }

        /// <summary>
        /// Always creates a fresh FieldFormat with the default name, colour and wrapping, and
        /// replaces any format already at that index.
        /// </summary>
        public FieldFormat AddField(int index, int width)
        {
            var ff = new FieldFormat();
            ff.Width = width;
            this.FieldFormats[index] = ff;
            return ff;
        }

        public FieldFormat AddField(int index, int width, string name)
        {
            var ff = this.AddField(index, width);
            ff.Name = name;
            return ff;
        }

        /// <summary>
        /// An exception from decoding or converting is ignored and stores no image; on success, an
        /// image already at the same rectangle is replaced.
        /// </summary>
        public void AddImageFromFile(SKRect displayRect, string imagePath)
        {
            try
            {
                var bitmap = SKBitmap.Decode(imagePath);
                this.Images[displayRect] = SKImage.FromBitmap(bitmap);
            }
            catch
            {
            }
        }

        public void AddImage(SKRect displayRect, SKImage image)
        {
            this.Images[displayRect] = image;
        }
    }
}
