/*
 * Collects loaded S57Cell objects in a thread-safe bag and holds a ClipperLib PolyTree named
 * NonHO. The constructor creates both and then calls Reset, which empties only the bag and leaves
 * NonHO as it is.
 */
using System.Collections.Concurrent;
using ClipperLib;
using Drasavo.Data.ENC;
using Drasavo.Data.Utils;
using Quamero.SkiaUI.GlobeViewer;

namespace Quamero.SkiaUI.S57ENCProvider
{
    public class CellLoadDetails
    {
        public CellLoadDetails()
        {
            this.CellsLoaded = new ConcurrentBag<S57Cell>();
            this.NonHO = new PolyTree();
            this.Reset();
        }

        public ConcurrentBag<S57Cell> CellsLoaded { get; set; }

        public void Add(S57Cell s57Cell)
        {
            this.CellsLoaded.Add(s57Cell);
        }

        public PolyTree NonHO { get; set; }
        public void Reset()
        {
            this.CellsLoaded.Clear();
        }
    }
}
