/*
 * Builds a cell model and its static data from a discovery item.
 */
namespace Quamero.Data.IHO.Model
{
    public interface ICellDataModelLoader
    {
        ICellDataModel GetModel(IDataSetDiscovery dataSetDiscoveryItem);
        ICellStaticData GetStaticData(IDataSetDiscovery dataSetDiscoveryItem);
    }
}
