/*
 * Declares a callback that builds an ENCStatusReport from an IENCSQLDBManager.
 */
using Drasavo.Data.ENC.SQLDB;
using Quamero.Sqlite;

namespace Quamero.Sqlite
{
	public delegate ENCStatusReport OnGetENCStatusReport(IENCSQLDBManager dBManager);
}
