/*
 * Requires a parameterless AddLayers method that returns nothing.
 */
namespace Quamero.GlobeViewer.GlobeView
{
    public interface IGlobeLayerProvider
    {
        void AddLayers();
    }
}
