/*
 * Builds a passage plan PDF for VoyagePlan.CurrentPlan out of separate sections. Each Build method
 * reads the current plan and turns its data into report rows. It then sets column widths, headings
 * and colour rules on a ReportFormat and appends a section to the one ReportHelper created in the
 * constructor, which Run later hands the sections to. The constructor prepares the
 * Reports/PassagePlans and Images folders under the root, calls DeleteOldExport on a new Exporter
 * and fixes the PDF name once. Several builders also write CSV files through that Exporter, and
 * the squat and weather sections render charts to PNG files in ImagesFolder before placing them on
 * a page. Many builders catch their own exceptions and pass them to ExceptionHandler, so one
 * failing section does not stop the rest.
 */
using Drasavo.ADPSDK;
using Drasavo.Data.Navigation;
using Drasavo.Data.VoyagePlan;
using Drasavo.Data.General;
using Drasavo.GFS;
using SkiaSharp;
using Quamero.Data.IHO;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using Drasavo.Data.ValueConverters;

namespace Quamero.SkiaUI.Reporting
{
    /// <summary>
    /// One instance serves one PDF. The output name and the export cleanup are settled in the
    /// constructor, and every Build method appends to the same ReportHelper.
    /// </summary>
    public class VoyagePlanReportBuilder : ReportBuilderBase
    {

        /// <summary>
        /// Short names of electronic publications held on board. BuildProductChecklistReport marks
        /// a checklist item as corrected and on board when its ShortName matches one of these
        /// exactly, so set this before that call; an empty list leaves every item's statuses as
        /// they are.
        /// </summary>
        public List<string> OnBoardElectronicPublications { get; set; } = new List<string>();


        /// <summary>
        /// The order of steps matters: ReportsFolder and ImagesFolder are set first because
        /// AssertReportsFolder and PassagPlanFileName read them, and the folder must exist before
        /// the ReportHelper is given a file name inside it.
        /// </summary>
        public VoyagePlanReportBuilder(string rootFolder)
        {
            // Path.Combine joins all three parts, so a rootFolder of D:\Ship gives
            // D:\Ship\Reports\PassagePlans, while the header, footer and generated chart images
            // live in D:\Ship\Images.
            ReportsFolder = System.IO.Path.Combine(rootFolder, "Reports", "PassagePlans");
            ImagesFolder = System.IO.Path.Combine(rootFolder, "Images");
            UseBarras = true;
            // DeleteOldExport is called on the new Exporter before any Build method has exported
            // CSV data, so each builder starts its export afresh.
            this.Exporter = new Exporter(rootFolder);
            Exporter.DeleteOldExport();
            AssertReportsFolder();
            // PassagPlanFileName is read here, once, and ReportHelper keeps that value with the
            // construction time stamp; later reads of the property give a newer time. A null
            // CurrentPlan makes this line throw, and the constructor has no catch.
            this.ReportHelper = new ReportHelper(PassagPlanFileName);
        }

        public string Run()
        {
           return  ReportHelper.Run(); // run assembles all reports into a single pdf returning its fileName
        }

        /// <summary>
        /// Passes the caller's file name to ReportHelper.Run; the name prepared in the constructor
        /// is not used on this path. Build methods must have run first for their sections to be
        /// there.
        /// </summary>
        public void Run(string fileName)
        {
            ReportHelper.Run(fileName);
        }

        public Exporter Exporter { get; private set; }

        /// <summary>
        /// Set to true in the constructor; the private setter allows no change from outside the
        /// class.
        /// </summary>
        public bool UseBarras { get; private set; }

        public ReportHelper ReportHelper { get; }




        /// <summary>
        /// The time stamp uses yyyyMMdd HHmmss, so the name holds a space between date and time,
        /// and two builds for the same plan ID within the same second get the same name.
        /// </summary>
        public string PassagPlanFileName => System.IO.Path.Combine(ReportsFolder, $"PassagePlan_{VoyagePlan.CurrentPlan.ID}_{DateTime.Now.ToString("yyyyMMdd HHmmss")}.pdf");

