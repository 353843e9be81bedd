using Drasavo.Data.ENC.SQLDB;
using Drasavo.Data.Utils;
using Drasavo.UI.Utils.SQLite.ViewModel;

namespace Drasavo.UI.Utils.SQLite
{
    /// <summary>
    /// The report is built from the database manager passed in, not from stored state.
    /// </summary>
    public delegate ENCStatusReport OnGetENCStatusReport(IENCSQLDBManager dBManager);
}
