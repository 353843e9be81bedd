/*
 * Builds a PDF weather optimisation report from several sections, each showing vessel inputs or
 * formula text followed by a chart image. The constructor sets the reports and images folders and
 * creates one ReportHelper bound to a timestamped file name, so every section goes into that
 * report. Each public Build method writes its text into a StringBuilder, splits it into lines,
 * appends them through ReportHelper, then renders a PNG and adds it to the section's ReportFormat
 * only if the file exists. The chart and plot files have fixed names and are overwritten on each
 * call. Run is called last to produce the report.
 */
using Drasavo.Data.VoyagePlan;
using Drasavo.Data.ValueConverters;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Drawing;

namespace Quamero.SkiaUI.Reporting
{
    public class WeatherOptimisationReport : ReportBuilderBase
    {
        /// <summary>
        /// ReportsFolder becomes rootFolder/Reports/PassagePlans and ImagesFolder becomes
        /// rootFolder/Images, both set before AssertReportsFolder runs, so that call sees the
        /// combined path.
        /// </summary>
        public WeatherOptimisationReport(string rootFolder)
        {
            this.ReportsFolder = Path.Combine(rootFolder, "Reports", "PassagePlans");
            this.ImagesFolder = Path.Combine(rootFolder, "Images");
            AssertReportsFolder();
            // ReportName is read once here, so the timestamp in the report's file name is fixed
            // when the object is constructed, not when Run is called.
            this.ReportHelper = new ReportHelper(ReportName);
        }
        /// <summary>
        /// Get-only and assigned only in the constructor, so all sections built on one instance go
        /// into the same report.
        /// </summary>
        public ReportHelper ReportHelper { get; }

        /// <summary>
        /// Computed on every read from DateTime.Now, so two reads in different seconds give
        /// different names; the stamp is eight date digits, a space, then six time digits.
        /// </summary>
        public string ReportName
        {
            get
            {
                return Path.Combine(this.ReportsFolder, string.Format("WeatherOptimisation_{0}.pdf", DateTime.Now.ToString("yyyyMMdd HHmmss")));
            }
        }

        /// <summary>
        /// Calls AssertReportsFolder again before building, then passes every argument straight
        /// through; bnSpeedDic becomes the readings used for the radial plot.
        /// </summary>
        public void BuildSpeedReductionReport(double displacement,
                                              double length,double cbCoef,double plannedSpeed,bool isBallasted, RouteOptimisationInfo info,
                                              Dictionary<int,Dictionary<int,double>> bnSpeedDic)
        {
            AssertReportsFolder();
        
            BuildSpeedReductionSection(displacement,length,cbCoef,plannedSpeed,isBallasted,info, bnSpeedDic);
        }

        #region Speed Reduction

