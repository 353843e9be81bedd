/*
 * Chooses a presenter for each kind of feature geometry. Point, text, area-centre and
 * line-midpoint features all get a plain SymbolPresenter built with the display options. Areas get
 * a ThemedPresenter with the given brush and pen, and lines a ThemedPresenter with the pen alone,
 * whose constructor supplies a NullBrush provider. No method reads the feature argument.
 */
using Drasavo.Data.IHO;
using Drasavo.Data.S52;
using Quamero.SkiaUI.GlobeViewer;

namespace Quamero.SkiaUI.S57ENCProvider
{
    public class ENCPresenterFactory : IPresenterFactory
    {
        public SymbolPresenter Point(Feature feature, S52Options options)
        {
            return new SymbolPresenter(options);
        }

        public SymbolPresenter Text(Feature feature, S52Options options)
        {
            return new SymbolPresenter(options);
        }

        public ThemedPresenter Area(Feature feature, S52Options options, ENCTheme.BrushProvider brush, ENCTheme.PenProvider pen)
        {
            return new ThemedPresenter(brush, pen);
        }

        public ThemedPresenter Line(Feature feature, S52Options options, ENCTheme.PenProvider pen)
        {
            // The named argument selects the pen-only constructor, so the fill becomes the
            // NullBrush provider rather than a null reference.
            return new ThemedPresenter(pen: pen);
        }

        public SymbolPresenter AreaCentre(Feature feature, S52Options options)
        {
            return new SymbolPresenter(options);
        }

        public SymbolPresenter LineMidpoint(Feature feature, S52Options options)
        {
            return new SymbolPresenter(options);
        }
    }
}
