/*
 * Builds a snapshot report of ENC records from an IENCSQLDBManager. The report holds a header with
 * the UTC time and the entry assembly's version, four counts kept as public int fields, the same
 * counts copied as strings into ReportSummary, and the web-model ENC collection. A static property
 * lets other code supply a prepared report, and ReadFromStream restores the ENC collection from
 * XML. SystemStatus groups this report with three other reports.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using Drasavo.Data.ENC.SQLDB;
using Drasavo.Data.ENC.WebApiModel;
using Drasavo.Data.General;

namespace Quamero.Sqlite
{
    [Serializable]
    public class ENCStatusReport : Drasavo.Data.API.AbstractXMLSerialisable
    {
        /// <summary>
        /// The four int counts are also written as strings into ReportSummary by
        /// RunENCStatusReport, so the two sets must be updated together to stay consistent.
        /// </summary>
        public int OnBoardCount;
        public int OnBoardUptodateCount;
        public int OnBoardNotUptodateCount;
        public int PermittedCount;

        public static ENCStatusReport RunENCStatusReport(IENCSQLDBManager dBManager)
        {
            var ens = dBManager.GetENCSWeb();
            var er = new ENCStatusReport();
            er.ENCCollection = ens;
            er.ReportHeader = new ReportHeader();
            er.ReportSummary = new ReportSummary();
            var ct = DateTime.UtcNow;
            var programVersion = Assembly.GetEntryAssembly().GetName().Version.ToString();
            // The timestamp is UTC, formatted as two-digit day, abbreviated month name, four-digit
            // year and 24-hour time.
            er.ReportHeader.ReportDate = $"{ct.ToString("dd-MMM-yyyy HH:mm:ss")}";
            er.ReportHeader.ProgramVersion = $"{programVersion}";

            // Each count is a separate pass over dBManager.ENCs. OnBoardStatus 1 feeds the
            // up-to-date count and 2 the not-up-to-date count, while any other status falls into
            // neither, so those two need not add up to OnBoardCount.
            er.OnBoardCount = dBManager.ENCs.Where(e=>e.IsOnBoard==true).Count();
            er.OnBoardUptodateCount = dBManager.ENCs.Where(e=> e.OnBoardStatus ==1).Count();
            er.OnBoardNotUptodateCount = dBManager.ENCs.Where(e=> e.OnBoardStatus ==2).Count();
            er.PermittedCount = dBManager.ENCs.Where(e=> e.HasPermit ==true).Count();

            er.ReportSummary.OnBoardCount = $"{er.OnBoardCount}";
            er.ReportSummary.OnBoardUpToDateCount = $"{er.OnBoardUptodateCount}";
            er.ReportSummary.OnBoardNoUpToDateCount = $"{er.OnBoardNotUptodateCount}";
            er.ReportSummary.PermittedCount = $"{er.PermittedCount}";

            return er;
        }

        public static ENCStatusReport OnGetENCStatusReport{ get; set; }
        /// <summary>
        /// Returns whatever was assigned to OnGetENCStatusReport, or null when nothing was
        /// assigned.
        /// </summary>
        public static ENCStatusReport RunENCStatusReport()
        {
            if(OnGetENCStatusReport!=null)
            {
                return OnGetENCStatusReport;
            }
            return null;
        }
        public ENCStatusReport() : base()
        {
        }

        public ReportHeader ReportHeader { get; set; }
        public ReportSummary ReportSummary { get; set; }
        public ENCCollection ENCCollection { get; set; }

        public override void ReadFromStream(Stream fs)
        {
            try
            {
                XmlSerializer xs = new XmlSerializer(typeof(ENCStatusReport));

                // Only ENCCollection is copied from the deserialised object, so this instance
                // keeps its own header, summary and counts. Exceptions are handed to
                // ExceptionHandler and not rethrown.
                var n = (ENCStatusReport)xs.Deserialize(fs);
                this.ENCCollection = n.ENCCollection;

            }
            catch (Exception ex)
            {
                var q = new ExceptionHandler(ex);
            }
        }
    }

    

    [Serializable]
    public class SystemStatus
    {
        public ENCStatusReport ENCStatusReport { get; set; }
        public ENCAccessReport ENCAccessReport { get; set; }
        public TrackLogReport TrackLogReport { get; set; }
        public SelfTestReport SelfTestReport { get; set; }
    }
}
