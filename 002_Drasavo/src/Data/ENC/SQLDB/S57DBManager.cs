namespace Drasavo.Data.ENC.SQLDB
{
    /// <summary>
    /// The S-57 catalogue database of a data folder: the SQLite manager under the name the chart
    /// search and the ENC manager use.
    /// </summary>
    public class S57DBManager : SQLiteDBManager
    {
        public S57DBManager(IFolderLookup volumeLoader) : base(volumeLoader)
        {
        }
    }
}
