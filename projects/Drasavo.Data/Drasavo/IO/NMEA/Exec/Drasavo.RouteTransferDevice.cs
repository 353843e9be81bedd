using Drasavo.Data.General;
using Drasavo.Data.Navigation;
using Drasavo.Data.Utils;
using Drasavo.Data.VoyagePlan;
using Drasavo.IO.NMEA.AlarmHandling;
using Drasavo.IO.NMEA.Exec;
using Drasavo.IO.NMEA.IEC61162;
using Drasavo.IO.NMEA.Instruments;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Timers;
using Timer = System.Timers.Timer;

namespace Drasavo.IO.NMEA.Exec
{
    /// <summary>
    /// Transfer Device for IEC 61174 Route Transfer
    /// </summary>
    public class RouteTransferDevice : IDisposable
    {
        /// <summary>
        /// This holds the most recently constructed device.
        /// </summary>
        public static RouteTransferDevice TheRouteTransferDevice;
        /// <summary>
        /// This is the destination ID put in every binary route message header.
        /// </summary>
        public static string DestID = Constants.NoIDentifier;
        public Action OnReceiveRRT { get; set; }
        public Timer TimeOutTimer { get; private set; }
        public SimulateRRTResponse SimulateRRTResponse { get; set; }

        #region Private Variables
        /// <summary>
        /// This is the single shared message object; each parsed RRT overwrites it, and
        /// RRTMsessageIn returns the same instance.
        /// </summary>
        RRTMsessage rrtIn;
        private BinaryMessageBuilder binaryMessageBuilder = new BinaryMessageBuilder();
        private bool disposed;
        private string rootFolder;
        private string fileName, zipFileName;
        private bool isRunning;
        private string ipAddress;
        private int port;
        private IPAddress ipAdd;
        UdpClient udpc = null;
        Thread threadRouteTransferDevice;
        #endregion Private Variables

        #region Constructor
        /// <summary>
        /// Initialises a new instance of the <see cref="RouteTransferDevice"/> class.
        /// </summary>
        /// <param name="rootFolder">The root folder.</param>
        /// <param name="ipAddress">The ip address.</param>
        /// <param name="port">The port.</param>
        public RouteTransferDevice(string rootFolder, string ipAddress, int port)
        {
            this.ipAddress = ipAddress;
            this.port = port;

            // Fields start empty rather than null, so SendRRT's Replace on RouteName works before
            // any RRT has arrived.
            rrtIn = new RRTMsessage();
            rrtIn.TransferType = string.Empty;
            rrtIn.RouteName = string.Empty;
            rrtIn.RouteVersion = string.Empty;
            rrtIn.CurrentWaypointID = string.Empty;

            this.rootFolder = rootFolder;
            fileName = Path.Combine(rootFolder, "RouteExport", "IEC61174RouteExchange.rtz");
            // The archive shares the export path and differs only in its extension, for example
            // IEC61174RouteExchange.rtzp.
            zipFileName = fileName.Replace(".rtz", ".rtzp");

            Name = "Route Transfer";
            TheRouteTransferDevice = this;//For display on the alarm channels
        }
        #endregion Constructor

        #region Properties
        public string Name { get; set; }

        /// <summary>
        /// Gets the RRT msessageIN.
        /// </summary>
        /// <value>The RRT msessage.</value>
        public RRTMsessage RRTMsessageIn { get { return rrtIn; } }
        #endregion Properties

        #region Private Methods

        #region Messages

        private void ProcessCompleteMessage(int blockID, byte[] msgData)
        {
            //We are only interested in Binary RTZ here
            if (binaryMessageBuilder.DataType[blockID].ToUpper().Contains("RTZP"))
            {
                // Before unpacking, a progress reply ("A", "P") goes out using the last parsed
                // RRT's name, version and transfer type, with the waypoint left empty.
                if (SimulateRRTResponse != SimulateRRTResponse.NoPendingMessage)
                {
                    SendRRT(RRTMsessageIn.RouteName, RRTMsessageIn.RouteVersion, string.Empty, RRTMsessageIn.TransferType, "A", "P");
                }
                try
                {
                    FileInfo fi = new FileInfo(zipFileName);
                    if (!fi.Directory.Exists)
                    { Directory.CreateDirectory(fi.DirectoryName); }

                    // The received archive overwrites the same .rtzp file that SendFile writes
                    // when sending.
                    File.WriteAllBytes(zipFileName, msgData);

                    //And Unzip to routename
                    ZipController myZipper = new ZipController(Path.Combine(rootFolder, "RouteExport"));
                    // The archive is unpacked into RouteExport, where the import step later looks
                    // for RouteName + ".rtz".
                    myZipper.UnPack(zipFileName);
                }
                catch (Exception ex)
                { new ExceptionHandler(ex); }
            }
        }

