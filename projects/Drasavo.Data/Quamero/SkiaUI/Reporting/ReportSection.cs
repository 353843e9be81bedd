/*
 * One queued block of a report: its rows together with a title, a summary and a format, which
 * ReportHelper.Run passes to PDFReportBuilder.AddLines.
 */
namespace Quamero.SkiaUI.Reporting
{
    using System.Collections.Generic;

    public class ReportSection
    {
        public string Title = string.Empty;
        public string Summary = string.Empty;
        public ReportFormat ReportFormat;
        public List<SkCell[]> Lines;

        public override string ToString()
        {
            return this.Title;
        }
    }
}
