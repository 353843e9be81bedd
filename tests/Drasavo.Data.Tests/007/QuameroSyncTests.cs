using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Drasavo.Data.ENC.SQLDB;
using Drasavo.Data.ENC.WebApiModel;
using Drasavo.IO.NMEA.Exec;
using Drasavo.IO.NMEA.IEC61162;
using Drasavo.IO.NMEA.Instruments;
using Quamero.SkiaUI.Reporting;
using Xunit;
using Constants = Drasavo.IO.NMEA.IEC61162.Constants;

namespace Drasavo.Data.Tests.Part007
{
    [Collection("InstrumentPanel")]
    public class QuameroSyncTests
    {
        // QuameroSync sends a file as a BIM BinaryImageMessage typed by its SyncType and carrying the
        // path relative to the data root; the receiving station rebuilds it with BinaryMessageBuilder
        // and reads the type (DataType) and path (StatusInfo) in ProcessCompleteMessage. The sender is
        // not this station (an InstrumentPanel of another test makes this station EC0001).
        [Fact]
        public void SyncMessageIsEncodedIntoDatagramsAndDecodedBack()
        {
            byte[] data = Enumerable.Range(0, 5000).Select(i => (byte)(i * 7)).ToArray();
            var msg = new BinaryImageMessage(data, HeaderToken.BIM, SyncType.Jeix.ToString(),
                60026, "\\ENC\\GB123456.jeix", "EC0042", Constants.NoIDentifier);
            Assert.True(msg.DataGrams.Count > 1);

            var builder = new BinaryMessageBuilder();
            builder.OnSendACKMessage += d => { };
            byte[] received = null;
            string type = null, path = null;
            builder.OnProcessCompleteMessage += (id, bytes) =>
            {
                received = bytes;
                type = builder.DataType[id];
                path = builder.StatusInfo[id];
            };
            foreach (var dataGram in msg.DataGrams)
            {
                builder.ProcessMessage(dataGram.DataGramPart, true);
            }

            Assert.Equal(data, received);
            Assert.Contains(SyncType.Jeix.ToString(), type);
            // SyncFile trims the leading separator before joining the path to its root folder.
            Assert.Equal("ENC\\GB123456.jeix", path.TrimStart('\\'));
        }

        // A station receives a file that another station sends as QuameroSync's out file queue
        // builds it, and writes it under its data root. The station is joined as
        // BindingHelper.BindQuameroSync joins it, over the chart database and the SencCompiler that
        // GlobeViewer gives it, with the ENCSync setting and automatic file transfer on. The
        // datagrams reach its port on 127.0.0.1; its acknowledgements, which would go to the group
        // by the default route, are dropped.
        [Fact]
        public void FileSentByAnotherStation_IsReceived()
        {
            string root = Directory.CreateTempSubdirectory().FullName;
            var db = new S57DBManager(new FolderLookUp(root));
            new SencCompiler(db);
            var panel = new InstrumentPanel(db);
            panel.Initialise(root);
            using (var probe = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                panel.RouterConfig.DataTransferPort = ((IPEndPoint)probe.Client.LocalEndPoint).Port;
            }
            panel.RouterConfig.QuameroSyncMulticastAddress = "224.0.0.1";
            var sync = new QuameroSync(panel.NmeaDBManager, db, panel.RouterConfig) { AutomaticFileTransferEnabled = true };
            panel.QuameroSync = sync;
            panel.QuameroSyncEnabled = true;
            sync.BinaryMessageBuilder.OnSendACKMessage = null;
            int port = panel.RouterConfig.DataTransferPort;
            byte[] file = Enumerable.Range(0, 40000).Select(i => (byte)(i * 13)).ToArray();
            var msg = new BinaryImageMessage(file, HeaderToken.BIM, SyncType.General.ToString(),
                (ushort)port, "\\note.bin", "EC0042", Constants.DestID, 32768);
            string received = Path.Combine(root, "note.bin");
            try
            {
                using (var udp = new UdpClient())
                {
                    foreach (var dataGram in msg.DataGrams)
                    {
                        udp.Send(dataGram.DataGramPart, dataGram.DataGramPart.Length, "127.0.0.1", port);
                    }
                }
                for (int i = 0; i < 50 && !(File.Exists(received) && new FileInfo(received).Length == file.Length); i++) Thread.Sleep(100);
            }
            finally
            {
                panel.ShutDown();
            }

            Assert.Equal(file, File.ReadAllBytes(received));
        }

        // StatusReporter.LogSelfTestReport stores the self-test items as a SelfTestReport XML row.
        [Fact]
        public void SelfTestReportHoldsTheSelfTestItems()
        {
            var report = new SelfTestReport() { Items = new ReportHelper().GetSelfTestItems() };

            var read = new SelfTestReport();
            read.ReadFromStream(new System.IO.MemoryStream(System.Text.Encoding.UTF8.GetBytes(report.AsString())));

            Assert.Contains(read.Items, i => i.Device == "Instrument Panel" && (i.Result == "Passed" || i.Result == "Failed"));
        }
    }
}
