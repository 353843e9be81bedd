/*
 * Requires implementers to expose a read-only GlobeData.Bounds value.
 */
namespace Quamero.GlobeViewer.GlobeView
{
    public interface IBounded
    {
        GlobeData.Bounds Bounds {
            get;
        }
    }
}
