namespace Drasavo.IO.NMEA
{
    /// <summary>
    /// The IPProtocol enum classs represents the IP protocol suite
    /// </summary>
    public enum IPProtocol
    {
        /// <summary>
        /// UnKnown is first, so it is the default value of an unset field.
        /// </summary>
        UnKnown,
        UDP,
        TCP
    }
}