        /// <summary>
        /// Builds the cover page as one five-column table. Plan summary rows go into cells 1 and 2,
        /// port and voyage rows into cells 4 and 5, and vessel rows back into cells 1 and 2. A
        /// header image, the optional route image and a footer image are added on top. A null image
        /// just leaves out the picture. Any exception, such as a null port, is caught and passed to
        /// ExceptionHandler, and then no cover section is appended.
        /// </summary>
        public void BuildCoverPageReport(SKImage image)
        {
            try
            {
                // Turns enum values such as the tide phase into their display names instead of
                // using ToString.
                var tc = new EnumToDisplayNameConverter();
                var vp = Drasavo.Data.VoyagePlan.VoyagePlan.CurrentPlan;
                var data = new List<string>();

                List<TableReportRow> tableData = new List<TableReportRow>();
                // Each entry is a label and a value joined by the [t] marker. The loops below
                // split on it to fill two table cells.
                data.Add($"Name :[t] {vp.Name} ");

                data.Add($"From :[t] {vp.PlanOverview.DeparturePort.Name}");
                data.Add($"Departure :[t] {vp.PlanOverview.ETD.ToLongDateString()} at {vp.PlanOverview.ETD.ToLongTimeString()}");
                data.Add($"To :[t] {vp.PlanOverview.DestinationPort.Name}");
                data.Add($"Arrival :[t] {vp.PlanOverview.ETA.ToLongDateString()} at {vp.PlanOverview.ETA.ToLongTimeString()}");
                // Approval details are shown only when ApprovalFlag is exactly true. Otherwise the
                // two rows keep their labels with blank values.
                if (vp.RevisionControl.ApprovalFlag == true)
                {
                    data.Add($"Approved by:[t] {vp.RevisionControl.ModifiedBy}");
                    data.Add($"Approved on :[t] {vp.RevisionControl.ModifiedDateTime.ToLongDateString()} at {vp.RevisionControl.ModifiedDateTime.ToLongTimeString()}");
                }
                else
                {
                    data.Add($"Approved by:[t] ");
                    data.Add($"Approved on :[t] ");
                }

                foreach (var des in data)
                {
                    // The split uses RemoveEmptyEntries: "Name :[t] Alpha" gives ["Name :", "
                    // Alpha"], and "Approved by:[t] " keeps " " as a second part because a space
                    // is not empty. A heading, or a row with nothing after the marker, gives one
                    // part, so a space is added to keep col[1] valid.
                    var col = des.Split("[t]", StringSplitOptions.RemoveEmptyEntries).ToList();
                    if (col.Count == 1)
                        col.Add(" ");
                    tableData.Add(new TableReportRow() { Cell1 = col[0], Cell2 = col[1] });
                }

                // The list is reused for the next block; rows already copied into tableData stay.
                data.Clear();
                //Add Departure information 
                data.Add($"[BOLD]Departure Port Details");
                data.Add($"Port Name :[t] {vp.PlanOverview.DeparturePort.Name}");

                // FirstOrDefault returns null for a route with no points, and the tide and voyage
                // rows below check for that. A null MainRoute throws here instead and ends the
                // cover page in the catch.
                RoutePoint firstRoutePoint = vp.AllRoutes.MainRoute.RoutePoints.FirstOrDefault();
                if (firstRoutePoint != null)
                {
                    // Tide is shown only when the route has a first point, and its phase comes
                    // through the display-name converter.
                    var tideString = Convert.ToString(tc.Convert(firstRoutePoint.Tide.Phase, typeof(string), null, null));
                    data.Add("Tide:[t] " + tideString);
                }

                data.Add($"ETD :[t] {vp.PlanOverview.ETD.ToLongDateString()} at {vp.PlanOverview.ETD.ToLongTimeString()}");

                // A lone space has no marker, so each of these becomes a row of two spaces and
                // acts as a spacer between the headed blocks.
                data.Add(" ");
                data.Add(" ");

                // Add voyafge information 
                data.Add($"[BOLD]Voyage Details ");
                if (firstRoutePoint != null)
                {
                    // Distance and speed are read from the first route point and rounded to one
                    // decimal, so 1234.56 prints as "1234.6 nm".
                    var dist = firstRoutePoint.TotalDistToGo;
                    data.Add($"Voyage total distance:[t]{dist:0.0} nm");
                    data.Add($"Expected voyage speed:[t]{firstRoutePoint.ExpectedSpeed:0.0} kn");

                    // The duration is the last point's ETA minus the first point's ETA. ETAs of
                    // 08:00 on day 1 and 14:30 on day 3 give "2 Days, 6 hours, 30 mins". Days is
                    // not capped the way Hours and Minutes are, and a one-point route gives all
                    // zeros.
                    TimeSpan duration = vp.AllRoutes.MainRoute.RoutePoints.LastOrDefault().ETA - firstRoutePoint.ETA;
                    var durationString = $"{duration.Days} Days, {duration.Hours} hours, {duration.Minutes} mins";
                    data.Add($"Expected voyage duration:[t]" + durationString);
                }
                else
                {
                    // Without route points only the distance row appears, and it carries a note in
                    // place of a number.
                    data.Add($"Voyage total distance:[t]No Route selected");
                }

                data.Add(" ");
                data.Add(" ");

                // Arrival details 
                data.Add($"[BOLD]Arrival Port Details ");
                data.Add($"Port Name :[t]{vp.PlanOverview.DestinationPort.Name}");
                RoutePoint lastPoint = vp.AllRoutes.MainRoute.RoutePoints.LastOrDefault();
                if (lastPoint != null)
                {
                    var tideString = Convert.ToString(tc.Convert(lastPoint.Tide.Phase, typeof(string), null, null));
                    data.Add($"ETA :[t]{vp.PlanOverview.ETA.ToLongDateString()} at {vp.PlanOverview.ETA.ToLongTimeString()}");
                }


                // This block fills Cell4 and Cell5 instead of Cell1 and Cell2. Each string still
                // becomes its own TableReportRow, appended after the first block's rows.
                foreach (var des in data)
                {
                    var col = des.Split("[t]", StringSplitOptions.RemoveEmptyEntries).ToList();
                    if (col.Count == 1)
                        col.Add(" ");
                    tableData.Add(new TableReportRow() { Cell4 = col[0], Cell5 = col[1] });
                }



                data.Clear();
                data.Add(" ");
                data.Add(" ");
                data.Add(" ");
                data.Add($"[BOLD]Vessel Details On Departure");
                // Units are appended as literal suffixes with no space, so a draft of 8.5 prints
                // as "8.5m". Only the expected speed is rounded to one decimal.
                data.Add($"Displacement :[t]{vp.PlanOverview.VolumeDisplacement}{"t"}");
                data.Add($"Draft :[t]{vp.PlanOverview.Draft}{"m"}");
                data.Add($"Air Draft :[t]{vp.PlanOverview.AirDraft}{"m"}");
                data.Add($"Expected Speed:[t]{vp.PlanOverview.ExpectedSpeed:0.0}{"kn"}");
                data.Add($"Fuel OnBoard :[t]{vp.PlanOverview.FuelOnBoard}{"t"}");
                data.Add($"FW OnBoard :[t]{vp.PlanOverview.FWOnBoard}{"t"}");
                data.Add($"Vessel Turn Radius :[t]{vp.PlanOverview.VesselTurnRadius}{"°"}");
                data.Add($" ");
                data.Add($"[BOLD]Vessel Details Expected Upon Arrival");

                // Arrival figures come from the last point of the first route flagged IsPrimary,
                // not from MainRoute. If no route is primary, FirstOrDefault gives null and
                // reading RoutePoints throws, which ends the cover page in the catch.
                var arrivalRp = VoyagePlan.CurrentPlan.AllRoutes.Where(r => r.IsPrimary == true).FirstOrDefault().RoutePoints.LastOrDefault();
                if (arrivalRp != null)
                {
                    data.Add($"Displacement :[t]{arrivalRp.ExpectedDisplacement}{"t"}");
                    data.Add($"Draft :[t]{arrivalRp.ExpectedDraft}{"m"}");
                }
                // Fuel and fresh water on arrival repeat the departure values from the plan
                // overview.
                data.Add($"Fuel OnBoard :[t]{vp.PlanOverview.FuelOnBoard}{"t"}");
                data.Add($"FW OnBoard :[t]{vp.PlanOverview.FWOnBoard}{"t"}");

                data.Add($"Notes :[t]{vp.PlanOverview.Note}");

                foreach (var des in data)
                {
                    var col = des.Split("[t]", StringSplitOptions.RemoveEmptyEntries).ToList();
                    if (col.Count == 1)
                        col.Add(" ");
                    tableData.Add(new TableReportRow() { Cell1 = col[0], Cell2 = col[1] });
                }

                //Draw Header and footer 


                ReportFormat rf = new ReportFormat();
                rf.LineHeight = 1;
                // Header and footer are optional: each is drawn only if its PNG file exists in
                // ImagesFolder.
                var headerImage = Path.Combine(this.ImagesFolder, "ReportHeader.png");
                var h = 300; // width
                var k = 75; //height
                // The header box is 300 wide and 75 high at the top of the page, with its right
                // edge on the page edge: x = PageWidth - 300, y = 0.
                var sx = (int)rf.PageWidth - h; // x position
                var sy = 0 + 00;  //y position
                if (File.Exists(headerImage))
                {
                    SKRect rect = new SKRect(sx, sy, sx + h, sy + k);
                    rf.AddImageFromFile(rect, headerImage);

                }
                if (image != null)
                {
                    h = 300; // width
                    k = 200; //height
                    // The caller's image sits at the left margin, 200 down from the top, in a box
                    // 300 wide and 200 high.
                    sx = (int)rf.MarginWidth; // x position
                    sy = 200 + 00;  //y position

                    SKRect rect = new SKRect(sx, sy, sx + h, sy + k);
                    rf.AddImage(rect, image);
                }

                var footerImage = Path.Combine(this.ImagesFolder, "ReportFooter.png");
                h = 612; // width
                k = 147; //height
                sx = 0; // x position
                // The footer box is 612 wide and 147 high at x = 0, with its bottom on the page's
                // bottom edge: y = PageHeight - 147.
                sy = (int)rf.PageHeight - k;  //y position

                if (File.Exists(footerImage))
                {
                    SKRect rect = new SKRect(sx, sy, sx + h, sy + k);
                    rf.AddImageFromFile(rect, footerImage);

                }

                // Five fields, numbered 1 to 5 like Cell1 to Cell5, with widths of 100, 110, 100,
                // 120 and 100. Only the first has a heading, and WordWrap is turned off on each.
                rf.AddField(1, 100, "Plan Details").WordWrap = false;
                rf.AddField(2, 110, "").WordWrap = false;
                rf.AddField(3, 100, "").WordWrap = false;
                rf.AddField(4, 120, "").WordWrap = false;
                rf.AddField(5, 100, "").WordWrap = false;

                // The section title is the default vessel name followed by " Passage Plan Report".
                this.ReportHelper.AppendReportSection(tableData, VoyagePlan.DefaultVesselName + " Passage Plan Report", "", rf);

            }
            catch (Exception ex)
            {
                var message = $"Error {ex.Message} building cover page";
                var handler = new ExceptionHandler(ex, message);
            }
        }

        /// <summary>
        /// The squat overview is appended even when there is no main route, because it reads only
        /// the plan overview and vessel figures.
        /// </summary>
        public void BuildMainRouteReport()
        {
            if ((VoyagePlan.CurrentPlan.AllRoutes.MainRoute != null))
            {
                // The route points are copied to a list, and the section title is fixed to "Main
                // Route".
                BuildRouteTableReport(VoyagePlan.CurrentPlan.AllRoutes.MainRoute.RoutePoints.ToList(), "Main Route");
            }
            BuildSquatCalcOverReport();

        }

