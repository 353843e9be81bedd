/*
 * Accepts TCP clients on a port and sends each outgoing string to all of them. StartUp listens on
 * every local address, and a background task adds each accepted client to a shared bag.
 * SendToClients writes to every client on its own task, chaining writes per client through
 * lastWrites so they arrive in call order. Sent messages and any bytes a client sends back are
 * kept in two queues trimmed to QueueSize, and a client whose write or read throws is closed and
 * removed.
 */
using Drasavo.Data.General;
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace Drasavo.IO.NMEA
{
    /// <summary>
    /// Makes use of tcp messages
    /// </summary>
    public class NmeaTCPServer
    {
        int port = 0;
        TcpListener server;
        bool isRunning;
        public ConcurrentQueue<string> MessageInQueue = new ConcurrentQueue<string>();
        public ConcurrentQueue<string> MessageOutQueue = new ConcurrentQueue<string>();
        ConcurrentBag<TcpClient> clients = new ConcurrentBag<TcpClient>();
        /// <summary>
        /// Guards replacing the bag; ConcurrentBag cannot remove a single item, so removal builds a
        /// new bag.
        /// </summary>
        readonly object clientsLock = new object();
        /// <summary>
        /// Holds, for each client, the task of that client's latest queued write; the next write to
        /// that client waits on it.
        /// </summary>
        ConcurrentDictionary<TcpClient, Task> lastWrites = new ConcurrentDictionary<TcpClient, Task>();
        /// <summary>
        /// Upper bound on each queue; older entries are dropped once it is exceeded.
        /// </summary>
        public int QueueSize = 100;

        public NmeaTCPServer(int port)
        {
            this.port = port;
        }

        public void StartUp()
        {
            try
            {
                server = new TcpListener(IPAddress.Any, port);
                server.Start();

                // isRunning is set inside the task, so Running can still read false just after
                // StartUp returns.
                Task.Run(() =>
                {
                    isRunning = true;
                    while (isRunning)
                    {
                        ///establish the TCP link
                        Console.Write("Waiting for a connection... ");
                        // Blocks until a client connects; stopping the listener ends the wait with
                        // an exception.
                        TcpClient client = server.AcceptTcpClient();
                        Console.WriteLine("Connected!");
                        lock (clientsLock)
                        {
                            clients.Add(client);
                        }
                    }
                });
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex);
                this.ErrorMessage = ex.Message;
            }

        }

        public void ShutDown()
        {
            isRunning = false;
            server?.Stop();
            // Clients are closed but left in the bag.
            foreach (var client in clients)
            {
                client.Close();
                client.Dispose();
            }
        }

        public void SendToClients(string msg)
        {
            byte[] data = System.Text.Encoding.UTF8.GetBytes(msg);

            // Enumerating a ConcurrentBag works on a snapshot, so clients accepted or removed
            // meanwhile do not disturb this loop.
            foreach (var client in clients)
            {
                //incase we need to remove it later

                var rClient = client;
                // Writes to one client wait for the previous write to that client, keeping order.
                var ready = new TaskCompletionSource<bool>();
                Task previous = Task.FromResult(true);
                // Makes this write the client's new tail and captures the previous tail. Example:
                // for two sends A then B to one client, A waits on a completed task and B waits on
                // A's ready task, so B is written only after A.
                lastWrites.AddOrUpdate(client, c => ready.Task, (c, p) => { previous = p; return ready.Task; });
                Task.Run(() =>
                {
                    try
                    {

                        // Get a stream object for reading and writing
                        previous.Wait();
                        NetworkStream stream = client.GetStream();
                        stream.Write(data, 0, data.Length);
                        // Signalled right after the write, before any reading, so the next write
                        // to this client can go ahead.
                        ready.TrySetResult(true);
                        System.Console.WriteLine("Sent: {0}", msg);
                        this.MessageOutQueue.Enqueue(msg);
                        //Read the message
                        if (stream.DataAvailable)
                        {
                            // Loop to receive all the data sent by the client.
                            Int32 bytes;
                            byte[] buffer = new Byte[256];
                            string rMessage = null;
                            // Each chunk of up to 256 bytes is queued as its own string.
                            while ((bytes = stream.Read(buffer, 0, buffer.Length)) != 0)
                            {
                                // Translate data bytes to a UTF8 string.
                                rMessage = Encoding.UTF8.GetString(buffer, 0, bytes);
                                Console.WriteLine(String.Format("Received: {0}", rMessage));
                                this.MessageInQueue.Enqueue(rMessage);

                            }
                        }
                        ProcessQueus();
                    }
                    catch (Exception ex)
                    {
                        // A failing client is closed and removed from the bag.
                        new ExceptionHandler(ex);
                        // Released so that writes queued behind this one are not left waiting.
                        ready.TrySetResult(true);
                        client.Close();
                        lock (clientsLock)
                        {
                            clients = new ConcurrentBag<TcpClient>(clients.Where(c => c != rClient));
                        }
                        lastWrites.TryRemove(rClient, out Task removed);
                        client.Dispose();
                    }
                });
            }
        }

        private void ProcessQueus()
        {
            // Drops the oldest entries first: with QueueSize 100 and 103 sent messages, the three
            // oldest are removed.
            while (this.MessageOutQueue.Count > QueueSize)
            {
                this.MessageOutQueue.TryDequeue(out string msdg);
            }
            while (this.MessageInQueue.Count > QueueSize)
            {
                this.MessageInQueue.TryDequeue(out string msdg);
            }
        }

        public bool Running
        {
            get
            {
                return isRunning;
            }
        }

        public int QueueCount
        {
            get
            {
                // Counts only sent messages.
                return this.MessageOutQueue.Count;
            }
        }
        public int Port
        {
            get
            {
                return port;
            }
        }
        public string ErrorMessage { get; private set; }

    }
}
