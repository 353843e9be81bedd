/*
 * Declares delegates over the IHO data model and a cell record, and IFeature, which adds an
 * unsigned 64-bit Identifier to ICellFeature.
 */
using Drasavo.Data.ENC.SQLDB;
using Drasavo.Data.S57;
using Drasavo.Data.Utils;
using Drasavo.IO.Spatial;
using System.Runtime.CompilerServices;

namespace Drasavo.Data.IHO
{
    public delegate void ExportFormatterDelegate(IHOENCDataModel model);
    public delegate void UpdateSENCIndexDelegate(Drasavo.Data.ENC.SQLDB.IS57ENC enc);

    public interface IFeature : global::Quamero.Data.IHO.Model.ICellFeature 
    {
        ulong Identifier { get; }
    }
}