        /// <summary>
        /// Each point becomes one RoutePointReportItem row in the shared RouteReport format. An
        /// empty list adds no section, and a null list throws inside the try and is passed to
        /// ExceptionHandler.
        /// </summary>
        public void BuildRouteTableReport(List<RoutePoint> routePoints, string title)
        {
            try
            {
                if (routePoints.Count > 0)
                {
                    var data = new List<RoutePointReportItem>();
                    foreach (var rp in routePoints)
                    {
                        data.Add(new RoutePointReportItem(rp));
                    }

                    this.ReportHelper.AppendReportSection(data
                            , title
                            , ""
                            , QuameroReportFormat.ReportFormats[QuameroReportFormat.ReportFormatType.RouteReport]);

                }
            }
            catch (Exception ex)
            {
                string msg = $"Error  {ex.Message}  building section:{nameof(BuildRouteTableReport)}";
                var handler = new ExceptionHandler(ex, msg);
            }
        }

        /// <summary>
        /// Appends one section that lists the squat and UKC formulas, the vessel inputs and the
        /// CATZOC tolerances. It also places the squat chart, or shows the error lines instead when
        /// a vessel figure is zero.
        /// </summary>
        public void BuildSquatCalcOverReport()
        {
            var squatErrors = new List<string>();

            try
            {
                // Must run first: it clears and fills squatErrors, which decides below whether the
                // chart or the error list is shown. It returns an empty string when no chart was
                // saved.
                var imageFile = BuildSquatCalcChart(squatErrors);
                var vp = VoyagePlan.CurrentPlan;
                var tc = new EnumToDisplayNameConverter();

                var format = new ReportFormat();
                format.LineHeight = 1;
                format.FontSizeNormal = 9;
                format.AddField(1, format.GetUsableWidth(), "Calculation Details:");
                format.AddField(2, 100, "");

                var reportData = new List<FormattedRow>();
                // File.Exists on an empty name is false, so the chart is placed only when a path
                // came back and no errors were recorded. Its 350 by 250 box is right-aligned to
                // the usable width and starts 200 from the top.
                if (File.Exists(imageFile) && squatErrors.Count == 0)
                {
                    var w = format.GetUsableWidth();
                    var h = 0 + 200;
                    var rect = new SKRect(w - 350, h, w, h + 250);
                    format.AddImageFromFile(rect, imageFile);
                }
                var data = new List<string>();
                string row;
                row = string.Empty;
                // These formula lines are fixed text, not computed values. Blue rows describe the
                // open water curve and orange rows the confined water curve, the same colours as
                // the chart lines.
                row = string.Format($"Open Water Squat (Barras) = (Cb * Pow(V,2.08)/30) * Pow(B*T / H*B(7.7 + 20*Pow((1 - Cb),2)) - B*T, (2/3))");

                reportData.Add(new FormattedRow() { Col1 = new SkCell(row, SKColors.Blue) });
                row = string.Format($"Open Water FallBack Squat = Cb * Pow(V,2)/100 ");
                reportData.Add(new FormattedRow() { Col1 = new SkCell(row, SKColors.Blue) });

                row = string.Format($"Confined Water Squat (Barras) = (Cb * Pow(V, 2.08)/30) * Pow(B*T/H*W - B*T, (2/3)) ");

                reportData.Add(new FormattedRow() { Col1 = new SkCell(row, SKColors.Orange) });
                row = string.Format($"Confined Water FallBack Squat = Cb * Pow(V,2)/50 ");
                reportData.Add(new FormattedRow() { Col1 = new SkCell(row, SKColors.Orange) });

                row = string.Format($"Under Keel Clearance = (Minimum Water Depth + Tide ) - (Draft + Squat) ");
                reportData.Add(new FormattedRow() { Col1 = new SkCell(row, false) });

                reportData.Add(FormattedRow.BlankLine());
                reportData.Add(new FormattedRow() { Col1 = new SkCell("Calculation Parameters:", true) });

                // Length and beam are read from static members of PlanOverview, while draught and
                // block figures come from the current plan's instance. LOA, beam and draught are
                // among the values BuildSquatCalcChart requires to be non-zero.
                data.Add($"Length     = {PlanOverview.VesselLOA} m");
                data.Add($"Beam       = {PlanOverview.VesselBeam} m");
                data.Add($"Draught    = {vp.PlanOverview.Draft} m");
                data.Add($"Block Volume = {vp.CalcBlockVolume(vp.PlanOverview.Draft)} m3");
                data.Add($"Block Coef = {vp.OverViewBlockCoeffcient:0.000} Cu ");

                foreach (var calc in data)
                {
                    reportData.Add(new FormattedRow() { Col1 = new SkCell(calc, false) });
                }

                reportData.Add(new FormattedRow() { Col1 = new SkCell("CATZOC Tolerances:", true) });
                string tolerance = string.Empty;
                bool first = true;
                FormattedRow newRow = null;
                // Distinct drops the repeats that Enum.GetValues returns when several names share
                // one number, so each value is listed once. Any value not matched in the switch
                // gets the "4.0 + 20%" text through the default branch.
                foreach (var cat in ((CATZOC[])Enum.GetValues(typeof(CATZOC))).Distinct())
                {
                    switch (cat)
                    {
                        case CATZOC.OnePax0_5om05mplus01:
                            tolerance = "0.5 + 1%";
                            break;
                        case CATZOC.TwoPax1om10mplus02:
                        case CATZOC.ThreePax1om20mplus02:
                            tolerance = "1.0 + 2%";
                            break;
                        case CATZOC.FourPax2om50mplus05:
                            tolerance = "2.0 + 5%";
                            break;
                        case CATZOC.FivePax4omplus20:
                            tolerance = "4.0 + 20%";
                            break;
                        default:
                            tolerance = "4.0 + 20%";
                            break;

                    }
                    var description = Convert.ToString(tc.Convert(cat, typeof(string), null, null));

                    row = string.Format($"{description} Tolerance = {tolerance} of Minimum Water Depth "); ;
                    var cell = new SkCell(row, false);
                    // Tolerances are paired two to a row: the first value of a pair starts a row
                    // in Col1, and the second fills Col2 and adds the row. Five values give rows
                    // (1,2), (3,4) and a pending (5).
                    if (first == true)
                    {
                        newRow = new FormattedRow() { Col1 = cell };
                    }
                    else
                    {
                        newRow.Col2 = cell;
                        reportData.Add(newRow);
                        newRow = null;
                    }
                    first = !first;
                }
                // An odd count leaves the last row unfinished, so it is added here with Col2
                // empty.
                if (newRow != null)
                {
                    reportData.Add(newRow);
                }


                reportData.Add(FormattedRow.BlankLine());
                row = string.Format($"Company UKC Policy  = policy % of Draught or min Draught whichever is greater");
                reportData.Add(new FormattedRow() { Col1 = new SkCell(row, SKColors.Green, true) });
                row = string.Format($"Safe Water = ( UKC - ( Company UKC policy  + Catzoc Tolerance ) > 0)");
                reportData.Add(new FormattedRow() { Col1 = new SkCell(row, SKColors.Green, true) });


                // Error lines from the chart step follow an "Errors:" heading, each in red on its
                // own row.
                if (squatErrors.Count > 0)
                {
                    reportData.Add(new FormattedRow() { Col1 = new SkCell("Errors:") });
                    foreach (var err in squatErrors)
                    {
                        reportData.Add(new FormattedRow() { Col1 = new SkCell(err, SKColors.Red, false) });


                    }

                }


                this.ReportHelper.AppendReportSection(reportData, "Quamero Squat Calculation Overview", "", format);
            }
            catch (Exception ex)
            {
                string msg = $"Error  {ex.Message} building BuildRouteTableReport";
                var handler = new ExceptionHandler(ex, msg);
            }

        }

