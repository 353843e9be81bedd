/*
 * Renders rows of SkCell arrays as a table in a multi-page PDF using SkiaSharp. The first page can
 * carry a bold title, the first page of each AddLines call gets a bold column header, the final
 * page gets a wrapped summary and any format images, and every page gets a timestamped footer. The
 * constructor opens the document on the caller's stream. Each AddLines call then picks or derives
 * a ReportFormat, begins a page, and moves the shared vertical cursor pageY down through
 * AddHeader, AddLine and AddSummary. When the per-page line count or the bottom limit is reached,
 * the page is footed, ended and replaced.
 */
using Drasavo.Data;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Quamero.SkiaUI.Reporting
{
    public class PDFReportBuilder : IDisposable
    {
        /// <summary>
        /// Built once from the clock when the builder is constructed, so every footer this builder
        /// writes shows the same year.
        /// </summary>
        private string csCopyright = $"Copyright {DateTime.Now.Year} Quamero";
        /// <summary>
        /// Vertical drawing cursor on the current page, in points. AddHeader and AddLine move it
        /// down, and it is reset to HeaderHeight on every new page.
        /// </summary>
        private float pageY;
        /// <summary>
        /// Replaced on each AddLines call. Page size, margins, fonts, column layout and images are
        /// all read from it.
        /// </summary>
        private ReportFormat ReportFormat;
        private SKDocumentPdfMetadata metadata;
        private SKDocument skDocument;

        /// <summary>
        /// The stream receives the PDF output, so it has to stay writable while pages are added and
        /// until the builder is disposed.
        /// </summary>
        public PDFReportBuilder(Stream stream)
        {
            metadata = new SKDocumentPdfMetadata();
            metadata.Author = "Quamero.ECDIS";
            metadata.Producer = "Quamero";
            metadata.RasterDpi = 72;
            skDocument = SKDocument.CreatePdf(stream);
        }

        public void AddLines(List<SkCell[]> lines, string strTitle = null, string strSummary = null, ReportFormat reportFormat = null)
        {
            // Without a reportFormat, a fresh default format is sized from the data. If the list
            // is empty, that default is used unchanged, and one page with title, summary and
            // footer is still written.
            if (reportFormat == null)
            {
                ReportFormat = new ReportFormat();
                var firstLine = lines.FirstOrDefault();
                if (firstLine != null)
                {
                    // Two-cell rows get two columns fitted to the longest name and value texts.
                    // Any other width is formatted from the first row's cells. Here, every row
                    // needs at least two cells.
                    if (firstLine.Length == 2)
                    {
                        // Max over nullable ints skips nulls. If every row's Text is null, it
                        // returns no value and Fit2Columns is skipped. Example: names "Speed" and
                        // "Heading" give 7.
                        int? maxFieldNameLength = lines.Max(c => c[0].Text?.Length);
                        int? maxFieldValueLength = lines.Max(c => c[1].Text?.Length);
                        if (maxFieldNameLength.HasValue && maxFieldValueLength.HasValue)
                        {
                            ReportFormat.Fit2Columns(maxFieldNameLength.Value, maxFieldValueLength.Value);
                        }
                    }
                    else
                    {
                        ReportFormat.AutoFormatForFields(firstLine);
                    }
                }
            }
            else
            {
                ReportFormat = reportFormat;
            }
            // A count cap per page. AtBottomOfPage is a second, position-based limit, so tall
            // wrapped rows still force a break.
            var availableLineCount = ReportFormat.GetAvailableLineCount();
            var canvas = GetNextPage(ReportFormat.Orientation);
            try
            {
                // The title baseline sits at half the header height, above the column header,
                // which starts at HeaderHeight.
                AddTitle(strTitle, canvas);
                pageY = ReportFormat.HeaderHeight;
                AddHeader(canvas);
                int lineIndex = 0;
                foreach (var line in lines)
                {
                    lineIndex++;
                    AddLine(canvas, lineIndex, line);
                    // The check runs after a row is drawn, so a row can cross the limit. Pages
                    // after a break get no title or column header. If the last row triggers the
                    // break, the summary, images and footer land on a fresh page with no rows.
                    if (lineIndex >= availableLineCount || AtBottomOfPage(ReportFormat.Orientation))
                    {
                        AddFooter(canvas, ReportFormat.Orientation);
                        skDocument.EndPage();
                        // Each canvas from BeginPage is disposed after EndPage and before the next
                        // page begins.
                        canvas.Dispose();
                        canvas = GetNextPage(ReportFormat.Orientation);
                        pageY = ReportFormat.HeaderHeight;
                        lineIndex = 0;
                    }
                }
                // The summary starts just below the last row. Its returned bottom is ignored, so
                // images are placed only by their own rectangles.
                AddSummary(strSummary, canvas, pageY);
                // Each image is drawn into its key rectangle on the final page and disposed right
                // away, so a format's images serve a single AddLines call.
                foreach (var rect in ReportFormat.Images.Keys)
                {
                    using (var image = ReportFormat.Images[rect])
                    {
                        canvas.DrawImage(image, rect);
                    }
                }
                AddFooter(canvas, ReportFormat.Orientation);
                skDocument.EndPage();

            }
            finally
            {
                // Disposes whichever canvas is current, including one left open by an exception.
                canvas.Dispose();
            }
        }

        /// <summary>
        /// GetNextPage swaps width and height for landscape, so the page's vertical extent is then
        /// PageWidth. Example: height 842 and footer 40 mean a break once pageY exceeds 752.
        /// </summary>
        private bool AtBottomOfPage(PDFPageOrientation orientation)
        {
            if (orientation == PDFPageOrientation.Portrait)
                return this.pageY > (ReportFormat.PageHeight) - ReportFormat.FooterHeight - 50;
            else
            {
                return this.pageY > (ReportFormat.PageWidth) - ReportFormat.FooterHeight - 50;
            }
        }

        private void AddTitle(string title, SKCanvas skCanvas)
        {
            // A null or empty title draws nothing and leaves the cursor alone.
            if (string.IsNullOrEmpty(title))
                return;
            float x = ReportFormat.MarginWidth;
            float y = ReportFormat.HeaderHeight / 2;
            using (var paint = new SKPaint { Color = SKColors.Black })
            {
                using (var font = SKTypeface.FromFamilyName(ReportFormat.FontFamilyName, SKFontStyle.Bold))
                {
                    using (var font2 = new SKFont(font, ReportFormat.FontSizeTitle, 1f, 0f))
                    {
                        using (SKTextBlob text = SKTextBlob.Create(title, font2, default))
                        {
                            skCanvas.DrawText(text, x, y, paint);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the baseline after the last wrapped line, or 0 when there is no text. The
        /// rectangle reaches the full page width on the right, not a margin.
        /// </summary>
        private float AddSummary(string text, SKCanvas skCanvas, float pageY)
        {
            if (string.IsNullOrEmpty(text))
                return 0;
            float x = ReportFormat.MarginWidth;
            float y = pageY;
            using (var paint = new SKPaint { Color = SKColors.Black })
            {
                using (var font = SKTypeface.FromFamilyName(ReportFormat.FontFamilyName, SKFontStyle.Normal))
                {
                    using (var font2 = new SKFont(font, ReportFormat.FontSizeNormal, 1f, 0f))
                    {
                        var rect = new SKRect(x, y, ReportFormat.PageWidth, ReportFormat.PageHeight - pageY);
                        return this.DrawWrappedText(skCanvas, text, rect, font2, paint);
                    }
                }
            }
        }

        /// <summary>
        /// Columns are laid out left to right by adding each format's Width to the margin, and
        /// names are drawn in bold. pageY then advances by the tallest name block, which is at
        /// least one line spacing.
        /// </summary>
        private void AddHeader(SKCanvas skCanvas)
        {
            int fieldWidth = 0;
            float maxFieldHeight = 0;
            foreach (var fieldFmt in ReportFormat.FieldFormats.Values)
            {

                float x = ReportFormat.MarginWidth;
                x += fieldWidth;
                var xy = new SKPoint(x, pageY);
                if (!string.IsNullOrEmpty(fieldFmt.Name))
                {
                    using (var paint = new SKPaint { Color = SKColors.Black, IsAntialias = true })
                    {
                        using (var font = SKTypeface.FromFamilyName(ReportFormat.FontFamilyName, SKFontStyle.Bold))
                        {
                            using (var font2 = new SKFont(font, ReportFormat.FontSizeNormal, 1f, 0f))
                            {
                                maxFieldHeight = Math.Max(maxFieldHeight, font2.Spacing);
                                // Splitting on both '\r' and '\n' with RemoveEmptyEntries treats
                                // "\r\n" as one break and drops blank lines. Example:
                                // "Speed\r\nkn" gives two stacked pieces.
                                string[] pieces = fieldFmt.Name.Split(Environment.NewLine.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                                float currentY = xy.Y;
                                foreach (var piece in pieces)
                                {
                                    using (SKTextBlob text = SKTextBlob.Create(piece, font2, default))
                                    {
                                        skCanvas.DrawText(text, xy.X, currentY, paint);
                                        currentY += text.Bounds.Height;
                                        maxFieldHeight = Math.Max(maxFieldHeight, text.Bounds.Height * pieces.Length);
                                    }
                                }
                            }
                        }
                    }
                }
                fieldWidth += fieldFmt.Width;
            }
            pageY = pageY + maxFieldHeight;
        }

        /// <summary>
        /// Cells match formats by 1-based position. A cell with no FieldFormats entry is skipped
        /// and does not move x. The row's height is its tallest cell, and pageY then advances by
        /// that height plus LineHeight.
        /// </summary>
        private void AddLine(SKCanvas skCanvas, int lineIndex, SkCell[] fields)
        {
            int fieldIndex = 0;

            var rowHeight = 0;
            float x = ReportFormat.MarginWidth;
            foreach (var field in fields)
            {
                fieldIndex++;
                if (ReportFormat.FieldFormats.ContainsKey(fieldIndex))
                {
                    var fieldFmt = ReportFormat.FieldFormats[fieldIndex];
                    var xy = new SKPoint(x, pageY);
                    using (var paint = new SKPaint { Color = fieldFmt.GetColor(field) })
                    {
                        using (var font = SKTypeface.FromFamilyName(ReportFormat.FontFamilyName, SKFontStyle.Normal))
                        {
                            using (var font2 = new SKFont(font, ReportFormat.FontSizeNormal, 1f, 0f))
                            {
                                // Either the [BOLD] prefix or IsBold switches to the bold
                                // typeface. The marker is removed from the SkCell itself, so the
                                // caller's cell is changed. Text must be non-null here.
                                if (field.Text.StartsWith("[BOLD]") || field.IsBold)
                                {
                                    font2.Typeface = SKTypeface.FromFamilyName(ReportFormat.FontFamilyName, SKFontStyle.Bold);
                                    field.Text = field.Text.Replace("[BOLD]", "");
                                }

                                // A zero width is filled from this cell's measured text and stored
                                // on the shared format, so later rows in this column keep that
                                // width.
                                if (fieldFmt.Width == 0)
                                    fieldFmt.Width = (int)font2.MeasureText(field.Text);
                                if (fieldFmt.WordWrap)
                                {
                                    // DrawWrappedText reads only Left, Top, Width and Right. The
                                    // wrap width is therefore the column width, and the bottom
                                    // value has no effect.
                                    var rect = new SKRect(xy.X, xy.Y, x + fieldFmt.Width, 10);
                                    float newY = DrawWrappedText(skCanvas, field.Text, rect, font2, paint);
                                    // The height runs from the top to the baseline returned by
                                    // DrawWrappedText. That baseline already sits one spacing
                                    // below the final line.
                                    rowHeight = Math.Max(rowHeight, (int)(newY - rect.Top));
                                }
                                else
                                {
                                    string[] pieces = field.Text.Split(Environment.NewLine.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                                    float currentY = xy.Y;
                                    foreach (var piece in pieces)
                                    {
                                        using (SKTextBlob text = SKTextBlob.Create(piece, font2, default))
                                        {
                                            skCanvas.DrawText(text, xy.X, currentY, paint);
                                            // The height counts line pieces times spacing.
                                            // Example: three pieces at spacing 14 give 42.
                                            rowHeight = Math.Max(rowHeight, (int)(font2.Spacing * pieces.Length));
                                        }
                                        currentY = currentY + font2.Spacing;
                                    }
                                }
                            }
                        }
                    }
                    x += fieldFmt.Width;
                }
            }

            // Per-cell heights were truncated to int before the largest was kept.
            pageY = pageY + rowHeight + ReportFormat.LineHeight;
        }

        /// <summary>
        /// Line breaks are normalised to '\n' and other control characters are dropped. Words then
        /// flow left to right, and a new line starts when a word would pass rect.Right. The first
        /// baseline is Top plus the font size, blank source lines are skipped, and the result is
        /// the baseline one spacing below the last drawn line.
        /// </summary>
        private float DrawWrappedText(SKCanvas canvas, string text, SKRect rect, SKFont font, SKPaint paint)
        {
            text = new String(text.Replace("\r\n", "\n").Replace("\r", "\n")
                .Where(c => !char.IsControl(c) || c == '\n').ToArray());
            var spaceWidth = font.MeasureText(" ");
            float currentWidth = rect.Left;
            float wy = rect.Top + font.Size;
            var lines = text.Split('\n');

            foreach (var line in lines)
            {
                if (string.IsNullOrEmpty(line.Trim()))
                    continue;
                var words = line.Split(' ');
                foreach (var word in words)
                {
                    if (string.IsNullOrEmpty(word.Trim()))
                        continue;
                    float wordWidth = font.MeasureText(word);
                    // A word wider than the whole rectangle is split into pieces that each fill
                    // one line. At least one character is drawn per line, so the loop always makes
                    // progress.
                    if (wordWidth > rect.Width)
                    {
                        string remainder = word;
                        while (font.MeasureText(remainder) > rect.Width)
                        {
                            int nChars = 1;
                            // Grows the prefix until it no longer fits, then steps back one
                            // character. Example: width 50 and 10-point glyphs in "ABCDEFGH" stop
                            // at 6, leaving "ABCDE". The whole remainder is too wide, so the
                            // search ends before nChars passes its length.
                            while (font.MeasureText(remainder.AsSpan(0, nChars)) <= rect.Width && nChars <= remainder.Length)
                                nChars++;
                            nChars--;
                            if (nChars < 1)
                                nChars = 1;
                            var fit = remainder.Substring(0, nChars);
                            canvas.DrawText(fit, currentWidth, wy, font, paint);
                            remainder = remainder.Substring(nChars + 0);
                            currentWidth = rect.Left;
                            wy += font.Spacing;
                        }
                        // The tail that fits is drawn at the line start, and following words
                        // continue after it on the same line.
                        if (!string.IsNullOrEmpty(remainder))
                        {
                            canvas.DrawText(remainder, currentWidth, wy, font, paint);
                            currentWidth += font.MeasureText(remainder) + spaceWidth;
                        }
                    }
                    else
                    {
                        // Calculate the space taken by this word
                        if (currentWidth + wordWidth > rect.Right)
                        {
                            currentWidth = rect.Left;
                            wy += font.Spacing;
                        }

                        // Draw this word
                        canvas.DrawText(word, currentWidth, wy, font, paint);

                        currentWidth += wordWidth + spaceWidth;
                    }
                }
                // Every source line ends with a line break, even if it filled less than one row.
                currentWidth = rect.Left;
                wy += font.Spacing;
            }

            return wy;
        }

        /// <summary>
        /// The baseline sits half the footer height above the page bottom, and the bottom is
        /// PageWidth for landscape. The optional extra text is appended after the generated text,
        /// but AddLines never supplies it.
        /// </summary>
        private void AddFooter(SKCanvas skCanvas, PDFPageOrientation orientation, string footer = null)
        {
            float x = ReportFormat.MarginWidth;
            float y = ReportFormat.PageHeight - (ReportFormat.FooterHeight / 2);
            if (orientation == PDFPageOrientation.Landscape)
            {
                y = ReportFormat.PageWidth - (ReportFormat.FooterHeight / 2);
            }
            string footerText = GetFooterText();
            if (footer != null)
                footerText = $"{footerText} {footer}";

            using (var paint = new SKPaint { Color = SKColors.Black })
            {
                using (var font = SKTypeface.FromFamilyName(ReportFormat.FontFamilyName, SKFontStyle.Normal))
                {
                    using (var font2 = new SKFont(font, ReportFormat.FontSizeNormal, 1f, 0f))
                    {
                        using (SKTextBlob text = SKTextBlob.Create(footerText, font2, default))
                        {
                            skCanvas.DrawText(text, x, y, paint);
                        }
                    }
                }
            }
        }

        private string GetFooterText()
        {
            // The clock is read on each call, so footers on different pages can show different
            // times.
            return $"Report Generated: {DateTime.Now.ToString("yyyy MMMM dd HH:mm:ss")} {csCopyright}";
        }

        /// <summary>
        /// Landscape pages swap width and height. Sizes are truncated to whole points.
        /// </summary>
        private SKCanvas GetNextPage(PDFPageOrientation orientation = PDFPageOrientation.Portrait)
        {
            if (orientation == PDFPageOrientation.Portrait)
                return this.skDocument.BeginPage((int)ReportFormat.PageWidth, (int)ReportFormat.PageHeight);
            return this.skDocument.BeginPage((int)ReportFormat.PageHeight, (int)ReportFormat.PageWidth);
        }





        #region IDisposable
        private bool disposedValue;


        /// <summary>
        /// disposedValue makes repeated calls no-ops. The document is released only when disposing
        /// is true.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    skDocument.Dispose();
                }
                disposedValue = true;
            }
        }

        public void Dispose()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }


}
