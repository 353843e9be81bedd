/*
 * Base for network NMEA devices. It keeps the address, port and interval it was built with and
 * exposes them read-only. Close, SendMessage and InitialiseConnection are empty virtuals for
 * subclasses, and IPProtocol reports whatever the virtual GetIPProtocol returns, UnKnown here.
 * Routers attach to the OnDataRecieved delegate field to receive incoming messages.
 */
using System.Net;
using System.Net.NetworkInformation;
using System.Threading;

namespace Drasavo.IO.NMEA
{
    public class AbstractIPDevice : IIPDevice
    {
        public DataRecieved OnDataRecieved;
        public SenderDataRecieved OnSenderDataReceived;
        protected string ipAddress;
        protected int port;
        protected int interval;
        protected IPAddress ipAdd;

        protected Thread t; //Thread for new connection
        protected bool isRunning;

        public AbstractIPDevice(string ipAddress, int port, int interval)
        {
            this.ipAddress = ipAddress;
            this.port = port;
            this.interval = interval;
            // Whenever the network becomes available again, the handler calls the virtual
            // InitialiseConnection, which reaches the subclass override and so reconnects without
            // any caller.
            NetworkChange.NetworkAvailabilityChanged += NetworkChange_NetworkAvailabilityChanged;
        }

        public IPProtocol IPProtocol
        {
            get { return GetIPProtocol();}
        }

        public bool IsRunning
        {
            get { return isRunning; }
        }

        public string Address
        {
            get { return ipAddress; }
        }

        public int Port
        {
            get { return port; }
        }

        public int Interval
        {
            get { return interval; }
        }

        public virtual void Close()
        {
        }

        public virtual void SendMessage(string msg)
        {
        }

        protected virtual IPProtocol GetIPProtocol()
        {
            return IPProtocol.UnKnown;
        }

        public virtual void InitialiseConnection()
        {
        }

        private void NetworkChange_NetworkAvailabilityChanged(object sender, NetworkAvailabilityEventArgs e)
        {
            if (e.IsAvailable)
                InitialiseConnection();
        }
    }
}
