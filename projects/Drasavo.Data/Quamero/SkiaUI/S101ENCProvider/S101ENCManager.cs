/*
 * Keeps one S-101 layer provider per usage band and rebuilds the cells each provider draws
 * whenever the globe's query host raises PreRender. The constructor creates the providers, adds a
 * highlight layer to the globe and subscribes PrepareForRender. Each frame, PrepareForRender
 * stores the frame context, which ViewBounds and RefreshCells then read. RefreshCells empties the
 * providers, fills them from the three lists in CellLoadDetails, refreshes them in band order and
 * redraws the highlights. The cache, the drawing helper and the cell lists are shared between the
 * providers and this frame loop.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Quamero.Data.S100;
using Quamero.Data.S101;
using Quamero.GlobeViewer.GlobeView;
using static Quamero.GlobeViewer.GlobeView.GlobeData;
using Quamero.SkiaUI.GlobeViewer;
using Drasavo.Data.ENC;
using Drasavo.Data.Utils;
using Drasavo.IO.Spatial;

namespace Quamero.SkiaUI.S101ENCProvider
{
    public class S101ENCManager
    {
        /// <summary>
        /// Filled once, in the constructor. OrderedLayers copies it the first time it is read, so
        /// an entry added after that read never appears in the ordered list.
        /// </summary>
        public Dictionary<UsageBand, S101ENCLayerProvider> LayerProviders = new Dictionary<UsageBand, S101ENCLayerProvider>();

        OnWaterLevelAdjustment onWaterLevelAdjustment;
        /// <summary>
        /// The setter copies the delegate onto every provider present at that moment. The
        /// constructor creates all providers, so setting this at any time after construction
        /// reaches each one.
        /// </summary>
        public OnWaterLevelAdjustment OnWaterLevelAdjustment
        {
            get => onWaterLevelAdjustment;
            set
            {
                onWaterLevelAdjustment = value;
                foreach (var provider in LayerProviders.Values)
                {
                    provider.OnWaterLevelAdjustment = value;
                }
            }
        }

        /// <summary>
        /// The same cache is given to every provider. ClearAll empties it, and Clean runs on it at
        /// the end of every refresh.
        /// </summary>
        private readonly S101Cache cache;

        /// <summary>
        /// Built on the first read of OrderedLayers and never rebuilt after that.
        /// </summary>
        List<S101ENCLayerProvider> orderedLayers;

        /// <summary>
        /// Null until the first PreRender, and ViewBounds returns the whole world while it is null.
        /// RefreshCells reads it without a check, which works because RefreshCells is only called
        /// after PrepareForRender has set it.
        /// </summary>
        RenderingContext currentContext;

        readonly GlobeController controller;
        readonly S100_DatabaseManager s100_DatabaseManager;
        readonly SkiaHelperExtensions skiaHelperExtension;
        
        readonly CellLoadDetails cellsLoadDetails = new CellLoadDetails();

        /// <summary>
        /// Emptied and refilled on every Ecdis frame by ProcessFeatureHighlights.
        /// </summary>
        readonly Layer featureHighlightsLayer = new Layer("ENC user highlights/selections");
        
        /// <summary>
        /// Curves and surfaces are cloned, and only the clone gets the highlight presenter, so the
        /// shape the provider draws keeps its own presenter. Points are not cloned: the same
        /// ENCPoints is added, and a symbol presenter on it has Highlight set, which also changes
        /// how the shared presenter draws. Shapes of any other primitive are skipped.
        /// </summary>
        void HighlightFeature(S101Feature f)
        {
            foreach (var shape in f.Shapes)
            {
                switch (f.GeometricPrimitive)
                {
                    case GeometricPrimitive.Curve:
                        {
                            var featureHighlight = (shape as ENCLine).CloneLine() as ENCLine;
                            featureHighlight.Presenter = SkiaHelperExtension.FeatureHighlightPresenter;
                            featureHighlightsLayer.AddLine(featureHighlight);
                        }

                        break;
                    case GeometricPrimitive.Surface:
                        {
                            var featureHighlight = (shape as ENCPolygon).Clone() as ENCPolygon;
                            featureHighlight.Presenter = SkiaHelperExtension.FeatureHighlightPresenter;
                            featureHighlightsLayer.AddPolygon(featureHighlight);
                        }

                        break;
                    case GeometricPrimitive.Point:
                        {
                            ENCPoints points = shape as ENCPoints;
                            if (points.Presenter is S101ENCSymbolPresenter sPresenter)
                            {
                                sPresenter.Highlight = true;
                            }
                            featureHighlightsLayer.AddPoints(points);
                        }
                        break;
                }
            }
        }

        public S101ENCManager(GlobeController controller, S100_DatabaseManager s100_DatabaseManager, IS57ENCManager s57ENCManager)
        {
            this.controller = controller;
            this.skiaHelperExtension = new SkiaHelperExtensions(s100_DatabaseManager, controller.Canvas.GlobePresenter);
            this.s100_DatabaseManager = s100_DatabaseManager;
            cache = new S101Cache("", S100_DatabaseManager);
            // When the palette changes, the helper's cached drawing resources are dropped so they
            // are built again with the new colours.
            cache.LuaProcessor.S101CatalogueManager.S101PortrayalCatalogue.S101ENCDisplayOptions.PalletChanged += ClearDisplayCache;

            // Every usage band except NonENC and RESERVED4 gets a provider, and all providers
            // share one cache and one helper. Cells in the two skipped bands are later ignored by
            // AddCell.
            foreach (UsageBand b in Enum.GetValues(typeof(UsageBand)))
            {
                switch (b)
                {
                    case UsageBand.NonENC:
                    case UsageBand.RESERVED4:
                        continue;
                }
                S101ENCLayerProvider layerProvider = new S101ENCLayerProvider(b, GlobeController, cache, skiaHelperExtension, null);
                LayerProviders[b] = layerProvider;
            }

            // Added once here. ProcessFeatureHighlights only resets and refills it.
            controller.GlobePresenter.LayerManager.AddLayer(featureHighlightsLayer);
            // This subscription drives every refresh. Without it, PrepareForRender and
            // RefreshCells never run.
            SetQueryPresenter(GlobeController.GlobePresenter);
        }

        public S101Cache S101Cache => cache;

        public GlobeController GlobeController => controller;

        bool autoLoad;
        /// <summary>
        /// Turning auto load on calls ClearAll while autoLoad is already true, so the manual cells
        /// are cleared as well. Turning it off leaves every list as it is.
        /// </summary>
        public bool AutoLoad
        {
            get => autoLoad;
            set
            {
                autoLoad = value;
                if (value)
                {
                    ClearAll();
                }
            }
        }

        public Action OnCellAutoloadComplete { get; set; }

        public void DoCellAutoloadComplete()
        {
            OnCellAutoloadComplete?.Invoke();
        }

        public void ClearDisplayCache()
        {
            skiaHelperExtension.ClearCaches();
        }

        /// <summary>
        /// Providers are sorted by ascending enum value, and PrepareForRender refreshes them in
        /// this order.
        /// </summary>
        public List<S101ENCLayerProvider> OrderedLayers
        {
            get
            {
                if (orderedLayers == null)
                {
                    orderedLayers = new List<S101ENCLayerProvider>();
                    foreach (UsageBand b in LayerProviders.Keys.OrderBy(k => k).ToList())
                    {
                        orderedLayers.Add(LayerProviders[b]);
                    }
                }
                return orderedLayers;
            }
        }

        /// <summary>
        /// Reorders the context's view bounds into GBounds as left, bottom, right, top.
        /// </summary>
        public GBounds ViewBounds
        {
            get
            {
                if (currentContext == null)
                {
                    return GBounds.World;
                }
                return new GBounds
                    (
                        currentContext.viewBounds.LeftLongitude,
                        currentContext.viewBounds.BottomLatitude,
                        currentContext.viewBounds.RightLongitude,
                        currentContext.viewBounds.TopLatitude
                    );
            }
        }

        /// <summary>
        /// Overlays and auto-loaded cells are always cleared. Manual cells are cleared only while
        /// AutoLoad is on.
        /// </summary>
        public void ClearAll()
        {
            S101Cache.Clear();
            CellLoadDetails.AutoLoadedCells.Clear();
            if (AutoLoad)
            {
                CellLoadDetails.ManualLoadedCells.Clear();
            }
            CellLoadDetails.ManualUpdateOverlays.Clear();
        }

        /// <summary>
        /// Only empties the providers' drawn content. The cell lists are kept, so the next
        /// RefreshCells draws them again.
        /// </summary>
        public void ClearENC()
        {
            foreach (S101ENCLayerProvider layer in OrderedLayers)
            {
                layer.ClearAll();
            }
        }

        /// <summary>
        /// Clears the list before adding, so the manual list holds only the cell passed last.
        /// </summary>
        public void AddManual(S101CellInfo cell)
        {
            CellLoadDetails.ManualLoadedCells.Clear();
            CellLoadDetails.ManualLoadedCells.Add(cell);
        }

        public double CellsLoadTimeTotal
        {
            get
            {
                double total = 0;
                foreach (S101ENCLayerProvider layer in OrderedLayers)
                {
                    total += layer.CellsLoadTimeTotal;
                }
                return total;
            }
        }

        /// <summary>
        /// Returns an empty set when AutoLoad is off. Each key joins characters 3–4 and 7–12 of the
        /// cell name: for "ABCDEFGHIJKLM" it gives "DE" + "HIJKLM" = "DEHIJKLM". A name shorter
        /// than 13 characters makes Substring throw.
        /// </summary>
        public HashSet<string> IsCoveredByS101(GBounds bounds, int usageBand)
        {
            HashSet<string> covered = new HashSet<string>();
            if (AutoLoad)
            {
                foreach (S100_DatasetDiscovery s101Discoverey in S100_DatabaseManager.FindS101ByBounds(bounds, usageBand))
                {
                    string key =
                        s101Discoverey.CellName.Substring(3, 2) +
                        s101Discoverey.CellName.Substring(7, 6);
                    covered.Add(key);
                }
            }
            return covered;
        }

        /// <summary>
        /// Sums over every layer of every provider. Points.Count() enumerates the points each time
        /// the property is read.
        /// </summary>
        public int TotalDisplayPointCount
        {
            get
            {
                int count = 0;
                foreach (KeyValuePair<UsageBand, S101ENCLayerProvider> k in LayerProviders)
                {
                    foreach (S101ENCLayer layer in k.Value.Layer)
                    {
                        count += layer.Points.Count();
                    }
                }
                return count;
            }
        }
        public int TotalDisplayLineCount
        {
            get
            {
                int count = 0;
                foreach (KeyValuePair<UsageBand, S101ENCLayerProvider> k in LayerProviders)
                {
                    foreach (S101ENCLayer layer in k.Value.Layer)
                    {
                        count += layer.LineCount;
                    }
                }
                return count;
            }
        }
        public int TotalDisplayPolygonCount
        {
            get
            {
                int count = 0;
                foreach (KeyValuePair<UsageBand, S101ENCLayerProvider> k in LayerProviders)
                {
                    foreach (S101ENCLayer layer in k.Value.Layer)
                    {
                        count += layer.PolygonCount;
                    }
                }
                return count;
            }
        }

        /// <summary>
        /// In Ecdis mode RefreshCells clears and rebuilds this list anyway, so this clear only
        /// matters until the next Ecdis frame.
        /// </summary>
        public void ClearAutLoadedCells()
        {
            CellLoadDetails.AutoLoadedCells.Clear();
        }

        /// <summary>
        /// Called for every frame. Providers are emptied first and then filled again from the three
        /// cell lists (the automatic one chosen again), so a cell left in a list is drawn again on
        /// each frame. Outside Ecdis mode the layers stay empty, but the completion callback still
        /// runs and the cache is still cleaned.
        /// </summary>
        private void RefreshCells(bool doDataLoad)
        {
            ClearENC();
            if (currentContext.mode == RenderingContext.Mode.Ecdis)
            {
                // As CM93CellManager: with auto load on, the on-board S-101 datasets in view that
                // the loading algorithm selects for the scale become this frame's cells.
                CellLoadDetails.AutoLoadedCells.Clear();
                if (AutoLoad)
                {
                    // The auto list is rebuilt from the database on every Ecdis frame, so entries
                    // added to it from outside survive only until the next frame.
                    foreach (var ds in new S100_DataLoadingAlgorithm().SelectDataCoverages(S100_DatabaseManager.FindS101ByBounds(ViewBounds), currentContext.ViewScale, ViewBounds))
                    {
                        CellLoadDetails.AutoLoadedCells.Add(new S101CellInfo(ds, S100_DatabaseManager.GetBaseFilePath(ds)));
                    }
                }
                // A cell that appears in more than one list is added once for each list it is in.
                foreach (S101CellInfo cell in CellLoadDetails.AutoLoadedCells)
                {
                    AddCell(cell);
                }
                foreach (S101CellInfo cell in CellLoadDetails.ManualLoadedCells)
                {
                    AddCell(cell);
                }
                foreach (S101CellInfo cell in CellLoadDetails.ManualUpdateOverlays)
                {
                    AddCell(cell);
                }

                // PrepareRefresh runs before RefreshCells for each provider. The doDataLoad flag
                // from PrepareForRender is passed through unchanged.
                foreach (S101ENCLayerProvider layer in OrderedLayers)
                {
                    layer.PrepareRefresh(false, false);
                    layer.RefreshCells(currentContext, doDataLoad, true);
                }
                // Runs after the providers are refreshed, so the highlighted features come from
                // this frame's cache.
                ProcessFeatureHighlights();
            }
            // Runs in every mode, including frames where no cells were loaded.
            DoCellAutoloadComplete();
            this.S101Cache.Clean();
        }

        public Action OnPrepareForRender { get; set; }

        private void ProcessFeatureHighlights()
        {
            featureHighlightsLayer.Reset();
            foreach (S101Feature f in S101Cache.HighlightedFeatures)
            {
                HighlightFeature(f);
            }
        }

        public void SetQueryPresenter(ILayerQueryHost queryHost)
        {
            queryHost.PreRender += PrepareForRender;
        }

        /// <summary>
        /// OnPrepareForRender runs before currentContext is replaced, so a handler that reads
        /// ViewBounds gets the previous frame's bounds. EncLayerIndex -1 requests a data load. Any
        /// other index refreshes without one.
        /// </summary>
        private void PrepareForRender(object sender, PreRenderEventArgs args)
        {
            OnPrepareForRender?.Invoke();
            currentContext = args.FrameContext;
            if (args.EncLayerIndex == -1)
            {
                RefreshCells(true);
            }
            else
            {
                RefreshCells(false);
            }
        }

        public S100_DatabaseManager S100_DatabaseManager => s100_DatabaseManager;

        public CellLoadDetails CellLoadDetails => cellsLoadDetails;

        public IGISView GISView => GlobeController.GlobePresenter;

        /// <summary>
        /// A cell whose band has no provider (NonENC or RESERVED4) is dropped without an error.
        /// </summary>
        private void AddCell(S101CellInfo cell)
        {
            if (LayerProviders.ContainsKey(cell.UsageBand))
            {
                LayerProviders[cell.UsageBand].Cells.Add(cell);
            }
        }

        public SkiaHelperExtensions SkiaHelperExtension => skiaHelperExtension;
    }

    /// <summary>
    /// The three bags are read by RefreshCells on every frame. The setters allow a whole bag to be
    /// swapped out.
    /// </summary>
    public class CellLoadDetails
    {
        public ConcurrentBag<S101CellInfo> AutoLoadedCells { get; set; } = new ConcurrentBag<S101CellInfo>();
        public ConcurrentBag<S101CellInfo> ManualLoadedCells { get; set; } = new ConcurrentBag<S101CellInfo>();
        public ConcurrentBag<S101CellInfo> ManualUpdateOverlays { get; set; } = new ConcurrentBag<S101CellInfo>();
    }
}
