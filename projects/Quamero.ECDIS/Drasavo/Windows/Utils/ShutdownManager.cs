using System;

namespace Drasavo.Windows.Utils
{
    /// <summary>
    /// Lets the shutdown logic close the main window without holding a reference to it.
    /// </summary>
    public static class ShutdownManager
    {
        /// <summary>
        /// Set by MainWindow once MainControl has finished initialising.
        /// </summary>
        public static Action CloseMainWindow { get; set; }
    }
}
