/*
 * Checks that a ManualFixingDevice built while the logbook callback returns null takes its
 * dead-reckoning position from the own-ship point just logged, at 50.5N 1.25W.
 */
using Drasavo.Data.ENC.SQLDB;
using Drasavo.Data.Navigation;
using Drasavo.IO.NMEA;
using Drasavo.IO.NMEA.Exec;
using Drasavo.IO.NMEA.Instruments;
using Quamero.Sqlite;
using System;
using System.IO;
using Xunit;

namespace Drasavo.Data.Tests.Part023
{
    /// <summary>
    /// xUnit runs test classes that share this collection one after another, because they share
    /// static InstrumentPanel state.
    /// </summary>
    [Collection("InstrumentPanel")]
    public class ManualFixingTests
    {
        // With no logbook entry, dead reckoning starts from the last own-ship track point.
        [Fact]
        public void NoLogbookEntry_DRStartsFromTheLastTrackPoint()
        {
            string root = Path.Combine(Path.GetTempPath(), "mfix023_" + Guid.NewGuid().ToString("N"));
            var panel = new InstrumentPanel(new S57DBManager(new FolderLookUp(root)));
            panel.Initialise(root);
            panel.NmeaDBManager = new NMEA_DBManager(Path.Combine(root, "Database"));
            // The loggers must be started so VesselTrackLogger exists before the track point is
            // logged.
            panel.StartUpLoggers();
            panel.VesselTrackLogger.Track(VesselTrackLogger.csOwnShip, new GeogPosition(50.5, -1.25, true), DateTime.UtcNow, 90, 0, "GPS1");
            InstrumentPanel.OnGetLogbookItem = () => null;
            try
            {
                var device = new ManualFixingDevice(panel);

                Assert.NotNull(device.DR);
                Assert.Equal(50.5, device.DR.GeogPosition.Latitude, 6);
                Assert.Equal(-1.25, device.DR.GeogPosition.Longitude, 6);
            }
            finally
            {
                // OnGetLogbookItem is static, so it is reset here to keep the null callback from
                // leaking into later tests.
                InstrumentPanel.OnGetLogbookItem = null;
                panel.ShutDown();
            }
        }
    }
}
