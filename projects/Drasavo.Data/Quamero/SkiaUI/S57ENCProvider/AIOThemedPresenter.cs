/*
 * Area and line presenter for AIO notices. The Fill and Boundary options can hide fills and
 * outlines, and the feature's own visibility check still applies to boundaries.
 */
using Drasavo.Data.S52;
using Quamero.GlobeViewer.GlobeView;
using static Quamero.GlobeViewer.GlobeView.PresenterBase;
using Quamero.SkiaUI.GlobeViewer;
using SkiaSharp;

namespace Quamero.SkiaUI.S57ENCProvider
{
    public class AIOThemedPresenter : ThemedPresenter
    {
        private AIOOptions aioOptions;
        private ENCTheme.ThemedBrush nonVisibleFill;
        private ENCTheme.BrushProvider visibleFill;

        public AIOThemedPresenter(S52Options options, ENCTheme.BrushProvider brush, ENCTheme.PenProvider pen, VisibilityQuery visibilityCheck)
            : base(brush, pen)
        {
            aioOptions = (AIOOptions)options;
            VisibilityCheck = visibilityCheck;
            visibleFill = brush;
            // A transparent copy of the brush's current paint, made once, serves as the hidden
            // fill; the original provider is left as it is.
            nonVisibleFill = new ENCTheme.ThemedBrush(brush.Invoke());
            if (nonVisibleFill.Brush != null)
            {
                nonVisibleFill.Brush = nonVisibleFill.Brush.Clone();
                nonVisibleFill.Brush.Color = SKColors.Transparent;
            }
        }

        public override SKPaint Brush
        {
            get
            {
                // With Fill off this returns the transparent paint, or null if the provider had no
                // paint.
                if (!aioOptions.Fill.IsVisible)
                {
                    return nonVisibleFill.Brush;
                }
                return visibleFill.Invoke();
            }
        }

        public override void RenderPolyline(IDrawingVisual visual, Quamero.GlobeViewer.GlobeView.GlobeData.Line line, RenderingResult result)
        {
            // A boundary draws only when the visibility check for the feature's notice type passes
            // and Boundary is on.
            if (VisibilityCheck() && aioOptions.Boundary.IsVisible)
            {
                base.RenderPolyline(visual, line, result);
            }
        }
    }
}
