/*
 * Defines the S104 cell info type, which hands its dataset discovery and base file name unchanged
 * to the S100 base constructor.
 */
using PureHDF;
using Quamero.Data.S100;

namespace Quamero.Data.S104
{
    public class S104CellInfo : Quamero.Data.S100.S100CellInfo
    {
        public S104CellInfo(Quamero.Data.S100.S100_DatasetDiscovery ds, string baseFileName) : base(ds, baseFileName)
        {

        }
    }
}
