/*
 * Relays NMEA sentences from one UDP multicast device back out to the configured multicast group,
 * with one port per sentence type. The device callback drops sentences whose first field is on the
 * ignore list and queues the rest. A dedicated thread wakes every second, drains the queue,
 * detects each sentence's type and sends the raw text to the group on the port numbered by that
 * type. It resets the signal time-out whenever anything was drained. ShutDown ends the loop, after
 * which the thread leaves the group and closes its socket. MultiplexReceiver2 differs only in the
 * port given to its device.
 */
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Drasavo.Data.General;
using Drasavo.IO.NMEA.AlarmHandling;
using Drasavo.IO.NMEA.Instruments;
using NMEA;

namespace Drasavo.IO.NMEA
{
    public class MultiplexReceiver : AbstractSignalTimeOutReceiver
    {
        public ConcurrentQueue<PortMessage> InQueue = new ConcurrentQueue<PortMessage>();
        Thread t;
        bool IsRunning;
        private UdpClient udpc;
        private IPAddress ipAdd;
        /// <summary>
        /// The virtual CreateDevice is called from this constructor, so a subclass override chooses
        /// the device's port.
        /// </summary>
        public MultiplexReceiver(string name, int signalTimeOut, IAlertMonitor monitor = null, string ignoreList = null) : base(name, signalTimeOut, monitor, ignoreList,false)
        {
           
         
            Device = CreateDevice();

            Device.InitialiseConnection();
            Device.OnDataRecieved += DataRecieved;
            udpc = new UdpClient();
            ipAdd = IPAddress.Parse(InstrumentPanel.TheInstrumentPanel.RouterConfig.MulticastAddress);
            udpc.JoinMulticastGroup(ipAdd);
            // A new Thread is a foreground thread by default, so it keeps the process alive until
            // ShutDown stops the loop.
            t = new Thread(ThreadCycle);
            t.Start();
        }

        internal virtual NmeaUDPMultiCastClientDevice CreateDevice()
        {
            return  new NmeaUDPMultiCastClientDevice(InstrumentPanel.TheInstrumentPanel.RouterConfig.MulticastAddress, 9400, 1000, false);
        }

        /// <summary>
        /// The device uses an explicit address and port, but output still goes to the configured
        /// MulticastAddress. This overload builds its own NmeaHelper with the configured generic
        /// ignore list.
        /// </summary>
        public MultiplexReceiver(string name, int signalTimeOut,string ipAdressIn,int portIn) : base(name, signalTimeOut, null, null,false)
        {
            NmeaHelper = new NmeaHelper(null);
            NmeaHelper.GenericNmeaIgnore = InstrumentPanel.TheInstrumentPanel.RouterConfig.GenericNmeaIgnoreList;
            Device = new NmeaUDPMultiCastClientDevice(ipAdressIn, portIn, 1000, false);
            Device.InitialiseConnection();
            Device.OnDataRecieved += DataRecieved;
            udpc = new UdpClient();
            ipAdd = IPAddress.Parse(InstrumentPanel.TheInstrumentPanel.RouterConfig.MulticastAddress);
            udpc.JoinMulticastGroup(ipAdd);
            t = new Thread(ThreadCycle);
            t.Start();
        }

        public void ThreadCycle()
        {
            IsRunning = true;
            while (IsRunning)
            {
                var hadrecieve = false;
                // Everything queued so far is drained before sleeping, so one pass can forward
                // many messages.
                while (InQueue.Count > 0)
                {
                    hadrecieve = true;
                    if (InQueue.TryDequeue(out PortMessage msg))
                    {
                        try
                        {
                            var sentenceIdentifier = NmeaHelper.AutoDetecNmeaMessageType(msg);

                            // Convert to IP EndPoint remote endpoint object. 
                            IPEndPoint iPEndpoint = new IPEndPoint(ipAdd, (int)sentenceIdentifier);
                            //Encodes a string into a sequence of bytes
                            Byte[] sendBytes = Encoding.UTF8.GetBytes(msg.Message);
                            udpc.Send(sendBytes, sendBytes.Length, iPEndpoint);
                        }
                        catch (Exception e)
                        {
                            // A failure on one message goes to ExceptionHandler, and the loop
                            // moves on to the next message.
                            new ExceptionHandler(e);
                        }
                    }
                }
                // The time-out is reset only after a pass that dequeued something, so silent input
                // lets it expire.
                if(hadrecieve)
                {
                   ResetTimeOut();
                }
                // Messages can wait up to this long in the queue, and after ShutDown the loop can
                // take this long to notice.
                Thread.Sleep(1000);
            }
            // Runs on the relay thread after the loop ends, so socket cleanup follows ShutDown
            // rather than happening inside it.
            udpc.DropMulticastGroup(ipAdd);
            udpc.Close();
        }

        public string Name { get; private set; }

        private void DataRecieved(PortMessage msg)
        {
            // Ignored sentences never reach the queue; the check looks only at the first element
            // of msg.Split.
            if (NmeaHelper.IsInIgnoreList(msg.Split[0])) return;
            try
            {
                InQueue.Enqueue(msg);
            }
            catch (Exception e)
            {
                new ExceptionHandler(e);
            }
        }

        public override void ShutDown()
        {
            // Only signals the loop; the thread finishes its current sleep before it leaves the
            // group.
            IsRunning = false;
            
            base.ShutDown();
        }
    }

    public class MultiplexReceiver2 : MultiplexReceiver
    {
        public MultiplexReceiver2(string name, int signalTimeOut, IAlertMonitor monitor = null, string ignoreList = null):base(name,signalTimeOut,monitor, ignoreList)
        {
            
        }
        /// <summary>
        /// The base constructor calls this, so the device is built on port 9410 instead of 9400.
        /// </summary>
        internal override NmeaUDPMultiCastClientDevice CreateDevice()
        {
            return new NmeaUDPMultiCastClientDevice(InstrumentPanel.TheInstrumentPanel.RouterConfig.MulticastAddress, 9410, 1000, false);
        }
    }
}
