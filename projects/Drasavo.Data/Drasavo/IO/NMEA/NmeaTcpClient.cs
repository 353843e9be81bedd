using System;
using System.Threading;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Drasavo.Data.General;
using System.Linq;

namespace Drasavo.IO.NMEA
{

    /// <summary>
    /// Makes use of a TCP connection and splits the received data into single NMEA messages
    /// </summary>
    public class NmeaTCPClient : AbstractTCPDevice
    {
        /// <summary>
        /// Signalled by the connect callback; InitialiseConnection waits on it, so connecting is
        /// synchronous.
        /// </summary>
        ManualResetEvent connectDone = new ManualResetEvent(false);
        /// <summary>
        /// Text received after the last line ending, kept until the rest of the sentence arrives.
        /// </summary>
        string pendingData = string.Empty;
        public NmeaTCPClient(string ipAddress, int port, int interval = 1000) : base(ipAddress, port, interval)
        {
            this.DataTransferState = DataTransferState.Idle;

        }
        public DataTransferState DataTransferState { get; set; }
        /// <summary>
        /// Only sets the state; the receive thread sees it, leaves its loop and closes the socket.
        /// </summary>
        public override void Close()
        {
            try
            {
                this.DataTransferState = DataTransferState.ShuttingDown;
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex);
            }
        }
        /// <summary>
        /// A signal timeout reconnects, which waits first for the running receive thread to stop.
        /// </summary>
        public override void OnSignalTimeOut()
        {
            //critical so reconfigure the socket
            InitialiseConnection();
        }

        public override void SendMessage(string strMessage)
        {
            if (this.DataTransferState == DataTransferState.Running)
            {
                try
                {
                    //for now just send to the specific port and specific IP address broadcast
                    byte[] data = Encoding.UTF8.GetBytes(strMessage);
                    tcp.Client.Send(data);
                }
                catch { }
            }
        }

        public override void InitialiseConnection()
        {
            try
            {
                ReInitialiseRequest();
                this.DataTransferState = DataTransferState.Initialising;
                ipAdd = IPAddress.Parse(ipAddress);
                IPEndPoint endPoint = new IPEndPoint(ipAdd, port);

                // Create a TCP/IP socket.  
                tcp = new TcpClient();

                // Connect to the remote endpoint.  
                tcp.BeginConnect(ipAdd, port, new AsyncCallback(ConnectionComplete), null);
                // Waits forever; if the connect callback never runs, the caller never returns.
                connectDone.WaitOne();
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex);
            }
        }

        /// <summary>
        /// Starts the receive thread even when the connect attempt failed, because the result of
        /// BeginConnect is never read.
        /// </summary>
        private void ConnectionComplete(IAsyncResult ar)
        {
            t = new Thread(new ThreadStart(ThreadCycle));
            t.Start();
            connectDone.Set();


        }


        private void ThreadCycle()
        {
            pendingData = string.Empty;
            this.DataTransferState = DataTransferState.Running;

            /// <summary>
            /// I use a delegate because a receive blocks and I want to trigger a reconnection if we go this.signalTimeOut;
            /// </summary>
            InitialiseSignalTimeOut();

            while (this.DataTransferState == DataTransferState.Running)
            {
                try
                {
                    // Reads everything available, splits it on newline characters and raises one
                    // event per non-empty line, each ending in Environment.NewLine.
                    while (tcp.Client != null && tcp.Available > 0)
                    {
                        //reset timeout
                        ResetSignalTimeOut();
                        byte[] data = new byte[tcp.Available];
                        tcp.Client.Receive(data);

                        string message = pendingData + Encoding.UTF8.GetString(data);

                            //$BZZTA,192846,8,011216,bAAA,SHM05DCX129*5A\r
                            //$GPGST,192919.00,5.4,2.1,1.3,46.9,4.1,3.5,9.2*46\r\n

                            // Check for multiple commands...
                            string eol = Environment.NewLine;
                        char[] c = Environment.NewLine.ToCharArray();
                        int lastEnd = message.LastIndexOfAny(c);
                        pendingData = message.Substring(lastEnd + 1);
                        message = message.Substring(0, lastEnd + 1);

                        // Splitting on '\r' and '\n' separately with RemoveEmptyEntries treats
                        // "\r\n" and a lone "\r" alike.
                        string[] messages = message.Split(c, StringSplitOptions.RemoveEmptyEntries);

                        for (int i = 0; i < messages.Count(); i++)
                        {
                            string msg = messages[i];
                            if (!string.IsNullOrWhiteSpace(msg) && i < messages.Count())
                            {
                                PortMessage portMessage = new PortMessage();
                                portMessage.Port = port.ToString();
                                portMessage.Message = msg + Environment.NewLine;

                                if (OnDataRecieved != null)
                                {
                                    OnDataRecieved.Invoke(portMessage);
                                }
                            }
                        }
                    }
                    //wait a while to allow messages to build up
                    Thread.Sleep(this.interval * 3);
                }
                catch (Exception ex)
                {
                    string data = string.Format("Error on TCP client port {0}, Error:{1}", port, ex.Message);
                    new ExceptionHandler(ex, data);
                }
            }
            ShutDown();
        }


        /// <summary>
        /// Asks a running receive thread to stop, then spins until ShutDown sets Idle; a stopped
        /// client must already be Idle or this never returns.
        /// </summary>
        private void ReInitialiseRequest()
        {
            if (this.DataTransferState == DataTransferState.Running)
            {
                //timing was wrong it seems with thread calling
                this.DataTransferState = DataTransferState.ReConnecting;
            }
            //whilst it is shutting down, wait, until its complete
            while (this.DataTransferState != DataTransferState.Idle)

            {
                //do nothing, since we are blocking here the state becomes idle 
            }
        }

        private void ShutDown()
        {
            ShutDownInitialiseSignalTimeOut();
            if (tcp != null)
            {
                tcp.Close();
            }
            tcp.Dispose();
            t = null;

            // Close leads to ShutDownComplete; any other exit, such as a reconnect, leads to Idle,
            // which releases ReInitialiseRequest.
            if (this.DataTransferState == DataTransferState.ShuttingDown)
            {
                this.DataTransferState = DataTransferState.ShutDownComplete;
            }
            else
            {
                this.DataTransferState = DataTransferState.Idle;
            }
        }
    }
}