        /// <summary>
        /// Plots squat against speed for open and confined water, saves the chart as SquatCalc.png
        /// in ImagesFolder and returns its path. When an input is zero it returns an empty string
        /// and fills squatErrors with the reasons. Any exception is swallowed after the chart
        /// builder is disposed, and the method returns whatever path was set before the failure.
        /// </summary>
        private string BuildSquatCalcChart(List<string> squatErrors)
        {
            squatErrors.Clear();
            string fileName = string.Empty;
            ChartBuilder cb = null;
            try
            {
                cb = new ChartBuilder();
                var open = new List<SKPoint>();
                var confined = new List<SKPoint>();



                // LOA, beam, draft and volume displacement must all be non-zero before any squat
                // value is computed.
                if (PlanOverview.VesselLOA != 0 && PlanOverview.VesselBeam != 0 && VoyagePlan.CurrentPlan.PlanOverview.Draft != 0 && VoyagePlan.CurrentPlan.PlanOverview.VolumeDisplacement != 0)
                {
                    // Speeds run in whole knots from 0 while below ExpectedSpeed + 5. An expected
                    // speed of 12.0 gives 0 to 16 kn, which is 17 points per curve, and 12.5 gives
                    // 0 to 17. Both curves use the same speeds, so their x values line up.
                    for (int i = 0; i < VoyagePlan.CurrentPlan.PlanOverview.ExpectedSpeed + 5.0; i++)
                    {
                        var use = VoyagePlan.CurrentPlan.CalcSquat((double)i, UKCCalculationType.OpenWater);
                        var point = new SKPoint((float)i, (float)use);
                        open.Add(point);

                        use = VoyagePlan.CurrentPlan.CalcSquat((double)i, UKCCalculationType.ConfindedWater);
                        point = new SKPoint((float)i, (float)use);
                        confined.Add(point);
                    }
                    var openPaint = new SKPaint() { Color = SKColors.Blue, IsStroke = true, StrokeWidth = 2 };
                    var confinedPaint = new SKPaint() { Color = SKColors.Orange, IsStroke = true, StrokeWidth = 2 };
                    cb.AddReadings(open.ToArray(), "Open Water", openPaint);
                    cb.AddReadings(confined.ToArray(), "Confined Water", confinedPaint);

                    cb.PlotGraph();
                    // The axis labels are placed from the image size and Margin. With an image 400
                    // high and a margin of 40, the speed label sits at y = 380 and the height
                    // label at x = 5, y = 160.
                    var centreX = cb.Image.Width / 2;
                    var bottom = cb.Image.Height - cb.Margin / 2;
                    cb.PlotLegend("Speed (kn)", new SKPoint(centreX, bottom), cb.AxisFont);

                    var left = cb.Margin / 2 - 15;
                    var middle = cb.Image.Height - (cb.Image.Height / 2 + cb.Margin);

                    cb.TextIsVertical = false;
                    cb.PlotLegend("Height (m)", new SKPoint(left, middle), cb.AxisFont);
                    cb.TextIsVertical = false;

                    fileName = Path.Combine(ImagesFolder, "SquatCalc.png");

                    cb.SaveImage(fileName);

                }
                else
                {
                    // Blank strings give spacer lines in the report. One line is added for each
                    // zero parameter, so several reasons can appear together.
                    squatErrors.Add("");
                    squatErrors.Add(" ** Error, Unable to display Squat chart **");
                    squatErrors.Add("");
                    squatErrors.Add(" Parameters must be non-zero values.");
                    if (PlanOverview.VesselLOA == 0)
                    {
                        squatErrors.Add($" LOA value cannot be zero: LOA = {PlanOverview.VesselLOA}");
                    }
                    if (PlanOverview.VesselBeam == 0)
                    {
                        squatErrors.Add($" VesselBeam value cannot be zero: VesselBeam = {PlanOverview.VesselBeam}");
                    }
                    if (VoyagePlan.CurrentPlan.PlanOverview.Draft == 0)
                    {
                        squatErrors.Add($" Draft value cannot be zero: Draft = {VoyagePlan.CurrentPlan.PlanOverview.Draft}");
                    }
                    if (VoyagePlan.CurrentPlan.PlanOverview.VolumeDisplacement == 0)
                    {
                        squatErrors.Add($" Volume Displacement value cannot be zero: Volume Displacement = {VoyagePlan.CurrentPlan.PlanOverview.VolumeDisplacement}");
                    }
                }
                // The chart builder is disposed on the normal path here, and in the catch after a
                // failure.
                cb.Dispose();
            }
            catch
            {
                if (cb != null)
                    cb.Dispose();
            }
            return fileName;
        }

        /// <summary>
        /// Returns the MainRouteReportUKC.pdf path under ReportsFolder, or an empty string when
        /// there is no main route. The builder uses the path only in its error message; the section
        /// itself goes to the shared ReportHelper.
        /// </summary>
        public string BuildMainRouteUKCReport()
        {
            string report = string.Empty;
            if ((VoyagePlan.CurrentPlan.AllRoutes.MainRoute != null))
            {
                report = System.IO.Path.Combine(ReportsFolder, "MainRouteReportUKC.pdf"); ;
                BuildRouteTableUKCReport(VoyagePlan.CurrentPlan.AllRoutes.MainRoute.RoutePoints.ToList(), "Under Keel Clearance / SAFETY DEPTH", report);

            }
            return report;
        }

        public void BuildRouteTableUKCReport(List<RoutePoint> routePoints, string title, string fileName)
        {
            try
            {
                if (routePoints.Count > 0)
                {
                    var data = new List<UKCReportItem>();
                    // The loop stops at Count - 1, so the last route point gets no row and five
                    // points give four rows. A one-point list passes an empty row list to
                    // AppendReportSection.
                    for (int i = 0; i < routePoints.Count - 1; i++)
                    {
                        var rp = routePoints[i];
                        data.Add(new UKCReportItem(rp));
                    }

                    var reportFormat = new ReportFormat();

                    reportFormat.Orientation = PDFPageOrientation.Landscape;

                    reportFormat.LineHeight = 1;
                    reportFormat.FontSizeNormal = 8;
                    // Fifteen landscape columns at font size 8. The Environment.NewLine breaks
                    // split long headings over two or three header lines.
                    reportFormat.AddField(1, 30, "Rte" + Environment.NewLine + "Leg");
                    reportFormat.AddField(2, 50, "Minimum" + Environment.NewLine + "Charted" + Environment.NewLine + "Depth");
                    reportFormat.AddField(3, 50, "Catzoc");
                    reportFormat.AddField(4, 40, "Tide" + Environment.NewLine + "Height");
                    reportFormat.AddField(5, 50, "Dynamic" + Environment.NewLine + "Draft");
                    reportFormat.AddField(6, 50, "Expected" + Environment.NewLine + "Speed");
                    reportFormat.AddField(7, 60, "Expected" + Environment.NewLine + "Displacement");
                    reportFormat.AddField(8, 50, "Block" + Environment.NewLine + "Volume");
                    reportFormat.AddField(9, 30, "Cb");
                    reportFormat.AddField(10, 60, "Calculation");
                    reportFormat.AddField(11, 40, "Squat");
                    reportFormat.AddField(12, 40, "UKC");
                    reportFormat.AddField(13, 50, "UKC" + Environment.NewLine + "Policy");
                    reportFormat.AddField(14, 40, "Safe" + Environment.NewLine + "Depth");
                    // The Safe column is green for the exact text "Yes" and orange for any other
                    // value.
                    var ff = reportFormat.AddField(15, 40, "Safe");
                    ff.ColourOverride["Yes"] = SKColors.Green;
                    ff.Default = SKColors.Orange;

                    this.ReportHelper.AppendReportSection(data
                                        , title
                                        , ""
                                        , reportFormat);

                }
            }
            catch (Exception ex)

            {
                var message = $"Error building {fileName} Error:{ex.Message}";
                var handler = new ExceptionHandler(ex, message);
            }
        }


