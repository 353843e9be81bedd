/*
 * Adds a route adorner to the combined S100 and globe viewer contracts.
 */
namespace Quamero.SkiaUI.Utils
{
    public interface IS100GlobeViewerRoute : S100.IS100GlobeViewer, global::Quamero.SkiaUI.GlobeViewer.IGlobeViewer
	{
		public Utils.Adorners.RouteAdorner RouteAdorner { get; }
	}
}
