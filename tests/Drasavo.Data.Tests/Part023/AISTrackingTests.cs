/*
 * Runs an InstrumentPanel with GPS, manual fixing and AIS started. A GPRMC sent over UDP places
 * own ship at 50N 000E. AIS sentences are injected straight into the receiver, and the tracker's
 * targets, CPA/TCPA, names and lost-target handling are checked. xUnit builds a new instance for
 * each test, so every test gets its own panel, and Dispose shuts it down.
 */
using Drasavo.IO.NMEA;
using Drasavo.IO.NMEA.AIS;
using Drasavo.IO.NMEA.AlarmHandling;
using Drasavo.IO.NMEA.Instruments;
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
    /// xUnit never runs classes of the same collection in parallel, so only one panel owns the
    /// ports at a time.
    /// </summary>
    [Collection("InstrumentPanel")]
    public class AISTrackingTests : IDisposable
    {
        private readonly InstrumentPanel panel;

        public AISTrackingTests()
        {
            panel = new InstrumentPanel(null);
            panel.Initialise(Path.Combine(Path.GetTempPath(), "ip023_" + Guid.NewGuid().ToString("N")));
            panel.RouterConfig.MulticastAddress = "224.0.0.1";
            panel.StartUpGPS();
            panel.StartUpManualFixing();
            panel.StartUpAIS();
            Thread.Sleep(300);
            // Own ship stopped at 50N 000E.
            string rmc = new NmeaHelper().AddChecksum("$GPRMC,120000,A,5000.000,N,00000.000,E,0.0,0.0,131226,,,A").TrimEnd();
            using (var udp = new UdpClient())
            {
                byte[] data = Encoding.ASCII.GetBytes(rmc + "\r\n");
                udp.Send(data, data.Length, "127.0.0.1", (int)NmeaSensor.GNSS);
            }
            // Waits at most 5 s (50 × 100 ms) for the fix. PositionReport_IsTrackedWithCPAAndTCPA
            // asserts that it arrived.
            for (int i = 0; i < 50 && panel.LastFix == null; i++) Thread.Sleep(100);
        }

        public void Dispose()
        {
            panel.ShutDown();
        }

        /// <summary>
        /// A 21-byte buffer holds the 168 bits of a type 1 report. The initializer sets the fields
        /// through the block's setters, and Encode wraps the bits as a sentence.
        /// </summary>
        private static string PositionReport(int mmsi, double lat, double lon, double cog, double sog)
        {
            var block = new CommonNavigationalBlock(new byte[21]) { AISMsgType = AISMsgType.Type01, MMSI = mmsi, Latitude = lat, Longitude = lon, COG = cog, SpeedOverGround = sog, HeadingTrue = (int)cog };
            return new AISMsg().Encode(block.Data);
        }

        private void Feed(string sentence)
        {
            // Goes straight into the receiver as a message from port "9030", without using a
            // socket.
            panel.AISReceiver.InjectPortMessage(new PortMessage() { Port = "9030", Message = sentence });
        }

        [Fact]
        public void PositionReport_IsTrackedWithCPAAndTCPA()
        {
            Assert.NotNull(panel.LastFix);
            // A target 0.1° east at 50N lies 6 NM × cos 50° ≈ 3.86 NM away. Heading 270 at 10 kn,
            // it steers straight at own ship, so CPA is near 0. It arrives after 3.86 / 10 = 0.386
            // h, or about 23.1 minutes.
            Feed(PositionReport(235000001, 50.0, 0.1, 270.0, 10.0));

            var target = (AISTarget)panel.AISReceiver.AISTracker.Targets.Single(t => t.MMSI == 235000001);
            // Range, CPA and TCPA are read only after ProcessTargets has run.
            panel.AISReceiver.AISTracker.ProcessTargets(DateTime.UtcNow);
            Assert.Equal(3.86, target.Range, 1);
            Assert.True(target.CPA < 0.05);
            Assert.Equal(23.1, target.TCPA, 0);
        }

        // Own ship 0.2° west of a stopped target across the 180° meridian, heading east at 10 kn,
        // meets it 12 NM ahead: TCPA is 1.2 hours, not in the past.
        [Fact]
        public void TCPA_AcrossTheDateLine_IsAhead()
        {
            var own = new VesselTarget { Fix = new Fix { GeogPosition = new Drasavo.Data.Navigation.GeogPosition(0.0, 179.9) }, Vector = new VesselVector { Course = 90.0, Speed = 10.0 } };
            var other = new VesselTarget { Fix = new Fix { GeogPosition = new Drasavo.Data.Navigation.GeogPosition(0.0, -179.9) }, Vector = new VesselVector { Course = 0.0, Speed = 0.0 } };

            Assert.Equal(1.2, new AISTarget("A").CalculateTCPA(own, other), 2);
        }

        [Fact]
        public void StaticAndVoyageData_NamesAKnownTarget()
        {
            // The position report comes first, so the target already exists when the static and
            // voyage data names it.
            Feed(PositionReport(351759000, 50.0, 0.1, 270.0, 10.0));
            Feed("!AIVDM,2,1,1,A,55?MbV02;H;s<HtKR20EHE:0@T4@Dn2222222216L961O5Gf0NSQEp6ClRp8,0*1C");
            Feed("!AIVDM,2,2,1,A,88888888880,2*25");

            var target = (AISTarget)panel.AISReceiver.AISTracker.Targets.Single(t => t.MMSI == 351759000);
            Assert.Equal("EVER DIADEM", target.VesselName);
            Assert.Equal("NEW YORK", target.Destination);
        }

        [Fact]
        public void ClassBReport_IsTracked()
        {
            Feed("!AIVDM,1,1,,A,B52K>;h00Fc>jpUlNV@ikwpUoP06,0*4C");

            Assert.Contains(panel.AISReceiver.AISTracker.Targets, t => t.MMSI == 338087471);
        }

        [Fact]
        public void SilentSart_RaisesTargetLost_AndASilentVesselIsDropped()
        {
            Feed(PositionReport(970000001, 50.0, 0.05, 0.0, 0.0));
            Feed(PositionReport(235000002, 50.0, 0.05, 0.0, 0.0));
            var tracker = panel.AISReceiver.AISTracker;

            // Processing at a time 10 s past the lost threshold makes both targets silent for long
            // enough. The 970 MMSI is kept, marked lost and alarmed, while the ordinary vessel is
            // removed.
            tracker.ProcessTargets(DateTime.UtcNow.AddSeconds(panel.RouterConfig.AisTargetLostSeconds + 10));

            Assert.Contains(tracker.AlarmDictionary.Values, a => a.Type == AlertType.TargetLost);
            Assert.Contains(tracker.Targets, t => t.MMSI == 970000001 && t.IsLost);
            Assert.DoesNotContain(tracker.Targets, t => t.MMSI == 235000002);
        }
    }
}
