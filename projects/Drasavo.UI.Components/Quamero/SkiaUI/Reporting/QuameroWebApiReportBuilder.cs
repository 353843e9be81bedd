/*
 * Builds PDF reports for the web API screens under a Reports/WebAPI folder and opens them: the Run
 * methods gather rows from configuration, self-tests, licence data or logs passed in, hand them to
 * one of the Generate methods, and then pass the returned path to LaunchReport from the base
 * class. Each Generate method writes through a new ReportHelper to a fixed file name, so a new run
 * of the same report replaces the previous file. The alarm log reports also write a plain text
 * copy next to the PDF and open that copy instead in ECDIS mode. Errors are caught in some methods
 * and recorded in LastError and an ExceptionHandler rather than passed to the caller.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Drasavo.Data.ENC.OEMProcesses;
using Drasavo.Data.ENC.WebApiModel;
using Drasavo.Data.General;
using Drasavo.IO.NMEA.DataModel;
using Drasavo.IO.NMEA.Instruments;
using Drasavo.UI.Utils;
using Drasavo.UI.Utils.HelperClasses;
using Drasavo.Web.Client;
using System.Net.NetworkInformation;
using System.Text;

namespace Quamero.SkiaUI.Reporting
{
    public class QuameroWebApiReportBuilder : ReportBuilderBase
    {
        /// <summary>
        /// Report files go under rootFolder/Reports/WebAPI and images under rootFolder/Images.
        /// </summary>
        public QuameroWebApiReportBuilder(string rootFolder) : base()
        {
            this.ReportsFolder = Path.Combine(rootFolder, "Reports", "WebAPI");
            this.ImagesFolder = Path.Combine(rootFolder, "Images");
        }

        /// <summary>
        /// Collects device and value pairs for the configuration report in a fixed order: machine
        /// identity and licensing first, then the data folder, vessel dimensions and proxy
        /// settings, and finally any entries reported by the instrument panel's router.
        /// </summary>
        public void RunSystemConfigurationReport()
        {
            var list = new List<SystemConfiguration>();

            SystemConfiguration item = new SystemConfiguration();
            item.Device = "Machine ID";
            item.Configuration =  MachineInfo.MachineGUID;
            list.Add(item);

            item = new SystemConfiguration();
            item.Device = "USERPERMIT";
            item.Configuration =  AppConfig.Current.UserPermit;
            list.Add(item);

            item = new SystemConfiguration();
            item.Device = "Licence";
            item.Configuration =  AppConfig.Current.S63LicenceValidToString;
            list.Add(item);

            item = new SystemConfiguration();
            item.Device = "SENC Compiler Enabled";
            item.Configuration = AppConfig.Current.SencCompilerEnabled.ToString();
            list.Add(item);

            item = new SystemConfiguration();
            item.Device = "DataFolder";
            item.Configuration = AppConfig.Current.RootDataFolder;
            list.Add(item);

            item = new SystemConfiguration();
            item.Device = "VesselName";
            item.Configuration = AppConfig.Current.VesselName;
            list.Add(item);

            item = new SystemConfiguration();
            item.Device = "Lengh";
            // For numeric settings System.Convert.ToString uses the current culture, so decimal
            // separators follow the machine's settings.
            item.Configuration = System.Convert.ToString(AppConfig.Current.VesselLength);
            list.Add(item);

            item = new SystemConfiguration();
            item.Device = "Beam";
            item.Configuration = System.Convert.ToString(AppConfig.Current.VesselBeam);
            list.Add(item);

            item = new SystemConfiguration();
            item.Device = "Draught";
            item.Configuration = System.Convert.ToString(AppConfig.Current.VesselDraught);
            list.Add(item);

            item = new SystemConfiguration();
            item.Device = "Conning FWD";
            item.Configuration = System.Convert.ToString(AppConfig.Current.VesselConningFwdAft);
            list.Add(item);

            item = new SystemConfiguration();
            item.Device = "Conning Centre";
            item.Configuration = System.Convert.ToString(AppConfig.Current.VesselConningCentre);
            list.Add(item);



            item = new SystemConfiguration();
            item.Device = "ProxyAddress";
            item.Configuration = System.Convert.ToString(AppConfig.Current.ProxyAddress);
            list.Add(item);

            item = new SystemConfiguration();
            item.Device = "ProxyPort";
            item.Configuration = System.Convert.ToString(AppConfig.Current.ProxyPort);
            list.Add(item);

            item = new SystemConfiguration();
            item.Device = "ProxyUsername";
            item.Configuration = System.Convert.ToString(AppConfig.Current.ProxyUsername);
            list.Add(item);

            item = new SystemConfiguration();
            item.Device = "ProxyUse";
            item.Configuration = System.Convert.ToString(AppConfig.Current.ProxyUse);
            list.Add(item);


            // Router entries are only added when an instrument panel exists; otherwise the report
            // holds just the application settings.
            if (InstrumentPanel.TheInstrumentPanel != null)
            {
                var results = InstrumentPanel.TheInstrumentPanel.RouterConfig.GetsSystemConfiguration();
                list.AddRange(results);
            }

            string report = GenerateWebApiSystemConfigurationReport(list, "System Configuration Report");
            this.LaunchReport(report);
        }

        /// <summary>
        /// Starts from the local self-test items and, outside ECDIS mode with a network available,
        /// puts the licence entries from the OEM web API in front of them before building the
        /// report.
        /// </summary>
        public void RunSelfTestReport()
        {
            var list = new ReportHelper().GetSelfTestItems();

            try
            {
                if (!AppConfig.Current.IsEcdisMode && NetworkInterface.GetIsNetworkAvailable())
                {
                    var web_client = new OEMClient(AppConfig.Current.OEMWebAPI, OEMClient.DefaultUserName, OEMClient.DefaultPassword, AppConfig.Current.RootDataFolder);
                    var licenceInfo = web_client.GetLicenceInfo(AppConfig.Current.MachineID);
                    foreach (var item in licenceInfo)
                    {
                        // Inserting each entry at index 0 puts the licence rows above the
                        // self-test rows, but in the reverse of the order the web API returned
                        // them.
                        list.Insert(0, new SystemTest
                        {
                            Device = item.Key,
                            Result = item.Value
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                // A failed licence lookup is only logged; the report is still built from the local
                // self-test items and any licence rows inserted before the failure.
                new ExceptionHandler(ex, "Exception in Self Test Report, probably connection related.");
            }

            string report = GenerateWebApiSelfTestReport(list, "Self Test Report");
            this.LaunchReport(report);
        }

        /// <summary>
        /// Nothing is built or opened when no instrument panel exists, even though the log entries
        /// are passed in.
        /// </summary>
        public void RunENCUsageReport(List<ENCAccessLog> result)
        {
            if (InstrumentPanel.TheInstrumentPanel != null)
            {
                var list = result;

                string report = GenerateWebApiENCAccessLogReport(list, "ENC Access Report");
                this.LaunchReport(report);
            }
        }

        /// <summary>
        /// Writes the PDF alarm report, then a text copy with the same name and a .txt extension,
        /// one line per entry, and opens the text copy in ECDIS mode or the PDF otherwise.
        /// </summary>
        public void RunENCAlarmLogReport(List<AlarmLog> result)
        {
            try
            {
                string report = GenerateWebApiAlarmLogReport(result, "Alert Report");

                string pdfFilePath = Path.ChangeExtension(report, ".txt");

                StringBuilder stringBuilder = new StringBuilder();

                foreach (var item in result)
                {
                    // Each line is date, device padded to 20 characters and message, so a device
                    // "GPS1" is followed by 16 spaces and messages line up; longer device names
                    // are not cut and push the message right.
                    stringBuilder.AppendLine(String.Format("{0} {1} {2}", item.DateTime.ToString(), item.Device.PadRight(20), item.Message));
                }

                using (StreamWriter writer = File.CreateText(pdfFilePath))
                {
                    writer.Write(stringBuilder.ToString());
                }


                if (AppConfig.Current.IsEcdisMode)
                {
                    this.LaunchReport(pdfFilePath);

                }
                else
                {
                    this.LaunchReport(report);
                }

            }
            catch (Exception ex)
            { LastError = ex.Message; new ExceptionHandler(ex); }

        }

        /// <summary>
        /// Same steps as the alarm log report but for alarm history entries, using RaisedTime and
        /// Device_ID; it writes to the same AlarmLogReport.pdf and .txt files, so each run replaces
        /// whichever alarm report came before.
        /// </summary>
        public void RunENCAlarmLogHistoryReport(List<IAlarmHistory> result)
        {
            try
            {
                string report = GenerateWebApiAlarmLogHistoryReport(result, "Alert Report");

                string pdfFilePath = Path.ChangeExtension(report, ".txt");

                StringBuilder stringBuilder = new StringBuilder();

                foreach (var item in result)
                {
                    stringBuilder.AppendLine(String.Format("{0} {1} {2}", item.RaisedTime.ToString(), item.Device_ID.PadRight(20), item.Message));
                }

                using (StreamWriter writer = File.CreateText(pdfFilePath))
                {
                    writer.Write(stringBuilder.ToString());
                }


                if (AppConfig.Current.IsEcdisMode)
                {
                    this.LaunchReport(pdfFilePath);

                }
                else
                {
                    this.LaunchReport(report);
                }

            }
            catch (Exception ex)
            { LastError = ex.Message; new ExceptionHandler(ex); }

        }


        public string BuildWebApiCoverPageReport()
        {
            return string.Empty;
        }

        /// <summary>
        /// Builds the ENC report at ENCReport.pdf by passing a new helper to
        /// GenerateWebApiENCReport, then returns that file's path.
        /// </summary>
        public string CoverWebApiENCReport(List<ENC> items, string title)
        {
            var path = Path.Combine(this.ReportsFolder, "ENCReport.pdf");
            var report = new ReportHelper(path);
            GenerateWebApiENCReport(report, items, title);
            return path;
        }

        /// <summary>
        /// Takes the helper from the caller, so the output path is whatever that helper was created
        /// with.
        /// </summary>
        public void GenerateWebApiENCReport(ReportHelper reportHelper, List<ENC> items, string title)
        {

            reportHelper.CreateReport(items, title);
        }

        public string CoverWebApiENCReport(List<ENCAccessLog> items, string title)
        {
            return string.Empty;
        }


        /// <summary>
        /// Like the other Generate methods except the self-test one, this does not catch errors
        /// from the helper, so a failure reaches the caller.
        /// </summary>
        public string GenerateWebApiENCAccessLogReport(List<ENCAccessLog> items, string title)
        {
            var path = Path.Combine(this.ReportsFolder, "ENCAccessReport.pdf");
            var report = new ReportHelper(path);
            report.CreateReport(items, title);
            return path;
        }


        public string GenerateWebApiVesselTrackReport(List<VesselTrack> items, string title)
        {
            var path = Path.Combine(this.ReportsFolder, "VesselTrackReport.pdf");
            var report = new ReportHelper(path);
            report.CreateReport(items, title);
            return path;
        }

        public string GenerateWebApiAlarmLogReport(List<AlarmLog> items, string title)
        {
            var path = Path.Combine(this.ReportsFolder, "AlarmLogReport.pdf");
            var report = new ReportHelper(path);
            report.CreateReport(items, title);
            return path;
        }

        public string GenerateWebApiAlarmLogHistoryReport(List<IAlarmHistory> items, string title)
        {
            var path = Path.Combine(this.ReportsFolder, "AlarmLogReport.pdf");
            var report = new ReportHelper(path);
            report.CreateReport(items, title);
            return path;
        }

        public string GenerateWebApiSystemConfigurationReport(List<SystemConfiguration> items, string title)
        {
            var path = Path.Combine(this.ReportsFolder, "SystemConfigurationReport.pdf");
            var report = new ReportHelper(path);
            report.CreateReport(items, title);
            return path;
        }

        /// <summary>
        /// Unlike the other Generate methods, failures here are caught, recorded in LastError and
        /// passed to ExceptionHandler, and the path is returned anyway, so the caller still
        /// launches whatever file is at that path.
        /// </summary>
        public string GenerateWebApiSelfTestReport(List<SystemTest> items, string title)
        {
            var path = Path.Combine(this.ReportsFolder, "SystemTestReport.pdf");
            try
            {
                var report = new ReportHelper(path);
                report.CreateReport(items, title);
            }
            catch (Exception e)
            {
                var error = string.Format("Error building {0} Error:{1}", path, e.Message);
                LastError = error;
                new ExceptionHandler(e, error);
            }

            return path;
        }
    }

}
