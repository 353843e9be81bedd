using Drasavo.Data.General;
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Drasavo.IO.NMEA
{
    /// <summary>
    /// Multicast device that blocks on receiving for the duration of the
    /// read timeout instead of polling
    /// </summary>
    public class NmeaUDPMultiCastImmediateDevice : NmeaUDPMultiCastClientDevice
    {
        /// <summary>
        /// The interval argument is used as the receive timeout in milliseconds, 5 seconds by
        /// default.
        /// </summary>
        public NmeaUDPMultiCastImmediateDevice(string ipAddress, int port, int readTimeout = 5000, bool useIEC61162TagBlocks = false) : base(ipAddress, port, readTimeout, useIEC61162TagBlocks)
        {
        }

        public override void InitialiseConnection()
        {
            base.InitialiseConnection();
            // Set after the base has started the receive thread, so the first Receive may run
            // without a timeout.
            udpc.Client.ReceiveTimeout = this.Interval;

        }
        /// <summary>
        /// The background thread that handles the receiving and signal timeouts
        /// </summary>
        protected override void ThreadCycle()
        {
            // Receive blocks for up to the timeout; TimedOut is expected when no data arrives and
            // the loop simply tries again.
            while (udpc != null && isRunning)
            {
                try
                {
                    byte[] data = null;
                    try
                    {
                        IPEndPoint endpoint = null;
                        //data was coming in

                        /// <summary>
                        /// This blocks now for the duration of the Timeout
                        /// </summary>
                        data = udpc.Receive(ref endpoint);
                    }
                    catch (SocketException ex)
                    {
                        //This is an expected error if no datat is recieved within
                        //the timeout period
                        if (ex.SocketErrorCode != SocketError.TimedOut)
                        {
                            //this should not occur as we dont expect anymore socket errors from now on!
                            //we need to close sockets and handle all errors effectively
                            throw ex;
                        }

                    }
                    if (data == null)
                    {
                        continue;
                    }
                    ProcessData(data);
                }
                catch (Exception ex)
                {
                    string data = string.Format("Error on Multicast UDP port {0}, Error:{1}", port, ex.Message);
                    new ExceptionHandler(ex, data);
                    // Starts a new receive thread on a new socket; this thread then ends.
                    InitialiseConnection();
                    return;
                }
            }
            //if it was closed then do one closing off!
            try
            {
                if (udpc != null)
                {
                    udpc.DropMulticastGroup(ipAdd);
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
