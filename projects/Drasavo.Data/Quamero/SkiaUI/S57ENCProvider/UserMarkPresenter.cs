/*
 * Redraws a wrapped SymbolPresenter's symbols with the mark's own brush and pen. RenderToLayer
 * sets the wrapped presenter's overrides, delegates the drawing, then sets both overrides back to
 * null rather than to any earlier values. The presenter passed in must be a SymbolPresenter, or
 * the constructor's cast throws, and visibility is always true.
 */
using Quamero.GlobeViewer.GlobeView;
using static Quamero.GlobeViewer.GlobeView.GlobeData;
using Quamero.SkiaUI.GlobeViewer;

namespace Quamero.SkiaUI.S57ENCProvider
{
    public class UserMarkPresenter : SkiaGlobeTextPointPresenter
    {

        private readonly SymbolPresenter pointPresenter;

        private readonly ENCTheme.BrushProvider markBrush;
        private readonly ENCTheme.PenProvider markPen;

        public UserMarkPresenter(PresenterBase presenter, ENCTheme.BrushProvider brush, ENCTheme.PenProvider pen)
        {
            this.pointPresenter = (SymbolPresenter) presenter;

            this.markBrush = brush;
            this.markPen = pen;

            this.VisibilityCheck = () => { return true; };
        }

        public override void RenderToLayer(TextPoint point, RenderingResult result)
        {
            this.pointPresenter.OverrideBrush = this.markBrush();
            this.pointPresenter.OverridePen = this.markPen();

            this.pointPresenter.RenderToLayer(point, result);

            this.pointPresenter.OverrideBrush = null;
            this.pointPresenter.OverridePen = null;
        }
    }
}
