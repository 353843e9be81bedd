using System;
using System.Text;
using System.Threading;
using Drasavo.Data.General;
using System.Net;
using System.Net.Sockets;

namespace Drasavo.IO.NMEA
{

    /// <summary>
    /// UDP client that blocks on receiving for the duration of the
    /// read timeout instead of polling
    /// </summary>
    public class NmeaUDPImmediateClient : NmeaUDPClient
    {
        /// <summary>
        /// The interval argument is used as the socket receive timeout in milliseconds, 5 seconds
        /// by default.
        /// </summary>
        public NmeaUDPImmediateClient(string ipAddress, int port, int readTimeout = 5000) : base(ipAddress, port, readTimeout)
        {
        }

        public override void InitialiseConnection()
        {
            base.InitialiseConnection();
            // Set after the base starts the receive thread, so a read may begin before the timeout
            // applies.
            udpc.Client.ReceiveTimeout = this.Interval;

        }
        /// <summary>
        /// The background thread that handles the receiving and signal timeouts
        /// </summary>
        protected override void ThreadCycle()
        {
            // Receive blocks up to the timeout; a timeout raises a SocketException and the loop
            // simply receives again.
            while (udpc != null && isRunning)
            {
                try
                {
                    //data coming in
                    /// <summary>
                    /// This blocks now for the duration of the Timeout
                    /// </summary>
                    IPEndPoint endPoint = new IPEndPoint(ipAdd, port);

                    //blocks for read timeout
                    byte[] data = udpc.Receive(ref endPoint);
                    string message = Encoding.UTF8.GetString(data);
                    PortMessage portMessage = new PortMessage();
                    portMessage.Port = port.ToString();
                    portMessage.Message = message;
                    if (OnDataRecieved != null)
                    {
                        OnDataRecieved.Invoke(portMessage);
                    }
                    if (OnSenderDataReceived != null)
                    {
                        OnSenderDataReceived.Invoke(this, portMessage);
                    }
                }
                catch (SocketException ex) when (ex.SocketErrorCode == SocketError.TimedOut)
                {
                    // A quiet period with no datagram; keep receiving on the same socket.
                }
                catch (Exception ex)
                {
                    string data = string.Format("Error on UDP client port {0}, Error:{1}", port, ex.Message);
                    new ExceptionHandler(ex, data);
                    // Every other error re-creates the socket and starts
                    // another receive thread.
                    InitialiseConnection();
                    return;
                }
            }
            //if it was closed then do one closing off!
            try
            {
                if (udpc != null)
                {
                    udpc.Close();
                    udpc.Dispose();
                    udpc = null;
                }
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex);
            }
        }
    }
}
