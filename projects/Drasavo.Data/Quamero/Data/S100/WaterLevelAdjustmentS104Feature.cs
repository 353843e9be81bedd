/*
 * Marks a grid sample as S-104 water level adjustment data, adding nothing to GridFeature.
 */
using Drasavo.Data.Navigation;

namespace Quamero.Data.S100
{
    public class WaterLevelAdjustmentS104Feature : GridFeature
    {
        public WaterLevelAdjustmentS104Feature(string cellName, int index, GeogPosition geogPosition) : base(cellName, index, geogPosition)
        {
        }
    }
}
