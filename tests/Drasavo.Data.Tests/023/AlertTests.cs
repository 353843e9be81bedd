// Compiles once 023's instrument files are in the build (they wait for TrafficLight, UsageBand and
// ENCAccessType members, GPoint operators and the SyslogNet stand-in): rename to .cs then.
using Drasavo.IO.NMEA.AlarmHandling;
using Quamero.Sqlite;
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace Drasavo.Data.Tests.Part023
{
    [Collection("InstrumentPanel")]
    public class AlertTests
    {
        [Fact]
        public void Alarm_IsRaisedSilencedAcknowledgedAndLogged()
        {
            var db = new NMEA_DBManager(Path.Combine(Path.GetTempPath(), "al023_" + Guid.NewGuid().ToString("N")));
            var panel = new AlarmPanel(db);
            panel.InitialiseLogger();
            var handler = new AlertHandlerBase("Echo sounder", null);

            IAlert alert = handler.SetAlarm(AlertType.InCorrectNMEA, "SD", "Depth lost");
            Assert.Equal(AlertStatus.Set, alert.Status);
            handler.SilenceAlert(alert.Key);
            Assert.Equal(AlertStatus.Silence, alert.Status);
            handler.AcknowledgeAlert(alert.Key);
            Assert.Equal(AlertStatus.Acknowledged, alert.Status);

            for (int i = 0; i < 50 && db.AlarmHistory.Count < 3; i++) { Thread.Sleep(100); db.ClearCache(); }
            Assert.Equal(3, db.AlarmHistory.Count);
            panel.ShutDown();
        }
    }
}
