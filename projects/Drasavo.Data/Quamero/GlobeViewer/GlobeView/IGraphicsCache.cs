/*
 * Holds an untyped graphics cache object that implementers can read and replace.
 */
namespace Quamero.GlobeViewer.GlobeView
{
    public interface IGraphicsCache
    {
        object GraphicsCache {
            get;
            set;
        }
    }
}
