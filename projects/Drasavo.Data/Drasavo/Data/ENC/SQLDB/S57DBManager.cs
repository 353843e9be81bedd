using Drasavo.Data.ENC.OEMProcesses;
using Drasavo.Data.S57;

namespace Drasavo.Data.ENC.SQLDB
{
    /// <summary>
    /// The S-57 catalogue database of a data folder: the SQLite manager under the name the chart
    /// search and the ENC manager use. OnUpdateInsertS57 and OnDeleteS57 hand each added, updated
    /// or deleted cell on to a second index (the S-100 database of the chart view).
    /// </summary>
    public class S57DBManager : SQLiteDBManager
    {
        public S57DBManager(IFolderLookup volumeLoader) : base(volumeLoader)
        {
        }

        public UpdateInsertS57 OnUpdateInsertS57 { get; set; }
        public DeleteS57 OnDeleteS57 { get; set; }

        public override IS57ENC AddedENCFromCatalogueRecord(CatalogRecord insertRecord, IENCProduct productType)
        {
            var enc = base.AddedENCFromCatalogueRecord(insertRecord, productType);
            OnUpdateInsertS57?.Invoke(this, enc);
            return enc;
        }

        public override void AddUpdate(S57Cell cell, string filePath, string volume)
        {
            base.AddUpdate(cell, filePath, volume);
            OnUpdateInsertS57?.Invoke(this, cell.ENC);
        }

        public override void Delete(IS57ENC enc, bool forceSave = false)
        {
            base.Delete(enc, forceSave);
            OnDeleteS57?.Invoke(enc);
        }
    }
}
