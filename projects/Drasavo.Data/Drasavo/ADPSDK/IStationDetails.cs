/*
 * Describes a station by name, details, address and geographic position, all of them settable.
 */
using Drasavo.Data.Navigation;

namespace Drasavo.ADPSDK
{
    public interface IStationDetails
    {
        string Name { get; set; }
        string Details { get; set; }
        string Address { get; set; }
        GeogPosition Postion { get; set; }
    }
}
