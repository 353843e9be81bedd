/*
 * Declares Render, which takes a GlobeData.Image, an IDrawingVisual and a RenderingResult.
 */
namespace Quamero.GlobeViewer.GlobeView
{
    public interface IGlobeObjectImagePresenter
    {
        void Render(GlobeData.Image image, IDrawingVisual visual, RenderingResult result);
    }
}
