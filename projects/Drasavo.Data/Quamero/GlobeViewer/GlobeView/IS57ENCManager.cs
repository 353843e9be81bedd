/*
 * Extends IGlobeLayerProvider with a layer provider lookup per usage band, cell loading through
 * AddCell, clearing of auto-loaded cells, and counters for loaded cells and total load time.
 */
using Drasavo.Data.ENC;
using Drasavo.Data.ENC.SQLDB;
using Drasavo.Data.IHO;

namespace Quamero.GlobeViewer.GlobeView
{
	public interface IS57ENCManager : IGlobeLayerProvider
	{
		IS57GlobeLayerProvider GetLayerProviderByUsageBand(int usageBand);
		void ReSetQueryPresenter(ILayerQueryHost queryHost);
		AbstractSQLDBManager CellFinder { get; }
        Cache ModelCache { get; }
        void AddCell(S57Cell cell);
		void ClearAutLoadedCells();
		bool AutoLoad { get; }
		int LoadedCount { get; }
		double CellsLoadTimeTotal { get; }
	}
}