        #endregion Messages

        #region Timers

        private void TimeOutTImer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // A timeout reports file status "T" and application status "N" to the display through
            // OnReceiveRRT.
            rrtIn.FileStatus = "T";
            rrtIn.ApplicationStatus = "N";
            if (OnReceiveRRT != null)
            {
                OnReceiveRRT();
            }

            TimeOutTimer.Stop();
        }

        #endregion Timers

        #region File Transfer

        public void Send(IRouteTransferHeader vp, Route rte)
        {
            try
            {
                string folderPath = Path.Combine(rootFolder, "RouteExport");
                if (!Directory.Exists(folderPath)) { Directory.CreateDirectory(folderPath); }

                // A route with no description is sent as "No Name". Commas become underscores, and
                // the name is cut to 30 characters, so "Leg 1, Leg 2" becomes "Leg 1_ Leg 2".
                string rteName = string.IsNullOrEmpty(rte.Description) ? "No Name" : rte.Description;
                rteName = rteName.Replace(",", "_"); //Comma in file name not supported by RTZReader
                if (!string.IsNullOrEmpty(rteName) && rteName.Length > 30)
                { rteName = rteName.Substring(0, 30); }
                string routeFileName = Path.Combine(rootFolder, "RouteExport", rteName) + ".rtz";

                RTZWriter aWriter = new RTZWriter(0);
                aWriter.ConvertToXML(routeFileName, vp, rte, 0, 0);

                // A monitored route goes out as type "M" with the current cross-track waypoint
                // number; any other route goes out as type "A" with an empty waypoint.
                string tranType = rte.CanMonitor ? "M" : "A";
                string currentWayPoint = rte.CanMonitor ?
                   InstrumentPanel.TheInstrumentPanel.CrossTrack.SelectedRoutePoint.Number.ToString() :
                   string.Empty;
                // The version field carries the UTC send time. This format contains no commas, so
                // it fits the comma-separated sentence.
                string timeString = DateTime.UtcNow.ToString("dd-MMM-yyyy HH:mm:ss");
                SendFile(routeFileName, rteName, timeString, currentWayPoint, tranType);
                // The timer needs StartUp to have created it. If no non-query RRT arrives within 5
                // s, the timeout handler reports "T" and "N".
                TimeOutTimer.Start();
            }
            catch (Exception ex)
            { new ExceptionHandler(ex); }
        }

        /// <summary>
        /// Sends the file.
        /// </summary>
        /// <param name="routeFileName">Name of the route file.</param>
        /// <param name="routeName">Name of the route.</param>
        /// <param name="version">The version.</param>
        /// <param name="wayPointID">The current way point.</param>
        /// <param name="strType">Type of the transfer.</param>
        public void SendFile(string routeFileName, string routeName, string version, string wayPointID, string strType)
        {
            ZipController myZipper = new ZipController(Path.Combine(rootFolder, "RouteExport"));
            List<string> files = new List<string>();
            files.Add(routeFileName);
            myZipper.Zip(files, zipFileName);

            byte[] data = File.ReadAllBytes(zipFileName);
            // The file datagrams go out before the RRT that announces them.
            SimpleSender(data);

            SendRRT(routeName, version, wayPointID, strType);
        }

        #endregion File Transfer

        #region RRT Messages

