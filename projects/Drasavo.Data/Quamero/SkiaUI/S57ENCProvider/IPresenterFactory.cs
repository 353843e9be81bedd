/*
 * Builds presenters for a feature under S52Options: symbol presenters for points, text, area
 * centres and line midpoints, and themed presenters for areas and lines, which also take theme pen
 * or brush providers.
 */
using Drasavo.Data.IHO;
using Drasavo.Data.S52;

namespace Quamero.SkiaUI.S57ENCProvider
{
    public interface IPresenterFactory
    {
        SymbolPresenter Point(Feature feature, S52Options options);
        SymbolPresenter Text(Feature feature, S52Options options);
        ThemedPresenter Area(Feature feature, S52Options options, ENCTheme.BrushProvider brush, ENCTheme.PenProvider pen);
        ThemedPresenter Line(Feature feature, S52Options options, ENCTheme.PenProvider pen);
        SymbolPresenter AreaCentre(Feature feature, S52Options options);
        SymbolPresenter LineMidpoint(Feature feature, S52Options options);
    }
}
