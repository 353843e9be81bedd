using Drasavo.Data.ENC.SQLDB;
using Drasavo.IO.NMEA;
using Drasavo.IO.NMEA.AlarmHandling;
using Drasavo.IO.NMEA.Instruments;
using Quamero.Sqlite;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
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

        // The BAM started by the panel's alarm panel (BAMCrcEnabled by default) takes an ACN over
        // UDP on port 9100: one with a wrong checksum is refused, the right one acknowledges the
        // alarm.
        [Fact]
        public void BAM_AcknowledgesOnlyAnACNWithTheRightChecksum()
        {
            string root = Path.Combine(Path.GetTempPath(), "bam023_" + Guid.NewGuid().ToString("N"));
            var panel = new InstrumentPanel(new S57DBManager(new FolderLookUp(root)));
            panel.Initialise(root);
            panel.RouterConfig.MulticastAddress = "224.0.0.1";
            panel.RouterConfig.BAMEnabled = true;
            panel.NmeaDBManager = new NMEA_DBManager(Path.Combine(root, "Database"));
            panel.StartUpGPS();
            panel.StartUpLoggers();
            // The BAM acknowledges through AlarmPanel.TheAlarmPanel, which the thread of an alarm
            // panel shut down by an earlier test clears when it ends, one cycle later.
            Thread.Sleep(AlarmPanel.SleepTicks);
            panel.StartAlarmPanel();
            IAlert alert = panel.GPSReceiver.SetAlarm(AlertType.InCorrectNMEA, "GNSS", "Position lost");
            string acn = new NmeaHelper().AddChecksum($"$INACN,120000.00,JTD,{(int)AlertType.InCorrectNMEA},{alert.Instance},A,C").TrimEnd();
            void Send(string sentence)
            {
                using (var udp = new UdpClient())
                {
                    byte[] data = Encoding.ASCII.GetBytes(sentence + "\r\n");
                    udp.Send(data, data.Length, "127.0.0.1", 9100);
                }
            }

            // With a BAM, an alarm is listed (and found by an ACN) once it is 5 seconds old; the
            // BAM reads its port every 3 seconds.
            Thread.Sleep(5500);
            Send(acn.Substring(0, acn.Length - 2) + (acn.EndsWith("00") ? "01" : "00"));
            Thread.Sleep(4000);
            Assert.Equal(AlertStatus.Set, alert.Status);

            Send(acn);
            for (int i = 0; i < 80 && alert.Status == AlertStatus.Set; i++) Thread.Sleep(100);
            Assert.Equal(AlertStatus.Acknowledged, alert.Status);
            panel.ShutDown();
            // The threads of the shut-down BAM and alarm panel end a cycle later; the next panel's
            // receivers wait for them.
            Thread.Sleep(AlarmPanel.SleepTicks);
        }

        // The CAM started by the panel's alarm panel reports a new alarm in an ALR on the port
        // above its own (9091): condition "A", acknowledge state "V", and a checksum over all of
        // the sentence as sent. Once acknowledged it reports acknowledge state "A".
        [Fact]
        public void CAM_SendsALR_UnacknowledgedThenAcknowledged_WithAValidChecksum()
        {
            string root = Path.Combine(Path.GetTempPath(), "cam023_" + Guid.NewGuid().ToString("N"));
            var panel = new InstrumentPanel(new S57DBManager(new FolderLookUp(root)));
            panel.Initialise(root);
            panel.RouterConfig.MulticastAddress = "224.0.0.1";
            panel.RouterConfig.CAMEnabled = true;
            panel.NmeaDBManager = new NMEA_DBManager(Path.Combine(root, "Database"));
            panel.StartUpGPS();
            panel.StartUpLoggers();
            Thread.Sleep(AlarmPanel.SleepTicks);
            panel.StartAlarmPanel();
            using (var listener = new UdpClient())
            {
                listener.ExclusiveAddressUse = false;
                listener.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                listener.Client.Bind(new IPEndPoint(IPAddress.Any, 9091));
                listener.JoinMulticastGroup(IPAddress.Parse("224.0.0.1"));
                listener.Client.ReceiveTimeout = 5000;
                string[] NextALR(int instance)
                {
                    IPEndPoint from = null;
                    while (true)
                    {
                        string sentence = Encoding.UTF8.GetString(listener.Receive(ref from)).TrimEnd();
                        string[] fields = sentence.Split(',');
                        if (fields[0].EndsWith("ALR") && fields[2] == instance.ToString("000"))
                        {
                            Assert.True(new NmeaHelper().ValidateCheckSum(sentence), sentence);
                            return fields;
                        }
                    }
                }

                IAlert alert = panel.GPSReceiver.SetAlarm(AlertType.InCorrectNMEA, "GNSS", "Position lost");
                string[] set = NextALR(alert.Instance);
                Assert.Equal("A", set[3].Trim());
                Assert.Equal("V", set[4].Trim());

                panel.GPSReceiver.AcknowledgeAlert(alert.Key);
                string[] acknowledged = NextALR(alert.Instance);
                Assert.Equal("A", acknowledged[4].Trim());
            }
            panel.ShutDown();
            Thread.Sleep(AlarmPanel.SleepTicks);
        }
    }
}
