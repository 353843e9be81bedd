/*
 * Turns import results into PDF reports under a Reports\DataImports folder, using a ReportHelper
 * that collects sections and writes them out when Run is called. The RunReport overloads build on
 * background tasks. Two of them produce a day variant and then a night variant, one after the
 * other, and can open the first file produced. Each CreateReport sets the file name, clears
 * earlier sections, adds a cover summary and result tables, and runs the helper. Every import
 * result becomes an ImportResult row holding the item, the error code's name and its message from
 * S63ErrorLookup.
 */
using Drasavo.Data.ENC;
using Drasavo.Data.ENC.SQLDB;
using Drasavo.Data.General;
using Drasavo.UI.Utils;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;


namespace Quamero.SkiaUI.Reporting
{
    public class DataImportReportBuilder : ReportBuilderBase
    {
        /// <summary>
        /// Static entry point. It does nothing when cellResults is null. Otherwise it names the PDF
        /// after the cell file reference with ".000" removed, plus a UTC timestamp, and writes the
        /// PDF under RootDataFolder.
        /// </summary>
        public static void CompileCompleted(IS57ENC nextEnc, List<S63ImportResult> cellResults)
        {
            if (cellResults != null)
            {
                var rb = new DataImportReportBuilder(AppConfig.Current.RootDataFolder);

                // The relative path uses backslashes and is combined with RootDataFolder below, so
                // it matches ReportsFolder from the constructor.
                string strTitle = string.Format("Reports\\DataImports\\{0} {1}_Day.pdf",
                    nextEnc.BaseCellFileReference.Replace(".000", ""),
                    DateTime.UtcNow.ToString("yyyyMMdd HHmmss"));

                string strImportPath = Path.Combine(AppConfig.Current.RootDataFolder, strTitle);

                rb.ReportHelper.FileName = strImportPath;

                rb.BuildCellImportResultsReport(nextEnc, cellResults);
                rb.ReportHelper.Run();
            }

        }

        /// <summary>
        /// Creates the report and image folders under rootFolder when they are missing, so later
        /// writes need not check. ReportHelper starts with a default file name that each report run
        /// replaces.
        /// </summary>
        public DataImportReportBuilder(string rootFolder)
        {
            ReportsFolder = Path.Combine(rootFolder, "Reports", "DataImports");
            ImagesFolder = Path.Combine(rootFolder, "Images");

            ReportHelper = new ReportHelper("importSummary.pdf");

            if (!Directory.Exists(ReportsFolder))
            {
                Directory.CreateDirectory(ReportsFolder);
            }
            if (!Directory.Exists(ImagesFolder))
            {
                Directory.CreateDirectory(ImagesFolder);
            }
        }

        public ReportHelper ReportHelper { get; set; }

        public void RunReport(List<S63ImportResult> items, string title, Summary summary, bool displayReport = true)
        {
            // The method returns at once while the reports are built on a thread-pool task.
            // displayReport only controls whether the day file is launched.
            Task.Factory.StartNew<string>(() =>
            {
                string dayPath = CreateReport(items, title, summary, false);

                // Both variants set FileName on the same ReportHelper, so the night variant
                // is built only after the day variant has finished.
                Task.Factory.StartNew(() =>
                {
                    var buildNightReport = CreateReport(items, title, summary, true);
                }).Wait();
                return dayPath;
            }).ContinueWith(x =>
            {
                // LaunchReport receives the day file's path. The night file is written but not
                // opened.
                if (displayReport)
                {
                    base.LaunchReport(x.Result);
                }
            });

        }



        public void RunReport(List<S63ImportResult> items, string title)
        {
            // Builds only the night variant, with no cover page, and always launches it.
            Task.Factory.StartNew(() =>
            {
                return CreateReport(items, title, null, true);

            }).ContinueWith(x =>
            {
                LaunchReport(x.Result);
            });

        }


        public void RunReport(S63ImportSummary importSummary, string title, string subTitle = null, bool displayReport = true)
        {
            Task.Factory.StartNew<string>(() =>
            {
                // The first file built matches the current ApplicationTheme. With theme "Night" it
                // is the night variant, and it is the one launched. The other variant is then
                // built on the same helper.
                string dayPath = CreateReport(importSummary, title, subTitle, AppConfig.Current.ApplicationTheme == "Night");

                Task.Factory.StartNew(() =>
                {
                    var buildNightReport = CreateReport(importSummary, title, subTitle, AppConfig.Current.ApplicationTheme != "Night");
                }).Wait();
                return dayPath;
            }).ContinueWith(x =>
            {
                if (displayReport)
                {
                    base.LaunchReport(x.Result);
                }
            });

        }



