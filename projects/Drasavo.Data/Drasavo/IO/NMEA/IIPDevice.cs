namespace Drasavo.IO.NMEA
{
    /// <summary>
    /// The IIPDevice interface represents an NMEA device reached over IP
    /// </summary>
    public interface IIPDevice
    {
        /// <summary>
        /// An NMEA source reached over the network, described by protocol, address and port.
        /// </summary>
        IPProtocol IPProtocol { get; }
        string Address { get; }
        bool IsRunning { get; }        
        int Port { get; }
    }
}
