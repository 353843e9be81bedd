/*
 * Converts an HTML string into FlowDocument or Section XAML in a single pass. A regex splits the
 * input into comments, tags, text runs and stray '<' characters, and the loop maps each token to a
 * call on a private XamlWriter. The writer holds all the state: the open inline elements, whether
 * a paragraph is open, and a stack of open tables. It closes whatever is still open when a block
 * ends and again in Finish, so unbalanced HTML still gives balanced XAML. Tags not named in the
 * loop are dropped, but their text is kept.
 */
using System.Collections.Generic;
using System.Net;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;

namespace HTMLConverter
{
    /// <summary>
    /// Turns the report HTML that ReportGenerator writes into FlowDocument XAML for XamlReader.Parse:
    /// paragraphs and headings, line breaks, bold/italic/underline runs, list items and tables.
    /// The document head (title, style, script) and images are left out; unclosed tags are closed
    /// at the end of their paragraph, so the XAML is always well formed.
    /// </summary>
    public static class HtmlToXamlConverter
    {
        private const string XamlNamespace = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";

        /// <summary>
        /// Alternatives are tried in order: a comment, a start or end tag, a run of text, or a lone
        /// '&lt;' that begins no tag. In a tag, group 1 holds the slash and group 2 the name, and
        /// attributes are ignored. A lone '&lt;' is passed on as text.
        /// </summary>
        private static readonly Regex Tokens = new Regex(@"<!--.*?-->|<(/?)([a-zA-Z][a-zA-Z0-9]*)[^>]*>|[^<]+|<", RegexOptions.Singleline);

        /// <summary>
        /// Maps HTML inline tags to the XAML inline element that replaces them. Links and font tags
        /// keep their text but lose their attributes.
        /// </summary>
        private static readonly Dictionary<string, string> Inlines = new Dictionary<string, string>()
        {
            { "b", "Bold" }, { "strong", "Bold" }, { "i", "Italic" }, { "em", "Italic" }, { "u", "Underline" },
            { "a", "Span" }, { "span", "Span" }, { "font", "Span" },
        };

        /// <summary>
        /// Elements whose whole content is dropped, up to their end tag.
        /// </summary>
        private static readonly HashSet<string> Skipped = new HashSet<string>() { "head", "title", "style", "script" };

        public static string ConvertHtmlToXaml(string htmlString, bool asFlowDocument)
        {
            var writer = new XamlWriter();
            // Holds the name of the skipped element whose end tag stops the skipping. While it is
            // set, every token is discarded, including nested tags, until the first end tag with
            // that name.
            string skipUntil = null;

            foreach (Match token in Tokens.Matches(htmlString ?? string.Empty))
            {
                // The name is lower-cased so tags match in any case. It is null for text, for
                // comments and for a stray '<'.
                string name = token.Groups[2].Success ? token.Groups[2].Value.ToLowerInvariant() : null;
                bool closing = token.Groups[1].Value == "/";

                // --- content of head, title, style and script is not shown
                if (skipUntil != null)
                {
                    if (closing && name == skipUntil)
                    {
                        skipUntil = null;
                    }
                    continue;
                }

                if (token.Value.StartsWith("<!--"))
                {
                    continue;
                }

                if (name == null)
                {
                    // Entities are decoded here and escaped again for XAML in Text. For example,
                    // "a &lt; b" becomes the run text "a < b", which is written escaped inside the
                    // Text attribute.
                    writer.Text(WebUtility.HtmlDecode(token.Value));
                    continue;
                }

                // An end tag of a skipped element that arrives while nothing is being skipped
                // falls through to the switch, which ignores it.
                if (!closing && Skipped.Contains(name))
                {
                    skipUntil = name;
                    continue;
                }

                if (Inlines.TryGetValue(name, out string inline))
                {
                    if (closing)
                    {
                        writer.CloseInline(inline);
                    }
                    else
                    {
                        writer.OpenInline(inline);
                    }
                    continue;
                }

                switch (name)
                {
                    case "br":
                        writer.LineBreak();
                        break;
                    case "p":
                    case "div":
                    case "h1":
                    case "h2":
                    case "h3":
                    case "h4":
                    case "h5":
                    case "h6":
                        // Block tags close the current paragraph on both their start and end tags.
                        // A start tag then opens a new paragraph, bold and size 16 for headings
                        // (the names starting with 'h').
                        writer.CloseParagraph();
                        if (!closing)
                        {
                            writer.OpenParagraph(name[0] == 'h' ? " FontWeight=\"Bold\" FontSize=\"16\"" : string.Empty);
                        }
                        break;
                    case "li":
                        writer.CloseParagraph();
                        if (!closing)
                        {
                            // A list item starts a new paragraph that begins with a bullet. Its
                            // end tag only closes that paragraph.
                            writer.Text("\u2022 ");
                        }
                        break;
                    case "table":
                        if (closing)
                        {
                            writer.CloseTable();
                        }
                        else
                        {
                            writer.OpenTable();
                        }
                        break;
                    case "tr":
                        if (closing)
                        {
                            writer.CloseRow();
                        }
                        break;
                    case "td":
                    case "th":
                        if (closing)
                        {
                            writer.CloseCell();
                        }
                        else
                        {
                            writer.OpenCell(name == "th");
                        }
                        break;
                }
            }

            // Section is returned when the caller wants a block it can place inside an existing
            // document.
            string root = asFlowDocument ? "FlowDocument" : "Section";
            return string.Format("<{0} xmlns=\"{1}\">{2}</{0}>", root, XamlNamespace, writer.Finish());
        }

