/*
 * Starts a panel with GPS, manual fixing and ARPA, then feeds it an own-ship RMC, a TTM and a TLL
 * over UDP. It checks that two ARPA targets are tracked, that the TTM target is placed from range
 * and bearing, and that a TTM with lost status marks it lost. A second test checks
 * InterceptCourseCalculator on two ships closing head-on.
 */
using Drasavo.IO.NMEA;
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
    [Collection("InstrumentPanel")]
    public class ARPATests
    {
        [Fact]
        public void TTM_and_TLL_AreTracked_AndALostTTMMarksTheTargetLost()
        {
            var panel = new InstrumentPanel(null);
            panel.Initialise(Path.Combine(Path.GetTempPath(), "ar023_" + Guid.NewGuid().ToString("N")));
            panel.RouterConfig.MulticastAddress = "224.0.0.1";
            panel.StartUpGPS();
            panel.StartUpManualFixing();
            panel.StartUpARPA();
            Thread.Sleep(300);
            var helper = new NmeaHelper();
            using (var udp = new UdpClient())
            {
                // Adds the checksum, sends to the port numbered by the sensor, and waits 1.5 s so
                // that each sentence is handled before the next. The RMC must therefore arrive
                // before the TTM is resolved.
                void Send(NmeaSensor sensor, string s)
                {
                    byte[] data = Encoding.ASCII.GetBytes(helper.AddChecksum(s));
                    udp.Send(data, data.Length, "127.0.0.1", (int)sensor);
                    Thread.Sleep(1500);
                }
                Send(NmeaSensor.GNSS, "$GPRMC,120000,A,5000.000,N,00000.000,E,0.0,0.0,131226,,,A");
                // Range 2.0 at 090 T from own ship, status T.
                Send(NmeaSensor.ARPA, "$RATTM,01,2.0,090.0,T,10.0,270.0,T,0.1,12.0,N,TGT1,T,,120000.00,A");
                Send(NmeaSensor.ARPA, "$RATLL,02,5030.000,N,00100.000,E,TGT2,120000.00,T,");
            }
            var tracker = panel.ARPAReceiver.ARPATracker;
            Assert.Equal(2, tracker.Targets.Count());
            var ttmTarget = tracker.Targets.Single(t => !t.IsLost && t.Data is TTM);
            Assert.Equal(50.0, ttmTarget.Fix.GeogPosition.Latitude, 2);
            // 2 NM east at 50N is 2 / 60 / cos 50° ≈ 0.052° of longitude.
            Assert.Equal(0.052, ttmTarget.Fix.GeogPosition.Longitude, 2);

            // The same target number with status L instead of T is passed straight to Track, which
            // should mark the existing target lost.
            tracker.Track(new TTM((NMEA.NMEAStandardSentence)NMEA.NMEAParser.Parse("$RATTM,01,2.0,090.0,T,10.0,270.0,T,0.1,12.0,N,TGT1,L,,120000.00,A*00")));
            Assert.True(ttmTarget.IsLost);
            panel.ShutDown();
        }

        // A target 1 NM north closing at own ship's speed is met half way, 3 minutes on.
        [Fact]
        public void Intercept_AtEqualSpeeds_MeetsTheTargetHalfWay()
        {
            var own = new VesselTarget { Fix = new Fix { GeogPosition = new Drasavo.Data.Navigation.GeogPosition(50.0, 0.0) }, Vector = new VesselVector { Course = 0.0, Speed = 10.0 } };
            var target = new VesselTarget { Fix = new Fix { GeogPosition = new Drasavo.Data.Navigation.GeogPosition(50.0 + 1.0 / 60, 0.0) }, Vector = new VesselVector { Course = 180.0, Speed = 10.0 } };

            // The ships close at 20 kn over 1 NM, so they meet after 1 / 20 h = 180 s, 0.5 NM
            // north of own ship, at 50 + 0.5/60°.
            Interception intercept = InterceptCourseCalculator.GetIntercept(target, own);

            Assert.True(intercept.HasSolution);
            Assert.Equal(50.0 + 0.5 / 60, intercept.Position.Latitude, 3);
            Assert.Equal(180.0, intercept.Time, 0);
        }
    }
}
