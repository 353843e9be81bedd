/*
 * Names a data set together with its edition, update, producing agency and intended usage.
 */
namespace Quamero.Data.IHO.Model
{
    public interface IDataSetIdentifier
    {
        string DataSetName { get;  }
        string EditionNumber { get; }
        string UpdateNumber { get; }
        int ProducingAgency { get; }
        int IntendedUsage { get; }
    }
}
