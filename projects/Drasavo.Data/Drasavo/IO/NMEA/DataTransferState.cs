namespace Drasavo.IO.NMEA
{
    /// <summary>
    /// Callbacks that hand a received PortMessage to a listener; the second form also passes the
    /// object that raised it.
    /// </summary>
    public delegate void DataRecieved(PortMessage msg);
    public delegate void SenderDataRecieved(object sender,PortMessage msg);
    /// <summary>
    /// The DataTransferState enumeration classs listing the states of a data transfer
    /// </summary>
   public enum DataTransferState
    {
        /// <summary>
        /// Lifecycle states of a data transfer, from idle through running and reconnecting to a
        /// finished shutdown.
        /// </summary>
        Idle,
        Initialising,
        Running,
        ShuttingDown,
        ReConnecting,
        ShutDownComplete
    }
}