        /// <summary>
        /// Sends the RRT.
        /// </summary>
        /// <param name="routeName">Name of the route.</param>
        /// <param name="version">The version.</param>
        /// <param name="currentWayPoint">The current way point.</param>
        /// <param name="transferType">Type of the transfer.</param>
        /// <param name="fileTransferStatus">The file transfer status.</param>
        /// <param name="applicationStatus">The application status.</param>
        private void SendRRT(string routeName = "", string version = "", string currentWayPoint = "",
        string transferType = "", string fileTransferStatus = "", string applicationStatus = "")
        {
            try
            {
                // With None, no RRT is sent at all, including the start-up query and every
                // acceptance or rejection reply.
                if (SimulateRRTResponse != SimulateRRTResponse.None)
                {
                    //N/A if Error
                    if (fileTransferStatus == "E") { applicationStatus = "N"; }

                    //'$--RRT,TransferType,RouteName,RouteVersion,Current WayPointID,FileTransferStatus,ApplicationStatus
                    string srcID = InstrumentPanel.TheInstrumentPanel == null ? "EI" : InstrumentPanel.TheInstrumentPanel.RouterConfig.Src;
                    // Only the route name has its commas replaced; the other fields are inserted
                    // as given and must not contain commas.
                    string s = $"${srcID}RRT,{transferType},{routeName.Replace(",", "_")},{version},{currentWayPoint},{fileTransferStatus},{applicationStatus}";

                    TagBlockHelper tagHelper = new TagBlockHelper();
                    string newMsg = tagHelper.Encode(s, true);
                    byte[] msgData = UTF8Encoding.UTF8.GetBytes(newMsg);
                    SendUDPDataGram(msgData);
                }
            }
            catch (Exception ex)
            { new ExceptionHandler(ex); }
        }

        /// <summary>
        /// Parses the RRT.
        /// </summary>
        /// <param name="inMsg">The in MSG.</param>
        /// <returns>RRTMsessage.</returns>
        private RRTMsessage ParseRRT(string inMsg)
        {
            // Both status fields are cleared before parsing, so a sentence that carries no status
            // leaves them empty; ProcessRRTMessage reads an empty FileStatus as a new incoming
            // transfer rather than as a reply. With fewer than five parts, the four leading fields
            // keep their values from the previous sentence.
            rrtIn.FileStatus = string.Empty;
            rrtIn.ApplicationStatus = string.Empty;
            try
            {
                // The split runs over the whole received text, so part 0 holds everything up to
                // the first comma and the transfer fields start at part 1.
                string[] rrt = inMsg.Split(',');
                if (rrt.Count() >= 5)
                {
                    rrtIn.TransferType = rrt[1];//'"A" = Acceptance, "E" = Export, "Q" = Query, "R" = Request.
                    rrtIn.RouteName = rrt[2];
                    rrtIn.RouteVersion = rrt[3];
                    rrtIn.CurrentWaypointID = rrt[4];

                    if (rrt.Count() >= 6)
                    {
                        rrtIn.FileStatus = rrt[5]; //'"A" = Acceptable, "C" = Canceled, "D" = Completed, "E" = Error, "P" = Progress, "R" = Rejected, "T" = Time out.
                    }

                    if (rrt.Count() >= 7)
                    {
                        rrtIn.ApplicationStatus = rrt[6]; //'"A" = Accepted, "N" = N/A, "V" = Rejected.
                    }
                }
            }
            catch { }
            return rrtIn;
        }

        #endregion RRT Messages

        #region Thread

        /// <summary>
        /// Threads the cycle.
        /// </summary>
        private void ThreadCycle()
        {
            ///<Summary>
            /// 5.4 Normal sentence aggregation and transfer procedure
            /// The recommended normal sentence aggregation and transfer procedure is as follows:
            /// A json-client device requests information about routes available from
            /// another json-client device by sending a query-message.
            /// A route status message should be received within 3 seconds by the inquiring device.
            /// </Summary>

            isRunning = true;
            // Each listener thread starts by sending a query, so a peer answers with its current
            // route and the connection is confirmed.
            SendRRT(transferType: "Q");  //New to V2.0 - on start up ask if anyone is there - gets current active route AND connection

            // A reconnect starts a new thread, which sets the flag again: the earlier thread ends
            // because it is no longer the listener thread.
            while (isRunning && threadRouteTransferDevice == Thread.CurrentThread)
            {
                try
                {
                    //Read Messages
                    int cnt = 0;
                    IPEndPoint input = null;
                    // All waiting datagrams are drained before the one-second sleep, so a reply
                    // can wait up to about a second before it is handled.
                    while (udpc.Available > 0)
                    {
                        cnt++;
                        byte[] data = udpc.Receive(ref input);
                        string eventData = Encoding.UTF8.GetString(data);
                        // Dispatch is by header token: RaUdP feeds the binary builder, RrUdP is
                        // ignored, UdPbC carries sentences, and anything else is counted as a
                        // format error.
                        if (eventData.StartsWith(HeaderToken.RaUdP.ToString()))
                        {
                            binaryMessageBuilder.ProcessMessage(data);
                        }
                        else if (eventData.StartsWith(HeaderToken.RrUdP.ToString()))
                        {
                            //This device not interested in haering - should not send them
                        }
                        else if (eventData.StartsWith(HeaderToken.UdPbC.ToString()))
                        {
                            ProcessRRTMessage(data);
                        }
                        else
                        { IEC450Counters.IncSentenceFormatError(); }
                    }

                    // This poll interval sits inside the 3 s reply guidance and the 5 s timeout.
                    Thread.Sleep(1000);
                }
                catch (Exception ex)
                { new ExceptionHandler(ex); }
            }
            // A replaced thread leaves the handler and the new client to the thread that took its
            // place.
            if (threadRouteTransferDevice != Thread.CurrentThread) { return; }
            // The handler is removed when the loop ends so no late binary message triggers an
            // unpack.
            binaryMessageBuilder.OnProcessCompleteMessage -= ProcessCompleteMessage;

            Close();
        }

