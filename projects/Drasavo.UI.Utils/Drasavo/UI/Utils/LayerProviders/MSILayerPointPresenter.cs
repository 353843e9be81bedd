/*
 * Draws every point of a globe layer as the same named theme symbol, placed at the point's
 * projected position. The constructor stores the globe presenter, loads that symbol's data into a
 * symbol presenter and installs a visibility check that always passes. RenderToLayer then builds
 * one S57 symbol rendering per point and adds it to the rendering result passed in.
 */
using System.Numerics;
using Drasavo.Data;
using Drasavo.Data.General;
using Drasavo.Data.Navigation;
using Quamero.GlobeViewer.GlobeView;
using static Quamero.GlobeViewer.GlobeView.GlobeData;
using Quamero.SkiaUI.GlobeViewer;
using Quamero.SkiaUI.S57ENCProvider;
using Quamero.SkiaUI.Utils.LayerProviders;
using Quamero.SkiaUI.WPF;
using SkiaSharp;
using Drasavo.Data.S52;

namespace Drasavo.UI.Utils.LayerProviders;

/// <summary>
/// Presents points using the MSI symbol
/// </summary>
public class MSILayerPointPresenter : SkiaGlobeTextPointPresenter
{ 
    /// <summary>
    /// Filled once in the constructor with the theme's data for the symbol name used throughout
    /// this class.
    /// </summary>
    private SymbolPresenter symbolPresenter;

    /// <summary>
    ///  Create a MSILayerPointPresenter
    /// </summary>
    /// <param name="globePresenter"></param>
    public MSILayerPointPresenter(GlobePresenter globePresenter)
    {
        GlobePresenter = globePresenter;
        
        var symbols = ENCTheme.SymbolData("JJMSISYM");
        symbolPresenter = new SymbolPresenter(null);
        symbolPresenter.AddSymbols(symbols);
        
        // VisibilityTest always returns true, so this check never hides a point.
        VisibilityCheck = VisibilityTest;
    }
    
    public GlobePresenter GlobePresenter { get; private set; }

    /// <summary>
    /// Renders the symbol using the symbology presenter.
    /// </summary>
    /// <param name="point"></param>
    /// <param name="result"></param>
    public override void RenderToLayer(TextPoint point, RenderingResult result)
    {
        // The projected coordinates are cast to float because SKPoint holds single-precision
        // values.
        SKPoint p = new((float)point.Projected.X, (float)point.Projected.Y);
        // The drawing is fetched from the theme on every call rather than kept in a field.
        var image = ENCTheme.SymbolAsDrawing("JJMSISYM");
        var symbol = new S57SymbolRendering(image, p, "JJMSISYM");
        result.AddRendering(symbol);
    }

    public bool VisibilityTest()
    {
        return true;
    }
}
