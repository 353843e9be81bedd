/*
 * Tests that the report builders turn the current voyage plan, an ENC database, weather
 * optimisation figures and radial plots into PDF files and chart images. Results are checked by
 * counting page objects in the PDF each builder writes. Each test works under its own temporary
 * folder. Dispose restores the static vessel length and beam that MakePlan overwrites, clears
 * CurrentPlan and deletes the folder. The static hooks OnGetTime and OnLaunchReport are set inside
 * try blocks and cleared in finally, so later tests find them unset. Tests that draw charts create
 * the Images folder first, since the chart PNGs are expected there.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Drasavo.Data.ENC.SQLDB;
using Drasavo.Data.Navigation;
using Drasavo.Data.S57;
using Drasavo.Data.VoyagePlan;
using Quamero.Data.S100;
using Quamero.SkiaUI.Reporting;
using Xunit;

namespace Drasavo.Data.Tests.Part006
{
    // VoyagePlan.CurrentPlan is shared by the whole program, so these tests run with the other plan tests.
    [Collection("VoyagePlan")]
    public class ReportBuilderTests : IDisposable
    {
        /// <summary>
        /// A new GUID-named folder for each test instance keeps tests from reading one another's
        /// report files.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "report006-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// These statics are read when the test instance is built, before MakePlan sets them to 120
        /// and 20, so Dispose can put the earlier values back.
        /// </summary>
        private readonly double loa = PlanOverview.VesselLOA;
        private readonly double beam = PlanOverview.VesselBeam;

        public void Dispose()
        {
            PlanOverview.VesselLOA = loa;
            PlanOverview.VesselBeam = beam;
            // Cleared so the next test in the collection starts with no plan unless it sets one.
            VoyagePlan.VoyagePlan.CurrentPlan = null;
            // Not every test creates the folder, and Directory.Delete throws on a folder that does
            // not exist.
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
        }

        private static int PageCount(string file)
        {
            // Latin1 maps each byte to exactly one character, so binary stream data cannot break
            // the decoding of the PDF text around it.
            string text = Encoding.Latin1.GetString(File.ReadAllBytes(file));
            // Counts "/Type /Page" entries with or without the space. The lookahead drops "/Pages"
            // page-tree nodes and longer names: "/Type /Pages" is not counted, while
            // "/Type/Page>>" is.
            return Regex.Matches(text, @"/Type\s*/Page(?![s\w])").Count;
        }

        /// <summary>
        /// Builds a three-waypoint route with vessel particulars and two checklist items. NP28
        /// starts not on board and NP74 starts on board.
        /// </summary>
        private static VoyagePlan.VoyagePlan MakePlan()
        {
            var plan = new VoyagePlan.VoyagePlan() { Name = "Dover - Calais" };
            // Length and beam are set on PlanOverview itself, unlike draft, displacement and
            // speed, which belong to this plan's overview; this is why Dispose restores them.
            PlanOverview.VesselLOA = 120;
            PlanOverview.VesselBeam = 20;
            plan.PlanOverview.Draft = 7.5;
            plan.PlanOverview.VolumeDisplacement = 12000;
            plan.PlanOverview.ExpectedSpeed = 10;
            var route = new Route() { Description = "Main" };
            route.AddRoutePoint(51.1, 1.3);
            route.AddRoutePoint(51.0, 1.6);
            route.AddRoutePoint(50.97, 1.85);
            plan.SetDefaults(route);
            plan.AllRoutes.AddRoute(route);
            // NP28 is the item the checklist test expects the builder to switch to on board.
            plan.ProductCheckList.Add(new ProductCheckListItem() { ShortName = "NP28", Description = "Dover Strait pilot", Supplier = "UKHO", OnBoardStatus = OnBoardStatus.NotOnBoard });
            plan.ProductCheckList.Add(new ProductCheckListItem() { ShortName = "NP74", Description = "Tide tables", Supplier = "UKHO", OnBoardStatus = OnBoardStatus.OnBoard });
            return plan;
        }

        // --- voyage plan report

        [Fact]
        public void VoyagePlanReportPutsRouteSquatUKCAndChecklistSectionsInOnePdf()
        {
            // Each Build call adds a section, and Run writes them all into one PDF and returns its
            // path.
            VoyagePlan.VoyagePlan.CurrentPlan = MakePlan();
            // The data folder's Images folder, where the squat chart is drawn.
            Directory.CreateDirectory(Path.Combine(folder, "Images"));
            var builder = new VoyagePlanReportBuilder(folder);
            // Lists NP28 as an electronic publication held on board.
            builder.OnBoardElectronicPublications.Add("NP28");

            builder.BuildMainRouteReport();
            builder.BuildMainRouteUKCReport();
            builder.BuildProductChecklistReport();
            string pdf = builder.Run();

            // Only the prefix of the returned name is checked.
            Assert.StartsWith(Path.Combine(folder, "Reports", "PassagePlans", "PassagePlan_"), pdf);
            // "%PDF" is the signature every PDF file starts with.
            Assert.StartsWith("%PDF", Encoding.ASCII.GetString(File.ReadAllBytes(pdf), 0, 4));
            // Route table, squat overview, UKC table and product checklist each start a page.
            Assert.Equal(4, PageCount(pdf));
            // The squat chart image is left in Images as a side effect of building the report.
            Assert.True(File.Exists(Path.Combine(folder, "Images", "SquatCalc.png")));
        }

        [Fact]
        public void ProductChecklistMarksOnBoardPublicationsCorrectedAndOrdersMissingProducts()
        {
            VoyagePlan.VoyagePlan.CurrentPlan = MakePlan();
            var builder = new VoyagePlanReportBuilder(folder);
            builder.OnBoardElectronicPublications.Add("NP28");

            // The build changes the plan's own checklist item: NP28 goes from not on board to on
            // board because it is in OnBoardElectronicPublications.
            builder.BuildProductChecklistReport();

            var np28 = VoyagePlan.VoyagePlan.CurrentPlan.ProductCheckList.First(p => p.ShortName == "NP28");
            Assert.Equal(OnBoardStatus.OnBoard, np28.OnBoardStatus);
            // The row text is derived from the item. NP28 gives "Yes" and "None". NP74, which
            // MakePlan marks on board but which is not in the electronic list, gives "No" and
            // "Update".
            var row = new ProductChecklistReportItem(np28);
            Assert.Equal("Yes", row.IsCorrected);
            Assert.Equal("None", row.Action);
            var np74 = new ProductChecklistReportItem(VoyagePlan.VoyagePlan.CurrentPlan.ProductCheckList.First(p => p.ShortName == "NP74"));
            Assert.Equal("No", np74.IsCorrected);
            Assert.Equal("Update", np74.Action);
        }

        [Fact]
        public void ParallelIndexLineReportHasAColumnForEveryValue()
        {
            VoyagePlan.VoyagePlan.CurrentPlan = MakePlan();
            var builder = new VoyagePlanReportBuilder(folder);
            // Each of the five values set here is expected to become one column of the report.
            var line = new ParallelIndexLine() { Name = "PI 1", LineHeading = 45, LineLength = 2, OffsetBearing = 90, OffsetRange = 1.5 };

            builder.BuildParrallelIndexLineReport(new List<ParallelIndexLine> { line }, "Parallel Index Lines", "pi.pdf");

            // Single() also fails if the call added more than one section.
            var section = builder.ReportHelper.ReportSections.Single();
            Assert.Equal(5, section.Lines[0].Length);
            // Field formats are keyed by column number from 1. A missing key yields null and fails
            // the comparison.
            Assert.Equal(new[] { "Name", "Heading", "Length", "Offset Bearing", "Offset Range" },
                Enumerable.Range(1, 5).Select(i => section.ReportFormat.FieldFormats.TryGetValue(i, out var f) ? f.Name : null));
        }

        // --- merging (ExpertPdf stand-in over PDFsharp)

        [Fact]
        public void MergeReportJoinsThePagesOfExistingFilesAndSkipsMissingOnes()
        {
            Directory.CreateDirectory(folder);
            string a = Path.Combine(folder, "a.pdf");
            string b = Path.Combine(folder, "b.pdf");
            // Anonymous rows with a single Name property make a one-column table of three rows.
            var rows = Enumerable.Range(1, 3).Select(i => new { Name = "Cell " + i }).ToArray();
            new ReportHelper(a).CreateReport(rows, "First");
            // b.pdf holds two sections with a page break between them, so the merge has to join a
            // file of more than one section.
            var helper = new ReportHelper(b);
            helper.AppendReportSection(rows, "Second");
            helper.AddPageBreak("Break");
            helper.AppendReportSection(rows, "Third");
            helper.Run();

            // A fixed clock makes the merged file name predictable. It is "DataImport" followed by
            // year, month and day, a space, then hours, minutes and seconds.
            ReportBuilderBase.OnGetTime = () => new DateTime(2026, 1, 2, 3, 4, 5);
            try
            {
                var builder = new ReportBuilderBase() { ReportsFolder = Path.Combine(folder, "Reports") };
                // An empty path and a missing file sit between the two real files. The page-count
                // check shows both are skipped and the merge still completes.
                string merged = builder.MergeReport(new[] { a, "", Path.Combine(folder, "none.pdf"), b });

                Assert.Equal(Path.Combine(folder, "Reports", "DataImport20260102 030405.pdf"), merged);
                Assert.Equal(PageCount(a) + PageCount(b), PageCount(merged));
            }
            finally
            {
                // Cleared even when an assertion fails, so other tests get the real clock.
                ReportBuilderBase.OnGetTime = null;
            }
        }

        // --- ENC status report

        [Fact]
        public void ENCStatusReportWritesTheSummaryAndEveryProductSectionToOnePdf()
        {
            // Seeds one AVCS cell at edition 2, update 0, from a catalogue record, plus a permit
            // for the same cell, then saves them to the folder.
            var db = new S57DBManager(new FolderLookUp(folder));
            var avcs = db.GetENCProduct(ProductTypeEnum.AVCS);
            db.AddedENCFromCatalogueRecord(new CatalogRecord { FilePath = "GB\\GB5X01NE\\2\\0\\GB5X01NE.000", Comment = "EDTN=2,UPDN=0" }, avcs);
            db.AddPermit(new Drasavo.Data.ENC.ENCPermit("GB5X01NE20991231" + new string('A', 48)), avcs);
            db.SaveChanges();
            string launched = null;
            // Captures the path the report would be launched with, so the test can find the
            // written file.
            ReportBuilderBase.OnLaunchReport = path => launched = path;
            try
            {
                // A second manager over the same folder reads the saved data rather than the first
                // manager's in-memory state.
                var builder = new ENCStatusReportBuilder(new S57DBManager(new FolderLookUp(folder)));
                builder.RunReport();

                // LastError stays empty when the run raised no error.
                Assert.Equal(string.Empty, builder.LastError);
                Assert.Equal(Path.Combine(folder, "Reports", "ENC Update Status Report Day.pdf"), launched);
                // Summary, NOAA, S-101, AVCS (S-63) and AIO sections each start a page.
                Assert.Equal(5, PageCount(launched));
            }
            finally
            {
                ReportBuilderBase.OnLaunchReport = null;
            }
        }

        // An S-100 database that holds no S-101 data yet: the report is still written.
        [Fact]
        public void ENCStatusReportIsWrittenWhenTheS100DatabaseHoldsNoS101Data()
        {
            string launched = null;
            ReportBuilderBase.OnLaunchReport = path => launched = path;
            try
            {
                // This constructor also takes an S-100 database over the same folder, which has no
                // S-101 data yet.
                var builder = new ENCStatusReportBuilder(new S57DBManager(new FolderLookUp(folder)), new S100_DatabaseManager(folder));
                builder.RunReport();

                Assert.Equal(string.Empty, builder.LastError);
                Assert.True(File.Exists(launched));
            }
            finally
            {
                ReportBuilderBase.OnLaunchReport = null;
            }
        }

        // --- weather optimisation report

        [Fact]
        public void WeatherOptimisationReportWritesTheSpeedReductionPageAndItsRadialPlot()
        {
            Directory.CreateDirectory(Path.Combine(folder, "Images"));
            var report = new WeatherOptimisationReport(folder);
            // One curve under key 4 with a reading of 9.5 at every whole degree from 0 to 359.
            var readings = new Dictionary<int, Dictionary<int, double>> { [4] = Enumerable.Range(0, 360).ToDictionary(a => a, a => 9.5) };
            var info = new RouteOptimisationInfo() { GCDistance = 120, TotalCostUnOptimised = 12, OptimisedDistance = 125, TotalCostOptimised = 11 };

            report.BuildSpeedReductionReport(12000, 120, 0.7, 12, false, info, readings);
            string pdf = report.Run();

            // The weather report goes to the same PassagePlans folder under its own prefix.
            Assert.StartsWith(Path.Combine(folder, "Reports", "PassagePlans", "WeatherOptimisation_"), pdf);
            Assert.Equal(1, PageCount(pdf));
            Assert.True(File.Exists(Path.Combine(folder, "Images", "RouteOptimisation.png")));
        }

        [Fact]
        public void WeatherOptimisationReportWritesTheCuCoefficientPage()
        {
            Directory.CreateDirectory(Path.Combine(folder, "Images"));
            var report = new WeatherOptimisationReport(folder);

            // A two-point series is enough to draw the chart page.
            report.BuildCuCoefficienChartReport(new[] { new SkiaSharp.SKPoint(0, 1.2f), new SkiaSharp.SKPoint(10, 1.6f) }, "Cu", 12, 0.7, false);

            Assert.Equal(1, PageCount(report.Run()));
        }

        [Fact]
        public void WeatherOptimisationReportWritesTheCFormCoefficientPage()
        {
            Directory.CreateDirectory(Path.Combine(folder, "Images"));
            var report = new WeatherOptimisationReport(folder);

            report.BuildCoefficienChartReport(new[] { new SkiaSharp.SKPoint(0, 0.5f), new SkiaSharp.SKPoint(10, 2.5f) }, "CForm");

            Assert.Equal(1, PageCount(report.Run()));
        }

        // The coefficient chart, with its side caption written sideways, is saved for the page.
        [Fact]
        public void CoefficientChartImageIsSaved()
        {
            Directory.CreateDirectory(Path.Combine(folder, "Images"));
            var report = new WeatherOptimisationReport(folder);

            report.BuildCbCoefficienChartReport(new[] { new SkiaSharp.SKPoint(0, 0.5f), new SkiaSharp.SKPoint(10, 0.8f) }, "Cb", 30);

            Assert.True(File.Exists(Path.Combine(folder, "Images", "CoefficienChart.png")));
        }

        [Fact]
        public void RadialPlotJoinsEveryDegreeIntoOneClosedCurve()
        {
            // With every value 10, the same 10 the plot is made with, the curve is expected on a
            // circle of radius 300 about pixel (300, 300).
            using (var plot = new RadialPlot(10))
            {
                // Erasing to transparent leaves drawn pixels as the only ones with nonzero alpha.
                // The 3-pixel stroke absorbs the rounding of the integer casts below.
                plot.Image.Erase(SkiaSharp.SKColors.Transparent);
                var pen = new SkiaSharp.SKPaint() { IsStroke = true, StrokeWidth = 3, Color = SkiaSharp.SKColors.Black };
                plot.Plot(Enumerable.Range(0, 360).ToDictionary(a => a, a => 10.0), pen);

                // The middle of each one-degree chord, 359 back to 0 included, is drawn.
                var gaps = Enumerable.Range(0, 360).Where(a =>
                {
                    // Checks the midpoint of the chord between degree a and a+1, which lies
                    // 300·cos(0.5°) from the centre. Angles run clockwise from straight up. For a
                    // = 0 the angle is about 0.0087 rad, which gives pixel (302, 0). For a = 359
                    // the chord closes back to degree 0.
                    double rad = (a + 0.5) * Math.PI / 180, r = 300 * Math.Cos(0.5 * Math.PI / 180);
                    return plot.Image.GetPixel((int)(300 + Math.Sin(rad) * r), (int)(300 - Math.Cos(rad) * r)).Alpha == 0;
                }).ToList();
                // Any transparent midpoint would mean a missing chord.
                Assert.Empty(gaps);
            }
        }

        [Fact]
        public void SavedChartImageReplacesALargerFileOfTheSameName()
        {
            Directory.CreateDirectory(folder);
            string png = Path.Combine(folder, "RouteOptimisation.png");
            // A 4 MiB file of zeros, far larger than the saved PNG, is put in place first.
            File.WriteAllBytes(png, new byte[4 * 1024 * 1024]);
            using (var plot = new RadialPlot(10))
            {
                plot.PlotBackground();
                // Any bytes of the old file left past the new image would show up after the IEND
                // chunk.
                plot.SaveImage(png);
            }

            byte[] saved = File.ReadAllBytes(png);
            // The file ends with the PNG's IEND chunk, with nothing of the old file after it.
            Assert.Equal("IEND", Encoding.ASCII.GetString(saved, saved.Length - 8, 4));
            // SKBitmap.Decode returns null for data it cannot decode.
            Assert.NotNull(SkiaSharp.SKBitmap.Decode(png));
        }
    }
}