        /// <summary>
        /// Writes the vessel inputs, the great-circle figures and the optimised-leg figures as
        /// three groups separated by blank lines, then adds the radial plot image.
        /// </summary>
        public void BuildSpeedReductionSection(double displacement, double length,double cbCoef, double plannedSpeed, bool isBallasted, RouteOptimisationInfo info, Dictionary<int, Dictionary<int, double>> readings)
        {
            ReportFormat format = new ReportFormat();
            string strategyHeading = "Speed Reduction Graph";
            StringBuilder sb = new StringBuilder();

            sb.AppendLine($"Vessel Displacement : {displacement} ");
            sb.AppendLine($"Length : {length}  ");
            sb.AppendLine($"Planned Speed: {plannedSpeed:0.0} knots");
            sb.AppendLine($"Block Coefficient: {cbCoef:0.00}");
            sb.AppendLine($"Under Ballast ={isBallasted}");
            sb.AppendLine(string.Empty);
            // GC distance and time use one decimal place and the adjusted speed uses two, so for
            // example 12.345 knots shows as 12.35.
            sb.AppendLine($"GC Distance: {info.GCDistance:0.0} Nm");
            sb.AppendLine($"Total estimated time GC: {info.TotalCostUnOptimised:0.0} hrs");
            sb.AppendLine($"Adjusted Speed GC: {info.GCAdjustedSpeed:0.00} knots");           
            sb.AppendLine(string.Empty);

            sb.AppendLine($"Optimised Leg Distance: {info.OptimisedDistance:0.0} Nm");
            sb.AppendLine($"Total estimated time for optimised leg: {info.TotalCostOptimised:0.0} hrs");
            sb.AppendLine($"Adjusted Speed: {info.AdjustedSpeedForOptimisedLeg:0.00} knots");
            sb.AppendLine(string.Empty);

            // The speed formula is printed as literal text and is not evaluated here.
            sb.AppendLine(string.Format("v2 = v1 - (cfrom, cu, cb) * v1 /100"));
            sb.AppendLine($"Route Optimisation has improved efficiency by {info.Saving:0.00} %");
            // Each AppendLine ends with a newline, so the split also yields a final empty entry,
            // and each AppendLine(string.Empty) produces an empty entry that shows as a blank row.
            string[] split = sb.ToString().Split(Environment.NewLine);
            format.AddField(0, 300);
            this.ReportHelper.AppendReportSection<string>(split, strategyHeading, "", format);
            // The plot is rendered after the text section is appended. It returns an empty string
            // if construction or drawing fails before the path is assigned, and File.Exists
            // returns false for an empty string, so no image is added in that case.
            string imageName = BuildSpeedReductionRadialPlot(readings,plannedSpeed);
            if (File.Exists(imageName) && File.Exists(imageName))
            {
                // SKRect takes left, top, right and bottom, so this places a 350 by 350 square
                // starting at (50, 50).
                var rect = new SkiaSharp.SKRect(50, 50, 400, 400);
                format.AddImageFromFile(rect, imageName);
            }
        }
        /// <summary>
        /// Draws one curve and one key entry per Beaufort number in readings, saves the image to
        /// the images folder, and returns its path. Any exception is swallowed and the plot
        /// disposed, so callers must check the returned path instead of catching errors.
        /// </summary>
        public string BuildSpeedReductionRadialPlot(Dictionary<int,Dictionary<int,double>> readings,double expectedSpeed)
        {
            string result = string.Empty;
            RadialPlot radialPlot = null;
            try
            {
                // The plot is sized from expectedSpeed plus 2, so a planned speed of 12 knots
                // gives 14.
                radialPlot = new RadialPlot(expectedSpeed + 2);

                radialPlot.PlotBackground();
                PenLookup penLookup = new PenLookup();
                string lookup;
                SkiaSharp.SKPaint pen = null;

                int index = 0;
                float y = 0f;

                foreach (int bn in readings.Keys)
                {
                    index++;
                    // The pen and key text both come from the Beaufort number. If no pen is found,
                    // both the curve and the key are skipped for that entry.
                    pen = penLookup.LookUpBeaufortPen(bn);
                    lookup = penLookup.LookUpBeaufortKey(bn);

                    if (pen != null)
                    {
                        radialPlot.Plot(readings[bn], pen);
                        // The key gets a new paint that copies only the pen's colour.
                        radialPlot.PlotKey(lookup, y, new SkiaSharp.SKPaint() { Color = pen.Color });
                    }


                    // y advances 16 for every key, including entries skipped for a null pen, so a
                    // skipped entry leaves an empty 16-unit gap in the key column.
                    y += 16f;
                }

                // The file name is fixed, so each call overwrites the previous radial plot image.
                result = Path.Combine(this.ImagesFolder, $"RouteOptimisation.png");
                radialPlot.SaveImage(result);
                radialPlot.Dispose();
            }
            catch
            {
                // Disposes a partly built plot on failure and clears the reference; result keeps
                // whatever value it had when the exception was thrown.
                if (radialPlot != null)
                {
                    radialPlot.Dispose();
                    radialPlot = null;
                }
            }

            return result;
        }

