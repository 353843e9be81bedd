/*
 * Holds one sample of a gridded data set: the cell it came from, its index as feature ID and its
 * position, plus a settable reading, numeric value and display text.
 */
using Drasavo.Data.Navigation;
using Quamero.Data.IHO.Model;

namespace Quamero.Data.S100
{
    public class GridFeature : ICellFeature
    {
        public GridFeature(string cellName, int index, GeogPosition geogPosition)
        {
            CellName = cellName;
            FeatureID = index;
            GeogPosition = geogPosition;
        }

        public string CellName { get; private set; }

        public int FeatureID { get; private set; }

        public S100Reading Reading { get; set; }

        public double Value { get; set; }

        public GeogPosition GeogPosition { get; private set; }

        public string DisplayText { get; set; }

    }


}
