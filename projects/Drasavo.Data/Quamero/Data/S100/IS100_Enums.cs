/*
 * Describes a minimum value located in a named cell, with its display text and position, and
 * declares a water-level adjustment callback that takes a cell model and bounds.
 */
using Quamero.Data.IHO.Model;
using Drasavo.Data.Navigation;

namespace Quamero.Data.S100
{
    public interface IMinimumValueFound
    {
        string CellName { get; }
        string DisplayText { get;  }
        double Value { get;  }
        GeogPosition GeogPosition { get; }
    }

    public delegate void OnWaterLevelAdjustment(ICellDataModel cellDataModel, Drasavo.IO.Spatial.GBounds gBounds);
}
