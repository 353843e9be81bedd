using Drasavo.Data.ENC.SQLDB;
using Drasavo.Data.ENC;
using Drasavo.IO.NMEA;
using Drasavo.IO.NMEA.Instruments;
using Drasavo.IO.Spatial;
using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

namespace Drasavo.Data.Tests.Part023
{
    [Collection("InstrumentPanel")]
    public class RouteMonitoringTests
    {
        // The panel's route monitor, given the chart database, an ENC cache and a 6 minute
        // look-ahead as MainControl.StartUpInstrumentsAsync gives them, looks 1 NM ahead of a ship
        // making 10 kn north (RMC over UDP) and asks the chart database for the cells there. The
        // chart checks behind it stay behind the licence gate.
        [Fact]
        public void LookAheadFromTheSettings_IsCheckedAgainstTheCharts()
        {
            string root = Path.Combine(Path.GetTempPath(), "rm023_" + Guid.NewGuid().ToString("N"));
            var db = new S57DBManager(new FolderLookUp(root));
            var panel = new InstrumentPanel(db);
            panel.Initialise(root);
            panel.RouterConfig.MulticastAddress = "224.0.0.1";
            panel.StartUpGPS();
            panel.StartUpManualFixing();
            GBounds asked = GBounds.Zeroed;
            bool complete = false;
            panel.FindByBounds = bounds => { asked = bounds; return db.FindByBounds(bounds).Select(db.GetENC).ToList(); };
            panel.StartUpRouteMonitoringDevice();
            var monitor = panel.RouteMonitoring;
            monitor.DBM = db;
            monitor.Cache = new Drasavo.Data.IHO.Cache(new S63Value("12345"), root, false);
            monitor.LookAheadUsingTime = true;
            monitor.LookAheadMinutes = 6;
            monitor.PropertyChanged += (s, e) => complete |= e.PropertyName == "MonitoringComplete";

            string rmc = new NmeaHelper().AddChecksum("$GPRMC,120000,A,5000.000,N,00000.000,E,010.0,000.0,131226,,,A").TrimEnd();
            for (int i = 0; i < 150 && !complete; i++)
            {
                if (i % 10 == 0)
                {
                    using (var udp = new UdpClient())
                    {
                        byte[] data = Encoding.ASCII.GetBytes(rmc + "\r\n");
                        udp.Send(data, data.Length, "127.0.0.1", (int)NmeaSensor.GNSS);
                    }
                }
                Thread.Sleep(100);
            }
            panel.ShutDown();

            Assert.True(complete);
            Assert.Equal(1852, monitor.ActiveLookAhead, 0);
            Assert.Equal(50 + 1852 / 111120.0, asked.top, 3);
            Assert.Empty(monitor.ErrorCells);
        }
    }
}
