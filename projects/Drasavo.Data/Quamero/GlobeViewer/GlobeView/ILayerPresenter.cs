/*
 * Defines a single call that asks an implementer to refresh its layers.
 */
namespace Quamero.GlobeViewer.GlobeView
{
	public interface ILayerPresenter
	{
		void RefreshLayers();
	}
}
