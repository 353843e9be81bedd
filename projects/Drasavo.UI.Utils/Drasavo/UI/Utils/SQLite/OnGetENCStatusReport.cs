/*
 * Callback type that builds an ENC status report from a given database manager.
 */
using Drasavo.Data.ENC.SQLDB;
using Drasavo.Data.Utils;

namespace Drasavo.UI.Utils.SQLite
{
    public delegate ENCStatusReport OnGetENCStatusReport(IENCSQLDBManager dBManager);
}
