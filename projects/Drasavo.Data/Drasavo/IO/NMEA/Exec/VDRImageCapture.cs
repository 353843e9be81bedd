/*
 * Captures images and source text from caller-supplied callbacks and sends them as multicast UDP
 * datagrams, using one socket both to send to the group and to read acknowledgements back from it.
 * InitialiseConnection opens and binds the socket, joins the group and starts two threads. The
 * capture thread builds BinaryImageMessage objects and turns them into datagram bytes on OutQueue.
 * The sender thread drains OutQueue to the group once a second. Messages of more than one datagram
 * go through an acknowledgement loop that resends from the highest acknowledged sequence number,
 * while single-datagram and text messages are queued without waiting; both threads run only while
 * isRunning is true.
 */
using System;
using Drasavo.IO.NMEA.IEC61162;
using Drasavo.IO.NMEA.Instruments;

namespace Drasavo.IO.NMEA.Exec
{
    using System.Collections.Concurrent;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Net.NetworkInformation;
    using System.Net.Sockets;
    using System.Runtime.CompilerServices;
    using System.Text;
    using System.Threading;
    using Drasavo.IO.NMEA.AlarmHandling;
    using Drasavo.Quamero;

    /// <summary>
    /// Owns one UdpClient and two worker threads; the constructor starts neither, so
    /// InitialiseConnection must be called before anything is sent.
    /// </summary>
    public class VDRImageCapture : IDisposable
    {
        // Simple transmittable cycle
        public static string[] VDRSimpleIPAddressRange = new string[] {
            "239.192.0.21",
            "239.192.0.22",
            "239.192.0.23",
            "239.192.0.24",
            "239.192.0.25"            
        };

        /// <summary>
        /// Five ports, each ending in the same two digits as the last octet of the address at the
        /// same index in VDRSimpleIPAddressRange.
        /// </summary>
        public static int[] VDRSimplePortRange = new int[] {
            60021,
            60022,
            60023,
            60024,
            60025
        };


        // ReTransmittable 
        public static string[] VDRRetransmitIPAddressRange = new string[] {
            "239.192.0.26",
            "239.192.0.27",
            "239.192.0.28",
            "239.192.0.29",
            "239.192.0.30"            
        };

        /// <summary>
        /// Five ports, each ending in the same two digits as the last octet of the address at the
        /// same index in VDRRetransmitIPAddressRange.
        /// </summary>
        public static int[] VDRRetransmitPortRange = new int[] {
            60026,
            60027,
            60028,
            60029,
            60030
        };

        // Source, 1 for ECDIS, 2 for ARPA, 3,4,5 .. last for test equipment
        public static int[] VDRImageSourceRange = new int[] { 1, 2, 3, 4, 5 };

        // Dest , 1 for VDR, 2..4 for test, last value only goes for diagnostics...
        public static int[] VDRImageDestRange = new int[] { 1, 2, 3, 4, 5 };
        
        /// <summary>
        /// Compared with the source field of incoming acknowledgements in
        /// CheckForIncomingMessageSequenceNumber; text messages from SimpleTextSender carry these
        /// two values, while image and source messages take their source from Constants.SrcID.
        /// </summary>
        public static string SrcID = Constants.NoIDentifier;
        public static string DestID = Constants.NoIDentifier;

        /// <summary>
        /// Number written into the Source and Location lines of GetStatusInformation, e.g. 1 gives
        /// "Source: ECDIS.1" and "Location: No1".
        /// </summary>
        public static int ISrcID = 1; // Default ecdis

        /// <summary>
        /// Progress of the current multi-datagram transmission in ReTransmittableProcess, readable
        /// through TransmitStatus.
        /// </summary>
        public enum ReTransmitStatus
        {
            Intialising = 0,
            SendingData = 1,
            /// <summary>
            /// Set once the last datagram has been queued; from then on the loop sleeps a second
            /// per pass while it polls for acknowledgements.
            /// </summary>
            WaitForAck = 2,
            /// <summary>
            /// Ends the loop, either when an acknowledgement equals the maximum sequence number or
            /// when the re-request attempts run out.
            /// </summary>
            Complete = 3
        }

