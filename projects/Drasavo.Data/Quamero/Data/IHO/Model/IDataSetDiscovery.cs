/*
 * Locates a data set by cell and product name, with its on-board status.
 */
namespace Quamero.Data.IHO.Model
{
    public interface IDataSetDiscovery
    {
        string CellName { get; set; }
        string ProductName { get; }
        bool IsOnBoard { get; }

        object CheckListItem { get; set; }
    }
}
