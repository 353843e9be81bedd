/*
 * Contract for getting or creating per-cell data models and summaries from CM93 cell info,
 * extending a cell data-model loader.
 */
using Drasavo.Data.IHO;
using Quamero.Data.IHO.Model;

namespace Quamero.SkiaUI.CM93CellProvider
{
    public interface ICM93Cache : ICellDataModelLoader
    {
        IHOENCDataModel GetModel(CM93CellInfo cellInfo); 

        IHOENCDataModel CreateModel(CM93CellInfo cell);
        

        Summary GetSummary(CM93CellInfo cell); 
    }


}