        public void BuildCellImportResultsReport(IS57ENC enc, List<S63ImportResult> importResults)
        {
            // Nothing is added when importResults is null or empty. Otherwise the results are
            // appended under a title built from the product, cell name, edition, issue date and
            // file count.
            if ((importResults == null) || (importResults.Count() == 0))
            {
                return;
            }
            try
            {
                // A missing edition or issue date leaves empty text in the title instead of
                // failing.
                string edition = enc.OnBoardEdition.HasValue ? enc.OnBoardEdition.ToString() : "";
                string date =
                     enc.IssueDate.HasValue ? enc.IssueDate.Value.ToShortDateString() : "";
                string files = string.Format("Edition = {0} Edition Date = {1}  Number Of Files = {2}",
                                             edition, date, enc.FileReferences.Count());

                BuildImportReport(importResults,
                                        string.Format("Update Status {0} {1} {2}",
                                        enc.Product.Name, enc.CellName, files));

                BuildImportReport(importResults,
                                string.Format("Update Status {0} {1} {2}",
                                enc.Product.Name, enc.CellName, files));

            }
            catch (Exception ex)
            {
                LastError = ex.Message;
                ExceptionHandler eh = new ExceptionHandler(ex);
            }

        }


        /// <summary>
        /// Adds the summary lines as a section titled "Data Import ".
        /// </summary>
        private void BuildCoverPageReport(Summary summary)
        {
            string strLabel = string.Empty;
            try
            {
                string title = "Data Import ";
                ReportHelper.AppendReportSection(summary.Lines, title);
            }
            catch (Exception ex)
            {
                string error = string.Format("Error building {0} Error:{1}",
                           strLabel, ex.Message);
                LastError = error;
                ExceptionHandler eh = new ExceptionHandler(ex, error);
            }

        }


        /// <summary>
        /// Builds one PDF from a flat result list and returns its path. Here nightMode only changes
        /// the file-name suffix from _Day to _Night.
        /// </summary>
        private string CreateReport(List<S63ImportResult> items, string title, Summary summary, bool nightMode)
        {

            // The name holds the title and a UTC timestamp to the second, so two runs with the
            // same title in the same second produce the same path.
            string pdfFileName = Path.Combine(ReportsFolder,
                                                string.Format("DataImport {0} {1}_Day.pdf",
                                                title,
                                                 DateTime.UtcNow.ToString("yyyyMMdd HHmmss")
                                                ));
            if (nightMode)
            {
                pdfFileName = Path.Combine(ReportsFolder,
                                   string.Format("DataImport {0} {1}_Night.pdf",
                                                title,
                                                DateTime.UtcNow.ToString("yyyyMMdd HHmmss")
                                   ));
            }
            ReportHelper.FileName = pdfFileName;
            // Each variant starts from no sections, so the second file does not repeat the first's.
            ReportHelper.ReportSections.Clear();

            if (summary != null)
            {
                BuildCoverPageReport(summary);
            }

            BuildImportReport(items, title);

            // Run writes the collected sections to FileName. The path is returned even if a
            // section failed, because section errors are caught inside the builders.
            ReportHelper.Run();

            return pdfFileName;
        }




