using System;

using Drasavo.Data.ENC.SQLDB;

namespace Drasavo.Data.ENC
{
    /// <summary>
    /// Raised by ENCValidator before and after a cell is tested; a handler sets stop to end the
    /// validation.
    /// </summary>
    public class CellTestArgs : EventArgs
    {
        public IS57ENC cell;
        public bool stop;

        public CellTestArgs(IS57ENC cell)
        {
            this.cell = cell;
        }
    }
}
