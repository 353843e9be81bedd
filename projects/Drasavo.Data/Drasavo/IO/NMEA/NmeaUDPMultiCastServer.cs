/*
 * Relays text messages over UDP multicast on a background thread. Callers queue strings with
 * BroadCastMessage; on each cycle the thread sends them as UTF-8 to the multicast group at port,
 * then moves datagrams arriving on port + 1 into OutMessageQueue for callers to read.
 * InitialiseConnection must run before any message is accepted, because it sets isRunning, builds
 * both sockets and starts the thread. Close only clears isRunning, and the looping thread disposes
 * the sockets it started with once it exits. A send failure empties the queue and rebuilds
 * everything through InitialiseConnection.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Drasavo.Data.General;

namespace Drasavo.IO.NMEA
{
    public class NmeaUDPMultiCastServer : AbstractUDPDevice
    {
        /// <summary>
        /// Outgoing messages waiting for the worker thread; BroadCastMessage fills it and
        /// MulticastMessagesFromInstrument empties it.
        /// </summary>
        ConcurrentQueue<string> inMessageQueue = new ConcurrentQueue<string>();
        /// <summary>
        /// Receive overwrites this with the sender of each datagram; its value is never read here.
        /// </summary>
        IPEndPoint rep;

        /// <summary>
        /// Second socket, bound to port + 1, used only to receive; udpc is used only to send.
        /// </summary>
        UdpClient udpcReceive;

        public NmeaUDPMultiCastServer(string ipAddress, int port, int interval = 1000)
            : base(ipAddress, port, interval)
        {
            OutMessageQueue = new ConcurrentQueue<string>();
        }

        /// <summary>
        /// Received datagrams decoded as UTF-8 strings; nothing here dequeues them, so callers must
        /// drain it themselves.
        /// </summary>
        public ConcurrentQueue<string> OutMessageQueue { get; private set; }

        public void BroadCastMessage(string strMessage)
        {
            // Messages given while the server is stopped are dropped, not kept for a later start.
            if (isRunning)
            {
                inMessageQueue.Enqueue(strMessage);
            }
        }

        public void ChangeBroadCastPort(int newPort)
        {
            // The restart rebuilds both sockets, so sending moves to newPort and receiving moves
            // to newPort + 1.
            port = newPort;
            InitialiseConnection();
        }

        public override void Close()
        {
            try
            {
                isRunning = false;
            
                // The sockets are not closed here; ThreadCycle closes them once its loop sees
                // isRunning false, and the pause happens only when unread data is waiting.
                if (udpc != null && udpc.Available > 0)
                {
                    Thread.Sleep(interval);
                }
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex);
            }
        }

        public override void InitialiseConnection()
        {
            try
            {
                // Stops any earlier cycle before new sockets are made, and waits for that
                // thread to end before t is overwritten below.
                Close();
                if (t != null && t != Thread.CurrentThread)
                {
                    t.Join();
                }

                udpc = new UdpClient();
                ipAdd = IPAddress.Parse(ipAddress);
                udpc.JoinMulticastGroup(ipAdd);
                
                udpcReceive = new UdpClient();
                // Reuse and non-exclusive use must be set before Bind so that other sockets can
                // share the receive port; for example, port 9020 binds 9021 on every interface.
                udpcReceive.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                udpcReceive.ExclusiveAddressUse = false;
                var localEp = new IPEndPoint(IPAddress.Any, port + 1);
                udpcReceive.Client.Bind(localEp);
                udpcReceive.JoinMulticastGroup(ipAdd);

                // Set before the thread starts, so a Close straight after this still ends it.
                isRunning = true;
                t = new Thread(ThreadCycle);
                t.Start();
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex);
            }
        }

        void ThreadCycle()
        {
            // Local copies pin this cycle's sockets, because after a restart the fields refer to
            // new ones that this cleanup must not close.
            var sendClient = udpc;
            var receiveClient = udpcReceive;

            while (isRunning && t == Thread.CurrentThread)
            {
                MulticastMessagesFromInstrument();

                SendMessagesToInstrument();

                Thread.Sleep(interval);
            }

            try
            {
                if (sendClient != null)
                {
                    sendClient.Close();
                    sendClient.Dispose();
                    // The field is cleared only if no restart has already replaced it.
                    if (udpc == sendClient) udpc = null;
                }

                if (receiveClient != null)
                {
                    receiveClient.Close();
                    receiveClient.Dispose();
                    if (udpcReceive == receiveClient) udpcReceive = null;
                }
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex);
            }
        }

        void SendMessagesToInstrument()
        {
            // Reads only datagrams already waiting, so an empty socket never blocks the cycle; the
            // loop stops when Available is zero or the socket has been cleared.
            while (udpcReceive != null && udpcReceive.Client != null && udpcReceive.Available > 0)
            {
                Byte[] receiveBytes = udpcReceive.Receive(ref rep);

                string receiveString = Encoding.UTF8.GetString(receiveBytes);

                OutMessageQueue.Enqueue(receiveString);
            }
        }

        void MulticastMessagesFromInstrument()
        {
            while (inMessageQueue.Count > 0)
            {
                string strMessage;
                // For port 9020, a backlog of more than 10 is trimmed from the oldest end, one
                // message per pass, until at most 10 remain; those are then sent.
                if (port == 9020 && inMessageQueue.Count > 10)
                {
                    inMessageQueue.TryDequeue(out _);
                    continue;
                }
                try
                {
                    var ep = new IPEndPoint(ipAdd, port);
                    // The port number is cast to NmeaSensor only to name the source in the trace
                    // line.
                    var instrument = (NmeaSensor)port;
                    string strInfo = $"Received from {instrument} {Environment.NewLine}";
                    if (inMessageQueue.TryDequeue(out strMessage))
                    {
                        var sendMessage = strMessage;
                        // Empty or whitespace-only messages are dequeued and discarded without
                        // being sent.
                        if (!string.IsNullOrWhiteSpace(sendMessage))
                        {
                            var sendBytes = Encoding.UTF8.GetBytes(sendMessage);
                            if (udpc != null)
                            {
                                udpc.Send(sendBytes, sendBytes.Length, ep);
                                Trace.WriteLine(sendMessage + strInfo);
                            }
                        }   
                    }
                }
                catch (Exception ex)
                {
                    new ExceptionHandler(ex);
                    // On any send failure, the rest of the queue is discarded rather than retried.
                    while (inMessageQueue.Count > 0)
                    {
                        inMessageQueue.TryDequeue(out _);
                    }
                    // With t cleared, InitialiseConnection skips its Join and starts a fresh
                    // thread.
                    t = null;
                    // This builds new sockets and a new thread; the current loop then ends, since
                    // t no longer refers to it.
                    InitialiseConnection();
                    // After break, SendMessagesToInstrument still runs once on the new receive
                    // socket; the outer loop then sees t has changed and disposes the old sockets.
                    break;
                }
            }
        }
    }
}
