/*
 * Holds the three cell lists that the manager reads on each frame: auto-selected cells, manually
 * loaded cells and update overlays, kept in concurrent bags.
 */
using System.Collections.Concurrent;


namespace Quamero.SkiaUI.CM93CellProvider
{
    public class CellLoadDetails
    {
        public ConcurrentBag<CM93CellInfo> AutoLoadedCells = new ConcurrentBag<CM93CellInfo>();

        public ConcurrentBag<CM93CellInfo> ManualLoadedCells = new ConcurrentBag<CM93CellInfo>();

        public ConcurrentBag<CM93CellInfo> ManualUpdateOverlays = new ConcurrentBag<CM93CellInfo>();
    }
}