        #region Member variables

        /// <summary>
        /// Keeps Dispose(bool) from closing more than once.
        /// </summary>
        private bool disposed;
        /// <summary>
        /// Runs SenderCycle, which empties OutQueue onto the socket; InitialiseConnection joins it
        /// before replacing it.
        /// </summary>
        private Thread st; //send UDP thread...

        /// <summary>
        /// Counts active capture passes; zero and every multiple of 40 force the source text to be
        /// queued even when unchanged, and it wraps to zero near int.MaxValue.
        /// </summary>
        private int cycleCount;
        /// <summary>
        /// Invoked on the capture thread each active pass; a null delegate or a null return skips
        /// that part of the pass.
        /// </summary>
        public Func<byte[]> RetreiveImage = null;
        public Func<byte[]> RetreiveSourceInformation = null;

        // Internal port for communications
        private int port;

        // Local instrument
        private IPAddress ipAdd;

        // UDP connection info...
        private UdpClient udpc;
        /// <summary>
        /// Runs ThreadCycle, the capture loop.
        /// </summary>
        private Thread t;
        /// <summary>
        /// Loop condition of both threads; cleared by ShutDown and Close, and set by
        /// InitialiseConnection before the threads start.
        /// </summary>
        private bool isRunning;
        /// <summary>
        /// Milliseconds the capture thread sleeps after each pass, active or not.
        /// </summary>
        private int interval;
        private int nextImageNumber;

        // Queue to dump data into...based on sequence number..
        public ConcurrentQueue<byte[]> OutQueue = new ConcurrentQueue<byte[]>();

        /// <summary>
        /// Strings from SendMessage, drained on the capture thread and sent without waiting for
        /// acknowledgement.
        /// </summary>
        public ConcurrentQueue<string> OutTextQueue = new ConcurrentQueue<string>();

        /// <summary>
        /// Last source text queued, so unchanged text is not resent every pass.
        /// </summary>
        private string currentSourceMsg = string.Empty;

        // Message queue, to enable the message to be re-transmitted....

        public ConcurrentQueue<BinaryImageMessage> OutMsgQueue = new ConcurrentQueue<BinaryImageMessage>();

        /// <summary>
        /// Base path under which workingFolder is built.
        /// </summary>
        private string rootFolder;
        
        /// <summary>
        /// Address last passed to InitialiseConnection, reused when the network comes back.
        /// </summary>
        private string ipAddress = "";

        #endregion

        #region Constructor 
        /// <summary>
        /// Records the settings and subscribes to network changes; no socket or thread exists until
        /// InitialiseConnection runs.
        /// </summary>
        public VDRImageCapture(int msInterval, string rootFolder)
        {
            this.interval = msInterval;

            this.rootFolder = rootFolder;
            this.nextImageNumber = new Random().Next(int.MinValue, int.MaxValue);

            NetworkChange.NetworkAvailabilityChanged += this.NetworkChange_NetworkAvailabilityChanged;

            // Defaults for ReTransmittableProcess: after every 30 loop passes it pauses 500 ms.
            this.TransmissionTimer = 500;
            this.TransmissionGroupCount =    30; // Max value on sequence number 
        }
        #endregion 

        public ReTransmitStatus TransmitStatus { get; set; } 

        /// <summary>
        /// Pause in milliseconds taken every TransmissionGroupCount passes of the retransmit loop.
        /// </summary>
        public int TransmissionTimer { get; set; }

        /// <summary>
        /// Passes of the retransmit loop between pauses; it is used as a divisor, so zero would
        /// raise a DivideByZeroException there.
        /// </summary>
        public int TransmissionGroupCount { get; set; }

