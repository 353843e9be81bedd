/*
 * An image presenter whose Render is a virtual hook with an empty body, which subclasses fill in.
 * Std is a public static field holding one shared instance, and callers may use it or assign
 * another.
 */
using static Quamero.GlobeViewer.GlobeView.GlobeData;

namespace Quamero.GlobeViewer.GlobeView
{
    public class GlobeImagePresenter : PresenterBase, IGlobeObjectImagePresenter
    {
        public static GlobeImagePresenter Std = new GlobeImagePresenter();

        public GlobeImagePresenter() : base(AlwaysVisible)
        {
        }

        public virtual void Render(Image image, IDrawingVisual visual, RenderingResult result)
        {
        }
    }
}