        private void ProcessRRTMessage(byte[] data)
        {
            string eventData = Encoding.UTF8.GetString(data);
            TagBlockHelper rrtHelper = new TagBlockHelper();
            string sentence = string.Empty;
            bool doCallAction = true;
            if (rrtHelper.TryDecode(eventData, Constants.SrcID))
            {
                sentence = rrtHelper.NMEA;

                //Log the message to Alarm Page using Global UDP NMEA message
                if (InstrumentPanel.TheInstrumentPanel != null)
                {
                    // Every decoded sentence is logged, whether or not it is an RRT.
                    InstrumentPanel.TheInstrumentPanel.AlarmPanel.LogRRT(sentence);
                }

                if (sentence.Contains("RRT"))
                {
                    rrtIn = ParseRRT(sentence);
                    //ecDIS shall reply '$AGRRT,A,route_name,version,current_waypoint_number,W,N*XX' after it has checked that the Route Exchange (RTZ) XML file has been acceptable and no transfer related error has been detected.
                    //Every other ECDIS should also check route acceptance on it's own, although, it should refrain from replying at this stage
                    if (rrtIn.TransferType == "Q")
                    {
                        //Main entry to Route Transfer
                        if (InstrumentPanel.OnGetRouteTransferHeader != null && InstrumentPanel.OnGetMainRoute != null)
                        {
                            Send(InstrumentPanel.OnGetRouteTransferHeader(), InstrumentPanel.OnGetMainRoute());
                        }
                        else
                        {
                            //For testing simulate sending a route
                            if (SimulateRRTResponse == SimulateRRTResponse.SimulateSend)
                            {
                                SimulateSendFile("M");
                            }
                        }
                    }
                    else
                    {
                        //Stop monitoring timer
                        TimeOutTimer.Stop();

                        // Only transfer type "A" asks the import to activate the route; other
                        // types import it without activation.
                        bool isAnable = rrtIn.TransferType == "A";
                        // An empty FileStatus marks a transfer announcement, which leads to an
                        // import and a reply. A sentence carrying a status is a reply to this
                        // device, so it only stops the timer and raises OnReceiveRRT.
                        if (string.IsNullOrEmpty(rrtIn.FileStatus))
                        {
                            //For sending errors for testing
                            if (SimulateRRTResponse == SimulateRRTResponse.SimulateError)
                            {
                                SendRRT(RRTMsessageIn.RouteName,
                                    RRTMsessageIn.RouteVersion,
                                    RRTMsessageIn.CurrentWaypointID,
                                    RRTMsessageIn.TransferType, "E", "N");
                            }
                            //For sending rejection for testing 
                            else if (SimulateRRTResponse == SimulateRRTResponse.SimulateReject)
                            {
                                SendRRT(RRTMsessageIn.RouteName,
                                RRTMsessageIn.RouteVersion,
                                RRTMsessageIn.CurrentWaypointID,
                                RRTMsessageIn.TransferType, "A", "V");
                            }
                            else
                            {
                                int wpNo = 0;
                                // A waypoint ID that is empty or not a number imports with
                                // waypoint 0.
                                int.TryParse(RRTMsessageIn.CurrentWaypointID, out wpNo);
                                string exportFolder = Path.Combine(rootFolder, "RouteExport");
                                // The file name comes straight from the received RouteName.
                                // IsWithinFolder below rejects names that resolve outside
                                // RouteExport, such as one beginning with "..".
                                string fileName = Path.Combine(exportFolder, RRTMsessageIn.RouteName) + ".rtz";

                                bool route = false;
                                if (InstrumentPanel.OnImportRTZFile != null && IsWithinFolder(exportFolder, fileName))
                                {
                                    // The import handler returns true only when the route was
                                    // accepted; that result chooses the "A" or "V" application
                                    // status.
                                    route = InstrumentPanel.OnImportRTZFile(rootFolder, fileName, isAnable, wpNo);
                                }

                                if (route)
                                {
                                    //Sent appplication acceptance - FileTransferStatus='A',ApplicationStatus='A'
                                    SendRRT(RRTMsessageIn.RouteName,
                                    RRTMsessageIn.RouteVersion,
                                    RRTMsessageIn.CurrentWaypointID,
                                    RRTMsessageIn.TransferType, "A", "A");
                                }
                                else
                                {
                                    //Sent Reject - FileTransferStatus='A',ApplicationStatus='V'
                                    SendRRT(RRTMsessageIn.RouteName,
                                    RRTMsessageIn.RouteVersion,
                                    RRTMsessageIn.CurrentWaypointID,
                                    RRTMsessageIn.TransferType, "A", "V");
                                    // A rejected import suppresses OnReceiveRRT for this sentence.
                                    doCallAction = false;
                                }
                            }
                        }
                    }

                    if (OnReceiveRRT != null && doCallAction) { OnReceiveRRT(); }//Raise event to for display - sets flag only
                }
            }
        }