        /// <summary>
        /// Only queues the text; the capture thread's next active pass turns it into datagrams on
        /// OutQueue, ahead of that pass's source and image datagrams.
        /// </summary>
        public void SendMessage(string strMsg)
        {            
            this.OutTextQueue.Enqueue(strMsg);
        }

        #region Dispose
        /// <summary>
        /// Closes the socket and stops both loops through Dispose(true).
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
        #region ShutDown
        /// <summary>
        /// Stops both loops after their current pass without waiting for them; ThreadCycle then
        /// calls Close itself.
        /// </summary>
        public void ShutDown()
        {
            this.isRunning = false;
        }
        #endregion 
        #region Close
        /// <summary>
        /// Unsubscribes from network events, stops both loops and closes the socket, with
        /// exceptions handed to ExceptionHandler and not rethrown; ThreadCycle and
        /// InitialiseConnection both call it, so it can run more than once.
        /// </summary>
        private void Close()
        {
            try
            {
                NetworkChange.NetworkAvailabilityChanged -= this.NetworkChange_NetworkAvailabilityChanged;

                this.isRunning = false;
                if (this.udpc != null)
                {
                    this.udpc.Close();
                    this.udpc.Dispose();
                }
            }
            catch (Exception ex)
            {
                var eh = new Drasavo.Data.General.ExceptionHandler(ex);
            }
        }
        #endregion
        #region GetStatusInformation

        /// <summary>
        /// Builds the text header attached to every image and source message: a version line, the
        /// UTC time to the second, its milliseconds and the source number, followed by a NUL
        /// character.
        /// </summary>
        public string GetStatusInformation()        
        {
            DateTime dtUTCTime = DateTime.UtcNow;
            
            StringBuilder statusBuilder = new StringBuilder();

            statusBuilder.AppendLine("VDRI/1.0");
            // The ddd and MMM specifiers take day and month names from the current culture.
            statusBuilder.AppendLine(string.Format("Time: {0}", dtUTCTime.ToString("ddd, dd MMM yyyy HH:mm:ss")));
            statusBuilder.AppendLine(string.Format("Time-ms: {0}", dtUTCTime.ToString("fff")));
            statusBuilder.AppendLine(string.Format("Source: ECDIS.{0}", ISrcID));
            statusBuilder.AppendLine(string.Format("Location: No{0}", ISrcID));
            statusBuilder.Append('\0');
            
            return statusBuilder.ToString();            
        }

        #endregion 
        #region Dispose
        /// <summary>
        /// Close runs only when disposing is true, and only on the first call; later calls return
        /// at once.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (this.disposed)
            {
                return;
            }

            if (disposing)
            {
                this.Close();
            }