        /// <summary>
        /// Lists the Cu formula bands by block coefficient as plain text with the expected speed,
        /// then adds a chart with Block Coefficient on the x axis and Cu Coefficient on the y axis.
        /// </summary>
        public void BuidCuBlockCoefficienChartReport(SkiaSharp.SKPoint[] points, string name, double expectedSpeed)
        {
            EnumToDisplayNameConverter converter = new EnumToDisplayNameConverter();

            ReportFormat format = new ReportFormat();
            string strategyHeading = "Route Optimisation Cu Coefficient";
            StringBuilder sb = new StringBuilder();

            #region Calculation Info

            sb.AppendLine($"Calculation Details:");
            // AppendLine with Environment.NewLine writes two line breaks, which give two empty
            // entries after the split.
            sb.AppendLine(Environment.NewLine);
            sb.AppendLine($"Expected Speed {expectedSpeed} kts");
            sb.AppendLine($"");
            sb.AppendLine($"");
            // These condition and formula lines are display text only; fr and frSq appear exactly
            // as written and are not computed.
            sb.AppendLine($"if (CbCoef >= 0.55) && (CbCoef < 0.60 ");
            sb.AppendLine($"cu = 1.7 - 1.4 * fr - 7.4 * frSq ");

            sb.AppendLine($"if (CbCoef >= 0.6) && (CbCoef < 0.65) ");
            sb.AppendLine($"cu = 2.2 - 2.5 * fr - 9.7 * frSq");


            sb.AppendLine($"if (CbCoef >= 0.65) && (CbCoef < 0.7) ");
            sb.AppendLine($"cu = 2.6 - 3.7 * fr - 11.6 * frSq");


            sb.AppendLine($"if (CbCoef >= 0.7) && (CbCoef < 0.75) ");
            sb.AppendLine($"cu = 3.1 - 5.3 * fr - 12.4 * frSq");


            sb.AppendLine($"if (CbCoef >= 0.75) && (CbCoef < 0.8) ");
            sb.AppendLine($"cu = 2.4 - 10.6 * fr - 9.5 * frSq");


            sb.AppendLine($"if (CbCoef >= 0.8) && (CbCoef < 0.85) ");
            sb.AppendLine($"cu = 2.6 - 13.1 * fr - 15.1 * frSq");


            sb.AppendLine($"if (CbCoef >= 0.8) && (CbCoef < 0.85) ");
            sb.AppendLine($"3.1 - 18.7 * fr + 28 * frSq");

            // The eighteen extra line breaks become eighteen more empty entries after the split,
            // which lengthens the section with blank rows below the formulas.
            sb.Append(Environment.NewLine);
            sb.Append(Environment.NewLine);
            sb.Append(Environment.NewLine);
            sb.Append(Environment.NewLine);
            sb.Append(Environment.NewLine);
            sb.Append(Environment.NewLine);
            sb.Append(Environment.NewLine);
            sb.Append(Environment.NewLine);
            sb.Append(Environment.NewLine);
            sb.Append(Environment.NewLine);
            sb.Append(Environment.NewLine);
            sb.Append(Environment.NewLine);
            sb.Append(Environment.NewLine);
            sb.Append(Environment.NewLine);
            sb.Append(Environment.NewLine);
            sb.Append(Environment.NewLine);
            sb.Append(Environment.NewLine);
            sb.Append(Environment.NewLine);
            #endregion

            string[] split = sb.ToString().Split(Environment.NewLine);
            format.AddField(0, 300);
            this.ReportHelper.AppendReportSection(split, strategyHeading, "", format);

            string imageName = BuildCoefficienChart(points, name, "Block Coefficient", "Cu Coefficient");
            if (File.Exists(imageName) && File.Exists(imageName))
            {
                // This rectangle is 400 wide and 200 tall, starting 100 units down.
                var rect = new SkiaSharp.SKRect(0, 100, 400, 300);
                format.AddImageFromFile(rect, imageName);
            }
        }