        /// <summary>
        /// Determines whether the path resolves to a location inside the folder.
        /// </summary>
        /// <param name="folder">The folder.</param>
        /// <param name="path">The path.</param>
        /// <returns><c>true</c> if the path lies inside the folder.</returns>
        private static bool IsWithinFolder(string folder, string path)
        {
            try
            {
                string baseFull = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
                // The trailing separator keeps a sibling such as "RouteExportOld" from passing the
                // prefix test for "RouteExport". The comparison is ordinal and therefore
                // case-sensitive, and any path error counts as outside.
                if (!baseFull.EndsWith(Path.DirectorySeparatorChar.ToString()))
                { baseFull += Path.DirectorySeparatorChar; }
                string full = Path.GetFullPath(path);
                return full.StartsWith(baseFull, StringComparison.Ordinal);
            }
            catch
            { return false; }
        }

        #endregion Thread

        #region SimulateMethods

        /// <summary>
        /// Simulates the query.
        /// </summary>
        public void SimulateQuery()
        {
            SendRRT(transferType: "Q");
        }

        /// <summary>
        /// Simulates the send file.
        /// </summary>
        /// <param name="strType">Type of the string.</param>
        public void SimulateSendFile(string strType)
        {
            // This sends the fixed IEC61174RouteExchange.rtz file, which must already exist in
            // RouteExport.
            string currentWayPoint = "2";
            string timeString = DateTime.UtcNow.ToString("dd-MMM-yyyy HH:mm:ss");
            SendFile(fileName, "TestRoute", timeString, currentWayPoint, strType);
        }

        #endregion SimulateMethods

        #endregion Private Methods

        #region Public Methods

        /// <summary>
        /// Starts the up.
        /// </summary>
        public void StartUp()
        {
            InitialiseConnection(ipAddress, port);

            // The timer is one-shot with a 5000 ms wait; Start rearms it for each send.
            TimeOutTimer = new Timer(5000);
            TimeOutTimer.Elapsed += TimeOutTImer_Elapsed;
            TimeOutTimer.AutoReset = false;

            NetworkChange.NetworkAvailabilityChanged += NetworkChange_NetworkAvailabilityChanged;
            binaryMessageBuilder.OnProcessCompleteMessage += ProcessCompleteMessage;
        }

        /// <summary>
        /// Shut Down
        /// </summary>
        public void ShutDown()
        {
            // Clearing the flag lets the listener loop end within about one poll cycle.
            isRunning = false;
            binaryMessageBuilder.OnProcessCompleteMessage -= ProcessCompleteMessage;

            Dispose();

            if (TimeOutTimer != null)
            {
                TimeOutTimer.Stop();
                TimeOutTimer.Dispose();
            }
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    Close();
                }

