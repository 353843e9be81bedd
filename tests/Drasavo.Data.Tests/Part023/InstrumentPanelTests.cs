using Drasavo.Data.ENC.SQLDB;
using Drasavo.IO.NMEA.AlarmHandling;
using Drasavo.IO.NMEA.Instruments;
using Quamero.Sqlite;
using System;
using System.IO;
using System.Threading;
using Xunit;

namespace Drasavo.Data.Tests.Part023
{
    [Collection("InstrumentPanel")]
    public class InstrumentPanelTests
    {
        // With sync enabled before any sync instance is assigned, StartUP still starts the loggers,
        // the alarm panel and every stage after them.
        [Fact]
        public void StartUP_WithSyncEnabledAndNoSyncInstance_StartsTheStagesAfterIt()
        {
            string root = Path.Combine(Path.GetTempPath(), "ipst023_" + Guid.NewGuid().ToString("N"));
            var panel = new InstrumentPanel(new S57DBManager(new FolderLookUp(root)));
            panel.Initialise(root);
            panel.RouterConfig.MulticastAddress = "127.0.0.1";
            panel.NmeaDBManager = new NMEA_DBManager(Path.Combine(root, "Database"));
            panel.QuameroSyncEnabled = true;

            panel.StartUP();

            Assert.NotNull(panel.VesselTrackLogger);
            Assert.NotNull(panel.AlarmPanel);
            Assert.NotNull(panel.InterceptionManager);
            panel.ShutDown();
            // The shut-down alarm panel's thread ends a cycle later and reads the static panel then;
            // the next test's panel waits for it.
            Thread.Sleep(AlarmPanel.SleepTicks);
        }
    }
}
