/*
 * Adds discovery lookups to the loader, either by product key alone or by product key plus cell
 * name.
 */
using System.Collections.Generic;

namespace Quamero.Data.IHO.Model
{
    public interface ICellDataModelLookup : ICellDataModelLoader
    {
        IDataSetDiscovery FindProductByCellName(string productKey, string cellName);
        IEnumerable<IDataSetDiscovery> FindProductsByKey(string productKey);
    }
}