            this.disposed = true;
        }
        #endregion
        #region OnNetworkAvailabilityChanged
        /// <summary>
        /// Event handler for network availability change event. If the network connection is restored, recreate the
        /// <see cref="UdpClient" />.
        /// </summary>
        /// <param name="sender">Sending object.</param>
        /// <param name="e">Event arguments for the event.</param>
        private void NetworkChange_NetworkAvailabilityChanged(object sender, NetworkAvailabilityEventArgs e)
        {
            // On restore, reopens the socket and restarts both threads with the last address and
            // port; this runs on the event's thread, so InitialiseConnection can join the old
            // threads.
            if (e.IsAvailable)
            {
                this.InitialiseConnection(this.ipAddress, this.port);
            }
            else
            {
                // On loss, only a caution is raised; the threads keep running.
                InstrumentPanel.TheInstrumentPanel.SystemAlerts.SetCaution( AlertType.ConnectionLost, "VDR");
            }
        }
        #endregion 
       #region InitialiseConnection
        /// <summary>
        /// Stops any earlier connection, then opens a socket bound to the given port, joins the
        /// multicast group at the given address and starts the capture and sender threads; any
        /// exception is passed to ExceptionHandler and not rethrown.
        /// </summary>
        public void InitialiseConnection(string ipAddress, int port)
        {
            try
            {
                // Close clears isRunning so the old loops end; joining them before the new socket
                // exists keeps old threads from using it, and a thread never joins itself, which
                // would block forever.
                this.Close();
                if (this.t != null && this.t != Thread.CurrentThread)
                {
                    this.t.Join();
                }
                if (this.st != null && this.st != Thread.CurrentThread)
                {
                    this.st.Join();
                }
                // Close removed the handler, so it is added again here.
                NetworkChange.NetworkAvailabilityChanged += this.NetworkChange_NetworkAvailabilityChanged;
                this.ipAddress = ipAddress;
                this.port = port;

                this.udpc = new UdpClient();
                this.ipAdd = IPAddress.Parse(ipAddress);

                // UDP Socket settings
                this.udpc.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.IpTimeToLive, true);
                // Must be set before Bind, since it cannot change once the socket is bound; false
                // lets other sockets share the port.
                this.udpc.ExclusiveAddressUse = false;

                // Route multicat packets back to sender 
                this.udpc.MulticastLoopback = true;

                // Set before the threads start, otherwise both loops would exit at once.
                this.isRunning = true;

                // Binding to the group's port on all interfaces lets this socket receive datagrams
                // sent to the group, including acknowledgements; with loopback on, it also
                // receives its own.
                IPEndPoint localEp = new IPEndPoint(IPAddress.Any, port);

                this.udpc.Client.Bind(localEp);
                this.udpc.JoinMulticastGroup(this.ipAdd);
            
                // Fresh threads on each call; the old ones were joined above.
                this.st = new Thread(this.SenderCycle);
                this.t = new Thread(this.ThreadCycle);

                t.Start();
                // Sender to run in Alternate thread to receiver...
                st.Start();

                // The connection is still opened when no usable network is found; only a caution
                // is raised.
                if (!IsNetworkAvailable())
                {
                    InstrumentPanel.TheInstrumentPanel.SystemAlerts.SetCaution( AlertType.ConnectionLost, "VDR");
                }
            }
            catch (Exception ex)
            {
                var eh = new Drasavo.Data.General.ExceptionHandler(ex);
            }
        }
        #endregion 
       #region NetworkIsAvailable
        /// <summary>
        /// Returns whether there is intent and access to a network
        /// </summary>
        /// <returns>If access is present, true, otherwise false</returns>
        private static bool IsNetworkAvailable()
        {
            // Needs an interface that is up, is neither tunnel nor loopback, and has both received
            // and sent IPv4 bytes; e.g. an interface that is up but has sent nothing does not
            // count.
            if (NetworkInterface.GetIsNetworkAvailable())
            {
                foreach (var ni in NetworkInterface.GetAllNetworkInterfaces())
                {
                    if (ni.OperationalStatus == OperationalStatus.Up && ni.NetworkInterfaceType != NetworkInterfaceType.Tunnel
                        && ni.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                    {
                        var ipv4Statistics = ni.GetIPv4Statistics();

                        if (ipv4Statistics.BytesReceived > 0 && ipv4Statistics.BytesSent > 0)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }
        #endregion
       
        #region SenderCycle
        /// <summary>
        /// Flushes OutQueue once a second, so a queued datagram waits up to about a second before
        /// it is sent.
        /// </summary>
        private void SenderCycle()
        {                              
            while (this.isRunning)
            {                
                SendUDPDataGrams();
                Thread.Sleep(1000);
            }            
        }        
        #endregion
        
        #region ThreadCycle
        /// <summary>
        /// Integrated thread to capture Screen images and source data, and to re-transmit them on the multi-cast group
        /// </summary>
        private void ThreadCycle()
        {
                        
            while (this.isRunning)
            {
                System.Diagnostics.Stopwatch st = new System.Diagnostics.Stopwatch();
                st.Start();

                // When PerformanceTuner refuses, the pass only reports the action, and the sleep
                // below still follows.
                if (PerformanceTuner.CanProcessVDRImage)                
                {
                    try
                    {                                                                        
                        // Data source information
                        if (this.RetreiveSourceInformation != null)
                        {                            
                            byte[] dataExtra = this.RetreiveSourceInformation();          
                            if (dataExtra != null )
                            {     
                                // Decoded only to compare with the last text queued.
                                string sourceMsg = Encoding.ASCII.GetString(dataExtra);

                                // Only transmit the source information when it has changed, and on the first cycle..
                                if (!string.Equals(sourceMsg, this.currentSourceMsg) || this.cycleCount == 0 || this.cycleCount % 40 == 0 )
                                {
                                    // Goes through the acknowledged path via OutMsgQueue, with a
                                    // fresh status header from GetStatusInformation.
                                    var bimExtraMessage = new BinaryImageMessage(dataExtra, HeaderToken.RrUdP, "text/plain",
                                                                       (ushort)this.port,
                                                                       GetStatusInformation(), 
                                                                       Constants.SrcID, DestID);
                                
                                    this.OutMsgQueue.Enqueue(bimExtraMessage);
                                    // Recorded after queuing, so the next pass compares against
                                    // the text that was queued.
                                    this.currentSourceMsg = sourceMsg;
                                }
                            }
                        }

                        // Image data
                        if (this.RetreiveImage != null)
                        {
                            byte[] data = this.RetreiveImage(); 
                            // SendData queues nothing for a null image.
                            this.SendData(data, SyncType.Image);                                                        
                        }

                        // Text datagrams go straight onto OutQueue here, before ProcessOutMsgQueue
                        // adds this pass's source and image datagrams.
                        SendTextMessages();

                        // Cycle count reset..
                        this.cycleCount++;
                        // Reset well before int.MaxValue so the increment never overflows.
                        if (cycleCount > int.MaxValue - 10)
                        {
                            this.cycleCount = 0;
                        }
                        // Blocks this thread while each queued message waits for acknowledgement,
                        // so the next capture is delayed by that wait.
                        ProcessOutMsgQueue();
                    }
                    catch (Exception ex)
                    {
                        // A failure anywhere in the pass is handled here and the loop goes on with
                        // the next pass.
                        Data.General.ExceptionHandler re = new Data.General.ExceptionHandler(ex);
                    }
                }
                else
                {
                    PerformanceTuner.ShowAction("VDR Image Processor");
                }

                Thread.Sleep(this.interval);
            }

            // Runs when the loop ends, so the socket is closed even when only ShutDown was called.
            this.Close();
        }
        
        /// <summary>
        /// Drains OutTextQueue, sending each string as its own message without an acknowledgement
        /// loop.
        /// </summary>
        private void SendTextMessages()
        {
            while (this.OutTextQueue.Count > 0)
            {
                string outMsg;
                if (this.OutTextQueue.TryDequeue(out outMsg))
                {
                    byte[] dataExtra = System.Text.Encoding.ASCII.GetBytes(outMsg);
                                                                    
                    SimpleTextSender(dataExtra);
                }
            }

        }

        private void SimpleTextSender(byte[] data)
        {
            // Uses the RaUdP token and an empty status text, unlike the RrUdP messages built for
            // images and source text.
            BinaryImageMessage bim = new BinaryImageMessage(data, HeaderToken.RaUdP, "text/plain",
                                                        (ushort)this.port,
                                                        "",
                                                        VDRImageCapture.SrcID,
                                                        VDRImageCapture.DestID);
            
            SimpleTransmit(bim);            
        }

        #endregion 
        #region SendData

        
        /// <summary>
        /// Queues every datagram of the message in order without waiting for acknowledgement,
        /// sleeping 500 ms on the calling thread after each 30th; e.g. 65 datagrams cause two
        /// pauses, after the 30th and the 60th.
        /// </summary>
        public void SimpleTransmit(BinaryImageMessage msgToSend)
        {
            int cntDataGram = 0;

            foreach (DataGram dg in msgToSend.DataGrams)
            {
                cntDataGram++;
                SendUDPDataGram(dg.DataGramPart);

                if (cntDataGram % 30 == 0)
                {
                    Thread.Sleep(500);
                }
            }
        }


        /// <summary>
        /// Reads and discards every pending datagram so acknowledgements left from an earlier
        /// message are not taken for the current one.
        /// </summary>
        private void ClearInputMessages()
        {
            IPEndPoint groupEp = null;
            while (this.udpc.Available > 0)
            {
                this.udpc.Receive(ref groupEp);
            }
        }


        /// <summary>
        /// Reads pending datagrams until it meets one whose type field is 3, returning -1 when none
        /// is found; datagrams of other types are consumed and dropped, and a malformed one is
        /// counted before the next is read.
        /// </summary>
        private int CheckForIncomingMessageSequenceNumber()
        {                        
            int sequenceNumber = -1;

            IPEndPoint groupEp = null;
            while (this.udpc.Available > 0)
            {
                byte[] buffer = this.udpc.Receive(ref groupEp);
                try
                {
                    using (MemoryStream ms = new MemoryStream(buffer))
                    {
                        using (BinaryReader reader = new BinaryReader(ms))
                        {
                            // The 6-byte token is read only to move past it.
                            Encoding.ASCII.GetString(reader.ReadBytes(6));
                            ushort ip = ByteUtilities.ByteToUInt16(reader.ReadBytes(2));

                            // A value above 1 means a further 2-byte field follows before the
                            // destination.
                            if (ip > 1)
                            {
                                // Secondary header uP
                                ByteUtilities.ByteToUInt16(reader.ReadBytes(2));                                
                            }

                            string dest = Encoding.ASCII.GetString(reader.ReadBytes(6));
                            string source = Encoding.ASCII.GetString(reader.ReadBytes(6));

                            // Validate header token..
                            short dtype = ByteUtilities.ByteToInt16(reader.ReadBytes(2));
                            // The fields on either side of the sequence number are read only to
                            // move past them.
                            ByteUtilities.ByteToInt32(reader.ReadBytes(4));
                            int seq = ByteUtilities.ByteToInt32(reader.ReadBytes(4));
                            ByteUtilities.ByteToInt32(reader.ReadBytes(4));

                            // The first type 3 datagram ends the search: it yields its sequence
                            // number when its source field equals SrcID and -1 otherwise, whatever
                            // its destination field holds; datagrams after it stay pending for the
                            // next call.
                            if (dtype == 3)
                            {
                                // ACK IsNotValid or IsValid
                                if (source == VDRImageCapture.SrcID)
                                {
                                    sequenceNumber = seq;
                                }

                                // Process ack messages... to see if otherside has received the lot
                                {                                    
                                    if (dest != VDRImageCapture.DestID)
                                    {
                                        return sequenceNumber;
                                    }

                                    if (source != VDRImageCapture.SrcID)
                                    {
                                        return sequenceNumber;
                                    }
                                }

                                sequenceNumber = seq;
                                return sequenceNumber;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Malformed datagrams are counted here and the loop reads the next one.
                    IEC61162.IEC450Counters.IncBinaryFileErrorCount(ex);
                }
            }
            return sequenceNumber;
        }

        /// <summary>
        /// Only queues; SenderCycle performs the send.
        /// </summary>
        private void SendUDPDataGram(byte[] data)  
        {
            OutQueue.Enqueue(data);            
        }

        /// <summary>
        /// Runs on the sender thread; a datagram dequeued while the socket is null is dropped, and
        /// a send failure ends this pass, leaving the rest queued for the next second.
        /// </summary>
        private void SendUDPDataGrams()
        {
            try
            {
                while (OutQueue.Count > 0)
                {
                    byte[] data = null;
                    if (OutQueue.TryDequeue(out data))
                    {
                        IPEndPoint remoteEp = new IPEndPoint(this.ipAdd, this.port);
                        if (udpc != null)
                        {
                            this.udpc.Send(data, data.Length, remoteEp);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Data.General.ExceptionHandler re = new Data.General.ExceptionHandler(ex);
            }
        }


        /// <summary>
        /// Wraps a non-null image as an image/jpeg message with a fresh status header and queues it
        /// for ReTransmittableProcess; the lock serialises callers on this instance.
        /// </summary>
        private void SendData(byte[] data, SyncType syncType)
        {
            if (data != null)
            {
                // Send Body part
                try
                {
                    lock (this)
                    {
                        string statusInfo = GetStatusInformation();

                        var bim = new BinaryImageMessage(data, HeaderToken.RrUdP, "image/jpeg",
                                                       (ushort)this.port,
                                                       statusInfo,
                                                       Constants.SrcID, DestID);

                        this.OutMsgQueue.Enqueue(bim);
                    }
                }
                catch (Exception ex)
                {
                    Data.General.ExceptionHandler re = new Data.General.ExceptionHandler(ex);
                }
            }
        }
        #endregion
        #region ReTransmittable
        /// <summary>
        /// Sends a multi-datagram message by walking its datagrams by SequenceId, one per pass,
        /// then waits a second per pass for acknowledgements. A new highest acknowledgement is
        /// recorded; one no higher than that rewinds the walk to the recorded high, so the
        /// datagrams after it are queued again. The loop ends when the recorded high equals
        /// MaxSequenceNumber or the re-request limit is passed.
        /// </summary>
        private void ReTransmittableProcess(BinaryImageMessage msgToSend)
        {
            int sequenceNumber = 0;
            int recordedHighSequenceNumber = -1;

            int cntCount = 0;
            
            // Clear out old ack messages....
            ClearInputMessages();

            this.TransmitStatus = ReTransmitStatus.Intialising;

            if (msgToSend != null && msgToSend.DataGrams != null && msgToSend.DataGrams.Count > 1)
            {
                // Transmission in progress...
                int maxSequenceNumber = (int)msgToSend.MaxSequenceNumber;
                
                bool canSend = true;

                // Multiple  datagrams...
                // The first header is the important one to send... 
                IEC61162.DataGram currentDataGram = msgToSend.DataGrams.FirstOrDefault();
                // Counts passes without progress at the end of the message; the loop gives up once
                // it exceeds 3.
                int cntSameReCount = 0;

                this.TransmitStatus = ReTransmitStatus.SendingData;
                
                while (this.TransmitStatus != ReTransmitStatus.Complete)
                {
                    cntCount++;
                    // While below the maximum, each pass queues the current datagram and the step
                    // below moves to the next SequenceId.
                    if (sequenceNumber < maxSequenceNumber)
                    {
                        SendUDPDataGram(currentDataGram.DataGramPart);
                        sequenceNumber = currentDataGram.SequenceId;
                        canSend = true;
                    }
                    else
                    {
                        // canSend lets the last datagram go out once; later passes only sleep
                        // until an acknowledgement arrives or the retry limit is reached.
                        if (canSend)
                        {
                            SendUDPDataGram(currentDataGram.DataGramPart);
                            sequenceNumber = currentDataGram.SequenceId;
                            canSend = false;

                            this.TransmitStatus = ReTransmitStatus.WaitForAck;

                            System.Threading.Thread.Sleep(1000);
                        }
                        else
                        {
                            System.Threading.Thread.Sleep(1000);
                        }                        
                    }

                    // Throttles the walk: with the defaults, every 30th pass sleeps 500 ms.
                    if (cntCount % this.TransmissionGroupCount == 0)
                    {
                        System.Threading.Thread.Sleep(this.TransmissionTimer);
                    }

                    // Added to make sure that we are not locked in one loop - when sequence number is unable to be received
                    int expectedNewSequenceNumber = this.CheckForIncomingMessageSequenceNumber();

                    // Acknowledgements outside 0 to maxSequenceNumber are ignored.
                    if (expectedNewSequenceNumber > -1 && expectedNewSequenceNumber <= maxSequenceNumber)
                    {
                        if (expectedNewSequenceNumber  > recordedHighSequenceNumber)
                        {                            
                            recordedHighSequenceNumber = expectedNewSequenceNumber;
                            cntSameReCount = 0;
                        }
                        else
                        {
                            // Rewinds to the acknowledged high so the increment below resends from
                            // the datagram after it; if the walk then passes a number below the
                            // maximum, canSend is reset and the last datagram is queued again.
                            sequenceNumber = recordedHighSequenceNumber;
                            cntSameReCount++;
                        }                        
                    }

                    // Completion depends only on an acknowledgement for exactly maxSequenceNumber.
                    if (recordedHighSequenceNumber == maxSequenceNumber)
                    {
                        // All applied....
                        sequenceNumber = recordedHighSequenceNumber; 
                        this.TransmitStatus = ReTransmitStatus.Complete;
                    }


                    if (this.TransmitStatus != ReTransmitStatus.Complete)
                    {
                        // Find picks the datagram whose SequenceId equals the new number.
                        if (sequenceNumber != maxSequenceNumber)
                        { 
                            sequenceNumber++;
                            currentDataGram = msgToSend.DataGrams.Find(d => d.SequenceId == sequenceNumber);
                        }
                        else
                        {
                            // Check that all of the messages have been received....
                            if (cntSameReCount <= 3)
                            {
                                // Trace with no acknowledgements at all: the pass that queues the
                                // last datagram raises the count to 1, the next three passes each
                                // queue an RM header and raise it to 2, 3 and 4, and the fifth
                                // pass ends the loop, about five seconds after the last datagram.
                                if (cntSameReCount > 0)
                                {
                                    // Ask if we can re-request the messages again..... just one small section...
                                    // Issue a simple RM Header back asking for it...
                                    ushort startType = msgToSend.MessageHeader.Type;
                                    uint startMaxSeq = msgToSend.MessageHeader.MaxSequence;

                                    // The header is sent as type 2 with MaxSequence 0, then its
                                    // fields are restored so the message itself is unchanged.
                                    msgToSend.MessageHeader.Type = 2; // RM Header
                                    msgToSend.MessageHeader.MaxSequence = 0;
                                    byte[] dataGram = msgToSend.MessageHeader.DataGram;

                                    SendUDPDataGram(dataGram);

                                    msgToSend.MessageHeader.Type = startType;
                                    msgToSend.MessageHeader.MaxSequence = startMaxSeq;
                                }
                                cntSameReCount++;
                            }
                            else
                            {
                                // Time to escape as we are stuck...
                                this.TransmitStatus = ReTransmitStatus.Complete;
                            }
                        }
                    }
                }
                // Multi-datagram messages return here; the branch below handles single-datagram
                // ones.
                return;
            }
                

            // A single datagram skips the acknowledgement loop; a null or empty message sends
            // nothing.
            if (msgToSend !=null && msgToSend.DataGrams != null && msgToSend.DataGrams.Count == 1)
            {
                SimpleTransmit(msgToSend);
            }
        }


        /// <summary>
        /// Handles queued messages one at a time on the capture thread, each held in
        /// ReTransmittableProcess until it completes.
        /// </summary>
        private void ProcessOutMsgQueue()
        {
            while (this.OutMsgQueue.Count > 0)
            {
                BinaryImageMessage bim;
                if (this.OutMsgQueue.TryDequeue(out bim))
                {
                    ReTransmittableProcess(bim);
                }
            }
        }
        #endregion 

        /// <summary>
        /// Path of the VDRImage subfolder under rootFolder.
        /// </summary>
        private string workingFolder
        {
            get
            {
                return Path.Combine(this.rootFolder, "VDRImage");   
            }
        }
    }
}
