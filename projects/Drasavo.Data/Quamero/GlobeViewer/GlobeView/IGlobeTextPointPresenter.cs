/*
 * Declares RenderToLayer overloads for a single TextPoint and for a whole PointCollection.
 */
namespace Quamero.GlobeViewer.GlobeView
{
    public interface IGlobeTextPointPresenter
    {
        void RenderToLayer(GlobeData.TextPoint point, RenderingResult result);

        void RenderToLayer(GlobeData.PointCollection points, RenderingResult result);
    }
}
