/*
 * Contract for a cell data model whose contents can be cleared.
 */
namespace Quamero.Data.IHO.Model
{
    public interface ICellDataModel
    {
        void Clear();
    }
}