                disposed = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion Public Methods

        #region Networking

        /// <summary>
        /// Networks the change_ network availability changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="NetworkAvailabilityEventArgs"/> instance containing the event data.</param>
        private void NetworkChange_NetworkAvailabilityChanged(object sender, NetworkAvailabilityEventArgs e)
        {
            if (e.IsAvailable)
            {
                InitialiseConnection(ipAddress, port);
                // Its Close removed this handler: it is added again for later outages.
                NetworkChange.NetworkAvailabilityChanged += NetworkChange_NetworkAvailabilityChanged;
            }
            else if (InstrumentPanel.TheInstrumentPanel != null)
            {
                InstrumentPanel.TheInstrumentPanel.SystemAlerts.SetCaution(AlertType.ConnectionLost, Name);
            }
        }

        /// <summary>
        /// Initialises the connection.
        /// </summary>
        /// <param name="ipAddress">The ip address.</param>
        /// <param name="port">The port.</param>
        private void InitialiseConnection(string ipAddress, int port)
        {
            try
            {
                // Any earlier client is closed first, which also clears isRunning and removes the
                // network handler.
                Close();

                this.ipAddress = ipAddress;
                this.port = port;
                udpc = new UdpClient();
                ipAdd = IPAddress.Parse(ipAddress);
                // Address reuse must be set before Bind so other listeners on this host can share
                // the port.
                udpc.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                udpc.ExclusiveAddressUse = false;

                // The socket receives on the same port that sends go out to.
                IPEndPoint localEp = new IPEndPoint(IPAddress.Any, port);
                udpc.Client.Bind(localEp);
                udpc.JoinMulticastGroup(ipAdd); // Joins a multicast group, once the socket is bound.

                // Start Listener Thread
                threadRouteTransferDevice = new Thread(ThreadCycle);
                threadRouteTransferDevice.Start();

                if (InstrumentPanel.TheInstrumentPanel != null)
                {
                    InstrumentPanel.TheInstrumentPanel.SystemAlerts.ResetAlert(AlertType.ConnectionLost, Name);
                }
            }
            catch (Exception ex)
            { new ExceptionHandler(ex); }
        }

        /// <summary>
        /// Closes this instance.
        /// </summary>
        private void Close()
        {
            try
            {
                // Every Close removes the network handler, including the Close at the start of
                // InitialiseConnection.
                NetworkChange.NetworkAvailabilityChanged -= NetworkChange_NetworkAvailabilityChanged;

                isRunning = false;

                if (udpc != null)
                {
                    udpc.Close();
                    udpc.Dispose();
                }
            }
            catch (Exception ex)
            { new ExceptionHandler(ex); }
        }

        /// <summary>
        /// Simples the sender.
        /// </summary>
        /// <param name="data">The data.</param>
        private void SimpleSender(byte[] data)
        {
            // The data type "RTZP/1.0" is what receivers match on, checking for "RTZP" in upper
            // case. The port must fit a ushort (0–65535).
            BinaryImageMessage msgToSend = new BinaryImageMessage(data, HeaderToken.RaUdP, "RTZP/1.0", (ushort)port, string.Empty, Constants.SrcID, DestID);
            SimpleTransmit(msgToSend);
        }

        /// <summary>
        /// Sends the UDP data gram.
        /// </summary>
        /// <param name="data">The data.</param>
        private void SendUDPDataGram(byte[] data)
        {
            try
            {
                // Sends go to the multicast group on the bound port. If there is no client,
                // nothing is sent and no error is raised.
                IPEndPoint ep = new IPEndPoint(ipAdd, port);
                if (udpc != null)
                {
                    udpc.Send(data, data.Length, ep);
                }
            }
            catch (Exception ex)
            { new ExceptionHandler(ex); }
        }

        /// <summary>
        /// Simples the transmit.
        /// </summary>
        /// <param name="msgToSend">The MSG to send.</param>
        private void SimpleTransmit(BinaryImageMessage msgToSend)
        {
            foreach (DataGram dg in msgToSend.DataGrams)
            {
                SendUDPDataGram(dg.DataGramPart);
                // Each datagram is followed by a 5 ms pause, so 40 datagrams add about 200 ms on
                // the calling thread.
                Thread.Sleep(5);
            }
        }

        #endregion Networking
    }
}
