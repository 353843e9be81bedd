/*
 * Marks a grid sample as S-111 water current data, adding nothing to GridFeature.
 */
using Drasavo.Data.Navigation;

namespace Quamero.Data.S100
{
    public class WaterCurrentSampleS111Feature : GridFeature
    {
        public WaterCurrentSampleS111Feature(string cellName, int index, GeogPosition geogPosition) : base(cellName, index, geogPosition)
        {
        }
    }
}