        // ---------------------------------------------------------------------
        // Writer of the XAML blocks

        private class XamlWriter
        {
            private readonly StringBuilder xaml = new StringBuilder();
            private readonly Stack<string> inlines = new Stack<string>();
            /// <summary>
            /// Per table, [0] is true while a row is open and [1] while a cell is open. The top
            /// entry is the innermost table.
            /// </summary>
            private readonly Stack<bool[]> tables = new Stack<bool[]>(); // per table: row open, cell open
            private bool inParagraph;

            /// <summary>
            /// Inside a table, text and inlines are only written within a cell.
            /// </summary>
            private bool CanWriteInline => tables.Count == 0 || tables.Peek()[1];

            public void Text(string text)
            {
                text = Regex.Replace(text, @"\s+", " ");
                // Runs of whitespace collapse to one space. Text inside a table but outside a cell
                // is dropped, and so is whitespace-only text when no paragraph is open, so the
                // spaces between tags create no empty paragraphs.
                if (!CanWriteInline || (!inParagraph && text.Trim().Length == 0))
                {
                    return;
                }

                OpenParagraph(string.Empty);
                xaml.Append("<Run Text=\"").Append(SecurityElement.Escape(text)).Append("\"/>");
            }

            public void LineBreak()
            {
                if (CanWriteInline)
                {
                    OpenParagraph(string.Empty);
                    xaml.Append("<LineBreak/>");
                }
            }

            public void OpenInline(string element)
            {
                if (CanWriteInline)
                {
                    OpenParagraph(string.Empty);
                    xaml.Append('<').Append(element).Append('>');
                    inlines.Push(element);
                }
            }

            public void CloseInline(string element)
            {
                // An end tag with no matching open inline is ignored. Otherwise every inline
                // opened after the match is closed too: with Bold then Italic open, closing Bold
                // writes </Italic></Bold>, and Italic is not reopened.
                if (!inlines.Contains(element))
                {
                    return;
                }

                string open;
                do
                {
                    open = inlines.Pop();
                    xaml.Append("</").Append(open).Append('>');
                }
                while (open != element);
            }

            public void OpenParagraph(string attributes)
            {
                // Inside a table but outside a cell no paragraph is opened, because table
                // structure can hold only rows and cells there.
                if (!inParagraph && CanWriteInline)
                {
                    xaml.Append("<Paragraph").Append(attributes).Append('>');
                    inParagraph = true;
                }
            }

            public void CloseParagraph()
            {
                if (inParagraph)
                {
                    // XAML inlines cannot span paragraphs, so any still open are closed here and
                    // forgotten. Their formatting does not carry into the next paragraph.
                    while (inlines.Count > 0)
                    {
                        xaml.Append("</").Append(inlines.Pop()).Append('>');
                    }
                    xaml.Append("</Paragraph>");
                    inParagraph = false;
                }
            }

            public void OpenTable()
            {
                CloseParagraph();
                // A nested table that appears outside a cell of the outer table is first given a
                // new cell in it, so the inner table lands inside a TableCell.
                if (tables.Count > 0 && !tables.Peek()[1])
                {
                    OpenCell(false);
                    CloseParagraph();
                }
                xaml.Append("<Table><TableRowGroup>");
                tables.Push(new bool[2]);
            }

            public void CloseTable()
            {
                if (tables.Count == 0)
                {
                    return;
                }

                // Any open cell and row are closed before the table's own end tags are written.
                CloseRow();
                xaml.Append("</TableRowGroup></Table>");
                tables.Pop();
            }

            public void OpenCell(bool header)
            {
                if (tables.Count == 0)
                {
                    return;
                }

                // A new cell closes the previous one. A row is opened if none is, so cells that
                // have no tr still end up inside a row.
                CloseCell();
                bool[] table = tables.Peek();
                if (!table[0])
                {
                    xaml.Append("<TableRow>");
                    table[0] = true;
                }
                xaml.Append("<TableCell>");
                table[1] = true;
                if (header)
                {
                    // Header cells wrap their content in Bold. This opens the cell's paragraph at
                    // once, and CloseParagraph closes the Bold along with it.
                    OpenInline("Bold");
                }
            }

            public void CloseCell()
            {
                if (tables.Count > 0 && tables.Peek()[1])
                {
                    // The cell's paragraph and any inlines in it are closed before the cell,
                    // keeping the nesting valid.
                    CloseParagraph();
                    xaml.Append("</TableCell>");
                    tables.Peek()[1] = false;
                }
            }

            public void CloseRow()
            {
                CloseCell();
                if (tables.Count > 0 && tables.Peek()[0])
                {
                    xaml.Append("</TableRow>");
                    tables.Peek()[0] = false;
                }
            }

            public string Finish()
            {
                // Closes the open paragraph, then every table from the innermost outward. Each
                // CloseTable also closes that table's open cell and row.
                CloseParagraph();
                while (tables.Count > 0)
                {
                    CloseTable();
                }
                return xaml.ToString();
            }
        }
    }
}