        /// <summary>
        /// Prints the expected speed, the length and the Froude number formula as text, then adds a
        /// chart with vessel speed on the x axis and Froude on the y axis.
        /// </summary>
        public void BuildFroudeNumberChartReport(SkiaSharp.SKPoint[] points, string name,double expectedSpeed,double length)
        {       
            ReportFormat format = new ReportFormat();
            EnumToDisplayNameConverter converter = new EnumToDisplayNameConverter();
            string strategyHeading = "Route Optimisation Froude Number";
            StringBuilder sb = new StringBuilder();

            #region Calculation Info
            sb.AppendLine($"Expected Speed ={expectedSpeed} kts");
            sb.AppendLine($"Length ={length}");
            sb.AppendLine($"");
            sb.AppendLine($"");
            sb.AppendLine($"fn = 0.1642 * (vesselSpeed / Math.Sqrt(length))");        
            sb.Append(Environment.NewLine);
            sb.Append(Environment.NewLine);
            sb.Append(Environment.NewLine);
            sb.Append(Environment.NewLine);
            sb.Append(Environment.NewLine);
            sb.Append(Environment.NewLine);
            sb.Append(Environment.NewLine);
            sb.Append(Environment.NewLine);
            sb.Append(Environment.NewLine);
            sb.Append(Environment.NewLine);
            sb.Append(Environment.NewLine);
            sb.Append(Environment.NewLine);
            sb.Append(Environment.NewLine);
            sb.Append(Environment.NewLine);
            sb.Append(Environment.NewLine);
            sb.Append(Environment.NewLine);
            sb.Append(Environment.NewLine);
            sb.Append(Environment.NewLine);



            #endregion

            string[] split = sb.ToString().Split(Environment.NewLine);
            format.AddField(0, 300);
            this.ReportHelper.AppendReportSection(split, strategyHeading, "", format);

            string imageName = BuildCoefficienChart(points, name, "Vessel Speed in Knots","Froude");
            if (File.Exists(imageName) && File.Exists(imageName))
            {
                var rect = new SkiaSharp.SKRect(0, 100, 400, 300);
                format.AddImageFromFile(rect, imageName);
            }
        }

        /// <summary>
        /// Like the block coefficient Cu report, but it also prints the block coefficient and
        /// ballast state and adds no trailing blank lines. Its chart axes are labelled with wind
        /// speed and CForm.
        /// </summary>
        public void BuildCuCoefficienChartReport(SkiaSharp.SKPoint[] points, string name, double expectedSpeed,double cbCoef,bool isBallasted)
        {          
            ReportFormat format = new ReportFormat();
           
            string strategyHeading = "Route Optimisation Cu Coefficient";
            StringBuilder sb = new StringBuilder();

            #region Calculation Info

            sb.AppendLine($"Calculation Details:");        
            sb.AppendLine($"Expected Speed ={expectedSpeed} kts");
            sb.AppendLine($"CbCoef ={cbCoef}");
            sb.AppendLine($"Under Ballast ={isBallasted}");
            sb.AppendLine($"");
            sb.AppendLine($"");
            sb.AppendLine($"if (CbCoef >= 0.55) && (CbCoef < 0.60 ");
            sb.AppendLine($"cu = 1.7 - 1.4 * fr - 7.4 * frSq ");

            sb.AppendLine($"if (CbCoef >= 0.6) && (CbCoef < 0.65) ");
            sb.AppendLine($"cu = 2.2 - 2.5 * fr - 9.7 * frSq");


            sb.AppendLine($"if (CbCoef >= 0.65) && (CbCoef < 0.7) ");
            sb.AppendLine($"cu = 2.6 - 3.7 * fr - 11.6 * frSq");


            sb.AppendLine($"if (CbCoef >= 0.7) && (CbCoef < 0.75) ");
            sb.AppendLine($"cu = 3.1 - 5.3 * fr - 12.4 * frSq");


            sb.AppendLine($"if (CbCoef >= 0.75) && (CbCoef < 0.8) ");
            sb.AppendLine($"cu = 2.4 - 10.6 * fr - 9.5 * frSq");


            sb.AppendLine($"if (CbCoef >= 0.8) && (CbCoef < 0.85) ");
            sb.AppendLine($"cu = 2.6 - 13.1 * fr - 15.1 * frSq");


            sb.AppendLine($"if (CbCoef >= 0.8) && (CbCoef < 0.85) ");
            sb.AppendLine($"3.1 - 18.7 * fr + 28 * frSq");

            #endregion

            string[] split = sb.ToString().Split(Environment.NewLine);
            format.AddField(0, 300);
            this.ReportHelper.AppendReportSection(split, strategyHeading, "", format);

            string imageName = BuildCoefficienChart(points, name, "Wind Speed in Knots", "CForm Coefficient");
            if (File.Exists(imageName) && File.Exists(imageName))
            {
                var rect = new SkiaSharp.SKRect(0, 100, 400, 300);
                format.AddImageFromFile(rect, imageName);
            }
        }

