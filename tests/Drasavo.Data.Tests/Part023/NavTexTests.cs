/*
 * Runs a NavTextReceiver end to end. The NRX sentences get checksums and are sent by UDP to
 * loopback on the port numbered by NmeaSensor.NavTex, and the test polls the NMEA database until
 * the assembled messages are stored. The first two tests check that split parts join into one
 * message, and that interleaved parts of two messages join separately. The third checks that
 * StartUP creates the NAVTEX receiver on the panel's alarm panel and still reaches the anchor
 * watch. All three bind shared ports and panel state, so each shuts its receiver and panel down
 * before the next runs.
 */
using Drasavo.Data.ENC.SQLDB;
using Drasavo.IO.NMEA;
using Drasavo.IO.NMEA.AlarmHandling;
using Drasavo.IO.NMEA.Instruments;
using Quamero.Sqlite;
using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

namespace Drasavo.Data.Tests.Part023
{
    /// <summary>
    /// Tests in this collection run one at a time, so they never bind the same UDP ports or touch
    /// the same panel state at once.
    /// </summary>
    [Collection("InstrumentPanel")]
    public class NavTexTests
    {
        [Fact]
        public void TwoNRXParts_AreStoredAsOneNavtexMessage()
        {
            var panel = new InstrumentPanel(null);
            // A fresh folder per run means the database starts empty, so the single-message
            // assertion can't be met by rows left from an earlier run.
            string root = Path.Combine(Path.GetTempPath(), "nt023_" + Guid.NewGuid().ToString("N"));
            panel.Initialise(root);
            panel.RouterConfig.MulticastAddress = "224.0.0.1";
            var db = new NMEA_DBManager(Path.Combine(root, "Database"));
            var receiver = new NavTextReceiver("NAVTEX", db);
            // Gives the receiver time to bind its socket before the first datagram is sent; a
            // datagram sent before that is lost.
            Thread.Sleep(300);
            var helper = new NmeaHelper();
            using (var udp = new UdpClient())
            {
                foreach (string s in new[] { "$CRNRX,002,001,07,IE69,1,135600,27,06,2001,241,3,A,NAVAREA I 123/01,GALE WARNING", "$CRNRX,002,002,07,IE69,1,135600,27,06,2001,241,3,A, SOLE 45N 012W" })
                {
                    // The sentences are written without a checksum, and AddChecksum appends it.
                    byte[] data = Encoding.ASCII.GetBytes(helper.AddChecksum(s));
                    // The enum value of the sensor doubles as the port number the receiver listens
                    // on.
                    udp.Send(data, data.Length, "127.0.0.1", (int)NmeaSensor.NavTex);
                    Thread.Sleep(1500);
                }
            }
            // Waits at most 30 rounds of 100 ms for an event to appear, calling ClearCache between
            // reads; the assertions run whether or not the wait succeeded.
            for (int i = 0; i < 30 && db.OtherEventHistory.Count == 0; i++) { Thread.Sleep(100); db.ClearCache(); }

            // Single throws if the two parts were stored as two messages or not at all, so this
            // line alone checks that they merged.
            NavTex navtex = db.NavTexList.Single();
            Assert.Equal("IE69", navtex.MessageCode);
            Assert.Contains("GALE WARNING SOLE 45N 012W", navtex.Message);
            Assert.Equal(1, db.AvailableNavTexMessageCount);
            // Shutting down both the receiver and the panel frees the NAVTEX port for the next
            // test in the collection.
            receiver.ShutDown();
            panel.ShutDown();
        }

        // Parts of two messages arriving interleaved are assembled per message.
        [Fact]
        public void InterleavedNRXPartsOfTwoMessages_AreStoredAsTwoMessages()
        {
            var panel = new InstrumentPanel(null);
            string root = Path.Combine(Path.GetTempPath(), "nt023_" + Guid.NewGuid().ToString("N"));
            panel.Initialise(root);
            panel.RouterConfig.MulticastAddress = "224.0.0.1";
            var db = new NMEA_DBManager(Path.Combine(root, "Database"));
            var receiver = new NavTextReceiver("NAVTEX", db);
            // The other NAVTEX tests' sockets on the same port close up to a second after their
            // receivers shut down.
            Thread.Sleep(1500);
            var helper = new NmeaHelper();
            using (var udp = new UdpClient())
            {
                foreach (string s in new[] {
                    "$CRNRX,002,001,07,IE69,1,135600,27,06,2001,241,3,A,NAVAREA I 123/01,GALE WARNING",
                    "$CRNRX,002,001,08,IE70,1,135700,27,06,2001,241,3,A,NAVAREA I 124/01,BUOY ADRIFT",
                    "$CRNRX,002,002,07,IE69,1,135600,27,06,2001,241,3,A, SOLE 45N 012W",
                    "$CRNRX,002,002,08,IE70,1,135700,27,06,2001,241,3,A, 50N 010W" })
                {
                    byte[] data = Encoding.ASCII.GetBytes(helper.AddChecksum(s));
                    udp.Send(data, data.Length, "127.0.0.1", (int)NmeaSensor.NavTex);
                    Thread.Sleep(1500);
                }
            }
            // Needs two recorded events here, one per assembled message, before the list is read.
            for (int i = 0; i < 30 && db.OtherEventHistory.Count < 2; i++) { Thread.Sleep(100); db.ClearCache(); }

            Assert.Equal(2, db.NavTexList.Count());
            Assert.Contains(db.NavTexList, n => n.MessageCode == "IE69" && n.Message.Contains("GALE WARNING SOLE 45N 012W"));
            Assert.Contains(db.NavTexList, n => n.MessageCode == "IE70" && n.Message.Contains("BUOY ADRIFT 50N 010W"));
            receiver.ShutDown();
            panel.ShutDown();
        }

        // With NAVTEX saved on, StartUP starts it on the loggers' database and every later stage
        // still runs. The multicast address points at this machine, so no router or receiver joins
        // a group (each join fails and is logged).
        [Fact]
        public void StartUP_WithNavtexOn_StartsNavtexAndTheStagesAfterIt()
        {
            string root = Path.Combine(Path.GetTempPath(), "ntst023_" + Guid.NewGuid().ToString("N"));
            // A chart database is given so that StartUP has one to work with, unlike the panels
            // built with null above.
            var panel = new InstrumentPanel(new S57DBManager(new FolderLookUp(root)));
            panel.Initialise(root);
            panel.RouterConfig.MulticastAddress = "127.0.0.1";
            panel.RouterConfig.NavTexEnabled = true;
            // Set before StartUP, since the NAVTEX receiver is started on this database.
            panel.NmeaDBManager = new NMEA_DBManager(Path.Combine(root, "Database"));

            panel.StartUP();

            Assert.NotNull(panel.NavTexReceiver);
            Assert.NotNull(panel.AnchorWatch);
            // Same proves the receiver reports to the panel's own alarm panel instance, not to a
            // copy or a new one.
            Assert.Same(panel.AlarmPanel, panel.NavTexReceiver.Monitor);
            panel.ShutDown();
            // The shut-down alarm panel's thread ends a cycle later and reads the static panel then;
            // the next test's panel waits for it.
            Thread.Sleep(AlarmPanel.SleepTicks);
        }
    }
}
