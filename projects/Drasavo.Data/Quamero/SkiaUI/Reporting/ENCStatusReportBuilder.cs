/*
 * Builds one PDF status report for the ENC cells in the database and opens it through the host's
 * report hook. RunReport picks the day or night file by the application theme. It queues a summary
 * cover section, then the NOAA, S-101, AVCS and AIO tables, onto a single ReportHelper, and Run
 * writes them all at the end. Product sections are skipped when the database has no such product.
 * The S-101 rows come from the optional S-100 database manager. Failures are added to LastError
 * and passed to ExceptionHandler rather than thrown, so the caller still gets a report path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Drasavo.Data.ENC.SQLDB;
using System.IO;
using Quamero.Data.S100;
using Drasavo.Data.ENC;
using Drasavo.Data.General;
using Drasavo.Data.ValueConverters;

namespace Quamero.SkiaUI.Reporting
{
	public class ENCStatusReportBuilder : ReportBuilderBase
	{
		/// <summary>
		/// Source of products, cell records, permits and counts for every section except S-101.
		/// </summary>
		Drasavo.Data.ENC.SQLDB.IENCSQLDBManager dbmanager;
		/// <summary>
		/// Set only by the two-argument constructor; while it is null the S-101 section is still
		/// added but has no rows.
		/// </summary>
		S100_DatabaseManager s100DB;

		/// <summary>
		/// Leaves s100DB unset, so reports built this way carry an empty S-101 table.
		/// </summary>
		public ENCStatusReportBuilder(Drasavo.Data.ENC.SQLDB.IENCSQLDBManager dbmanager)
		{
			ReportsFolder = System.IO.Path.Combine(dbmanager.VolumeLoader.RootFolder, "Reports");
			ImagesFolder = System.IO.Path.Combine(dbmanager.VolumeLoader.RootFolder, "Images");
			this.dbmanager = dbmanager;
			LastError = string.Empty;
			AssertReportsFolder();
		}

		public ENCStatusReportBuilder(Drasavo.Data.ENC.SQLDB.IENCSQLDBManager dbmanager, S100_DatabaseManager s100dbManager)
		{
			this.dbmanager = dbmanager;
			this.s100DB = s100dbManager;
			ReportsFolder = System.IO.Path.Combine(dbmanager.VolumeLoader.RootFolder, "Reports");
			ImagesFolder = System.IO.Path.Combine(dbmanager.VolumeLoader.RootFolder, "Images");
			LastError = string.Empty;
			AssertReportsFolder();
		}

		public void RunReport()
		{
			// The theme must equal "Night" exactly; with no handler the call yields null, so the
			// day variant is produced.
			var reportPath = OnGetApplicationTheme?.Invoke() == "Night" ? RunReport(true) : RunReport(false);

			LaunchReport(reportPath);
		}

		private string RunReport(bool nightMode = false)
		{
			LastError = string.Empty;
			String dayNight = nightMode ? "Night" : "Day";
			// Each mode has its own fixed file name, e.g. "ENC Update Status Report Night.pdf", so
			// a new run replaces the earlier file of the same mode.
			string reportPath = System.IO.Path.Combine(ReportsFolder, "ENC Update Status Report " + dayNight + ".pdf");

			try
			{
				var reportHelper = new ReportHelper(reportPath);
				BuildCoverPageReport(reportHelper);

				// A null product means it is absent and its section is left out; sections are
				// appended in call order: cover, NOAA, S101, AVCS, AIO.
				var pt = dbmanager.GetENCProduct(ProductTypeEnum.NOAA);
				if (pt != null) BuildReportSection(pt, reportHelper);

				BuildS101StatusReport(reportHelper);

				pt = dbmanager.GetENCProduct(ProductTypeEnum.AVCS);
				if (pt != null) BuildReportSection(pt, reportHelper);

				pt = dbmanager.GetENCProduct(ProductTypeEnum.AIO);
				if (pt != null) BuildReportSection(pt, reportHelper);

				// Written once every section is queued, so the S-63 and AIO tables reach the file.
				reportHelper.Run();
			}
			catch (Exception ex)
			{
				// LastError accumulates rather than replaces, and the path is returned whether or
				// not the file was written.
				LastError += ex.Message;
				Drasavo.Data.General.ExceptionHandler eh = new Drasavo.Data.General.ExceptionHandler(ex);
			}

			return reportPath;
		}

		private void BuildCoverPageReport(ReportHelper reportHelper)
		{
			string title = "ENC Status Report";

			var summaryItems = GetENCStatusSummary();
			reportHelper.AppendReportSection(summaryItems, title);
		}

		private void BuildReportSection(IENCProduct pt, ReportHelper reportHelper)
		{
			try
			{

				var title = pt.Name ?? "";
				// With a reference date the title gets a zero-padded week tag, e.g. week 7 becomes
				// "WK07-" followed by the two-digit year.
				if (pt != null && pt.ReferenceDate != null && pt.ReferenceDate != default)
				{
					string weekString = $"WK{TimeFunctions.GetWeek(pt.ReferenceDate, pt).ToString().PadLeft(2, '0')}-{pt.ReferenceDate.ToString("yy")}";
					title = $"{pt.Name} {weekString}";
				}
				else title = $"{pt.Name} Reference date not found";

				var items = GetENCStatusResults(pt);

				reportHelper.AppendReportSection(items, title, "", QuameroReportFormat.ReportFormats[QuameroReportFormat.ReportFormatType.ENCStatus]);
			}
			catch (Exception ex)
			{
				// Caught per product, so a failing section is dropped while later sections still
				// reach the report.
				var msg = $"Error building {pt.Name} report Error:{ex.Message}";
				LastError += msg;
				var eh = new ExceptionHandler(ex, msg);
			}
		}

		private void BuildS101StatusReport(ReportHelper reportHelper)
		{
			var title = "S101";
			var items = GetS101StatusResults();

			reportHelper.AppendReportSection(items, title, "", QuameroReportFormat.ReportFormats[QuameroReportFormat.ReportFormatType.ENCStatus]);
		}

		private List<StatusResult> GetENCStatusResults(IENCProduct pt)
		{
			List<StatusResult> result = new List<StatusResult>();

			IQueryable<IS57ENC> items = null;
			// Product ID 1 lists every one of its cells; any other product lists only cells that
			// have a permit.
			if (pt.ID == 1)
			{
				items = dbmanager.ENCs.Where(e => e.Product.ID == pt.ID );
			}
			else
			{
				items = dbmanager.ENCs.Where(e => e.Product.ID == pt.ID && e.HasPermit);
			}
			var englishConverter = new EnumToDisplayNameConverter();

			// Rows sort by S-63 code, then by on-board status from high to low, then by cell name.
			foreach (var e in items.OrderBy(e => e.S63Code).ThenByDescending(e => e.OnBoardStatus).ThenBy(e => e.CellName))
			{
				try
				{
					var item = new StatusResult();
					item.Item = e.CellName;
					item.Edition = e.Edition.ToString();
					item.UpdateNumber = e.LastUpdateNumber.ToString();
					item.OnBoardEdition = e.OnBoardEdition.ToString();
					item.LastUpdateApplied = e.LastUpdateNumberApplied.ToString();

					// A cell with no S-63 code is reported as NoError.
					if (e.S63Code != null)
						item.S63Result = ((S63ErrorCode)e.S63Code).ToString();
					else
						item.S63Result = S63ErrorCode.NoError.ToString();

					if (e.IssueDate != null) item.IssueDate = e.IssueDate.Value.ToShortDateString();

					// The numeric on-board status is cast to ENCOnBoardStatus and rendered through
					// the display-name converter.
					var streamString = Convert.ToString(englishConverter.Convert((ENCOnBoardStatus)e.OnBoardStatus, typeof(string), null, null));
					item.UpdateDateStatus = streamString;
					item.Message = e.S63Status;
					// Expired takes precedence, so a permit is only "Expiring within 30 days" when
					// it has not already expired.
					if (e.Permit.IsExpired) item.PermitStatus = "Expired";
					else if (e.Permit.IsExpiringWithin30Days) item.PermitStatus = "Expiring within 30 days";
					else item.PermitStatus = "Valid";
					result.Add(item);
				}
				catch (Exception ex)
				{
					// A failing row is logged and skipped, and the loop carries on; unlike section
					// failures it adds nothing to LastError.
					var exh = new ExceptionHandler(new Exception($"Error building ENC status report item for {e.CellName}"));
				}
			}

			return result;
		}

		private List<StatusResult> GetS101StatusResults()
		{
			List<StatusResult> result = new List<StatusResult>();

			// A database that holds no S-101 data yet has no "S-101" key, and gives an empty
			// table.
			if (s100DB != null && s100DB.S100DataDictionary.ContainsKey("S-101"))
			{
				foreach (var e in s100DB.S100DataDictionary["S-101"].Values)
				{
					try
					{
						var item = new StatusResult();
						item.Item = e.CellName;
						item.Edition = e.EditionNumber.ToString();
						item.UpdateNumber = e.UpdateNumber.ToString();
						// S-101 rows have no separate on-board edition, so the dataset's edition
						// number fills both columns.
						item.OnBoardEdition = e.EditionNumber.ToString();
						item.S63Result = "N/A";

						item.IssueDate = e.IssueDate.ToShortDateString();

						// LastUpdateApplied takes the application date of the update with the
						// highest UpdateNumber; with no updates it stays null.
						if (e.Updates.Count > 0)
						{
							var max = e.Updates.MaxBy(u => u.Value.UpdateNumber);
							item.LastUpdateApplied = max.Value.UpdateApplicationDate.ToString();
						}
						result.Add(item);
					}
					catch (Exception ex)
					{
						var exh = new ExceptionHandler(ex);
					}
				}
			}

			return result;
		}

		private List<SummaryItem> GetENCStatusSummary()
		{
			List<SummaryItem> result = new List<SummaryItem>();

			// Each count is a separate query over all cells in the database, not limited to one
			// product.
			var onboardCount = dbmanager.ENCs.Where(e => e.IsOnBoard == true).Count();
			var upToDateCount = dbmanager.ENCs.Where(e => e.OnBoardStatus == (int)ENCOnBoardStatus.UpToDate).Count();
			var OutOfDateCount = dbmanager.ENCs.Where(e => e.OnBoardStatus == (int)ENCOnBoardStatus.NotUpToDate).Count();
			var permitCount = dbmanager.ENCs.Where(e => e.HasPermit == true).Count();

			// The cover shows three lines, in this order: on-board total, on-board not up to date,
			// and permit count.
			var summaryItem = new SummaryItem()
			{
				Line = $"Total ENC onboard Count: {onboardCount}"
			};
			result.Add(summaryItem);

			summaryItem = new SummaryItem()
			{
				Line = $"ENC onboard not up to date : {OutOfDateCount}"
			};
			result.Add(summaryItem);

			summaryItem = new SummaryItem()
			{
				Line = $"Permit Count : {permitCount}"
			};
			result.Add(summaryItem);

			return result;
		}

	}

}
