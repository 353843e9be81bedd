using System.Net.NetworkInformation;
using System.Net.Sockets;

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
    }
}
