using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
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
            var (panel, sync) = NewStation(root, "224.0.0.1");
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

        // A station sends a file of three datagrams and then a small file, as OnSyncFile queues them,
        // to a second station, which rebuilds them with BinaryMessageBuilder and acknowledges with the
        // acknowledgement that the builder makes. The sending station is joined as in the test above;
        // its group address is this machine, so it joins no group (the join fails and is logged) and
        // its datagrams reach the second station's socket on 127.0.0.1, which answers to the address
        // they came from. Both stations share the process-wide Constants.SrcID, so the second station
        // sees the ids of the headers with this station's and its own (EC0002) swapped.
        [Fact]
        public void FileOfSeveralDatagrams_IsAcknowledgedAndSentOnce_ThenTheNextFileArrives()
        {
            string root = Directory.CreateTempSubdirectory().FullName;
            var (panel, sync) = NewStation(root, "127.0.0.1");
            byte[] first = Enumerable.Range(0, 80 * 1024).Select(i => (byte)(i * 13)).ToArray();
            byte[] second = Enumerable.Range(0, 3000).Select(i => (byte)(i * 7)).ToArray();
            File.WriteAllBytes(Path.Combine(root, "first.bin"), first);
            File.WriteAllBytes(Path.Combine(root, "second.bin"), second);
            var received = new List<(string Path, byte[] Data)>();
            var builder = new BinaryMessageBuilder();
            builder.OnProcessCompleteMessage += (id, bytes) => received.Add((builder.StatusInfo[id].TrimStart('/', '\\'), bytes));
            using (var station = new UdpClient(new IPEndPoint(IPAddress.Loopback, panel.RouterConfig.DataTransferPort)))
            {
                station.Client.ReceiveTimeout = 200;
                IPEndPoint from = null;
                builder.OnSendACKMessage += ack => station.Send(SwapStations((byte[])ack.Clone()), ack.Length, from);
                panel.QuameroSync = sync;
                panel.QuameroSyncEnabled = true;
                try
                {
                    sync.OnSyncFile(Path.Combine(root, "first.bin"));
                    sync.OnSyncFile(Path.Combine(root, "second.bin"));
                    var waited = System.Diagnostics.Stopwatch.StartNew();
                    while (waited.Elapsed.TotalSeconds < 15 && !received.Any(r => r.Path == "second.bin"))
                    {
                        try
                        {
                            builder.ProcessMessage(SwapStations(station.Receive(ref from)), true);
                        }
                        catch (SocketException)
                        {
                        }
                    }
                }
                finally
                {
                    panel.ShutDown();
                }
            }

            Assert.Equal(new[] { "first.bin", "second.bin" }, received.Select(r => r.Path));
            Assert.Equal(first, received[0].Data);
            Assert.Equal(second, received[1].Data);
        }

        // A station on a free port of 127.0.0.1 and the given group address, joined as
        // BindingHelper.BindQuameroSync joins it, over the chart database and the SencCompiler that
        // GlobeViewer gives it, with automatic file transfer on.
        static (InstrumentPanel Panel, QuameroSync Sync) NewStation(string root, string groupAddress)
        {
            var db = new S57DBManager(new FolderLookUp(root));
            new SencCompiler(db);
            var panel = new InstrumentPanel(db);
            panel.Initialise(root);
            using (var probe = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                panel.RouterConfig.DataTransferPort = ((IPEndPoint)probe.Client.LocalEndPoint).Port;
            }
            panel.RouterConfig.QuameroSyncMulticastAddress = groupAddress;
            return (panel, new QuameroSync(panel.NmeaDBManager, db, panel.RouterConfig) { AutomaticFileTransferEnabled = true });
        }

        // The two ids stand after the token, the version and (from version 2) the length.
        static byte[] SwapStations(byte[] dataGram)
        {
            int at = BinaryMessageHeader.Version > 1 ? 10 : 8;
            for (int i = at; i < at + 12; i += 6)
            {
                string id = Encoding.ASCII.GetString(dataGram, i, 6);
                string seen = id == Constants.SrcID ? "EC0002" : id == "EC0002" ? Constants.SrcID : id;
                Encoding.ASCII.GetBytes(seen).CopyTo(dataGram, i);
            }
            return dataGram;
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
