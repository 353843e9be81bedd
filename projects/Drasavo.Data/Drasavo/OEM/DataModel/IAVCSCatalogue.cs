/*
 * Contract for looking up ENC cells in a catalogue, either along route points or at a single
 * position.
 */
using System.Collections.Generic;
using Drasavo.IO.Spatial;

namespace Drasavo.OEM.DataModel
{
    public interface IAVCSCatalogue
	{
        List<EncCatalogueInfo> ENCs
        {
            get;            
        }

        List<EncCatalogueInfo> CellsIntersecting(IEnumerable<GPoint> points);
        List<EncCatalogueInfo> FindCellByPoint(GPoint pt);

    }
}
