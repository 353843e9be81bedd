namespace Drasavo.IO.NMEA
{
    /// <summary>
    /// Raised with the router once automatic detection has finished.
    /// </summary>
    public delegate void OnAutoConnectComplete(IIpRouter server);
    /// <summary>
    /// The IIpRouter interface reprents the IP Router service class
    /// </summary>
    public interface IIpRouter
    {
        /// <summary>
        /// Holds the sensor type found by AutoDetect, or the one passed to Connect.
        /// </summary>
        NmeaSensor DetectedSensorPortType { get;}
        AbstractIPDevice IPClientDevice { get;}
        NmeaUDPMultiCastServer NmeaUDPMultiCastServer { get;}
        OnAutoConnectComplete OnAutoConnectComplete { get; set; }

        void Connect(NmeaSensor sensor);
        void AutoDetect();
        void Close();
    }
}
