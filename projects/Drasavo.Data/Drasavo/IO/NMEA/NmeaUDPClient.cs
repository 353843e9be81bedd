using System;
using System.Text;
using System.Threading;
using Drasavo.Data.General;
using System.Net;
using System.Net.Sockets;

namespace Drasavo.IO.NMEA
{

    /// <summary>
    /// Receives data on the given port and sends data to the given
    /// IP address and port
    /// </summary>
    public class NmeaUDPClient : AbstractUDPDevice
    {
        /// <summary>
        /// Binds a receiver to the local port and sends to the same port number at ipAddress.
        /// </summary>
        public NmeaUDPClient(string ipAddress, int port, int interval = 1000) : base(ipAddress, port, interval)
        {
        }

        public override void Close()
        {
            try
            {
                // Only flags the receive thread to stop; the socket is closed by that thread when
                // it leaves its loop.
                isRunning = false;

                if (udpc != null && udpc.Available > 0)
                {
                    //ensure all data is sent!
                    Thread.Sleep(this.interval);
                }


            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex);
            }
        }

        /// <summary>
        /// send a message
        /// </summary>
        /// <param name="strMessage">The string message.</param>
        public override void SendMessage(string strMessage)
        {
            if (isRunning)
            {
                try
                {
                    //for now just send to the specific port and specific IP address
                    IPEndPoint endPoint = new IPEndPoint(ipAdd, port);
                    byte[] data = Encoding.UTF8.GetBytes(strMessage);
                    if (udpc != null)
                    {
                        udpc.Send(data, data.Length, endPoint);
                    }
                }
                catch { }
            }
        }
        public override void InitialiseConnection()
        {
            try
            {
                // Close only clears the flag, so wait for an old receive thread to release the
                // port, or release it here when called from that thread.
                Close();
                EndPreviousCycle();

                ipAdd = IPAddress.Parse(ipAddress);
                udpc = new UdpClient(port);
                // Set before the thread starts, so a Close straight after this still ends it.
                isRunning = true;
                t = new Thread(new ThreadStart(ThreadCycle));
                t.Start();
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex);
            }
        }

        /// <summary>
        /// The background thread that handles the receiving and signal timeouts
        /// </summary>
        protected virtual void ThreadCycle()
        {
            while (isRunning)
            {
                try
                {
                    if (udpc.Available > 0)
                    {
                        //data coming in
                        IPEndPoint endPoint = new IPEndPoint(ipAdd, port);
                        // Reads every datagram waiting, one event per datagram, then sleeps
                        // interval ms before checking again.
                        while (udpc.Available > 0)
                        {
                            byte[] data = udpc.Receive(ref endPoint);
                            string message = Encoding.UTF8.GetString(data);
                            PortMessage portMessage = new PortMessage();
                            portMessage.Port = port.ToString();
                            portMessage.Message = message;
                            if (OnDataRecieved != null)
                            {
                                OnDataRecieved.Invoke(portMessage);
                            }

                            /// <summary>
                            /// for now we add this so unit tests work when sending and receiving data during testing 
                            /// will be incorporated into OnDataRecieved and change signatures of datarecieved
                            /// </summary>
                            if (OnSenderDataReceived != null)
                            {
                                OnSenderDataReceived.Invoke(this, portMessage);
                            }
                        }
                    }
                    //wait for a while so messages can build up if server is too fast
                    Thread.Sleep(interval);
                }
                catch (Exception ex)
                {
                    string data = string.Format("Error on UDP client port {0}, Error:{1}", port, ex.Message);
                    new ExceptionHandler(ex, data);
                    // A receive error rebuilds the socket and starts a new receive thread from
                    // inside this one.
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
