namespace Quamero.SkiaUI.Reporting
{
    using System.Collections.Generic;
    using Drasavo.Data.ENC.WebApiModel;
    using Drasavo.Data.General;
    using Drasavo.IO.NMEA.Instruments;

    /// <summary>
    /// The self-test items (device / result) for the self-test report and the status
    /// reporter, which build it with `new ReportHelper().GetSelfTestItems()`.
    /// </summary>
    public partial class ReportHelper
    {
        // --- ctor for callers that only read items and write no file

        public ReportHelper()
        {
        }

        // --- self test

        public List<SystemTest> GetSelfTestItems()
        {
            var list = new List<SystemTest>();
            try
            {
                var panel = InstrumentPanel.TheInstrumentPanel;
                list.Add(SelfTestItem("Instrument Panel", panel != null));
                if (panel != null)
                {
                    list.Add(SelfTestItem("Sensor Configuration", panel.RouterConfig != null));
                    list.Add(SelfTestItem("NMEA Database", panel.NmeaDBManager != null));
                    list.Add(SelfTestItem("Position Fix", panel.GetLatest() != null));
                    list.Add(SelfTestItem("Display Calibration", panel.GetIsCalibrated()));
                }
            }
            catch (System.Exception ex)
            {
                new ExceptionHandler(ex);
            }
            return list;
        }

        private static SystemTest SelfTestItem(string device, bool passed)
        {
            return new SystemTest() { Device = device, Result = passed ? "Passed" : "Failed" };
        }
    }
}
