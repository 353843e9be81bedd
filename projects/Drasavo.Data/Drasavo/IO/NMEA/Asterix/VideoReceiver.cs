/*
 * Listens on a UDP multicast group for ASTERIX datagrams and hands them to a fresh decoder and
 * image encoder. InitialiseConnection builds the decoder and encoder, binds a shared socket to the
 * port and starts a receive thread. That thread pushes each datagram onto the decoder's
 * DataInStack and, when a recorder is set, logs it. On a receive error the thread closes its
 * socket and calls InitialiseConnection again, which replaces the decoder and encoder.
 */
using Drasavo.Data.General;
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;


namespace Drasavo.IO.NMEA.Asterix
{
    public class VideoReceiver : AbstractUDPDevice
    {
     
        public MessageDecoder AsterixMsgDecoder { get; private set; }
        public RadarVideoImageEncoder RadarVideoImageEncoder { get; private set; }

        public BinaryMessageRecorder BinaryMessageRecorder { get; private set; }
    
        public VideoReceiver(string ipAddress, int port, int interval = 1000) : base(ipAddress, port, interval)
        {

         

        }

        public override void InitialiseConnection()
        {
            AsterixMsgDecoder = new MessageDecoder();
            this.RadarVideoImageEncoder = new RadarVideoImageEncoder(this.AsterixMsgDecoder);
            this.RadarVideoImageEncoder.PixelRadius = 300;// default

            try
            {
                // Close only clears isRunning, so an earlier receive thread stops on its next
                // loop, while the new thread sets the flag again when it starts.
                Close();
                udpc = new UdpClient();
                ipAdd = IPAddress.Parse(ipAddress);
                udpc.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.IpTimeToLive, true);

                IPEndPoint iep = new IPEndPoint(IPAddress.Any, port);
                // Address reuse is allowed before binding to any local address on the port, so
                // other listeners can share the port.
                udpc.ExclusiveAddressUse = false;
                if (udpc.Client != null)
                    udpc.Client.Bind(iep);
                udpc.JoinMulticastGroup(ipAdd);
                t = new Thread(ThreadCycle);
                t.Start();

            }
            catch (Exception e)
            {
                new ExceptionHandler(e);
            }

        }


        /// <summary>
        /// Stops the encoder loop and the receive loop; neither thread is joined.
        /// </summary>
        public void Shutdown()
        {
            this.RadarVideoImageEncoder.ShutDown();
            this.Close();
        }

        public override void Close()
        {
            try
            {
                isRunning = false;

            }
            catch (Exception e)
            {
                new ExceptionHandler(e);
            }
        }

      
        void ThreadCycle()
        {
            isRunning = true;
            // The local copy keeps this thread on its own socket; udpc is cleared below only if a
            // newer connection has not replaced it.
            UdpClient client = udpc;
            bool reconnect = false;

            while (isRunning)
            {
                try
                {
                    IPEndPoint endPoint = null;

                    // Drains every queued datagram, then sleeps 50 ms before polling again.
                    while (client.Available > 0)
                    {
                        byte[] data = client.Receive(ref endPoint);
                        if (this.AsterixMsgDecoder != null)
                        {
                            this.AsterixMsgDecoder.DataInStack.Push(data);
                        }
                        if(this.BinaryMessageRecorder!=null)
                        {
                            this.BinaryMessageRecorder.LogPacket(endPoint, data);
                        }
                    }

                    Thread.Sleep(50);
                }
                catch (Exception e)
                {
                    string message = String.Format("Error on Multi-cast UDP port {0}, Error:{1}", port, e.Message);
                    new ExceptionHandler(e, message);
                    // A failure ends the loop and schedules a full reconnect after cleanup.
                    reconnect = true;
                    break;
                }
            }

            try
            {

                if (client != null)
                {

                    client.DropMulticastGroup(ipAdd);
                    client.Close();
                    client.Dispose();
                    if (udpc == client)
                        udpc = null;

                }
            }
            catch (Exception e)
            {
                new ExceptionHandler(e);
            }

            // Reconnecting runs on this same thread and starts a new receive thread with new
            // decoder and encoder objects.
            if (reconnect)
                this.InitialiseConnection();

        }

    }
}
