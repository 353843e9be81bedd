/*
 * Exposes one read-only GlobeData.Shape through the Shape property.
 */
namespace Quamero.GlobeViewer.GlobeView
{
    public interface IDrawingVisual
    {
        GlobeData.Shape Shape {
            get;
        }
    }
}
