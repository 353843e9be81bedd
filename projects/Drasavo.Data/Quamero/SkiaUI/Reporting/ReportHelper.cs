/*
 * Builds a PDF report at a file path, either in one call or by collecting sections and writing
 * them later. The constructor prepares the path by creating its folder and deleting any old file.
 * CreateReport converts a sequence and writes it at once as a single section, apart from
 * ReportSections. AppendReportSection and AddPageBreak only queue ReportSection objects, and
 * nothing is written until Run, which streams each queued section in list order through one
 * PDFReportBuilder into one file. Most failures go to ExceptionHandler rather than to the caller.
 */
namespace Quamero.SkiaUI.Reporting
{
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using Drasavo.Data.General;
    using SkiaSharp;

    public partial class ReportHelper
    {
        private string fileName;

        /// <summary>
        /// Errors while creating the folder or deleting the file go to ExceptionHandler, so
        /// construction still succeeds even if the old file is left in place.
        /// </summary>
        public ReportHelper(string fileName)
        {
            this.fileName = fileName;
            var fi = new FileInfo(fileName);
            if (!Directory.Exists(fi.DirectoryName))
            {
                try
                {
                    Directory.CreateDirectory(fi.DirectoryName);
                }
                catch (System.Exception ex)
                {
                    new ExceptionHandler(ex);
                }
            }

            if (File.Exists(fileName))
            {
                try
                {
                    File.Delete(fileName);
                }
                catch (System.Exception ex)
                {
                    new ExceptionHandler(ex);
                }
            }
        }

        /// <summary>
        /// Setting a new path skips the constructor's folder creation and delete; Run() creates the
        /// folder itself, and FileMode.Create truncates the file.
        /// </summary>
        public string FileName
        {
            get { return this.fileName; }
            set { this.fileName = value; }
        }

        /// <summary>
        /// Writes to the stored path at once, ignores any queued ReportSections, and passes an
        /// empty summary.
        /// </summary>
        public void CreateReport<T>(IEnumerable<T> input, string title = null, ReportFormat reportFormat = null)
        {
            var adapter = new ReportDataAdapter();
            var list = ReportDataAdapter.GetLines(input);
            this.CreateReport(list, title, reportFormat);
        }

        /// <summary>
        /// Rows are converted now, so items added to input later are not included. When title or
        /// summary is omitted it is set to null, which replaces the empty-string defaults in
        /// ReportSection.
        /// </summary>
        public ReportSection AppendReportSection<T>(IEnumerable<T> input, string title = null, string summary = null, ReportFormat reportFormat = null)
        {
            var adapter = new ReportDataAdapter();
            var list = ReportDataAdapter.GetLines(input);
            var reportSection = new ReportSection();
            reportSection.Title = title;
            reportSection.Summary = summary;
            reportSection.ReportFormat = reportFormat;
            reportSection.Lines = list;
            this.ReportSections.Add(reportSection);
            return reportSection;
        }

        /// <summary>
        /// Queues a section with no lines that carries only a title and a format to Run.
        /// </summary>
        public ReportSection AddPageBreak(string title = null, ReportFormat reportFormat = null)
        {
            var reportSection = new ReportSection();
            reportSection.Title = title;
            reportSection.ReportFormat = reportFormat;
            reportSection.Lines = new List<SkCell[]>();
            this.ReportSections.Add(reportSection);
            return reportSection;
        }

        /// <summary>
        /// Works like the other overload, except the title is an empty string rather than null.
        /// </summary>
        public ReportSection AddPageBreak(ReportFormat reportFormat = null)
        {
            var reportSection = new ReportSection();
            reportSection.Title = string.Empty;
            reportSection.ReportFormat = reportFormat;
            reportSection.Lines = new List<SkCell[]>();
            this.ReportSections.Add(reportSection);
            return reportSection;
        }

        /// <summary>
        /// Run walks this list from front to back, so the order of insertion is the order of
        /// output.
        /// </summary>
        public List<ReportSection> ReportSections = new List<ReportSection>();

        /// <summary>
        /// Returns the path even when writing failed, because the exception goes to
        /// ExceptionHandler and is not rethrown; the return value does not show whether the write
        /// succeeded.
        /// </summary>
        public string Run()
        {
            try
            {
                var fi = new FileInfo(this.FileName);
                if (!Directory.Exists(fi.DirectoryName))
                {
                    Directory.CreateDirectory(fi.DirectoryName);
                }

                // Create truncates an existing file, so no old trailing bytes are left.
                using (var fs = File.Open(this.FileName, FileMode.Create))
                {
                    using (var pdfBuilder = new PDFReportBuilder(fs))
                    {
                        foreach (var sec in this.ReportSections)
                        {
                            pdfBuilder.AddLines(sec.Lines, sec.Title, sec.Summary, sec.ReportFormat);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                new ExceptionHandler(ex);
            }

            return this.FileName;
        }

        /// <summary>
        /// Writes to the given path without creating its folder, and any failure is passed on to
        /// the caller.
        /// </summary>
        public void Run(string fileName)
        {
            try
            {
                using (var fs = File.Open(fileName, FileMode.Create))
                {
                    using (var pdfBuilder = new PDFReportBuilder(fs))
                    {
                        foreach (var sec in this.ReportSections)
                        {
                            pdfBuilder.AddLines(sec.Lines, sec.Title, sec.Summary, sec.ReportFormat);
                        }
                    }
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        private void CreateReport(List<SkCell[]> lines, string title = null, ReportFormat reportFormat = null)
        {
            try
            {
                using (var fs = File.Open(this.fileName, FileMode.Create))
                {
                    using (var pdfBuilder = new PDFReportBuilder(fs))
                    {
                        pdfBuilder.AddLines(lines, title, string.Empty, reportFormat);
                    }
                }
            }
            catch (System.Exception ex)
            {
                new ExceptionHandler(ex);
            }
        }

        /// <summary>
        /// Opens the stored path in append mode, so the new builder's output is written after
        /// whatever bytes the file already holds.
        /// </summary>
        private void AppendReport(List<SkCell[]> lines, string title = null, ReportFormat reportFormat = null)
        {
            try
            {
                using (var fs = File.Open(this.fileName, FileMode.Append))
                {
                    using (var pdfBuilder = new PDFReportBuilder(fs))
                    {
                        pdfBuilder.AddLines(lines, title, string.Empty, reportFormat);
                    }
                }
            }
            catch (System.Exception ex)
            {
                new ExceptionHandler(ex);
            }
        }
    }
}
