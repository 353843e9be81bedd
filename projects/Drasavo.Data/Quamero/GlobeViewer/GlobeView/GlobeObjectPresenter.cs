/*
 * A presenter for polygons and polylines that holds a brush and an optional pen and leaves the
 * drawing to virtual methods with empty bodies. OverrideBrushInfo and OverridePenInfo replace
 * those values when set: ActiveBrush and ActivePen return the override if it is non-null, and
 * otherwise the value passed in.
 */
using static Quamero.GlobeViewer.GlobeView.GlobeData;
using Quamero.Media;

namespace Quamero.GlobeViewer.GlobeView
{
    public class GlobeObjectPresenter : PresenterBase, IGlobeObjectPresenter
    {
        /// <summary>
        /// Assigning PenInfo goes through the base setter, which also recomputes HasSimplePen, and
        /// a null pen counts as simple.
        /// </summary>
        public GlobeObjectPresenter(BrushInfo brushInfo, PenInfo penInfo=null) : base(AlwaysVisible)
        {
            BrushInfo = brushInfo;
            PenInfo = penInfo;
        }

        public GlobeObjectPresenter() : base(AlwaysVisible)
        {
        }

        public BrushInfo OverrideBrushInfo { get; set; }

        public PenInfo OverridePenInfo { get; set; }

        protected BrushInfo ActiveBrush(BrushInfo brush)
        {
            return OverrideBrushInfo ?? brush;
        }

        protected PenInfo ActivePen(PenInfo pen)
        {
            return OverridePenInfo ?? pen;
        }

        /// <summary>
        /// True only when both base flags hold. HasSimpleBrush has a protected setter, so only this
        /// class hierarchy can set it.
        /// </summary>
        public virtual bool ResultCanScale
        {
            get
            {
                return HasSimpleBrush && HasSimplePen;
            }
        }

        public virtual void RenderPolygon(IDrawingVisual visual, Polygon polygon, RenderingResult result)
        {
        }

        public virtual void RenderPolyline(IDrawingVisual visual, Line line,
                                                           RenderingResult result)
        {
        }
    }
}
