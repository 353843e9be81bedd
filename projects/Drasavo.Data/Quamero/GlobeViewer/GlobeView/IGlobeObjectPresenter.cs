/*
 * Declares separate render calls for polygons and polylines, each taking the target IDrawingVisual
 * and a RenderingResult.
 */
namespace Quamero.GlobeViewer.GlobeView
{
    public interface IGlobeObjectPresenter
    {
        void RenderPolygon(IDrawingVisual visual, GlobeData.Polygon polygon, RenderingResult result);

        void RenderPolyline(IDrawingVisual visual, GlobeData.Line line, RenderingResult result);
    }
}
