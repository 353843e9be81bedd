/*
 * Declares the loader contract that joins cell data model lookup and loading with access to ENC
 * keys, the S-100 database manager, the S-101 and S-57 caches and S-57 lookup, plus a validation
 * state enum.
 */
using Drasavo.Data;
using Drasavo.Data.DownLoad;
using Drasavo.Data.ENC.SQLDB;
using Drasavo.Data.General;
using Drasavo.Data.IHO;
using Drasavo.Data.Navigation;
using Drasavo.IO.Spatial;
using Quamero.Data.IHO.Model;
using Quamero.SkiaUI.S101ENCProvider;

namespace Quamero.Data.S100
{
    public interface ICellModelLoader : ICellDataModelLookup, ICellDataModelLoader
    {
        string[] ENCKeys { get; }
        S100_DatabaseManager S100_DatabaseManager { get; }
        S101Cache S101Cache { get; }
        Drasavo.Data.IHO.Cache S57Cache { get; }
        IS57ENC LookupS57(S100_DatasetDiscovery dataSetDiscoveryItem);
    }

    public enum ValidationState
    {
        Idle,
        RunningValidation,
        ValidationComplete
    }
}