        /// <summary>
        /// Shows the two CForm formula bands, chosen by block coefficient and driven by Beaufort
        /// number and displacement, then adds a wind-speed chart.
        /// </summary>
        public void BuildCoefficienChartReport(SkiaSharp.SKPoint[] points,string name)
        {            
            ReportFormat format = new ReportFormat();            
            string strategyHeading = "Route Optimisation CForm Coefficient";
            StringBuilder sb = new StringBuilder();

            #region Calculation Info


            sb.AppendLine($"Calculation Details:");

            sb.AppendLine($"if (0.55 < CbCoef) && (CbCoef <= 0.70) ");
            sb.AppendLine($"cForm = (0.7 * BN) + Math.Pow(BN, 6.5) / (22 * displacement ");

            sb.AppendLine($"if (CbCoef >= 0.75) && (CbCoef <= 0.85) ");            
            sb.AppendLine($"cForm = (0.5 * BN) + Math.Pow(BN, 6.5) / (2.7 * displacement ");

            #endregion
            sb.Append(Environment.NewLine);
            sb.Append(Environment.NewLine);
            sb.Append(Environment.NewLine);
            sb.Append(Environment.NewLine);
            sb.Append(Environment.NewLine);
            sb.Append(Environment.NewLine);
            sb.Append(Environment.NewLine);
            sb.Append(Environment.NewLine);
            sb.Append(Environment.NewLine);
            sb.Append(Environment.NewLine);
            sb.Append(Environment.NewLine);
            sb.Append(Environment.NewLine);
            sb.Append(Environment.NewLine);
            sb.Append(Environment.NewLine);
            sb.Append(Environment.NewLine);
            sb.Append(Environment.NewLine);
            sb.Append(Environment.NewLine);
            sb.Append(Environment.NewLine);

            string[] split = sb.ToString().Split(Environment.NewLine);
            format.AddField(0, 300);
            this.ReportHelper.AppendReportSection(split, strategyHeading, "", format);

            string imageName = BuildCoefficienChart(points, name, "Wind Speed in Knots", "CForm Coefficient");
            if (File.Exists(imageName) && File.Exists(imageName))
            {
                // This rectangle starts 240 units down and is 60 tall, which is shorter than the
                // 200-tall rectangle used by the Cu and Froude sections.
                var rect = new SkiaSharp.SKRect(0, 240, 400, 300);
                format.AddImageFromFile(rect, imageName);
            }
        }

        /// <summary>
        /// Prints the encounter angle and three cb formulas as text, then adds a Cb coefficient
        /// chart against wind speed.
        /// </summary>
        public void BuildCbCoefficienChartReport(SkiaSharp.SKPoint[] points, string name,double encounterAngle)
        {
            ReportFormat format = new ReportFormat();
           
            string strategyHeading = "Route Optimisation Cb Coefficient";
            StringBuilder sb = new StringBuilder();

            #region Calculation Info
            
            sb.AppendLine($"Calculation Details:");
            sb.AppendLine($"Encounter Angle = {encounterAngle}");
            sb.AppendLine($"");
            sb.AppendLine($"");
            sb.AppendLine($"cb =(1.7 - 0.03 * ((BN - 4) * (BN - 4))) / 2 ");
            sb.AppendLine($"cb= (0.9 - 0.06 * ((BN - 6) * (BN - 6))) / 2) ");
            sb.AppendLine($"cb = 0.4 - 0.03 * ((BN - 8) * (BN - 8))) / 2 ");


            #endregion
            sb.Append(Environment.NewLine);
            sb.Append(Environment.NewLine);
            sb.Append(Environment.NewLine);
            sb.Append(Environment.NewLine);
            sb.Append(Environment.NewLine);
            sb.Append(Environment.NewLine);
            sb.Append(Environment.NewLine);
            sb.Append(Environment.NewLine);
            sb.Append(Environment.NewLine);
            sb.Append(Environment.NewLine);
            sb.Append(Environment.NewLine);
            sb.Append(Environment.NewLine);
            sb.Append(Environment.NewLine);
            sb.Append(Environment.NewLine);
            sb.Append(Environment.NewLine);
            sb.Append(Environment.NewLine);
            sb.Append(Environment.NewLine);
            sb.Append(Environment.NewLine);

            string[] split = sb.ToString().Split(Environment.NewLine);
            format.AddField(0, 300);
            this.ReportHelper.AppendReportSection(split, strategyHeading, "", format);

            string imageName = BuildCoefficienChart(points, name, "Wind Speed in Knots", "Cb Coefficient");
            if (File.Exists(imageName) && File.Exists(imageName))
            {
                var rect = new SkiaSharp.SKRect(0, 240, 400, 300);
                format.AddImageFromFile(rect, imageName);
            }
        }

