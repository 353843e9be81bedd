/*
 * Gives an implementer an IRenderCache that can be read and replaced.
 */
namespace Quamero.GlobeViewer.GlobeView
{
    public interface ICachingLayer
    {
        IRenderCache Cache {
            get;
            set;
        }
    }
}
