using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;

namespace Drasavo.IO.NMEA
{
    /// <summary>
    /// UDP device base; it only fixes the reported protocol, and subclasses create udpc.
    /// </summary>
    public class AbstractUDPDevice : AbstractIPDevice
    {
        protected UdpClient udpc;

        public AbstractUDPDevice(string ipAddress, int port, int interval) :
            base(ipAddress, port, interval)
        {
        }

        protected override IPProtocol GetIPProtocol()
        {
            return IPProtocol.UDP;
        }

        /// <summary>
        /// Waits for an earlier receive thread to end and release its socket, or releases the
        /// socket here when called from that thread.
        /// </summary>
        protected void EndPreviousCycle()
        {
            if (t != null && t != Thread.CurrentThread)
            {
                t.Join();
            }
            else if (udpc != null)
            {
                udpc.Close();
                udpc = null;
            }
        }
    }
}
