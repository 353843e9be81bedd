using Drasavo.IO.NMEA;
using Drasavo.IO.NMEA.Instruments;
using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

namespace Drasavo.Data.Tests.Part023
{
    [Collection("InstrumentPanel")]
    public class ReceiverTests : IDisposable
    {
        private readonly InstrumentPanel panel;

        public ReceiverTests()
        {
            panel = new InstrumentPanel(null);
            panel.Initialise(Path.Combine(Path.GetTempPath(), "ip023_" + Guid.NewGuid().ToString("N")));
            panel.RouterConfig.MulticastAddress = "224.0.0.1";
        }

        public void Dispose()
        {
            panel.ShutDown();
        }

        private static void Send(NmeaSensor sensor, string sentence)
        {
            using (var udp = new UdpClient())
            {
                byte[] data = Encoding.ASCII.GetBytes(sentence + "\r\n");
                udp.Send(data, data.Length, "127.0.0.1", (int)sensor);
            }
        }

        private static bool WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 60 && !condition(); i++)
            {
                Thread.Sleep(100);
            }
            return condition();
        }

        [Fact]
        public void GGA_GivesTheFix_AndABadChecksumIsRejected()
        {
            panel.StartUpGPS();
            Thread.Sleep(300);

            Send(NmeaSensor.GNSS, "$GPGGA,123519,4807.038,N,01131.000,E,1,08,0.9,545.4,M,46.9,M,,*48");
            Thread.Sleep(2500);
            Assert.Null(panel.GPSReceiver.LastFix);

            Send(NmeaSensor.GNSS, "$GPGGA,123519,4807.038,N,01131.000,E,1,08,0.9,545.4,M,46.9,M,,*47");
            Assert.True(WaitFor(() => panel.GPSReceiver.LastFix != null));
            Assert.Equal(48.1173, panel.GPSReceiver.LastFix.GeogPosition.Latitude, 4);
            Assert.Equal(11.516667, panel.GPSReceiver.LastFix.GeogPosition.Longitude, 5);
        }

        [Fact]
        public void RMC_and_VTG_GiveCourseAndSpeed()
        {
            panel.StartUpGPS();
            Thread.Sleep(300);
            string rmc = new NmeaHelper().AddChecksum("$GPRMC,123519,A,4807.038,N,01131.000,E,022.4,084.4,230394,003.1,W,A").TrimEnd();
            Send(NmeaSensor.GNSS, rmc);
            // The fix is taken before its course and speed are set.
            Assert.True(WaitFor(() => panel.GPSReceiver.SOG > 0));
            Assert.Equal(22.4, panel.GPSReceiver.SOG, 1);
            Assert.Equal(84.4, panel.GPSReceiver.COG, 1);
        }

        // The RMC the GPS receiver rebuilds (sent on to the autopilot) keeps '.' decimals and its
        // 13 fields under a culture with a decimal comma.
        [Fact]
        public void RMC_RebuiltFromTheFix_KeepsItsFieldsUnderACommaCulture()
        {
            panel.StartUpGPS();
            Thread.Sleep(300);
            Send(NmeaSensor.GNSS, "$GPGGA,123519,4807.038,N,01131.000,E,1,08,0.9,545.4,M,46.9,M,,*47");
            Assert.True(WaitFor(() => panel.GPSReceiver.LastFix != null));
            panel.GPSReceiver.SOG = 22.4;
            panel.GPSReceiver.COG = 84.4;

            var culture = System.Globalization.CultureInfo.CurrentCulture;
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            string rmc;
            try
            {
                rmc = panel.GPSReceiver.GetRMCMessage();
            }
            finally
            {
                System.Globalization.CultureInfo.CurrentCulture = culture;
            }
            string[] fields = rmc.Split('*')[0].Split(',');
            Assert.Equal(14, fields.Length);
            Assert.Equal("4807.038000", fields[3]);
            Assert.Equal("22.4", fields[7]);
            Assert.Equal("84.4", fields[8]);
        }

        // A GNSS whose VTG has no course, with a gyro receiver that has no heading yet, still
        // gives a vessel vector with its speed.
        [Fact]
        public void VesselVector_WithoutCOGAndNoHeadingYet_GivesTheSpeed()
        {
            panel.StartUpGPS();
            panel.StartUpGyro();
            Thread.Sleep(1500);
            Send(NmeaSensor.GNSS, "$GPGGA,123519,4807.038,N,01131.000,E,1,08,0.9,545.4,M,46.9,M,,*47");
            Send(NmeaSensor.GNSS, new NmeaHelper().AddChecksum("$GPVTG,,T,,M,5.5,N,10.2,K,A").TrimEnd());
            // The VTG clears HasCOG before it sets the speed.
            Assert.True(WaitFor(() => panel.GPSReceiver.LastFix != null && panel.GPSReceiver.SOG > 0));
            Assert.False(panel.GPSReceiver.HasCOG);

            Assert.Equal(5.5, panel.VesselVector.Speed, 1);
        }

        // A GGA with a valid quality but no position is not taken as a fix: it raises the invalid
        // reading caution and the receiver is not marked as receiving.
        [Fact]
        public void GGA_WithoutAPosition_IsRejectedAsAnInvalidReading()
        {
            panel.StartUpGPS();
            // The other GPS tests' sockets on the same port close up to a second after their
            // panels shut down.
            Thread.Sleep(1500);
            Send(NmeaSensor.GNSS, new NmeaHelper().AddChecksum("$GPGGA,123519,,,,,1,08,0.9,545.4,M,46.9,M,,").TrimEnd());
            Assert.True(WaitFor(() => panel.GPSReceiver.AlarmDictionary.ContainsKey("FixQuality: GNSSGGA")));
            Assert.False(panel.GPSReceiver.IsReceiving);
            Assert.Null(panel.GPSReceiver.LastFix);
            // The next GPS test binds the same port: this receiver's socket is let close first.
            panel.ShutDownGPS();
            Thread.Sleep(1500);
        }

        // A UDP client set up again, as on a network change, still receives on its port.
        [Fact]
        public void UDPClient_InitialisedAgain_StillReceives()
        {
            var client = new NmeaUDPClient("127.0.0.1", 47501, 100);
            string received = null;
            client.OnDataRecieved += msg => received = msg.Message;
            client.InitialiseConnection();
            Thread.Sleep(300);
            client.InitialiseConnection();
            Thread.Sleep(300);
            using (var udp = new UdpClient())
            {
                byte[] data = Encoding.ASCII.GetBytes("$HEHDT,123.4,T*2B\r\n");
                udp.Send(data, data.Length, "127.0.0.1", 47501);
            }
            bool got = WaitFor(() => received != null);
            client.Close();
            Assert.True(got);
        }

        // A sentence that reaches the TCP client in two pieces comes out as one message.
        [Fact]
        public void TCPClient_SentenceSplitAcrossReads_IsPassedOnWhole()
        {
            var listener = new TcpListener(System.Net.IPAddress.Loopback, 47502);
            listener.Start();
            var client = new NmeaTCPClient("127.0.0.1", 47502, 50);
            var received = new System.Collections.Concurrent.ConcurrentQueue<string>();
            client.OnDataRecieved += msg => received.Enqueue(msg.Message.Trim());
            client.InitialiseConnection();
            using (var server = listener.AcceptTcpClient())
            {
                var stream = server.GetStream();
                byte[] first = Encoding.ASCII.GetBytes("$HEHDT,12");
                stream.Write(first, 0, first.Length);
                Thread.Sleep(500);
                byte[] rest = Encoding.ASCII.GetBytes("3.4,T*2B\r\n");
                stream.Write(rest, 0, rest.Length);
                WaitFor(() => received.Count > 0);
                Thread.Sleep(500);
            }
            client.Close();
            listener.Stop();
            Assert.Equal(new[] { "$HEHDT,123.4,T*2B" }, received.ToArray());
        }

        [Fact]
        public void HDT_GivesHeading()
        {
            panel.StartUpGyro();
            Thread.Sleep(300);
            Send(NmeaSensor.Gyro, "$HEHDT,123.4,T*2B");
            Assert.True(WaitFor(() => panel.HeadingReceiver.Heading != null && panel.HeadingReceiver.Heading.Reading > 0));
            Assert.Equal(123.4, panel.HeadingReceiver.Heading.Reading, 1);
        }

        // An HDT or HDM with an empty heading field does not replace the last heading with 0.
        [Fact]
        public void HDT_and_HDM_WithAnEmptyHeading_KeepTheLastHeading()
        {
            panel.StartUpGyro();
            // HDT_GivesHeading's gyro socket on the same port closes up to a second after its
            // panel shuts down.
            Thread.Sleep(1500);
            Send(NmeaSensor.Gyro, "$HEHDT,123.4,T*2B");
            Assert.True(WaitFor(() => panel.HeadingReceiver.Heading != null && panel.HeadingReceiver.Heading.Reading > 0));

            Send(NmeaSensor.Gyro, new NmeaHelper().AddChecksum("$HEHDT,,T").TrimEnd());
            Send(NmeaSensor.Gyro, new NmeaHelper().AddChecksum("$HEHDM,,M").TrimEnd());
            Thread.Sleep(2500);
            Assert.Equal(123.4, panel.HeadingReceiver.Heading.Reading, 1);
        }

        [Fact]
        public void DPT_GivesDepth()
        {
            panel.StartUpEchoSounder();
            Thread.Sleep(300);
            Send(NmeaSensor.EchoSounder, new NmeaHelper().AddChecksum("$SDDPT,12.5,-0.5").TrimEnd());
            Assert.True(WaitFor(() => panel.EchoSounderReceiver.Dpt != null));
            Assert.Equal(12.0, panel.EchoSounderReceiver.Dpt.Meters, 3);
        }

        [Fact]
        public void MWV_GivesWind()
        {
            panel.StartUpAnemometer();
            Thread.Sleep(300);
            Send(NmeaSensor.Anemometer, new NmeaHelper().AddChecksum("$IIMWV,045.0,R,12.5,N,A").TrimEnd());
            Assert.True(WaitFor(() => panel.AnemometerReciever.Wnd != null));
            Assert.Equal(45.0, panel.AnemometerReciever.Wnd.Angle);
            Assert.Equal(12.5, panel.AnemometerReciever.Wnd.Speed);
        }
    }
}
