/*
 * Turns navigation, voyage-plan, checklist, logbook and tide objects into display strings, and
 * holds the layout data a report renderer needs. TableData is a string grid whose size is fixed
 * when it is built, with an optional background colour for each row. QuameroReportFormat builds
 * its four column layouts the first time ReportFormats is read. Each row-item constructor formats
 * every value once and stacks multi-line cells by joining parts with Environment.NewLine.
 */
using Drasavo.Data.Navigation;
using Drasavo.Data.VoyagePlan;
using Drasavo.Data.ValueConverters;

using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace Quamero.SkiaUI.Reporting
{
    /// <summary>
    /// Holds one plotted series with its colours, name, maximum and axis side. Nothing here derives
    /// MaxVal from Series, so callers must set it themselves.
    /// </summary>
    public class GraphSeries
    {
        public double[] Series { get; set; }
        public SKColor SeriesPenColour { get; set; }
        public SKColor SeriesBrushColour { get; set; }
        public string SeriesName { get; set; }
        public double MaxVal { get; set; }
        public AxisLocation AxisLocation { get; set; }
    }

    public class TableRow
    {
        /// <summary>
        /// When TableData creates a row, this list holds one string per column, starting as empty
        /// strings.
        /// </summary>
        public List<string> Items = new List<string>();
    }

    public class TableData
    {
        /// <summary>
        /// The Rows getter returns this same list, so callers can add rows to it, but RowCount
        /// keeps the value given to the constructor.
        /// </summary>
        private List<TableRow> rows = new List<TableRow>();

        /// <summary>
        /// Keys are row indexes. Rows without an entry are drawn white by BrushColorForRow.
        /// </summary>
        public Dictionary<int, SKColor> RowColors = new Dictionary<int, SKColor>();

        /// <summary>
        /// Pre-fills rowCount rows of colCount empty strings, so GetData and SetData work right
        /// away; for example, (3, 2) gives 2 rows of 3 cells. A zero or negative count skips the
        /// loops and leaves the grid empty.
        /// </summary>
        public TableData(int colCount, int rowCount)
        {
            ColCount = colCount;
            RowCount = rowCount;

            for (int r = 0; r < RowCount; r++)
            {
                var tblRow = new TableRow();
                Rows.Add(tblRow);

                for (int c = 0; c < ColCount; c++)
                {
                    tblRow.Items.Add("");
                }
            }
        }

        public List<TableRow> Rows
        {
            get { return rows; }
        }

        public int ColCount
        {
            get;
            private set;
        }

        public int RowCount
        {
            get;
            private set;
        }

        public TableRow HeaderRow { get; set; }

        public int XAxisTableRow { get; set; }

        public int DataStartsAtColumn { get; set; }

        /// <summary>
        /// The column comes first and the row second. An index past the end returns an empty
        /// string, but a negative index passes the check and makes the list indexer throw.
        /// </summary>
        public string GetData(int col, int row)
        {
            if (row < rows.Count && col < rows[row].Items.Count)
            {
                return rows[row].Items[col];
            }

            return string.Empty;
        }

        /// <summary>
        /// A write past the end of the grid is dropped without error, so the grid never grows here.
        /// </summary>
        public void SetData(int col, int row, string data)
        {
            if (row < rows.Count && col < rows[row].Items.Count)
            {
                rows[row].Items[col] = data;
            }
        }

        /// <summary>
        /// Each call returns a new filled, antialiased SKPaint. SKPaint is disposable, so the
        /// caller owns it and should dispose it.
        /// </summary>
        internal SKPaint BrushColorForRow(int r)
        {
            SKColor color;
            if (RowColors.ContainsKey(r))
            {
                color = RowColors[r];
            }
            else
            {
                color = SKColors.White;
            }

            return new SKPaint() { Color = color, IsStroke = false, IsAntialias = true };
        }
    }

    public class QuameroReportFormat : ReportFormat
    {
        public enum ReportFormatType
        {
            PermitImport,
            ENCStatus,
            CheckList,
            RouteReport
        }

        /// <summary>
        /// Stays null until ReportFormats is first read.
        /// </summary>
        static Dictionary<ReportFormatType, ReportFormat> reportFormats;

        public static Dictionary<ReportFormatType, ReportFormat> ReportFormats
        {
            get
            {
                // The dictionary must be assigned before InitialiseFormats runs, because each
                // Create method writes straight into reportFormats and would fail on null.
                if (reportFormats == null)
                {
                    reportFormats = new Dictionary<ReportFormatType, ReportFormat>();
                    InitialiseFormats();
                }

                return reportFormats;
            }
        }


        static void InitialiseFormats()
        {
            CreatePermitReportFormat();
            CreateENCStatusReportFormat();
            CreateCheckListReportFormat();
            CreateRouteReportFormat();

        }

        /// <summary>
        /// Builds a landscape layout with smaller fonts and sixteen columns. Their headers run in
        /// the same order as the sixteen RoutePointReportItem properties, from WayPt to
        /// WayPt_again. The column widths add up to 690.
        /// </summary>
        static void CreateRouteReportFormat()
        {
            var format = new ReportFormat();
            format.Orientation = PDFPageOrientation.Landscape;
            format.FontSizeNormal = 8;
            format.FontSizeHeader = 10f;
            format.LineHeight = 10;
            format.MarginWidth = 15;
            format.AddField(1, 30, "Wpt");
            format.AddField(2, 50, "Name");
            format.AddField(3, 60, "Position");
            format.AddField(4, 40, "Fix");
            format.AddField(5, 35, "Radius");
            format.AddField(6, 50, "Engine");
            format.AddField(7, 30, "Tide");
            format.AddField(8, 40, "UKC");
            format.AddField(9, 30, "Type");
            format.AddField(10, 40, "Co");
            format.AddField(11, 45, "Distance");
            format.AddField(12, 40, "Speed");
            format.AddField(13, 60, "Time");
            format.AddField(14, 50, "Total");
            format.AddField(15, 60, "ETA");
            format.AddField(16, 30, "Wpt");

            reportFormats[ReportFormatType.RouteReport] = format;
        }

        /// <summary>
        /// The second column maps the value NoError to green and takes red as its Default for every
        /// other value.
        /// </summary>
        static void CreatePermitReportFormat()
        {
            const int errorColWidth = 40;
            const int firstColWidth = 150;

            ReportFormat rf = new ReportFormat();
            rf.AddField(1, firstColWidth).Name = "Cell Permit";
            var err = rf.AddField(2, errorColWidth);

            err.Name = "Results";
            err.ColourOverride.Add("NoError", SKColors.Green);
            err.Default = SKColors.Red;
            reportFormats[ReportFormatType.PermitImport] = rf;
        }

        /// <summary>
        /// Headers that are split with Environment.NewLine print on several lines. Columns 7 and 10
        /// get colour maps: "Up to date" and "Valid" give green, and orange is the Default.
        /// </summary>
        static void CreateENCStatusReportFormat()
        {
            ReportFormat rf = new ReportFormat();
            rf.AddField(1, 70, "Cell");
            rf.AddField(2, 50, "Edition");
            rf.AddField(3, 50, "Update" + Environment.NewLine + "Number");
            rf.AddField(4, 70, "Issue" + Environment.NewLine + "Date");
            rf.AddField(5, 50, "On Board" + Environment.NewLine + "Edition");
            rf.AddField(6, 50, "Last" + Environment.NewLine + "Update" + Environment.NewLine + "Applied");
            var err = rf.AddField(7, 60, "Update" + Environment.NewLine + "Date" + Environment.NewLine + "Status");

            err.ColourOverride.Add("Up to date", SKColors.Green);
            err.Default = SKColors.Orange;
            rf.AddField(8, 60, "S63Result");
            rf.AddField(9, 70, "Message");
            var err1 = rf.AddField(10, 75, "Permit");

            err1.ColourOverride.Add("Valid", SKColors.Green);
            err1.Default = SKColors.Orange;
            reportFormats[ReportFormatType.ENCStatus] = rf;
        }

        /// <summary>
        /// Uses a wide description column and a narrow Done column, where Yes maps to green and red
        /// is the Default.
        /// </summary>
        static void CreateCheckListReportFormat()
        {
            const int firstColWidth = 400;
            const int errorColWidth = 30;

            ReportFormat rf = new ReportFormat();
            rf.AddField(1, firstColWidth).Name = "Description";
            var err = rf.AddField(2, errorColWidth);
            err.Name = "Done";
            err.ColourOverride.Add("Yes", SKColors.Green);
            err.Default = SKColors.Red;
            reportFormats[ReportFormatType.CheckList] = rf;
        }
    }

    public class RoutePointReportItem
    {
        public RoutePointReportItem(RoutePoint rpt)
        {
            // Converts the EngineSpeed and CalculationType enum values into display names.
            var evcc = new EnumToDisplayNameConverter();
            WayPt = rpt.Number.ToString();
            Note = rpt.Text;
            Position = rpt.LatitudeAsString + Environment.NewLine + rpt.LongitudeAsString;
            Fixes = rpt.FixType1Str + Environment.NewLine + rpt.FixType2Str;
            // Replacing spaces with newlines stacks a multi-word display name under the engine
            // state in one cell.
            string x = Convert.ToString(evcc.Convert(rpt.EngineSpeed, typeof(string), null, null)).Replace(" ", Environment.NewLine);
            EngineState = $"{rpt.EngineStateStr}{Environment.NewLine}{x}";
            // This property takes rpt.ExpectedSpeed, not rpt.EngineSpeed, which goes into
            // EngineState above.
            EngineSpeed = $"{rpt.ExpectedSpeed:0.0} kn";
            Radius = rpt.Radius.ToString();
            // Zero-padded formats keep the columns aligned; a direction of 45 and a rate of 2.5
            // give "045°T" and "02.5kn".
            string d = string.Format("{0:000}{1}", rpt.Tide.Direction, "°T");
            string r = string.Format("{0:00.0}{1}", rpt.Tide.Rate, "kn");
            TideInfo = d + Environment.NewLine + r;
            CalculationType = Convert.ToString(evcc.Convert(rpt.CalculationType, typeof(string), null, null)); ;
            Ukc = string.Format("{0:00.0}{1}", rpt.UnderKeelClearance, "m");
            NextCourse = $"{rpt.NextCourse:000} °T";
            Distance = $"{rpt.NextDistToGo:0000.0} NM";
            // Time to go stays zero unless the speed is positive, which avoids dividing by zero.
            // For example, 25 NM at 10 kn gives 2.5 h, so h=2, m=30, s=0.
            var span = TimeSpan.FromHours(0);
            if (rpt.ExpectedSpeed > 0)
            {
                var tgo = rpt.NextDistToGo / rpt.ExpectedSpeed;
                int h = (int)(tgo);
                int m = (int)((tgo - h) * 60);
                int s = (int)(((tgo - h) * 60 - m) * 60);
                span = new TimeSpan(h, m, s);
            }

            // Casting TotalHours keeps hours above 24 in the hours figure, so 30 hours shows as
            // "30 hrs" and not as days.
            Time = $"{(int)span.TotalHours} hrs {span.Minutes} mins";
            Total = $"{rpt.TotalDistToGo:0000.0} NM";
            // Spaces become newlines so the ETA stacks inside a narrow column.
            ETA = rpt.ETAString.Replace(" ", Environment.NewLine);
            // Repeats the waypoint number for the last column of the route layout.
            WayPt_again = rpt.Number.ToString();
        }

        public string WayPt { get; set; }
        public string Note { get; set; }
        public string Position { get; set; }

        public string Fixes { get; set; }

        public string Radius { get; set; }

        public string EngineState { get; set; }

        public string TideInfo { get; set; }

        public string Ukc { get; set; }

        public string CalculationType { get; set; }

        public string NextCourse { get; set; }

        public string Distance { get; set; }
        public string EngineSpeed { get; set; }

        public string Time { get; set; }

        public string Total { get; set; }

        public string ETA { get; set; }
        public string WayPt_again { get; set; }

    }

    public class AnnotationPointReportitem
    {

        /// <summary>
        /// Each cell starts non-null, so the Line constructor can leave a cell empty without
        /// leaving it null.
        /// </summary>
        public SkCell Number { get; set; } = new SkCell();
        public SkCell Position { get; set; } = new SkCell();
        public SkCell DisplayText { get; set; } = new SkCell();
        public SkCell Description { get; set; } = new SkCell();


        public AnnotationPointReportitem(AnnotationPoint pt)
        {
            Number.Text = pt.Number.ToString();
            Position.Text = pt.LatitudeAsString + Environment.NewLine + pt.LongitudeAsString;
            DisplayText.Text = pt.DisplayText.Trim();
            // HTML entities in the description are decoded before trimming, so "&amp;" shows as
            // "&".
            Description.Text = HttpUtility.HtmlDecode(pt.Description).Trim();
        }

        /// <summary>
        /// The position comes from the line's first point. If the line has no points, every cell
        /// keeps its default.
        /// </summary>
        public AnnotationPointReportitem(Line line)
        {
            LinePoint pt = line.LinePoints.FirstOrDefault();
            if (pt != null)
            {
                Number.Text = line.Number.ToString();
                Position.Text = pt.LatitudeAsString + Environment.NewLine + pt.LongitudeAsString;
                DisplayText.Text = line.ObjectName;
                Description.Text = HttpUtility.HtmlDecode(line.Description).Trim();
            }
        }
    }

    public class ProductChecklistReportItem
    {
        public ProductChecklistReportItem(ProductCheckListItem item)
        {
            Type = item.Supplier;
            Name = item.ShortName;
            Summary = item.Description;
            // Every status other than Corrected counts as "No".
            IsCorrected = item.CorrectionStatus == CorrectionStatus.Corrected ? "Yes" : "No";
            Status = item.OnBoardStatusStr;
            // This case-sensitive check for "Not" or "Expire" in the status text takes priority,
            // so "Expired" gives Order. Otherwise, corrected items need None and the rest need
            // Update.
            if (item.OnBoardStatusStr.Contains("Not") || item.OnBoardStatusStr.Contains("Expire"))
                Action = "Order";
            else
                Action = item.CorrectionStatus == CorrectionStatus.Corrected ? "None" : "Update";
        }
        public string Type { get; set; }
        public string Name { get; set; }
        public string Summary { get; set; }
        public string IsCorrected { get; set; }
        public string Status { get; set; }
        public string Action { get; set; }

    }

    public class ReportQuoteItem
    {
        public ReportQuoteItem(ProductCheckListItem item)
        {
            // Unlike ProductChecklistReportItem, which uses Supplier, Type here is the name of the
            // ProductType value.
            Type = item.ProductType.ToString();
            Name = item.ShortName;
            Summary = item.Description;
            Status = item.OnBoardStatusStr;
        }

        public string Type { get; set; }

        public string Name { get; set; }

        public string Summary { get; set; }
        
        public string Status { get; set; }
    }


    public class PhaseChecklistReportItem
    {
        /// <summary>
        /// Lets callers build a row that has no source item and fill it in through the setters.
        /// </summary>
        public PhaseChecklistReportItem()
        {
        }

        public PhaseChecklistReportItem(PhaseChecklistItem item)
        {
            Description = item.Description;
            IsComplete = item.IsComplete;
        }


        public string Description { get; set; }

        public bool IsComplete { get; set; }
    }

    public class LogBookReportItem
    {
        public LogBookReportItem(LogbookItem item)
        {
            // The custom format writes the year, the full month name, the day and 24-hour time.
            // The month name follows the current culture.
            DateTime = item.DateTime.ToString("yyyy MMMM dd HH:mm:ss");
            Latitude = item.LatitudeAsString;
            Longitude = item.LongitudeAsString;
            WindDirection = item.WindDirectionAsString;
            SeaState = item.StateAsString;
            Note = item.Note;
        }

        public string DateTime { get; set; }

        public string Latitude { get; set; }

        public string Longitude { get; set; }

        public string WindDirection { get; set; }

        public string SeaState { get; set; }

        public string Note { get; set; }
    }

    /// <summary>
    /// A plain holder. All fields are strings that the caller has already formatted.
    /// </summary>
    public class TideEventItem
    {
        public string StationName { get; set; }
        public string EventName { get; set; }
        public string Time { get; set; }
        public string Height { get; set; }
    }

    public class TideItem
    {
        public TideItem(Tide tide)
        {
            StationName = tide.StationName;
            // Set uses three integer digits and one decimal, and Rate uses two and one; for
            // example, 45.5 and 1.2 give "045.5" and "01.2".
            Set = string.Format("{0:000.0}", tide.Direction);
            Rate = string.Format("{0:00.0}", tide.Rate);
            Time = tide.Time.ToString("dd-MMM-yyyy HH:mm:ss");
        }

        public string StationName { get; set; }
        public string Time { get; set; }
        public string Set { get; set; }
        public string Rate { get; set; }
    }
}
