/*
 * Turns data into rows of SkCell arrays, one array per input item or CSV line, for report sections
 * and PDFReportBuilder. GetLines reads each item's public properties by reflection. SkCell values
 * pass through as they are, values whose type IsPrimitive accepts become their ToString text, and
 * anything else becomes an empty cell. GetLinesFromCSV splits text lines on commas. Failures while
 * reading go to ExceptionHandler instead of stopping the whole list.
 */
namespace Quamero.SkiaUI.Reporting
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using Drasavo.Data.General;

    public class ReportDataAdapter
    {
        /// <summary>
        /// Each row has one cell per public property of that item's runtime type, so a sequence of
        /// mixed types can give rows of different lengths.
        /// </summary>
        public static List<SkCell[]> GetLines<T>(IEnumerable<T> input)
        {
            var returnValue = new List<SkCell[]>();
            foreach (var inputLine in input)
            {
                try
                {
                    // A null item throws here; the outer catch then drops that item, so the result
                    // can have fewer rows than the input.
                    var props = inputLine.GetType().GetProperties();
                    var cells = new SkCell[props.Length];
                    int i = 0;
                    foreach (var prop in props)
                    {
                        try
                        {
                            // An SkCell property keeps its own colour and bold setting; any other
                            // value is turned into text below.
                            var existingCell = prop.GetValue(inputLine) as SkCell;
                            if (existingCell != null)
                            {
                                cells[i] = existingCell;
                            }
                            else
                            {
                                var skCell = new SkCell();
                                var strValue = string.Empty;
                                // A type missing from the IsPrimitive list, such as DateTime or
                                // Decimal, leaves strValue empty, so its cell shows nothing.
                                if (IsPrimitive(prop))
                                {
                                    var val = prop.GetValue(inputLine, null);
                                    if (val != null)
                                    {
                                        strValue = val.ToString();
                                    }
                                }

                                skCell.Text = strValue;
                                cells[i] = skCell;
                            }

                            // When reading a property throws, its slot gets an empty cell and i is
                            // still advanced, so later values keep their columns.
                            i++;
                        }
                        catch (System.Exception ex)
                        {
                            new ExceptionHandler(ex);
                            var emptyCell = new SkCell();
                            emptyCell.Text = string.Empty;
                            cells[i] = emptyCell;
                            i++;
                        }
                    }

                    returnValue.Add(cells);
                }
                catch (System.Exception ex)
                {
                    new ExceptionHandler(ex);
                }
            }

            return returnValue;
        }

        public static List<SkCell[]> GetLinesFromCSV(string[] csv)
        {
            var returnValue = new List<SkCell[]>();
            foreach (var str in csv)
            {
                // There is no quote handling, so every comma splits: "a,b," gives three cells with
                // the last one empty.
                var fields = str.Split(',');
                var cells = new SkCell[fields.Length];
                int i = 0;
                foreach (var fld in fields)
                {
                    var cell = new SkCell();
                    cell.Text = fld;
                    cells[i] = cell;
                    i++;
                }

                returnValue.Add(cells);
            }

            return returnValue;
        }

        /// <summary>
        /// Matches on the simple type name only, so a nullable property, whose type name is
        /// Nullable`1, is not accepted and its cell stays empty even when it holds a value.
        /// </summary>
        public static bool IsPrimitive(PropertyInfo prop)
        {
            return new List<string> { "String", "Int32", "Int64", "UInt32", "UInt64", "Double", "Char", "Boolean", "Single", "S63ErrorCode" }.Contains(prop.PropertyType.Name);
        }
    }
}
