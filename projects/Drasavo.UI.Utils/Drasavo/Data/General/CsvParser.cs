/*
 * Turns CSV text into a DataTable: Parse splits the text into lines and passes each non-empty one
 * to SplitLine, which returns its fields with the quotes removed. When hasHeader is set, the first
 * line gives the column names. Every later line becomes a row, and columns are added as needed so
 * the widest row fits.
 */
using System.Collections.Generic;
using System.Data;
using System.Text;

namespace Drasavo.Data.General
{
    /// <summary>
    /// Reads comma-separated text into a DataTable of string columns. Quoted fields may hold commas
    /// and doubled quotes. Without a header row the columns are named Column0, Column1, ...
    /// </summary>
    public static class CsvParser
    {
        // ---------------------------------------------------------------------------------------
        public static DataTable Parse(string content, bool hasHeader)
        {
            var table = new DataTable();
            bool first = true;
            // Only CRLF is turned into LF. Because lines are split before any quote is read, a
            // quoted field cannot span lines.
            foreach (string line in content.Replace("\r\n", "\n").Split('\n'))
            {
                if (line.Length == 0)
                {
                    continue;
                }

                List<string> fields = SplitLine(line);
                if (first && hasHeader)
                {
                    foreach (string name in fields)
                    {
                        table.Columns.Add(name);
                    }

                    first = false;
                    continue;
                }

                first = false;
                // Widens the table to the longest row so far: with header a,b the row 1,2,3 adds
                // Column2, and a shorter row leaves its last cells unset.
                while (table.Columns.Count < fields.Count)
                {
                    table.Columns.Add("Column" + table.Columns.Count);
                }

                table.Rows.Add(fields.ToArray());
            }

            return table;
        }

        // ---------------------------------------------------------------------------------------
        private static List<string> SplitLine(string line)
        {
            var fields = new List<string>();
            var field = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < line.Length; i++)
            {
                char c = line[i];
                if (quoted)
                {
                    // Inside quotes a doubled quote stands for one literal quote, so the field
                    // "x""y" gives x"y.
                    if (c == '"' && i + 1 < line.Length && line[i + 1] == '"')
                    {
                        field.Append('"');
                        i++;
                    }
                    else if (c == '"')
                    {
                        quoted = false;
                    }
                    else
                    {
                        field.Append(c);
                    }
                }
                else if (c == '"')
                {
                    // A quote opens quoting wherever it falls, not only at the start of a field,
                    // and the quote itself is dropped.
                    quoted = true;
                }
                else if (c == ',')
                {
                    fields.Add(field.ToString());
                    field.Clear();
                }
                else
                {
                    field.Append(c);
                }
            }

            // The last field is always added, so the line x, gives two fields, the second one
            // empty.
            fields.Add(field.ToString());
            return fields;
        }
    }
}
