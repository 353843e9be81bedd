/*
 * A row of six string cells that ReportDataAdapter.GetLines can read; a null property becomes an
 * empty cell.
 */
namespace Quamero.SkiaUI.Reporting
{
    public class TableReportRow
    {
        public TableReportRow()
        {
        }

        public string Cell1 { get; set; }

        public string Cell2 { get; set; }

        public string Cell3 { get; set; }

        public string Cell4 { get; set; }

        public string Cell5 { get; set; }

        public string Cell6 { get; set; }
    }
}
