using System;

namespace Drasavo.Data.IHO
{
    /// <summary>
    /// Event arguments for CacheClear
    /// </summary>
    public class CacheClearEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the CacheClearEventArgs class
        /// </summary>
        /// <param name="clientData">Client data</param>
        public CacheClearEventArgs(object clientData)
        {
            // The value is stored as given, and null is accepted.
            ClientData = clientData;
        }


        /// <summary>
        /// Gets the client data
        /// </summary>
        public object ClientData
        {
            // The private setter keeps the value fixed after construction.
            get; private set;
        }
    }
}
