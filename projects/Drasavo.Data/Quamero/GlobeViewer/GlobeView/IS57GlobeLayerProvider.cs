/*
 * Adds a StartIndex and EndIndex range and a settable ManualUpdateRefresh callback to
 * IGlobeLayerProvider.
 */
using Drasavo.Data.ENC;
using Drasavo.Data.IHO;

namespace Quamero.GlobeViewer.GlobeView
{
	public interface IS57GlobeLayerProvider : IGlobeLayerProvider
	{
		int StartIndex { get; }
		int EndIndex { get; }
		ManualUpdateRefresh RegisterManualUpdateRefresh { get; set; }
	}
}
