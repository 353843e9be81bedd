/*
 * Plain string rows for reports: a SummaryItem is one cover-page line, and a StatusResult is one
 * preformatted cell row of a status table.
 */
namespace Quamero.SkiaUI.Reporting
{
	public class SummaryItem
	{
		public string Line { get; set; }
	}

	public class StatusResult
	{
		public string Item { get; set; }
		public string Edition { get; set; }
		public string UpdateNumber { get; set; }
		public string IssueDate { get; set; }
		public string OnBoardEdition { get; set; }
		public string LastUpdateApplied { get; set; }
		public string UpdateDateStatus { get; set; }
		public string S63Result { get; set; }
		public string Message { get; set; }
		public string PermitStatus { get; set; }
	}
}
