/*
 * Checks that an own-ship point written through VesselTrackLogger into a temporary NMEA_DBManager
 * database is read back by GetShipTrack under the lower-case name "ownship". The logger's write is
 * awaited by polling the database before the logger is shut down.
 */
using Drasavo.Data.Navigation;
using Drasavo.IO.NMEA;
using Quamero.Sqlite;
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace Drasavo.Data.Tests.Part023
{
    public class TrackLogTests
    {
        // The status reporter asks for the track of "ownship"; the logger stores it as "Ownship".
        [Fact]
        public void OwnShipTrackLoggedIsFoundUnderTheReportersName()
        {
            var db = new NMEA_DBManager(Path.Combine(Path.GetTempPath(), "trk023_" + Guid.NewGuid().ToString("N")));
            var logger = new VesselTrackLogger(db, 60);
            logger.InitialiseLogger();
            logger.Track(VesselTrackLogger.csOwnShip, new GeogPosition(50.5, -1.25, true), DateTime.UtcNow, 90, 10, "GPS1");
            // Polls at most 100 times, 100 ms apart (about ten seconds), clearing the database
            // cache between checks so TrackHistory is re-read.
            for (int i = 0; i < 100 && db.TrackHistory.Count == 0; i++) { Thread.Sleep(100); db.ClearCache(); }
            logger.ShutDown();

            var track = db.GetShipTrack("ownship", 1).ToList();
            Assert.Single(track);
            Assert.Equal("GPS1", track[0].Source);
        }
    }
}
