/*
 * Routes NMEA traffic between one client device and a UDP multicast server. The client's callback
 * queues each incoming message, and a background loop broadcasts the queue on the server, sends
 * anything in the server's OutMessageQueue back to the client, then sleeps. A router built with a
 * ready server starts routing at once. One built with only a server address runs AutoDetect first:
 * the first message received, or a five-second timeout, picks the sensor, and Connect then creates
 * the server and starts the loop.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
// ReSharper disable UseNameofExpression

namespace Drasavo.IO.NMEA
{
    public abstract class AbstractIPRouter : IIpRouter
    {
        private Thread thread;
        /// <summary>
        /// The client's callback thread writes to this queue and the routing thread drains it,
        /// which is why it is a concurrent queue.
        /// </summary>
        private readonly ConcurrentQueue<PortMessage> messageQueue = new ConcurrentQueue<PortMessage>();
        protected string serverIPaddress;
        public bool IsRunning { get; private set; }

        public NmeaSensor DetectedSensorPortType { get; private set; }
        public AbstractIPDevice IPClientDevice { get; set; }
        public NmeaUDPMultiCastServer NmeaUDPMultiCastServer { get; set; }
        public OnAutoConnectComplete OnAutoConnectComplete { get; set; }
        public Action OnUpdate { get; set; }
        public NmeaSensor NmeaSensor => (NmeaSensor) NmeaUDPMultiCastServer.Port;

        public System.Timers.Timer AutoDetectTimeOut { get; private set; }

        /// <summary>
        /// Stops the detection timeout, detaches detection, closes both ends and clears IsRunning.
        /// The routing loop stops at its next check, which can be up to one sleep later.
        /// </summary>
        public void Close()
        {
            if (AutoDetectTimeOut != null)
            {
                AutoDetectTimeOut.Stop();
                AutoDetectTimeOut.Close();
            }
            if (IPClientDevice != null)
            {
                IPClientDevice.OnDataRecieved -= DetecNmeaMessageType;
            }
            IPClientDevice?.Close();
            NmeaUDPMultiCastServer?.Close();
            IsRunning = false;
        }

        /// <summary>
        /// Ends detection and starts routing for the given sensor. It stops the timeout and removes
        /// the detection handler so later messages only feed the queue. It then builds a multicast
        /// server on the address stored by the constructor and starts the routing thread. OnUpdate
        /// runs only when OnAutoConnectComplete is set.
        /// </summary>
        public void Connect(NmeaSensor sensor)
        {
            if (AutoDetectTimeOut != null)
            {
                AutoDetectTimeOut.Stop();
                AutoDetectTimeOut.Close();
            }
            DetectedSensorPortType = sensor;
            Instruments.InstrumentPanel.TheInstrumentPanel.RouterConfig.RoutedDictionary[DetectedSensorPortType] = true;
            IPClientDevice.OnDataRecieved -= DetecNmeaMessageType;
            // The sensor's numeric enum value is used as the multicast port, so each sensor kind,
            // unKnown included, gets its own port.
            NmeaUDPMultiCastServer = new NmeaUDPMultiCastServer(serverIPaddress, (int)DetectedSensorPortType, 1000);
            NmeaUDPMultiCastServer.InitialiseConnection();
            Initialise();
            if (OnAutoConnectComplete != null)
            {
                OnAutoConnectComplete(this);
                DoUpdate();
            }
        }

        public void AutoDetect()
        {
            // One-shot 5000 ms timeout: if no message has arrived by then, Connect runs with
            // unKnown. IPClientDevice must already be set.
            AutoDetectTimeOut = new System.Timers.Timer(5000);
            AutoDetectTimeOut.Elapsed += AutoDetectTimeOut_Elapsed;
            AutoDetectTimeOut.AutoReset = false;
            IPClientDevice.OnDataRecieved += DetecNmeaMessageType;
            AutoDetectTimeOut.Start();
        }

        protected void Initialise()
        {
            // Subscribed before the thread starts. The thread reads NmeaUDPMultiCastServer.Port
            // straight away, so the server must be set before this call.
            IPClientDevice.OnDataRecieved += QueueNmeaMessage;

            thread = new Thread(RoutingThreadCycle);
            thread.Start();
        }

        private void AutoDetectTimeOut_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            Connect(NmeaSensor.unKnown);

        }
        private void DetecNmeaMessageType(PortMessage msg)
        {
            var nmeaHelper = new NmeaHelper();
            var result = nmeaHelper.AutoDetecNmeaMessagePort(msg);
            Connect(result);
        }
        /// <summary>
        /// Registers the served port in the shared FoundSensorList so that auto-detection elsewhere
        /// does not hand out the same sensor, loops while IsRunning, and unregisters on exit. Each
        /// pass waits PortMessage.SleepTicks ms (1000 by default), so a queued message can wait
        /// about that long.
        /// </summary>
        private void RoutingThreadCycle()
        {
            IsRunning = true;
            var port = (NmeaSensor)NmeaUDPMultiCastServer.Port;
            NmeaHelper.FoundSensorList.TryAdd(port, port);
            while (IsRunning)
            {
                ProcessQueue();
                SendMessagesToInstrument();
                if (thread.IsAlive)
                {
                    Thread.Sleep(PortMessage.SleepTicks);
                }
            }
            NmeaSensor sensor;
            NmeaHelper.FoundSensorList.TryRemove(port, out sensor);

        }

        private void ProcessQueue()
        {
            while (messageQueue.Count > 0)
            {
                if (messageQueue.TryDequeue(out var serverMessage))
                {
                    NmeaUDPMultiCastServer.BroadCastMessage(serverMessage.Message);
                }
            }
        }

        private void SendMessagesToInstrument()
        {
            while (NmeaUDPMultiCastServer.OutMessageQueue.Count() > 0)
            {
                if (NmeaUDPMultiCastServer.OutMessageQueue.TryDequeue(out var clientMessage))
                {
                    IPClientDevice.SendMessage(clientMessage);
                }
            }
        }

        private void QueueNmeaMessage(PortMessage msg)
        {
            messageQueue.Enqueue(msg);
        }

        private void DoUpdate()
        {
            OnUpdate?.Invoke();
        }
    }
}
