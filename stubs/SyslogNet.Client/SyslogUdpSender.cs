// Stand-in for the SyslogNet.Client package: one datagram per message.
using SyslogNet.Client.Serialization;
using System;
using System.Net.Sockets;

namespace SyslogNet.Client.Transport
{
    public class SyslogUdpSender : IDisposable
    {
        private readonly UdpClient udpClient;

        public SyslogUdpSender(string hostname, int port)
        {
            udpClient = new UdpClient(hostname, port);
        }

        public void Send(SyslogMessage message, ISyslogMessageSerializer serializer)
        {
            byte[] datagram = serializer.Serialize(message);
            udpClient.Send(datagram, datagram.Length);
        }

        public void Dispose()
        {
            udpClient.Dispose();
        }
    }
}
