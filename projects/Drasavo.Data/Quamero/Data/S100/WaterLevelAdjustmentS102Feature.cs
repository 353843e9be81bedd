/*
 * Marks a grid sample as S-102 water level adjustment data, adding nothing to GridFeature.
 */
using Drasavo.Data.Navigation;

namespace Quamero.Data.S100
{
    public class WaterLevelAdjustmentS102Feature : GridFeature
    {
        public WaterLevelAdjustmentS102Feature(string cellName, int index, GeogPosition geogPosition) : base(cellName, index, geogPosition)
        {
        }
    }
}