        /// <summary>
        /// Applies the onboard publication list to the plan's checklist items, exports them as CSV,
        /// then appends a landscape Product Checklist section. The returned string stays empty.
        /// </summary>
        public string BuildProductChecklistReport()
        {
            string fileName = string.Empty;
            try
            {
                var data = new List<ProductChecklistReportItem>();

                foreach (var item in VoyagePlan.CurrentPlan.ProductCheckList)
                {
                    // ShortName must match exactly, with case. The statuses are set on the
                    // checklist item itself before it is wrapped, so both the CSV and the PDF show
                    // it as corrected and on board.
                    if (OnBoardElectronicPublications.Contains(item.ShortName))
                    {
                        item.CorrectionStatus = CorrectionStatus.Corrected;
                        item.OnBoardStatus = OnBoardStatus.OnBoard;
                    }

                    var x = new ProductChecklistReportItem(item);
                    data.Add(x);

                }

                // The CSV export and the PDF section share one try, so an export failure also
                // skips the section.
                Exporter.ExportAsCSV(data);

                var reportFormat = new ReportFormat();
                reportFormat.Orientation = PDFPageOrientation.Landscape;
                reportFormat.AddField(1, 140, "Type");
                reportFormat.AddField(2, 60, "Name");
                reportFormat.AddField(3, 300, "Summary");
                // Colour rules: Corrected is green only for "Yes", Status only for "OnBoard" and
                // Action only for "None". Any other value shows red, red and orange respectively.
                var format = reportFormat.AddField(4, 60, "Corrected");
                format.Default = SKColors.Red;
                format.ColourOverride["Yes"] = SKColors.Green;
                format = reportFormat.AddField(5, 60, "Status");
                format.Default = SKColors.Red;
                format.ColourOverride["OnBoard"] = SKColors.Green;
                format = reportFormat.AddField(6, 50, "Action");
                format.Default = SKColors.Orange;
                format.ColourOverride["None"] = SKColors.Green;

                this.ReportHelper.AppendReportSection(data
                                    , "Product Checklist"
                                    , ""
                                    , reportFormat);

            }
            catch (Exception ex)
            {
                var message = $"Error building {fileName} Error:{ex.Message}";
                var handler = new ExceptionHandler(ex, message);
            }
            return fileName;
        }




        /// <summary>
        /// The appraisal checklist is appended before the planning checklist.
        /// </summary>
        public void BuildPhaseChecklists()
        {
            BuildPhaseChecklistReport(VoyagePlan.CurrentPlan.AppraisalPhaseChecklist, "Appraisal Phase Checklist");
            BuildPhaseChecklistReport(VoyagePlan.CurrentPlan.PlanningPhaseChecklist, "Planning Phase Checklist");
        }


        /// <summary>
        /// Each checklist item becomes a description row with Yes or No taken from IsComplete, in
        /// the shared CheckList format. An empty checklist is still passed to AppendReportSection
        /// with no rows.
        /// </summary>
        public void BuildPhaseChecklistReport(PhaseChecklist checklist, string title)
        {
            try
            {
                var data = new List<TableReportRow>();

                foreach (var item in checklist)
                {
                    data.Add(new TableReportRow() { Cell1 = item.Description, Cell2 = item.IsComplete ? "Yes" : "No" });

                }

                this.ReportHelper.AppendReportSection(data
                                    , title
                                    , ""
                                    , QuameroReportFormat.ReportFormats[QuameroReportFormat.ReportFormatType.CheckList]);


            }
            catch (Exception ex)
            {
                var message = $"Error building report :{ex.Message}";
                var handler = new ExceptionHandler(ex, message);
            }
        }


        /// <summary>
        /// Annotations are grouped by SortingIndex: one section per main route point whose Number
        /// matches, and a User Defined section for index 0. Lines with SortIndex 0 go into a
        /// hazards section. A null main route throws in the first loop, and the catch then skips
        /// all three groups.
        /// </summary>
        public void BuildAnnotationsReports()
        {
            try
            {
                foreach (var rpt in VoyagePlan.CurrentPlan.AllRoutes.MainRoute.RoutePoints)
                {
                    // A route point numbered 3 collects every annotation whose SortingIndex is 3,
                    // and points without any add no section. The Where query runs again for Count
                    // and again inside the builder.
                    var annotations = VoyagePlan.CurrentPlan.Annotations.Where(a => a.SortingIndex == rpt.Number);
                    if (annotations.Count() > 0)
                    {

                        var title = $"Main Route Leg {rpt.Number}";
                        // The route point's ValidationSummary becomes the section summary; the
                        // user-defined group below passes an empty summary.
                        BuildAnnotationsReport(title,rpt.ValidationSummary, annotations);
                    }
                }

                var annPoints = VoyagePlan.CurrentPlan.Annotations.Where(a => a.SortingIndex == 0);
                if (annPoints.Count() > 0)
                {
                    var title = $"User Defined Annotations";
                    BuildAnnotationsReport(title,"", annPoints);
                }

                var lines = VoyagePlan.CurrentPlan.Lines.Where(l => l.SortIndex == 0);
                if (lines.Count() > 0)
                {
                    BuildUserDefinedLinesReport(lines);
                }
            }
            catch (Exception ex)
            {
                var handler = new ExceptionHandler(ex);
            }

        }



        /// <summary>
        /// Each row is coloured by report_RenderingRowAnnotatons before it is added. The columns
        /// are 70, 80, 100 and 310 wide, with LineHeight 6 and font size 8.
        /// </summary>
        private void BuildAnnotationsReport(string title,string summary, IEnumerable<AnnotationPoint> annotations)
        {
            var data = new List<AnnotationPointReportitem>();
            foreach (var anp in annotations)
            {
                var item = new AnnotationPointReportitem(anp);
                report_RenderingRowAnnotatons(item);
                data.Add(item);
            }

            var format = new ReportFormat();
            format.LineHeight = 6;
            format.FontSizeNormal = 8;
            format.AddField(1, 70, "#");
            format.AddField(2, 80, "Position");
            format.AddField(3, 100, "DisplayText");
            format.AddField(4, 310, "Description");

            this.ReportHelper.AppendReportSection(data
                                , title
                                , summary
                                , format);


        }

        /// <summary>
        /// Lines are wrapped in the same report item type as annotations, so they get the same
        /// colouring. The Description column here is 350 wide instead of 310.
        /// </summary>
        private void BuildUserDefinedLinesReport(IEnumerable<Line> lines)
        {
            if (lines.Count() > 0)
            {
                var report = new List<AnnotationPointReportitem>();
                foreach (var line in lines)
                {
                    var item = new AnnotationPointReportitem(line);
                    report_RenderingRowAnnotatons(item);
                    report.Add(item);
                }

                var format = new ReportFormat();
                format.LineHeight = 6;
                format.FontSizeNormal = 8;
                format.AddField(1, 70, "#");
                format.AddField(2, 80, "Position");
                format.AddField(3, 100, "DisplayText");
                format.AddField(4, 350, "Description");

                this.ReportHelper.AppendReportSection(report
                                    , "Hazards Identified "
                                    , ""
                                    , format);

            }
        }

        /// <summary>
        /// Needs a current plan with at least one parallel index line; otherwise it returns an
        /// empty string and appends nothing. The builder uses the returned path only in its error
        /// message.
        /// </summary>
        public string BuildParrallelIndexLineReport()
        {
            string report = string.Empty;
            if ((VoyagePlan.CurrentPlan != null) && VoyagePlan.CurrentPlan.ParallelIndexLines.Count > 0)
            {
                report = System.IO.Path.Combine(ReportsFolder, "ParrallelIndexLineReport.pdf");
                BuildParrallelIndexLineReport(VoyagePlan.CurrentPlan.ParallelIndexLines.ToList(), "Parallel Index Lines", report);
            }
            return report;
        }