        /// <summary>
        /// Builds one PDF from a whole import summary. It adds a cover page describing the source,
        /// then the overall results, then a section for each updated cell, and reports progress
        /// along the way.
        /// </summary>
        private string CreateReport(S63ImportSummary importSummary,
                                    string title,
                                    string? subTitle = null,
                                    bool nightMode = false)
        {
            Summary summary = new Summary();
            // Stays UNKNOWN when the summary has neither SerialENC nor MediaInfo. In that case the
            // cover page carries only the cell count and the duration.
            string pdfTitle = "UNKNOWN";
            if (importSummary.SerialENC != null)
            {
                // Known server IDs map to product names; "--" and null or empty IDs stay UNDEFINED,
                // and any other ID is used as it stands.
                string strProduct = ProductTypeEnum.UNDEFINED.ToString();
                if (string.Equals(importSummary.SerialENC.DataServerID, "GB"))
                {
                    strProduct = ProductTypeEnum.AVCS.ToString();
                }
                else if (string.Equals(importSummary.SerialENC.DataServerID, "PM"))
                {
                    strProduct = ProductTypeEnum.PRIMAR.ToString();
                }
                else if (string.Equals(importSummary.SerialENC.DataServerID, "US"))
                {
                    strProduct = ProductTypeEnum.NOAA.ToString();
                }
                else if (string.Equals(importSummary.SerialENC.DataServerID, "--"))
                {
                    strProduct = ProductTypeEnum.UNDEFINED.ToString();
                }
                else if (!string.IsNullOrEmpty(importSummary.SerialENC.DataServerID))
                {
                    strProduct = importSummary.SerialENC.DataServerID;
                }

                // Trimming '\0' removes null padding from both ends of the title, which goes into
                // the file name.
                pdfTitle = string.Format("{0} {1:0}",
                            strProduct,
                            importSummary.SerialENC.GetRef()).Trim(new char[] { '\0' });

                summary.AppendLine(string.Format("Imported {0} {1} {2} of {3}",
                    strProduct, importSummary.SerialENC.ExchangeSet,
                    importSummary.SerialENC.ExchangeSetNumber,
                    importSummary.SerialENC.ExchangeSetCount));
                summary.AppendLine(string.Format("Publication Date {0}",
                                                    importSummary.SerialENC.PublicationDate.ToShortDateString()));
                summary.AppendLine(string.Format("Week {0}",
                                                    importSummary.SerialENC.WeekOfIssue.Trim(new char[] { '\0' })));
                summary.AppendLine(string.Format("From {0}",
                                                    importSummary.SerialENC.DataServerID));
            }
            else if (importSummary.MediaInfo != null)
            {
                pdfTitle = importSummary.MediaInfo.MediaName.Trim(new char[] { '\0' });
                summary.AppendLine(string.Format("Import {0}",
                                             importSummary.MediaInfo.MediaName.Trim(new char[] { '\0' })));
            }
            // The affected count includes both updated and ignored cells.
            summary.AppendLine(string.Format("Number of affected Cells = {0}",
                                              importSummary.CellsUpdateResultsDictionary.Count() +
                                              importSummary.CellsToIgnore.Count()));
            // Hours is the TimeSpan's hour component, 0 to 23, so whole days are not shown.
            summary.AppendLine(string.Format("Import took = {0} Hrs {1} Mins {2} Secs",
                                              importSummary.Stopwatch.Elapsed.Hours,
                                              importSummary.Stopwatch.Elapsed.Minutes,
                                              importSummary.Stopwatch.Elapsed.Seconds));

            string pdfFileName = Path.Combine(ReportsFolder,
                                                string.Format("DataImport {0} {1}_Day.pdf",
                                                pdfTitle,
                                                 DateTime.UtcNow.ToString("yyyyMMdd HHmmss")
                                                ));
            if (nightMode)
            {
                pdfFileName = Path.Combine(ReportsFolder,
                                   string.Format("DataImport {0} {1}_Night.pdf",
                                                pdfTitle,
                                                DateTime.UtcNow.ToString("yyyyMMdd HHmmss")
                                   ));
            }
            ReportHelper.FileName = pdfFileName;
            // Each variant starts from no sections, so the second file does not repeat the first's.
            ReportHelper.ReportSections.Clear();


            BuildCoverPageReport(summary);

            BuildImportReport(importSummary.S63ImportResults, title);
            int iPercentComplete = 0;
            var counter = 0;
            foreach (var cellId in importSummary.CellsUpdateResultsDictionary.Keys)
            {
                // The percentage is computed before each cell is processed. For example, 4 cells
                // report 0, 25, 50 and 75. With no cells the loop body never runs, so there is no
                // division by zero.
                iPercentComplete = ((counter * 100) / importSummary.CellsUpdateResultsDictionary.Count);
                var strProgress = string.Format("Building import report for cell {0}.", cellId);
                NotifyProgressChanged(this,
                               new ProgressChangedEventArgs(iPercentComplete, strProgress));

                var updateResults = importSummary.CellsUpdateResultsDictionary[cellId];
                var results = new List<S63ImportResult>();
                // Gathers the cell's own results, followed by those of each of its update files,
                // into one list for that cell's section.
                results.AddRange(updateResults.ImportResults);
                foreach (var updateFile in updateResults.FileUpdates.Values)
                {
                    results.AddRange(updateFile.S63ImportResults);
                }

                BuildCellImportResultsReport(updateResults.Enc, results);
                counter++;
            }

            ReportHelper.Run();

            return pdfFileName;
        }



        /// <summary>
        /// Maps each raw result to a display row. Any exception, including one from a null items
        /// list, is recorded in LastError, and the section is then not added.
        /// </summary>
        private void BuildImportReport(List<S63ImportResult> items, string title)
        {

            try
            {
                List<ImportResult> result = new List<ImportResult>();
                foreach (var item in items)
                {
                    var importResult = new ImportResult();
                    importResult.Item = item.Item;
                    importResult.S63Result = item.S63ErrorCode.ToString();
                    importResult.Message = S63ErrorLookup.Message(item.S63ErrorCode);
                    result.Add(importResult);
                }
                ReportHelper.AppendReportSection(result, title);
            }
            catch (Exception ex)
            {
                string error = string.Format("Error building import report Error:{0}",
                            ex.Message);
                LastError = error;
                ExceptionHandler eh = new ExceptionHandler(ex, error);
            }
        }

    } // class 

    /// <summary>
    /// Row shape for the import section: the item, the error code's name and its message text.
    /// </summary>
    public class ImportResult
    {
        public string Item { get; set; }

        public string S63Result { get; set; }

        public string Message { get; set; }

    }
} // namespace
