/*
 * Settable holder for a found minimum's cell, position, value and display text, usable as a cell
 * feature.
 */
using Drasavo.Data.Navigation;
using Quamero.Data.IHO.Model;

namespace Quamero.Data.S100
{
    public class MinValueFeature : ICellFeature, IMinimumValueFound
    {
        public string CellName { get; set; }

        public string DisplayText { get; set; }

        public double Value { get; set; }

        public GeogPosition GeogPosition { get; set; }
    }
}