        public void BuildParrallelIndexLineReport(List<ParallelIndexLine> items, string title, string fileName)
        {
            try
            {
                if (items.Count > 0)
                {
                    var data = new List<ParrallelIndexLineReportItem>();
                    foreach (var item in items)
                    {
                        data.Add(new ParrallelIndexLineReportItem(item));
                    }

                    var reportFormat = new ReportFormat();

                    reportFormat.Orientation = PDFPageOrientation.Landscape;

                    reportFormat.LineHeight = 6;
                    reportFormat.FontSizeNormal = 8;

                    reportFormat.AddField(1, 160, "Name");
                    reportFormat.AddField(2, 80, "Heading");
                    reportFormat.AddField(3, 80, "Length");
                    reportFormat.AddField(4, 80, "Offset Bearing");
                    reportFormat.AddField(5, 80, "Offset Range");

                    this.ReportHelper.AppendReportSection(data
                                        , "Parallel Index Lines"
                                        , ""
                                        , reportFormat);
                }
            }
            catch (Exception ex)

            {
                var message = $"Error building {fileName} Error:{ex.Message}";
                var handler = new ExceptionHandler(ex, message);
            }
        }


        /// <summary>
        /// Runs a TotalTideQuery prediction for the main route between ETD and ETA. Only when both
        /// the predictions and details documents come back does it append a station section and an
        /// events section. The prediction call is outside any try, so its exceptions reach the
        /// caller. The returned list holds the station step's warning when that warning is not
        /// empty.
        /// </summary>
        public List<string> BuildTotalTideReport()
        {
            List<string> errors = new List<string>();

            var results = new TotalTideQuery().PredictForRoute(VoyagePlan.CurrentPlan.AllRoutes.MainRoute, VoyagePlan.CurrentPlan.PlanOverview.ETD, VoyagePlan.CurrentPlan.PlanOverview.ETA, 50d);

            if (results.Predictions != null && results.Details != null)
            {
                var warning = BuildTideStationReport(results.Details);
                if (!string.IsNullOrEmpty(warning))
                {
                    errors.Add(warning);
                }
                BuildTideEventsReport(results.Predictions, results.Details);
            }
            return errors;
        }

        private string BuildTideStationReport(XDocument detailsDoc)
        {
            string warning = string.Empty;
            try
            {
                var stations = SDKHelper.GetTideStationsDetails(detailsDoc);
                if (stations.Count() > 0)
                {
                    var data = new List<TideStationDetailsItem>();
                    foreach (var station in stations)
                    {
                        // Station names are read as number, colon, name: "0065: Harbour" gives
                        // "0065", the key looked up in each route point's Tide.TideStations. A
                        // name without a colon is used whole.
                        var stationNumber = station.Name.Split(':').FirstOrDefault();
                        var rps = VoyagePlan.CurrentPlan.AllRoutes.MainRoute.RoutePoints.Where(x => x.Tide.TideStations.Contains(stationNumber)).ToList();
                        data.Add(new TideStationDetailsItem(station, rps));
                    }
                    Exporter.ExportAsCSV(data);


                    var reportFormat = new ReportFormat();
                    reportFormat.Orientation = PDFPageOrientation.Landscape;
                    reportFormat.AddField(1, 200, "Name");
                    reportFormat.AddField(2, 100, "Location");
                    reportFormat.AddField(3, 300, "Description");
                    reportFormat.AddField(4, 200, "Waypoints");

                    this.ReportHelper.AppendReportSection(data, "Tide Stations", "", reportFormat);
                }
            }
            catch (Exception ex)
            {
                var handler = new ExceptionHandler(ex);
            }
            return warning;
        }

        /// <summary>
        /// Turns prediction events into station, event type, time and height rows in four landscape
        /// columns, each 200 wide. No section is appended when no events are found.
        /// </summary>
        private void BuildTideEventsReport(XDocument predictionsDoc, XDocument detailsDoc)
        {
            try
            {
                var events = GetEvents(predictionsDoc, detailsDoc);
                if (events.Count() > 0)
                {
                    var data = events;

                    var reportFormat = new ReportFormat();
                    reportFormat.Orientation = PDFPageOrientation.Landscape;
                    reportFormat.AddField(1, 200, "Station Name");
                    reportFormat.AddField(2, 200, "EventName");
                    reportFormat.AddField(3, 200, "Time");
                    reportFormat.AddField(4, 200, "Height");
                    this.ReportHelper.AppendReportSection<TideEventItem>(data, "Tide Events", "", reportFormat);

                }
            }
            catch (Exception ex)
            {
                var handler = new ExceptionHandler(ex);
            }
        }

