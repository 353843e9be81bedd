/*
 * Base for report builders: it holds the reports and images folders, the last error text and a
 * progress event. It also has static hooks that a host sets once for the clock, the theme and
 * report display. It merges PDF files into one timestamped file and opens a file either with the
 * operating system's default viewer or through the host hook.
 */
using System;
using System.ComponentModel;
using System.IO;
using ExpertPdf.MergePdf;
using Drasavo.Data.General;
using SkiaSharp;


namespace Quamero.SkiaUI.Reporting
{
    public class ReportBuilderBase
    {

        #region Constructors
        public ReportBuilderBase()
        {
        }
        #endregion


        #region Private Members
        /// <summary>
        /// These hooks are static, so every builder instance shares them.
        /// </summary>
        public static OnGetTime OnGetTime;

        // The WPF side (Drasavo.UI.Components) shows a report in its FileViewerWindow and tells the theme.
        public static Action<string> OnLaunchReport;
        public static Func<string> OnGetApplicationTheme;

        private System.Diagnostics.Process pdfViewerProcess;

        #endregion


        #region Public Methods
        /// <summary>
        /// Uses the host-supplied clock when one is set and otherwise local time.
        /// </summary>
        public static DateTime GetTime()
        {
            if (OnGetTime == null)
                return DateTime.Now;
            else
                return OnGetTime();
        }
        #endregion

        #region Public Properties
        public string ReportsFolder { get; set; }
        public string ImagesFolder { get; set; }

        public string MergeReport(string[] filenames)
        {
            // The name is "DataImport" followed by the time as yyyyMMdd HHmmss, so two merges
            // within the same second share a file name.
            var mergedReportPath = Path.Combine(ReportsFolder,
                string.Format("DataImport{0}.pdf", GetTime().ToString("yyyyMMdd HHmmss")));

            PdfDocumentOptions documentOption = new PdfDocumentOptions();
            documentOption.PdfPageOrientation = ExpertPdf.MergePdf.PDFPageOrientation.Portrait;
            PDFMerge merger = new PDFMerge();
            merger.LicenseKey = "YOUR_PDF_MERGE_LICENSE_KEY";
            foreach (var fn in filenames)
            {
                // Blank entries and paths that do not exist are skipped.
                if (!string.IsNullOrWhiteSpace(fn) && File.Exists(fn))
                    merger.AppendPDFFile(fn);
			}
            AssertReportsFolder();

            System.Threading.Thread.Sleep(2000);
            merger.SaveMergedPDFToFile(mergedReportPath);
            return mergedReportPath;
        }

        public string GetFooterText()
        {
            return string.Format("Report Generated: {0} {1}",
        DateTime.UtcNow.ToString("yyyy MMMM dd HH:mm:ss"), csCopyright);
        }

        public void AssertReportsFolder()
        {
            if (!Directory.Exists(ReportsFolder))
                Directory.CreateDirectory(ReportsFolder);
        }

        public event ProgressChangedEventHandler ProgressChanged;

        public void NotifyProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (ProgressChanged != null)
            {
                ProgressChanged(sender, e);
            }
        }

        public void LaunchPDF(string filePath)
        {
            try
            {
                System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo();
                startInfo.Verb = "open";
                startInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Normal;
                startInfo.FileName = filePath;
                startInfo.UseShellExecute = true;
                startInfo.ErrorDialog = true;

                pdfViewerProcess = new System.Diagnostics.Process();
                pdfViewerProcess.StartInfo = startInfo;
                pdfViewerProcess.ErrorDataReceived += new System.Diagnostics.DataReceivedEventHandler(pdfViewerProcess_ErrorDataReceived);

                pdfViewerProcess.Start();
                // Blocks the calling thread for one second after the viewer starts.
                System.Threading.Thread.Sleep(1000);
            }
            catch (Exception ex)
            {
                ExceptionHandler eh = new ExceptionHandler(ex, "Error displaying merged pdf.");
            }
        }

        /// <summary>
        /// Merges the files first and then opens the merged result, not the inputs.
        /// </summary>
        public void LaunchPDF(string[] filenames)
        {
            var fileName = MergeReport(filenames);
			LaunchPDF(fileName);
		}

		/// <summary>
		/// Nothing happens when no host handler is set; unlike the builders, a failure here
		/// replaces LastError rather than adding to it.
		/// </summary>
		public void LaunchReport(string filePath)
		{
			try
			{
				OnLaunchReport?.Invoke(filePath);
			}
			catch (Exception ex)
			{
				var msg = "Error displaying merged pdf.";
				LastError = msg;
				ExceptionHandler eh = new ExceptionHandler(ex, msg);
			}
		}

		#endregion

		#region PDFViewerDelegates
		private void pdfViewerProcess_ErrorDataReceived(object sender, System.Diagnostics.DataReceivedEventArgs e)
        {

        }
        #endregion

        #region Private Members
        /// <summary>
        /// Reset to empty by the builders at the start of a run.
        /// </summary>
        public string LastError = string.Empty;

        private string csCopyright = string.Format("Copyright {0} Quamero",
                      DateTime.UtcNow.Year);


        #endregion
    }
}
