/*
 * Backs one usage band with a CM93Layer and an inner ENCProvider proxy whose layer names carry the
 * "CM93_proxy__" prefix. The constructor creates both and registers their layers on the globe.
 * Cells are kept by name, and only S-57 cell entries are handed to the proxy. Refresh, clear and
 * land-display calls are mostly forwarded to that proxy, while RefreshCells also records the
 * current view bounds.
 */
using System.Collections.Generic;
using Drasavo.Data.ENC;
using Drasavo.Data.IHO;
using Drasavo.Data.S52;
using Drasavo.Data.Utils;
using Drasavo.IO.Spatial;
using Quamero.Data.CM93.Decoders;
using Quamero.Data.CM93.Encryption;
using Quamero.Data.CM93.Import;
using Quamero.Data.IHO;
using Quamero.GlobeViewer;
using Quamero.GlobeViewer.GlobeView;
using static Quamero.GlobeViewer.GlobeView.GlobeData;
using Quamero.SkiaUI.CM93CellProvider.Providers;
using Quamero.SkiaUI.GlobeViewer;
using Quamero.SkiaUI.S57ENCProvider;
using Line = Quamero.GlobeViewer.GlobeView.GlobeData.Line;
using Double4 = System.ValueTuple<double, double, double, double>;
using ENCProvider = Quamero.SkiaUI.CM93CellProvider.Providers.ENCProvider;

namespace Quamero.SkiaUI.CM93CellProvider
{
  public class CM93LayerProvider : IGlobeLayerProvider, ICachingLayer
  {

    public Dictionary<string, CM93CellInfo> Cells { get; } = new Dictionary<string, CM93CellInfo>();
    public HashSet<CM93CellInfo> RenderedCells { get; } = new HashSet<CM93CellInfo>();
    private GBounds currentViewBounds;
    private ENCProvider s57Provider;

    public CM93LayerProvider(UsageBand usageBand,GlobeController controller, CM93Cache cache, S52Options s52Options)
    {
      UsageBand = usageBand;
      GlobeController = controller;
      CM93Cache = cache;
      Cache = new RenderCache();
      // The prefix sets the proxy's layers apart from other ENC layers.
      s57Provider = new ENCProvider(usageBand, controller, cache, s52Options){LayerPrefix = "CM93_proxy__"};
      s57Provider.LookupManager.GlobePresenter = controller.GlobePresenter;
      // Must come last, because AddLayers uses GlobeController and s57Provider, which are assigned
      // above.
      AddLayers();
    }

    public UsageBand UsageBand { get; set; }
    public GlobeController GlobeController { get; set; }

    public CM93Cache CM93Cache { get; set; }
    public CM93Layer TheLayer { get; set; }

    public IRenderCache Cache { get; set; }

    public void AddLayers()
    {
      var band = UsageBand;
      var name = $"CM-93Layer_{band}";
      // The layer is registered on the controller's globe before the proxy adds its own layers.
      TheLayer = new CM93Layer(name, this)
      {
        ViewScaleMin = 0,
        ViewScaleMax = 0,
        CullPolygons = false
      };
      GlobeController.TheGlobe.AddLayer(TheLayer);
      s57Provider.AddLayers();
    }

    public void AddCell(CM93CellInfo cell)
    {
      // A second cell with the same CellName replaces the first in Cells, but each call still
      // reaches the proxy's collection when the entry is an S-57 cell.
      Cells[cell.CellName] = cell;
      if (cell.Discovery.EntryType == EntryType.S57Cell) s57Provider.Cells.Add(cell);
    }

    public void PrepareRefresh(bool higherScaleLoaded, bool lowestScaleDisplayed)
    {
      // RenderedCells is emptied at the start of each refresh pass.
      RenderedCells.Clear();

      s57Provider.PrepareRefresh(higherScaleLoaded, lowestScaleDisplayed);
    }

    public virtual void RefreshCells(RenderingContext renderingContext, bool autoLoading = true)
    {
      // Copies the view bounds in left, bottom, right, top order.
      currentViewBounds = new GBounds(renderingContext.viewBounds.LeftLongitude, renderingContext.viewBounds.BottomLatitude,
        renderingContext.viewBounds.RightLongitude, renderingContext.viewBounds.TopLatitude);
      
      s57Provider.RefreshCells(renderingContext, autoLoading);
    }
    
    public void ClearAll()
    {
      Cells.Clear();
      RenderedCells.Clear();
      s57Provider.ClearAll();
      Cache.Clear();
      // The null-conditionals skip null layers and layers without a cache.
      foreach (ICachingLayer ls57 in s57Provider.layers)
        ls57?.Cache?.Clear();
    }

    public void DisableLandDisplay()
    {
      s57Provider.DisableLandDisplay();
    }

    /// <summary>
    /// For every cell that has both a display cache and a loaded model, removes the cached entries
    /// for features of the given geometric primitive. Cells that lack either one are skipped.
    /// </summary>
    private void ClearCache(GeometricPrimitive featureType)
    {
      foreach (var c in Cells.Values)
      {
        var displayCache = CM93Cache.GetClientData<CellDisplayCache>(c);
        if (displayCache == null)
          continue;

        var model = CM93Cache.TestForModel(c);
        if (model == null)
          continue;

        foreach (var f in model.Features)
        {
          if (f.GeometricPrimitive != featureType)
            continue;

          displayCache.Remove(f);
        }
      }
    }
  }
}
