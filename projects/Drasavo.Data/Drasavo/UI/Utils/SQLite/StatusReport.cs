/*
 * Builds a snapshot of ENC status from a database manager. RunENCStatusReport(dBManager) takes the
 * ENC collection from GetENCSWeb and stamps a header with the current UTC time and the entry
 * assembly version. It then counts ENCs that are on board, up to date, not up to date and
 * permitted, and stores each count as an int field and as text in the summary. The parameterless
 * RunENCStatusReport only returns whatever is in the static OnGetENCStatusReport. ReadFromStream
 * restores only the ENC collection from XML.
 */
using Drasavo.Data.API;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;

namespace Drasavo.UI.Utils.SQLite
{
    public class ENCStatusReport : AbstractXMLSerialisable
    {

        /// <summary>
        /// These public fields are written by XmlSerializer along with the properties.
        /// RunENCStatusReport fills them and copies each one as a string into ReportSummary.
        /// </summary>
        public int OnBoardCount = 0;
        public int OnBoardUptodateCount = 0;
        public int OnBoardNotUptodateCount = 0;
        public int PermittedCount = 0;


        public static ENCStatusReport RunENCStatusReport(Data.ENC.SQLDB.IENCSQLDBManager dBManager)
        {

            var encs = dBManager.GetENCSWeb();

            var statusReport = new ENCStatusReport();

            statusReport.ENCCollection = encs;

            statusReport.ReportHeader = new Data.ENC.WebApiModel.ReportHeader();
            statusReport.ReportSummary = new Data.ENC.WebApiModel.ReportSummary();

            DateTime CurrentTime = DateTime.UtcNow;
            string VersionId = Assembly.GetEntryAssembly().GetName().Version.ToString();

            // The time is UTC. No format provider is passed, so the month abbreviation follows the
            // current culture.
            statusReport.ReportHeader.ReportDate = string.Format("{0}", CurrentTime.ToString("dd-MMM-yyyy HH:mm:ss"));
            statusReport.ReportHeader.ProgramVersion = string.Format("{0}", VersionId);



            // The counts come from dBManager.ENCs, not from the collection GetENCSWeb returned.
            // OnBoardStatus decides the up-to-date split: statuses 1, 1, 2 give an up-to-date
            // count of 2 and a not-up-to-date count of 1. Any other status value falls in neither
            // count.
            statusReport.OnBoardCount = dBManager.ENCs.Where(e => e.IsOnBoard == true).Count();
            statusReport.OnBoardUptodateCount = dBManager.ENCs.Where(e => e.OnBoardStatus == 1).Count();
            statusReport.OnBoardNotUptodateCount = dBManager.ENCs.Where(e => e.OnBoardStatus == 2).Count();
            statusReport.PermittedCount = dBManager.ENCs.Where(e => e.HasPermit == true).Count();


            statusReport.ReportSummary.OnBoardCount = string.Format("{0}", statusReport.OnBoardCount);
            statusReport.ReportSummary.OnBoardUpToDateCount = string.Format("{0}", statusReport.OnBoardUptodateCount);
            statusReport.ReportSummary.OnBoardNoUpToDateCount = string.Format("{0}", statusReport.OnBoardNotUptodateCount);
            statusReport.ReportSummary.PermittedCount = string.Format("{0}", statusReport.PermittedCount);

            return statusReport;
        }


        /// <summary>
        /// Static slot shared by the whole process. The parameterless RunENCStatusReport reads it
        /// and returns it, or null when nothing has been assigned; it never builds a report itself.
        /// </summary>
        public static ENCStatusReport OnGetENCStatusReport { get; set; }


        public static ENCStatusReport RunENCStatusReport()
        {
            if (OnGetENCStatusReport != null)
                return OnGetENCStatusReport;
            else
                return null;
        }





        /// <summary>
        /// XmlSerializer needs this public parameterless constructor to create the instance it
        /// fills in ReadFromStream.
        /// </summary>
        public ENCStatusReport() { }

        public Data.ENC.WebApiModel.ReportHeader ReportHeader { get; set; }
        public Data.ENC.WebApiModel.ReportSummary ReportSummary { get; set; }

        public Data.ENC.WebApiModel.ENCCollection ENCCollection { get; set; }



        public override void ReadFromStream(System.IO.Stream fs)
        {
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(ENCStatusReport));
                ENCStatusReport statusreport;

                // A whole ENCStatusReport is deserialised, but only ENCCollection is copied onto
                // this instance, so header, summary and counts keep their current values. Any
                // failure, such as malformed XML, goes to ExceptionHandler and leaves this object
                // unchanged.
                statusreport = (ENCStatusReport)serializer.Deserialize(fs);

                this.ENCCollection = statusreport.ENCCollection;

            }
            catch (Exception e)
            {
                new Data.General.ExceptionHandler(e);
            }
        }

    }



    /// <summary>
    /// Groups the ENC status report with the access, track log and self-test reports. It holds data
    /// only and has no behaviour.
    /// </summary>
    public class SystemStatus
    {
        public ENCStatusReport ENCStatusReport { get; set; }
        public Data.ENC.WebApiModel.ENCAccessReport ENCAccessReport { get; set; }
        public Data.ENC.WebApiModel.TrackLogReport TrackLogReport { get; set; }
        public Data.ENC.WebApiModel.SelfTestReport SelfTestReport { get; set; }

    }
}
