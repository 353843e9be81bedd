namespace Quamero.Data.IHO
{
    /// <summary>
    /// The pre-V3.1 relationship softcoded value enum.
    /// </summary>
    public enum Relationship : int
    {
        /// <summary>
        /// Master - RELAT – Relationship between objects.
        /// </summary>
        Master = 1,

        /// <summary>
        /// Slave - RELAT – Relationship between objects.
        /// </summary>
        Slave = 2,

        /// <summary>
        /// Peer - RELAT – Relationship between objects.
        /// </summary>
        Peer = 3,

        // --- other names the parts use for these codes
        MasterTo = Master,
        SlaveTo = Slave,
    }
}
