using Drasavo.Data.Navigation;
using Drasavo.Data.Utils;
using Drasavo.IO.NMEA.Exec;
using Drasavo.IO.NMEA.IEC61162;
using Drasavo.IO.NMEA.Instruments;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using Xunit;

namespace Drasavo.Data.Tests.Part023
{
    /// <summary>
    /// The receiving RouteTransferDevice gets an RTZ route as IEC 61162-450 binary datagrams
    /// (RaUdP, "RTZP/1.0") followed by the RRT that announces it, unpacks it and hands the file to
    /// InstrumentPanel.OnImportRTZFile. The device only sends to the multicast group it joins, and
    /// nothing sets the interface, so its own sends would leave by the default route: the test sends
    /// the datagrams (built as RouteTransferDevice.SendFile builds them) to 127.0.0.1 on the port the
    /// device binds. The device joins 224.0.0.1, which every host is in already (no IGMP), and with
    /// SimulateRRTResponse.None it sends nothing.
    /// </summary>
    [Collection("InstrumentPanel")]
    public class RouteTransferTests : IDisposable
    {
        readonly string folder = Path.Combine(Path.GetTempPath(), "rtz450_" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            InstrumentPanel.OnImportRTZFile = null;
            Directory.Delete(folder, true);
        }

        static int FreePort()
        {
            using (var probe = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                return ((IPEndPoint)probe.Client.LocalEndPoint).Port;
            }
        }

        [Fact]
        public void RouteSentAsBinaryTransferAndRRT_IsUnpackedAndImported()
        {
            var route = new Route() { Description = "Solent to Le Havre" };
            route.AddRoutePoint(50.75, -1.25);
            route.AddRoutePoint(50.5, -0.5);
            route.AddRoutePoint(49.5, 0.1);
            string sendFolder = Path.Combine(folder, "send");
            Directory.CreateDirectory(sendFolder);
            string routeFile = Path.Combine(sendFolder, "Solent to Le Havre.rtz");
            new RTZWriter(0).ConvertToXML(routeFile, null, route, 0, 0);
            string zipFile = Path.Combine(sendFolder, "IEC61174RouteExchange.rtzp");
            new ZipController(sendFolder).Zip(new List<string> { routeFile }, zipFile);

            Route received = null;
            string importedFile = null;
            InstrumentPanel.OnImportRTZFile = (root, file, activate, wayPoint) =>
            {
                importedFile = file;
                received = new Route();
                received.ImportRTZ(file);
                return true;
            };
            // This station's ID and the binary header version, as InstrumentPanel sets them from
            // RouterConfig at start-up (an ECDIS station: "EI"); the route comes from "EC0002".
            var config = new RouterConfig() { Src = "EI" };
            Constants.SrcID = config.GetSrcID();
            BinaryMessageHeader.Version = (ushort)config.BinaryFileTransferHeaderVersion;
            int port = FreePort();
            var device = new RouteTransferDevice(Path.Combine(folder, "receive"), "224.0.0.1", port) { SimulateRRTResponse = SimulateRRTResponse.None };
            device.StartUp();
            try
            {
                using (var udp = new UdpClient())
                {
                    var message = new BinaryImageMessage(File.ReadAllBytes(zipFile), HeaderToken.RaUdP, "RTZP/1.0", (ushort)port, string.Empty, "EC0002", RouteTransferDevice.DestID);
                    foreach (DataGram dataGram in message.DataGrams)
                    {
                        udp.Send(dataGram.DataGramPart, dataGram.DataGramPart.Length, "127.0.0.1", port);
                    }
                    byte[] rrt = Encoding.UTF8.GetBytes(new TagBlockHelper().Encode("$ECRRT,A,Solent to Le Havre,13-Dec-2026 12:00:00,,,", true));
                    udp.Send(rrt, rrt.Length, "127.0.0.1", port);
                }
                for (int i = 0; i < 50 && received == null; i++)
                {
                    Thread.Sleep(100);
                }
            }
            finally
            {
                device.ShutDown();
            }

            Assert.Equal(Path.Combine(folder, "receive", "RouteExport", "Solent to Le Havre.rtz"), importedFile);
            Assert.Equal("A", device.RRTMsessageIn.TransferType);
            Assert.Equal(3, received.RoutePoints.Count);
            Assert.Equal(50.75, received.RoutePoints[0].Latitude, 6);
            Assert.Equal(-0.5, received.RoutePoints[1].Longitude, 6);
            Assert.Equal(49.5, received.RoutePoints[2].Latitude, 6);
        }

        // The runtime raises NetworkAvailabilityChanged only on a real network change: the test
        // hands the device's handler the arguments it raises when the network comes back.
        static void NetworkComesBack(RouteTransferDevice device)
        {
            var available = (NetworkAvailabilityEventArgs)Activator.CreateInstance(typeof(NetworkAvailabilityEventArgs), BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { true }, null);
            typeof(RouteTransferDevice).GetMethod("NetworkChange_NetworkAvailabilityChanged", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(device, new object[] { null, available });
        }

        [Fact]
        public void NetworkBackAfterOutage_EndsTheEarlierListenerThread()
        {
            Directory.CreateDirectory(folder);
            Constants.SrcID = new RouterConfig() { Src = "EI" }.GetSrcID();
            int port = FreePort();
            var device = new RouteTransferDevice(folder, "224.0.0.1", port) { SimulateRRTResponse = SimulateRRTResponse.None };
            Thread listener = null;
            // A reply RRT (it carries a file status) only raises OnReceiveRRT, on the listener thread.
            device.OnReceiveRRT = () => listener = Thread.CurrentThread;
            device.StartUp();
            try
            {
                using (var udp = new UdpClient())
                {
                    byte[] rrt = Encoding.UTF8.GetBytes(new TagBlockHelper().Encode("$ECRRT,A,Solent to Le Havre,13-Dec-2026 12:00:00,,A,A", true));
                    udp.Send(rrt, rrt.Length, "127.0.0.1", port);
                }
                for (int i = 0; i < 50 && listener == null; i++)
                {
                    Thread.Sleep(100);
                }
                Assert.NotNull(listener);

                NetworkComesBack(device);

                Assert.True(listener.Join(3000));
            }
            finally
            {
                device.ShutDown();
            }
        }
    }
}
