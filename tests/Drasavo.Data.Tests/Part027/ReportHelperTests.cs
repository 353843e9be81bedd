/*
 * Tests a PDF report writer and the adapter that turns rows into text cells. Each writing test
 * builds rows of a small public class and writes a report to a fresh file in a shared temp folder.
 * It then reads the raw bytes back to check the "%PDF" header, the "%%EOF" trailer, or a page
 * count found by matching page objects in the file text. The adapter tests call
 * ReportDataAdapter.GetLines directly to check that each public property becomes one text cell,
 * even when its getter throws.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Quamero.SkiaUI.Reporting;
using Xunit;

namespace Drasavo.Data.Tests.Part027
{
    public class ReportHelperTests
    {
        public class Row
        {
            public string Name { get; set; }
            public int Count { get; set; }
            public double Depth { get; set; }
        }

        /// <summary>
        /// Gives a unique name on each call, so tests never share a file; the "drasavo027" folder
        /// itself is not created here.
        /// </summary>
        private static string TempPdf()
        {
            return Path.Combine(Path.GetTempPath(), "drasavo027", Guid.NewGuid().ToString("N") + ".pdf");
        }

        private static int PageCount(string file)
        {
            // Latin-1 maps every byte to exactly one char, so binary stream data cannot break the
            // text search.
            string text = Encoding.Latin1.GetString(File.ReadAllBytes(file));
            // The lookahead stops the match at "/Pages" and any longer name, so only leaf page
            // objects are counted: "/Type /Page>>" counts, "/Type/Pages" does not.
            return Regex.Matches(text, @"/Type\s*/Page(?![s\w])").Count;
        }

        private static Row[] Rows(int n)
        {
            // Row i is ("Cell i", i, i * 0.5), so row 3 is ("Cell 3", 3, 1.5).
            return Enumerable.Range(1, n).Select(i => new Row { Name = "Cell " + i, Count = i, Depth = i * 0.5 }).ToArray();
        }

        [Fact]
        public void CreateReportWritesTablePdfThatRunsOntoMorePagesWhenRowsFillThePage()
        {
            string small = TempPdf();
            new ReportHelper(small).CreateReport(Rows(10), "Cells");
            Assert.StartsWith("%PDF", Encoding.ASCII.GetString(File.ReadAllBytes(small), 0, 4));
            // Ten rows fit on one page.
            Assert.Equal(1, PageCount(small));

            string large = TempPdf();
            new ReportHelper(large).CreateReport(Rows(40), "Cells");
            // Forty rows no longer fit, so the table runs onto a further page.
            Assert.True(PageCount(large) > 1);
        }

        [Fact]
        public void SectionsAndPageBreaksEachStartAPage()
        {
            string file = TempPdf();
            var helper = new ReportHelper(file);
            helper.AppendReportSection(Rows(3), "First", "three rows");
            helper.AddPageBreak("Break");
            helper.AppendReportSection(Rows(5), "Second");

            // Run with no argument writes to the path given to the constructor and returns that
            // path.
            Assert.Equal(file, helper.Run());
            // The first section, the page break and the second section each start a page, which
            // gives three pages.
            Assert.Equal(3, PageCount(file));
        }

        // Writing to a given path whose folder does not exist fails, and the caller is told.
        [Fact]
        public void RunToAPathInAMissingFolderThrows()
        {
            // The helper's own path is never written here; only the path passed to Run is used.
            var helper = new ReportHelper(TempPdf());
            helper.AppendReportSection(Rows(3), "First");

            // The extra GUID folder inside the temp folder is never created.
            Assert.Throws<DirectoryNotFoundException>(() => helper.Run(Path.Combine(Path.GetTempPath(), "drasavo027", Guid.NewGuid().ToString("N"), "none.pdf")));
        }

        [Fact]
        public void AReportWrittenOverALongerFileKeepsNoneOfItsBytes()
        {
            string file = TempPdf();
            var helper = new ReportHelper(file);
            // Four million bytes is far longer than a one-row report, so any bytes left over after
            // the new trailer would make the EndsWith checks fail.
            var oldFile = new byte[4000000];

            // Each of the three ways of writing (CreateReport, Run() and Run(path)) goes over a
            // freshly written long file.
            File.WriteAllBytes(file, oldFile);
            helper.CreateReport(Rows(1), "Cells");
            Assert.EndsWith("%%EOF", Encoding.Latin1.GetString(File.ReadAllBytes(file)).TrimEnd());

            helper.AppendReportSection(Rows(1), "One");
            File.WriteAllBytes(file, oldFile);
            helper.Run();
            Assert.EndsWith("%%EOF", Encoding.Latin1.GetString(File.ReadAllBytes(file)).TrimEnd());

            File.WriteAllBytes(file, oldFile);
            helper.Run(file);
            Assert.EndsWith("%%EOF", Encoding.Latin1.GetString(File.ReadAllBytes(file)).TrimEnd());
        }

        public class RowWithAFaultyValue
        {
            public string Name { get; set; }
            public string Faulty => throw new InvalidOperationException();
            public int Count { get; set; }
        }

        [Fact]
        public void GetLinesKeepsTheColumnsWhenAValueCannotBeRead()
        {
            // The Faulty getter always throws, and its cell comes back empty rather than dropped,
            // so Count stays in the third column.
            var lines = ReportDataAdapter.GetLines(new[] { new RowWithAFaultyValue { Name = "Cell 1", Count = 7 } });
            Assert.Equal(new[] { "Cell 1", "", "7" }, lines.Single().Select(c => c.Text).ToArray());
        }

        [Fact]
        public void GetLinesGivesOneCellPerPublicPropertyAsText()
        {
            var lines = ReportDataAdapter.GetLines(Rows(2));
            Assert.Equal(2, lines.Count);
            // The second row is ("Cell 2", 2, 2 * 0.5), and the depth of 1.0 is written as "1".
            Assert.Equal(new[] { "Cell 2", "2", "1" }, lines[1].Select(c => c.Text).ToArray());
        }
    }
}
