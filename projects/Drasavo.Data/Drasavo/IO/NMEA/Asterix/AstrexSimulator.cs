/*
 * Replays recorded binary radar packets over UDP multicast on a background thread. Initialise
 * stops any previous worker, opens a multicast client, starts ThreadCycle and then loads the
 * recording into BinaryMessageRecorder.PacketQueue. Callers poll TrySendCat240, which moves
 * packets that are due into outQueue. The worker drains that queue, sends each packet to the
 * endpoint and prints its decoded form. Close only clears isRunning, and the worker closes the
 * client once its loop ends.
 */
using Drasavo.Data.General;
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Drasavo.IO.NMEA.Asterix
{
    public class AstrexSimulator : AbstractUDPDevice
    {
        private IPEndPoint ep;
        /// <summary>
        /// Filled by SendPacket callers and drained by the worker thread, so it must be a
        /// concurrent queue.
        /// </summary>
        private ConcurrentQueue<Packet> outQueue = new ConcurrentQueue<Packet>();
        public AstrexSimulator(string ipAddress = "239.192.43.78", int port = 4378, int interval = 50) : base(ipAddress, port, interval) { }
        public void Initialise(string fileName)
        {
            BinaryMessageRecorder = new BinaryMessageRecorder();
            this.BinaryMessageRecorder.FileName = fileName;
            try
            {
                // Close stops the old worker, and Join waits for it to close its client, so udpc
                // and t are only replaced after that.
                Close();
                if (t != null)
                {
                    t.Join();
                }
                udpc = new UdpClient();
                ipAdd = IPAddress.Parse(ipAddress);
                udpc.JoinMulticastGroup(ipAdd);
                ep = new IPEndPoint(ipAdd, port);
                t = new Thread(ThreadCycle);
                isRunning = true;
                t.Start();
            }
            catch (Exception ex)
            {
                ExceptionHandler eh = new ExceptionHandler(ex);
            }
            BinaryMessageRecorder.LoadForReplay();
        }
        public override void Close()
        {
            try
            {
                isRunning = false;
                if (udpc != null)
                {
                    // While received data is still pending, this waits one interval before
                    // returning.
                    if (udpc.Available > 0)
                    {
                        Thread.Sleep(interval);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler eh = new ExceptionHandler(ex);
            }
        }

        public BinaryMessageRecorder BinaryMessageRecorder { get; private set; }

        public bool TrySendCat240(DateTime simulationStartTime, DateTime referenceTime)
        {
            Packet packet;
            bool callback = false;
            if (BinaryMessageRecorder.PacketQueue.TryDequeue(out packet))
            {
                // This is the packet's offset within the recording. For example, a packet stamped
                // 10:00:05 with a reference time of 10:00:00 gives 5 s, so it is sent once more
                // than 5 s of UTC time have passed since simulationStartTime.
                TimeSpan timeStamp = packet.TimeStamp.Subtract(referenceTime);
                callback = DateTime.UtcNow.Subtract(simulationStartTime) > timeStamp;
                if (callback)
                {
                    SendPacket(packet);
                }
                else
                {
                    // A packet that is not yet due goes to the back of the queue, and the method
                    // returns false.
                    BinaryMessageRecorder.PacketQueue.Enqueue(packet);
                }
            }
            return callback;
        }
        public void SendPacket(Packet packet)
        {
            outQueue.Enqueue(packet);
        }

        private void ThreadCycle()
        {
            while(isRunning)
            {

                while (outQueue.Count > 0)
                {
                    Packet packet;
                    if (outQueue.TryDequeue(out packet))
                    {
                        try
                        {
                            udpc.Send(packet.Data, packet.Data.Length, ep);
                            MessageDecoder decoder = new MessageDecoder();
                            // The decode only feeds the console line, because the packet has
                            // already been sent. A failed cast or decode is handled inside the
                            // loop.
                            Cat240Message message = (Cat240Message)decoder.Decode(packet.Data);
                            Console.WriteLine(packet.TimeStamp.ToLongTimeString() + "  " + message.ToString());
                        }
                        catch (Exception ex)
                        {
                            ExceptionHandler eh = new ExceptionHandler(ex);
                        }
                    }
                }
                Thread.Sleep(interval);
            }
            // This is reached after isRunning is cleared, so the client is closed by the same
            // thread that sends on it.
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
                ExceptionHandler eh = new ExceptionHandler(ex);
            }
        }
    }
}