        /// <summary>
        /// Delegates to ReportHelper and returns its string result. It must come after the Build
        /// calls, because only sections appended beforehand reach the helper.
        /// </summary>
        public string Run()
        {
            return this.ReportHelper.Run();
        }

        /// <summary>
        /// Plots one series, puts the x-axis label centred near the bottom edge and the y-axis
        /// label vertically near the left edge, and saves the image under a fixed name in the
        /// images folder. On any exception it disposes the builder and returns the path assigned so
        /// far, or an empty string.
        /// </summary>
        private string BuildCoefficienChart(SkiaSharp.SKPoint[] points, string name,string xAxis,string yAxis)
        {
            string result = string.Empty;
            ChartBuilder chartBuilder = null;
            try
            {
                chartBuilder = new ChartBuilder();

                // The third argument is passed as null, the same as for both PlotLegend calls
                // below.
                chartBuilder.AddReadings(points, name, null);
                chartBuilder.PlotGraph();
                // With a 600 by 400 image and a margin of 40, the x label sits at (300, 380), half
                // a margin above the bottom edge.
                float x = (float)(chartBuilder.Image.Width / 2);
                float y = (float)chartBuilder.Image.Height - (chartBuilder.Margin/2);
                chartBuilder.PlotLegend(xAxis, new SkiaSharp.SKPoint(x, y), null);
                // With the same numbers the y label sits at x = 40/2 - 20 = 0 and y = 400 - (200 +
                // 40) = 160.
                x = (float)(chartBuilder.Margin/2) - 20;
                y = (float)(chartBuilder.Image.Height - ((chartBuilder.Image.Height / 2) + chartBuilder.Margin));


                // The vertical flag is set on the chart builder after the first legend is
                // drawn. Only the second legend is written sideways, so these two steps must keep
                // their order.
                chartBuilder.TextIsVertical = true;
                chartBuilder.PlotLegend(yAxis, new SkiaSharp.SKPoint(x, y), null);

                // Every coefficient chart shares this file name, so each Build method must add the
                // image before the next chart overwrites it.
                result = Path.Combine(this.ImagesFolder, $"CoefficienChart.png");
                chartBuilder.SaveImage(result);
                chartBuilder.Dispose();

            }
            catch
            {
                if (chartBuilder != null)
                {
                    chartBuilder.Dispose();
                }
            }
            return result;
        }

        /// <summary>
        /// Deletes every file in the reports folder whose name starts with RouteOptimisationReport,
        /// ignoring failures on each file so that one locked file does not stop the rest. Reports
        /// named by ReportName start with WeatherOptimisation_ and do not match this pattern.
        /// </summary>
        private void DeleteOldRouteOptimisationReports()
        {
            string[] routeOptimisationReports = Directory.GetFiles(this.ReportsFolder, $"RouteOptimisationReport*.*");
            foreach (string optimisationReport in routeOptimisationReports)
            {
                try
                {
                    File.Delete(optimisationReport);
                }
                catch { }
            }
        }
        #endregion
    }
}