        /// <summary>
        /// Reads each Station in the predictions document and finds its name in the details
        /// document through StationNumber. Each Event with a Type element becomes a TideEventItem.
        /// An exception, such as a station number with no match in the details, is logged, and the
        /// events collected up to that point are still returned.
        /// </summary>
        private static List<TideEventItem> GetEvents(XDocument predictionsDoc, XDocument detailsDoc)
        {
            var data = new List<TideEventItem>();
            try
            {
                foreach (XElement stationXelement in predictionsDoc.Descendants("Station"))
                {

                    var linkId = stationXelement.Element("StationNumber").Value;
                    // The station number is placed inside the XPath literal, so number 0065
                    // selects the Name of the Station whose StationNumber is '0065'.
                    var xpath = $"//Station[StationNumber='{linkId}']/Name";
                    var e = detailsDoc.XPathSelectElement(xpath);
                    var stationName = e.Value;

                    foreach (XElement tideXElement in stationXelement.Descendants("Event"))
                    {
                        if (tideXElement.Element("Type") != null)
                        {
                            var item = new TideEventItem();
                            item.StationName = $"{linkId}: {stationName}";
                            item.EventName = tideXElement.Element("Type").Value;

                            // The XElement casts parse the element text. A validity of 1 shows the
                            // value, and any other number prints unKnown. A missing TimeValidity
                            // or HeightValidity element makes the int cast throw, which ends the
                            // whole read in the catch.
                            if ((int)tideXElement.Element("TimeValidity") == 1)
                            {
                                item.Time = ((DateTime)tideXElement.Element("Time")).ToString("dd-MMM-yyyy HH:mm:ss");
                            }
                            else
                            {
                                item.Time = "unKnown";
                            }
                            if ((int)tideXElement.Element("HeightValidity") == 1)
                            {
                                // Heights are rounded to one decimal with a metre suffix, so 3.456
                                // becomes "3.5m".
                                item.Height = $"{((double)tideXElement.Element("Height")):0.0}m";
                            }
                            else
                            {
                                item.Height = $"unKnown";
                            }


                            data.Add(item);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                var handler = new ExceptionHandler(ex);
            }
            return data;
        }

        /// <summary>
        /// Queries ADRS2 stations along the main route and appends their section when details come
        /// back. There is no catch here or in the helper, so query or parse errors reach the
        /// caller.
        /// </summary>
        public void BuildADRS2StationReport()
        {
            var errors = new List<string>();

            var results = new ADRS2Query().PredictForRoute(VoyagePlan.CurrentPlan.AllRoutes.MainRoute, 10d);

            if (results.Details != null)
            {
                BuildADRS2StationReport(results.Details);
            }
        }

        /// <summary>
        /// Each station becomes one StationDetailsItem, exported to CSV tagged ADRS2, then shown in
        /// three columns of 200, 100 and 500 with no orientation set.
        /// </summary>
        private void BuildADRS2StationReport(XDocument detailsDoc)
        {
            var stations = SDKHelper.GetADRS2StationDetails(detailsDoc);
            if (stations.Count() > 0)
            {
                var data = new List<StationDetailsItem>();
                foreach (var station in stations)
                {
                    data.Add(new StationDetailsItem(station));
                }
                Exporter.ExportAsCSV(data, "ADRS2");

                var reportFormat = new ReportFormat();
                reportFormat.AddField(1, 200, "Name");
                reportFormat.AddField(2, 100, "Location");
                reportFormat.AddField(3, 500, "Description");

                this.ReportHelper.AppendReportSection(data, "ADRS2 Stations", "", reportFormat);
            }
        }

        /// <summary>
        /// Same flow as the ADRS2 report, using the ADRS6 query; errors are not caught here either.
        /// </summary>
        public void BuildADRS6StationReport()
        {
            var results = new ADRS6Query().PredictForRoute(VoyagePlan.CurrentPlan.AllRoutes.MainRoute, 10d);

            if (results.Details != null)
            {
                BuildADRS6StationReport(results.Details);
            }
        }

        /// <summary>
        /// Font size 8, with narrower columns of 150, 80 and 350, and a CSV tagged ADRS6.
        /// </summary>
        private void BuildADRS6StationReport(XDocument detailsDoc)
        {
            var stations = SDKHelper.GetADRS6StationDetails(detailsDoc);
            if (stations.Count() > 0)
            {
                var data = new List<StationDetailsItem>();
                foreach (var station in stations)
                {
                    data.Add(new StationDetailsItem(station));
                }
                Exporter.ExportAsCSV(data, "ADRS6");

                var reportFormat = new ReportFormat();
                reportFormat.FontSizeNormal = 8;
                reportFormat.LineHeight = 1;
                reportFormat.AddField(1, 150, "Name");
                reportFormat.AddField(2, 80, "Location");
                reportFormat.AddField(3, 350, "Description");

                this.ReportHelper.AppendReportSection(data, "ADRS6 Stations", "", reportFormat);
            }
        }

        /// <summary>
        /// Same flow for lights, through ADLLQuery; errors reach the caller.
        /// </summary>
        public void BuildADLLReport()
        {
            var results = new ADLLQuery().PredictForRoute(VoyagePlan.CurrentPlan.AllRoutes.MainRoute, 10d);

            if (results.Details != null)
            {
                BuildADLLReport(results.Details);
            }
        }

        /// <summary>
        /// Light details reuse StationDetailsItem and the ADRS6 layout; the CSV is tagged ADLL and
        /// the section is titled Lights.
        /// </summary>
        private void BuildADLLReport(XDocument detailsDoc)
        {
            var stations = SDKHelper.GetLightDetails(detailsDoc);
            if (stations.Count() > 0)
            {
                var data = new List<StationDetailsItem>();
                foreach (var station in stations)
                {
                    data.Add(new StationDetailsItem(station));
                }
                Exporter.ExportAsCSV(data, "ADLL");

                var reportFormat = new ReportFormat();
                reportFormat.FontSizeNormal = 8;
                reportFormat.LineHeight = 1;
                reportFormat.AddField(1, 150, "Name");
                reportFormat.AddField(2, 80, "Location");
                reportFormat.AddField(3, 350, "Description");

                this.ReportHelper.AppendReportSection(data, "Lights", "", reportFormat);
            }
        }

        /// <summary>
        /// Wraps each log book entry, exports the entries as CSV and appends a six-column Log Book
        /// section at font size 8. Exceptions are logged without a message, and the returned string
        /// stays empty.
        /// </summary>
        public string BuildLogBookReport()
        {
            string fileName = string.Empty;
            try
            {
                var data = new List<LogBookReportItem>();

                foreach (var item in VoyagePlan.CurrentPlan.LogBook)
                {
                    data.Add(new LogBookReportItem(item));

                }

                Exporter.ExportAsCSV(data);

                var reportFormat = new ReportFormat();
                reportFormat.FontSizeNormal = 8;
                reportFormat.LineHeight = 1;

                reportFormat.AddField(1, 100, "DateTime");
                reportFormat.AddField(2, 70, "Latitude");
                reportFormat.AddField(3, 71, "Longitude");
                reportFormat.AddField(4, 50, "Wind");
                reportFormat.AddField(5, 50, "Sea");
                reportFormat.AddField(6, 200, "Note");

                this.ReportHelper.AppendReportSection(data
                                    , "Log Book"
                                    , ""
                                    , reportFormat);


            }
            catch (Exception ex)
            {
                var handler = new ExceptionHandler(ex);
            }
            return fileName;
        }



        /// <summary>
        /// Lists checklist products that are NotOnBoard or ExchangeOrder in a four-column section.
        /// </summary>
        public string BuildRequestForQuoteReport()
        {
            string fileName = string.Empty;
            try
            {
                var data = new List<ReportQuoteItem>();
                var items = VoyagePlan.CurrentPlan.ProductCheckList.Where(p => p.OnBoardStatus == OnBoardStatus.NotOnBoard || p.OnBoardStatus == OnBoardStatus.ExchangeOrder);
                foreach (var item in items)
                {
                    data.Add(new ReportQuoteItem(item));

                }

                // The CSV receives the checklist items themselves, while the PDF gets
                // ReportQuoteItem rows. The filter query runs again for this export.
                Exporter.ExportAsCSV(items);

                var reportFormat = new ReportFormat();
                reportFormat.FontSizeNormal = 8;
                reportFormat.LineHeight = 1;

                reportFormat.AddField(1, 60, "Type");
                reportFormat.AddField(2, 90, "Name");
                reportFormat.AddField(3, 350, "Summary");
                reportFormat.AddField(4, 80, "Status");

                this.ReportHelper.AppendReportSection(data
                                    , "Request For Quote"
                                    , ""
                                    , reportFormat);


            }
            catch (Exception ex)
            {
                var handler = new ExceptionHandler(ex);
            }
            return fileName;
        }

        /// <summary>
        /// Splits the weather points into pages of six. Each page gets a table and a graph of wind
        /// speed, current speed and wave height, scaled down when it does not fit. A landscape page
        /// break comes before the first batch and after each batch, so the last batch is followed
        /// by one as well.
        /// </summary>
        public void BuildWeatherAlongRouteReport(List<WeatherGraphViewModel> weatherData)
        {
            AssertReportsFolder();
            var format = new ReportFormat();

            format.Orientation = PDFPageOrientation.Landscape;

            ReportHelper.AddPageBreak(format);

            // Batches of 6 override SplitList's default of 12, so 14 points give batches of 6, 6
            // and 2. An empty list gives no batches, leaving only the first page break.
            var splitGraphs = SplitList(weatherData, 6);
            for (int i = 0; i < splitGraphs.Count; i++)
            {
                var st = splitGraphs[i];
                TableData data = CreateDataTable(st);
                var windSpeed = new List<double>();
                var currentSpeed = new List<double>();
                var wave = new List<double>();
                foreach (var dta in st)
                {
                    windSpeed.Add(dta.WindSpeed);
                    currentSpeed.Add(dta.CurrentSpeed);
                    wave.Add(dta.SignificantWaveHeight);
                }

                // The series colours match the table column colours. Wave height is drawn without
                // an axis, wind speed uses the left axis, and current speed uses the right axis
                // with MaxVal 2.0.
                var graphSeries = new List<GraphSeries>();
                graphSeries.Add(new GraphSeries()
                {
                    Series = wave.ToArray(),
                    SeriesName = "Wave Height",
                    SeriesPenColour = SKColors.Pink,
                    SeriesBrushColour = SKColors.Pink,
                    AxisLocation = AxisLocation.NotDisplayed
                });
                graphSeries.Add(new GraphSeries()
                {
                    Series = windSpeed.ToArray(),
                    SeriesName = "Wind Speed (L)",
                    SeriesPenColour = SKColors.Blue,
                    SeriesBrushColour = SKColors.SkyBlue,
                    AxisLocation = AxisLocation.AxisLeft
                });
                graphSeries.Add(new GraphSeries()
                {
                    Series = currentSpeed.ToArray(),
                    SeriesName = "Current Speed (R)",
                    SeriesPenColour = SKColors.Orange,
                    SeriesBrushColour = SKColors.Orange,
                    MaxVal = 2.0,
                    AxisLocation = AxisLocation.AxisRight

                });

                SKImage image = null;


                var temp = ImagesFolder;
                var filePath = Path.Combine(temp, "graph.png");

                // The graph goes through graph.png in ImagesFolder, which each batch overwrites.
                // The TableWithGraph is disposed once its image has been taken.
                using (TableWithGraph tableGraph = new TableWithGraph(graphSeries, data, 3, filePath))
                {
                    image = tableGraph.GetGraphicImage();
                }

                if (image != null)
                {
                    // Image width is checked against PageHeight and image height against
                    // PageWidth. If either is larger, ScaleDownImage fits the image; otherwise it
                    // is placed unscaled at the margin.
                    if (format.PageHeight < image.Width || format.PageWidth < image.Height)
                    {
                        ScaleDownImage(format, image);
                    }
                    else
                    {
                        var rect = new SKRect(format.MarginWidth, format.MarginWidth, image.Width, image.Height);
                        format.AddImage(rect, image);
                    }
                }
                // A fresh landscape format is handed to AddPageBreak, so the next batch's image
                // goes onto that format instead of the previous one.
                format = new ReportFormat();
                format.Orientation = PDFPageOrientation.Landscape;
                ReportHelper.AddPageBreak(format);
            }

        }

        /// <summary>
        /// Finds one ratio that shrinks the image to the page size less twice the margin, then adds
        /// it at the margin. Width and height use the same ratio, which keeps the aspect. With
        /// PageHeight 800, a margin of 20 and an image 1000 wide, the ratio is (800 - 40) / 1000 =
        /// 0.76, so a 1000 by 500 image ends at 760 by 380.
        /// </summary>
        private void ScaleDownImage(ReportFormat format, SKImage image)
        {
            using var paint = new SKPaint
            {
                FilterQuality = SKFilterQuality.High,
                IsAntialias = true
            };

            SKRect rect = SKRect.Empty;
            // When both sides are too big, the smaller ratio is taken so that both fit. If neither
            // side is too big, rect stays Empty and nothing is added.
            if (format.PageHeight < image.Width && format.PageWidth < image.Height)
            {
                var widthRatio = (format.PageHeight - format.MarginWidth * 2) / (float)image.Width;
                var heightRatio = (format.PageWidth - format.MarginWidth * 2) / (float)image.Height;
                var ratio = Math.Min(widthRatio, heightRatio);
                rect = new SKRect(format.MarginWidth, format.MarginWidth, image.Width * ratio, image.Height * ratio);
            }
            else if (format.PageHeight < image.Width)
            {
                var ratio = (format.PageHeight - format.MarginWidth * 2) / (float)image.Width;
                rect = new SKRect(format.MarginWidth, format.MarginWidth, image.Width * ratio, image.Height * ratio);
            }
            else if (format.PageWidth < image.Height)
            {
                var ratio = (format.PageWidth - format.MarginWidth * 2) / (float)image.Height;
                rect = new SKRect(format.MarginWidth, format.MarginWidth, image.Width * ratio, image.Height * ratio);
            }
            if (rect != SKRect.Empty)
            {
                format.AddImage(rect, image);
            }

        }

        /// <summary>
        /// Row 0 holds the 11 headings and each weather point fills the next row, so n points give
        /// n + 1 rows.
        /// </summary>
        private TableData CreateDataTable(List<WeatherGraphViewModel> weatherData)
        {
            TableData td = new TableData(weatherData.Count + 1, 11);
            td.SetData(0, 0, "Date");
            // Keys 6, 8 and 10 are the column numbers of Wind Speed, Current Speed and Wave
            // Height. Their colours match the graph series brushes, at half alpha.
            td.RowColors.Add(0, SKColors.DeepSkyBlue);
            td.SetData(0, 1, "UTC time");
            td.SetData(0, 2, "Local time");
            td.SetData(0, 3, "Latitude");
            td.SetData(0, 4, "Longitude");
            td.SetData(0, 5, "Wind Dir");
            td.SetData(0, 6, "Wind Speed");
            td.RowColors.Add(6, SKColors.SkyBlue.WithAlpha(128));
            td.SetData(0, 7, "Current Dir");
            td.SetData(0, 8, "Current Speed");
            td.RowColors.Add(8, SKColors.Orange.WithAlpha(128));
            td.SetData(0, 9, "Pressure ");
            td.SetData(0, 10, "Wave Height");
            td.RowColors.Add(10, SKColors.Pink.WithAlpha(128));
            td.DataStartsAtColumn = 1;
            for (int i = 0; i < weatherData.Count; i++)
            {
                var r = i + 1;
                td.SetData(r, 0, weatherData[i].UtcTime.ToString("dd-MMM-yyyy") ?? "");
                td.SetData(r, 1, weatherData[i].UtcTime.ToString("HH:mm") ?? "");
                td.SetData(r, 2, weatherData[i].LocalTime.ToString("HH:mm") ?? "");
                td.SetData(r, 3, weatherData[i].Lat);
                td.SetData(r, 4, weatherData[i].Long);
                // "0.#" keeps at most one decimal and drops a trailing zero, so 12.34 gives "12.3"
                // and 12.0 gives "12". Pressure and wave height always show one decimal.
                td.SetData(r, 5, $"{weatherData[i].WindDirection:0.#}");
                td.SetData(r, 6, $"{weatherData[i].WindSpeed:0.#}");
                td.SetData(r, 7, $"{weatherData[i].CurrentDirection:0.#}");
                td.SetData(r, 8, $"{weatherData[i].CurrentSpeed:0.#}");
                td.SetData(r, 9, $"{weatherData[i].Pressure:0.0}");
                td.SetData(r, 10, $"{weatherData[i].SignificantWaveHeight:0.0}");
            }
            td.XAxisTableRow = 1;
            return td;
        }

        /// <summary>
        /// Every branch below replaces the red set first, so red remains only when reading
        /// DisplayText.Text throws, for example when it is null. The empty catch then leaves the
        /// row red, with Number black.
        /// </summary>
        private void report_RenderingRowAnnotatons(AnnotationPointReportitem item)
        { 
            try
            {   
                item.DisplayText.TextColor = SKColors.Red;
                item.Description.TextColor = SKColors.Red;
                item.Number.TextColor = SKColors.Black;
                item.Position.TextColor = SKColors.Red;

                var displayText = item.DisplayText.Text;

                // The tests are case-sensitive and run in order, so text holding both "VTS" and
                // "Environmental" turns blue. Traffic entries are blue, environmental and
                // restricted-type entries orange, and everything else black.
                if (displayText.Contains("VTS") ||
                    displayText.Contains("Traffic separation") ||
                    displayText.Contains("Inshore traffic zone"))
                {
                    item.DisplayText.TextColor = SKColors.Blue;
                    item.Description.TextColor = SKColors.Blue;
                    item.Position.TextColor = SKColors.Blue;
                }
                else if (displayText.Contains("Environmental"))
                {
                    item.DisplayText.TextColor = SKColors.Orange;
                    item.Description.TextColor = SKColors.Orange;
                    item.Position.TextColor = SKColors.Orange;
                }
                else if (displayText.Contains("Restricted area") ||
                         displayText.Contains("Marine farm") ||
                         displayText.Contains("Caution area") ||
                         displayText.Contains("Military practice"))
                {
                    item.DisplayText.TextColor = SKColors.Orange;
                    item.Description.TextColor = SKColors.Orange;
                    item.Position.TextColor = SKColors.Orange;
                }
                else
                {
                    item.DisplayText.TextColor = SKColors.Black;
                    item.Description.TextColor = SKColors.Black;
                    item.Position.TextColor = SKColors.Black;
                }
            }
            catch
            {
            }
        }



        /// <summary>
        /// Directory.CreateDirectory also creates missing parent folders, so both the Reports and
        /// PassagePlans levels are made under a fresh root.
        /// </summary>
        private void AssertReportsFolder()
        {
            if (!Directory.Exists(ReportsFolder))
            {
                Directory.CreateDirectory(ReportsFolder);
            }
        }


        /// <summary>
        /// Split the list into the supplied batch size.
        /// </summary>
        /// <param name="data">The list of values to split.</param>
        /// <param name="nSize">The batch size to split the lista into.</param>
        /// <returns>The nested list.</returns>
        private List<List<WeatherGraphViewModel>> SplitList(List<WeatherGraphViewModel> data, int nSize = 12)
        {
            var list = new List<List<WeatherGraphViewModel>>();

            // GetRange takes the next slice, and Math.Min trims the last one: 14 items with nSize
            // 6 give (0,6), (6,6) and (12,2).
            for (int i = 0; i < data.Count; i += nSize)
            {
                list.Add(data.GetRange(i, Math.Min(nSize, data.Count - i)));
            }

            return list;
        }

    }
}
