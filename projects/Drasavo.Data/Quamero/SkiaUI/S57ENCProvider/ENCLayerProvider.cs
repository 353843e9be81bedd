/*
 * Turns S-57 chart cells held in a shared cell cache into shapes on globe display layers, and
 * keeps per-cell display caches in step with option, theme and table changes. AddLayers builds the
 * ENC layers once. Each refresh pass calls PrepareRefresh to reset the per-pass counters and
 * collected coverage features, then RefreshCells to record the view bounds, scale and reference
 * time window and reset the layers. LoadData then runs through every loaded cell: it filters and
 * symbolises features, measures overscale and draws scale-region outlines. The Output methods file
 * each built shape in a layer by display category, and event handlers evict only the affected
 * features from each cell's CellDisplayCache.
 */
namespace Quamero.SkiaUI.S57ENCProvider
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Linq;
    using ClipperLib;
    using Drasavo.Data.ENC;
    using Drasavo.Data.ENC.SQLDB;
    using Drasavo.Data.General;
    using Drasavo.Data.IHO;
    using Drasavo.Data.S52;
    using Drasavo.Data.Utils;
    using Drasavo.IO.Spatial;
    using Quamero.Data.IHO.Data;
    using Quamero.GlobeViewer;
    using Quamero.GlobeViewer.GlobeView;
    using Quamero.SkiaUI.GlobeViewer;
    using Feature = Drasavo.Data.IHO.Feature;
    using Summary = Drasavo.Data.IHO.Summary;
    using GeoObjectLabel = Quamero.Data.IHO.GeoObjectLabel;
    using IHOAttribute = Quamero.Data.IHO.IHOAttribute;
    using UpdateInstruction = Quamero.Data.IHO.UpdateInstruction;
    using GeometricPrimitive = Quamero.Data.IHO.GeometricPrimitive;
    using CATCOV = Quamero.Data.IHO.CATCOV;

    /// <summary>
    /// The layers array holds four ENC layers in a fixed order: category 0 sea at index 0, category
    /// 0 land at index 1, category 1 at index 2 and category 2 at index 3. GetLayerIndex relies on
    /// this order. Most symbolisation methods work on the shared cellDisplayCache field, which
    /// LoadData or SymboliseManualModel must set before they run.
    /// </summary>
    public class ENCLayerProvider : IS57GlobeLayerProvider, IGlobeLayerProvider, IENCLookupClient, INotifyPropertyChanged, ICachingLayer
    {
        private ENCTheme.PenProvider scaleRegionPen;
        private ThemedPresenter scaleRegionPresenter;
        private Symbolisation scaleRegionSymbolisation;
        private Symbolisation overscaleSymbolisation;
        protected Summary activeCellSummary;
        protected GBounds activeBounds;
        protected double activeScale;
        protected DateTime activeReferenceStartTime;
        protected DateTime activeReferenceEndTime;
        protected IRenderCache renderCache;
        protected CellDisplayCache cellDisplayCache;
        protected Drasavo.Data.IHO.Cache cellCache;
        private UsageBand usageBand;
        private GlobeData.Layer marksLayer;
        private bool higherScaleLoaded;
        private bool lowestScaleDisplayed;
        private double? minOverscale;
        private double? maxOverscale;
        private int officialCellCount;
        private int unofficialCellCount;
        /// <summary>
        /// Overscale factor at or above which a region counts as grossly overscaled. For example,
        /// compilation scale 50000 viewed at 20000 gives a factor of 2.5, so the region qualifies.
        /// </summary>
        private const double cGrossOverscale = 2d;
        private ThemedPresenter nonHOPresenter;
        private ENCLookup encLookup;
        private S52Options encOptions;
        public GlobeData globeData;
        public ENCLayer[] layers;

        /// <summary>
        /// Held for the whole of LoadData, so two load passes never symbolise into the layers at
        /// the same time.
        /// </summary>
        private readonly object lockObject = new object();
        /// <summary>
        /// ProcessOverscale replaces this list with a new one for every cell, so it holds the
        /// result for the most recently processed cell only.
        /// </summary>
        private List<Feature> grosslyOverscaled = new List<Feature>();
        /// <summary>
        /// AcceptFeature rejects any feature whose label is in this set. DisableLandDisplay fills
        /// it, and callers may also edit it directly.
        /// </summary>
        public HashSet<GeoObjectLabel> IgnoredFeatureTypes = new HashSet<GeoObjectLabel>();
        /// <summary>
        /// The cells to draw. ConcurrentBag has no single-item removal, so Remove rebuilds the bag
        /// instead.
        /// </summary>
        protected ConcurrentBag<S57Cell> cells = new ConcurrentBag<S57Cell>();
        /// <summary>
        /// Cleared by PrepareRefresh and refilled by LoadData. It holds only the cells where
        /// SymboliseModel accepted at least one feature.
        /// </summary>
        protected ConcurrentBag<S57Cell> renderedCells = new ConcurrentBag<S57Cell>();
        /// <summary>
        /// Holds the names of cells whose models already have manual-update handlers attached, so
        /// LoadData attaches them only once per cell name. ClearAll empties it after detaching the
        /// handlers.
        /// </summary>
        protected HashSet<string> watchedModels = new HashSet<string>();
        /// <summary>
        /// These two lists collect M_COVR features (CATCOV 1 only) and M_CSCL features during
        /// AcceptFeature. Only PrepareRefresh clears them, so they build up across every cell of
        /// one pass.
        /// </summary>
        private List<Feature> mcovr = new List<Feature>();
        private List<Feature> mcscl = new List<Feature>();

        /// <summary>
        /// These labels go to the land layer at index 1 when their category is display base, and
        /// DisableLandDisplay hides them all.
        /// </summary>
        private static readonly HashSet<GeoObjectLabel> landFeatures = new HashSet<GeoObjectLabel>()
        {
            GeoObjectLabel.LNDARE,
            GeoObjectLabel.LNDELV,
            GeoObjectLabel.LNDMRK,
            GeoObjectLabel.LNDRGN,
            GeoObjectLabel.BUAARE
        };

        internal delegate void CellBoundaryAvailabilityChanged(IS57ENC enc, Summary summary);

        public event PropertyChangedEventHandler PropertyChanged;

        public ENCLayerProvider(UsageBand usageBand, Quamero.SkiaUI.GlobeViewer.GlobeController controller, Drasavo.Data.IHO.Cache cache)
            : this(usageBand, controller, cache, new S52Options())
        {
        }

        internal ENCLayerProvider(UsageBand usageBand, Quamero.SkiaUI.GlobeViewer.GlobeController controller, Drasavo.Data.IHO.Cache cache, S52Options options)
        {
            this.usageBand = usageBand;
            globeData = controller.TheGlobe;
            cellCache = cache;
            encOptions = options;
            // Assigned through the property so that the setter attaches the table-change handlers.
            LookupManager = new ENCLookup(this, new ENCPresenterFactory(), encOptions);
            ClientFilter = null;
            nonHOPresenter = new ThemedPresenter(ENCTheme.ComplexPen("NONHODAT"));
            // A no-op default, so LoadData can raise this delegate without checking for null.
            CellBoundaryChanged = (enc, summary) => { };
            ConnectCacheManagement();
        }

        public int LayerCount
        {
            // One more than the ENC layer array, because AddLayers also adds the marks layer to
            // the globe outside that array. This throws if read before AddLayers has created the
            // layers.
            get { return layers.Count() + 1; }
        }

        public ManualUpdateRefresh RegisterManualUpdateRefresh { get; set; }

        public string LayerPrefix { get; set; } = "";

        public UsageBand UsageBand
        {
            get { return usageBand; }
            set { usageBand = value; }
        }

        public GlobeData.Layer MarksLayer
        {
            get { return marksLayer; }
            set { marksLayer = value; }
        }

        internal CellBoundaryAvailabilityChanged CellBoundaryChanged { get; set; }

        public Predicate<Feature> ClientFilter { get; set; }

        public IEnumerable<S57Cell> LoadedCells
        {
            get { return cells; }
        }

        public IEnumerable<S57Cell> RenderedCells
        {
            get { return renderedCells; }
        }

        public ENCLookup LookupManager
        {
            get { return encLookup; }
            // Detaches from the previous lookup before attaching to the new one. Otherwise a
            // replaced lookup would keep firing the table handlers, or one lookup would fire them
            // twice.
            set
            {
                if (encLookup != null)
                {
                    encLookup.ActiveAreaTableChanged -= AreasTableChanged;
                    encLookup.ActiveLineTableChanged -= LinesTableChanged;
                    encLookup.ActivePointTableChanged -= PointsTableChanged;
                }
                encLookup = value;
                if (encLookup != null)
                {
                    encLookup.ActiveAreaTableChanged += AreasTableChanged;
                    encLookup.ActiveLineTableChanged += LinesTableChanged;
                    encLookup.ActivePointTableChanged += PointsTableChanged;
                }
            }
        }

        public S52Options Options
        {
            get { return encOptions; }
        }

        public IS101GlobeLayerProvider S101GlobeLayerProvider { get; set; }

        public virtual void ClearAll()
        {
            // Detaches the manual-update handlers only for cells whose model TestForModel still
            // returns. The bag and watchedModels are then emptied, so a later LoadData attaches
            // the handlers again from scratch.
            foreach (S57Cell cell in Cells)
            {
                IHOENCDataModel model = cellCache.TestForModel(cell);
                if (model != null)
                {
                    model.ManualFeatureUpdated -= ManualModelUpdate;
                    model.ManualFeatureDeleted -= ManualModelUpdate;
                }
            }
            ConcurrentBagExtensions.Clear(Cells);
            watchedModels.Clear();
            if (layers != null)
            {
                for (int i = 0; i < layers.Length; i++)
                {
                    layers[i].Reset();
                }
            }
            // Throws if LookupManager has been set to null.
            encLookup.Reset();
        }

        public virtual void AddLayers()
        {
            // The null check makes repeated calls do nothing, so the layers are created and added
            // to the globe only once.
            if (layers == null)
            {
                var newLayers = new List<ENCLayer>();
                // Casts category indexes 0 to 2 to DisplayCategory. Index 0 gets an extra layer
                // with the "_land" suffix straight after it, which produces the index order
                // GetLayerIndex expects.
                for (int categoryIndex = 0; categoryIndex <= 2; categoryIndex++)
                {
                    var category = (DisplayCategory)categoryIndex;
                    string layerName = string.Format("{0}ENC_{1}_category_{2}", LayerPrefix, usageBand, category);
                    Func<bool> visible = Options.CategoryVisibility[category].Visible;
                    var layer = new ENCLayer(layerName, visible, this) { ViewScaleMax = 0, ViewScaleMin = 0, CullPolygons = false };
                    newLayers.Add(layer);
                    globeData.AddLayer(layer);
                    if (categoryIndex == 0)
                    {
                        layer = new ENCLayer(layerName + "_land", visible, this) { ViewScaleMax = 0, ViewScaleMin = 0, CullPolygons = false };
                        newLayers.Add(layer);
                        globeData.AddLayer(layer);
                    }
                }
                layers = newLayers.ToArray();
                // Only the first ENC layer gets the load callback, so a data load triggered by the
                // globe runs LoadData once rather than once per layer.
                layers.FirstOrDefault().OnLoadData = LoadData;
                marksLayer = new GlobeData.Layer(string.Format("ENC {0} user highlights/selections", UsageBand));
                globeData.AddLayer(marksLayer);
            }
        }

        public void Add(S57Cell cell)
        {
            cells.Add(cell);
        }

        public void Remove(S57Cell cell)
        {
            // Copies the bag, removes one matching instance from the copy, and refills the bag
            // only when a match was found. Removing a cell that isn't present leaves the bag
            // unchanged.
            var remaining = cells.ToList();
            if (remaining.Remove(cell))
            {
                ConcurrentBagExtensions.Clear(cells);
                foreach (var remainingCell in remaining)
                {
                    cells.Add(remainingCell);
                }
            }
        }

        public ConcurrentBag<S57Cell> Cells
        {
            get { return cells; }
        }

        public void PrepareRefresh(bool higherScaleLoaded, bool lowestScaleDisplayed)
        {
            // Resets everything LoadData and AcceptFeature build up over a pass: the overscale
            // range, the collected M_COVR and M_CSCL features, the official and unofficial counts,
            // and the rendered cells. Call it before the first cell is loaded.
            minOverscale = null;
            maxOverscale = null;
            mcovr.Clear();
            mcscl.Clear();
            this.higherScaleLoaded = higherScaleLoaded;
            this.lowestScaleDisplayed = lowestScaleDisplayed;
            officialCellCount = 0;
            unofficialCellCount = 0;
            ConcurrentBagExtensions.Clear(renderedCells);
        }

        public virtual void RefreshCells(RenderingContext renderingContext, bool doDataLoad = false, bool autoLoading = true)
        {
            try
            {
                double viewScale = renderingContext.ViewScale;
                var viewBounds = new GBounds(renderingContext.viewBounds.LeftLongitude, renderingContext.viewBounds.BottomLatitude,
                                             renderingContext.viewBounds.RightLongitude, renderingContext.viewBounds.TopLatitude);
                activeBounds = viewBounds;
                activeScale = viewScale;
                // With no reference times set, both ends fall back to today. Start and end are
                // then equal, so IsTimeEnabled uses its single-instant test.
                activeReferenceStartTime = encOptions.ReferenceStartTime.HasValue ? encOptions.ReferenceStartTime.Value : DateTime.Today;
                activeReferenceEndTime = encOptions.ReferenceEndTime.HasValue ? encOptions.ReferenceEndTime.Value : activeReferenceStartTime;
                if (layers != null)
                {
                    for (int i = 0; i < layers.Length; i++)
                    {
                        // Layers are emptied before any reload, so shapes from the previous view
                        // don't remain when doDataLoad is false and the globe loads later through
                        // OnLoadData.
                        layers[i].Reset();
                    }
                }
                if (doDataLoad)
                {
                    LoadData(renderingContext);
                }
            }
            catch (Exception error)
            {
                // Any failure is passed to ExceptionHandler and not rethrown, so a failed refresh
                // leaves the layers empty instead of raising an error.
                new ExceptionHandler(error);
            }
        }

        public void LoadData(RenderingContext renderingContext)
        {
            double viewScale = renderingContext.ViewScale;
            Stopwatch loadTimer = Stopwatch.StartNew();
            lock (lockObject)
            {
                // Layer change notifications stay off for the whole cell loop. The ScopedAction
                // turns them back on when it is disposed, including after an exception.
                using (new ScopedAction(SuppressLayerChanges, ReactivateLayerChanges))
                {
                    foreach (S57Cell cell in Cells)
                    {
                        Summary summary = cellCache.GetSummary(cell);
                        // Cells without a valid summary are skipped entirely. They are not counted
                        // and get no scale-region outline.
                        if (!Summary.IsValid(summary))
                        {
                            continue;
                        }

                        // A cell with no geometry raises CellBoundaryChanged with its summary,
                        // which lets listeners supply a boundary.
                        if (cell.ENC.Geom == null || cell.ENC.Geom.Length == 0)
                        {
                            CellBoundaryChanged(cell.ENC, summary);
                        }
                        // AcceptFeature reads activeCellSummary for the bounds test on each
                        // feature, so it must be set before SymboliseModel runs for this cell.
                        activeCellSummary = summary;
                        encLookup.StaticData = summary.StaticData;

                        IHOENCDataModel model = cellCache.GetModel(cell, (List<S63ImportResult>)null);
                        if (model == null)
                        {
                            continue;
                        }

                        if (!watchedModels.Contains(cell.Name))
                        {
                            model.ManualFeatureUpdated += ManualModelUpdate;
                            model.ManualFeatureDeleted += ManualModelUpdate;
                            watchedModels.Add(cell.Name);
                        }

                        // The display cache lives as client data on the cell cache, so it outlasts
                        // a single pass. A new one is created and stored the first time a cell is
                        // seen.
                        cellDisplayCache = cellCache.GetClientData(cell) as CellDisplayCache;
                        if (cellDisplayCache == null)
                        {
                            cellDisplayCache = new CellDisplayCache(renderCache);
                            cellCache.SetClientData(cell, cellDisplayCache);
                        }

                        // Scale-dependent cached rendering is dropped only when the scale moves by
                        // more than 1. For example, going from 25000 to 25000.5 keeps the cache,
                        // but 25002 clears it together with any overload groups that carry SCAMIN
                        // or SCAMAX.
                        if (Math.Abs(viewScale - cellDisplayCache.lastScale) > 1d)
                        {
                            if (cellDisplayCache.renderCache != null)
                            {
                                cellDisplayCache.renderCache.ClearScaleDependent();
                            }
                            ClearOverloadedScaleDependent(cellDisplayCache);
                        }
                        cellDisplayCache.lastScale = viewScale;

                        // Official and unofficial counts only include cells that had at least one
                        // feature accepted. SymboliseUnofficialBoundaries checks the unofficial
                        // count.
                        if (SymboliseModel(model))
                        {
                            renderedCells.Add(cell);
                            if (model.IsOfficial)
                            {
                                officialCellCount++;
                            }
                            else
                            {
                                unofficialCellCount++;
                            }
                        }
                        // Must follow SymboliseModel, because AcceptFeature fills the M_COVR and
                        // M_CSCL lists that ProcessOverscale reads.
                        ProcessOverscale(model);
                        SymboliseScaleRegions(cell.ENC, encOptions);
                        NotifyManualUpdates(cell);
                    }
                }
            }
            loadTimer.Stop();
            // Adds up milliseconds across every LoadData call. Nothing in this class resets the
            // total.
            CellsLoadTimeTotal = CellsLoadTimeTotal + loadTimer.Elapsed.TotalMilliseconds;
        }

        public double CellsLoadTimeTotal { get; set; }

        public void ReportCellSources(out int official, out int unofficial)
        {
            official = officialCellCount;
            unofficial = unofficialCellCount;
        }

        public bool ReportOverscaleInfo(out double minFactor, out double maxFactor)
        {
            // With no overscale recorded, both factors are 1 and the method returns false. For
            // example, after one cell at factor 4 it returns true with 4 and 4.
            minFactor = minOverscale.HasValue ? minOverscale.Value : 1d;
            maxFactor = maxOverscale.HasValue ? maxOverscale.Value : 1d;
            return maxOverscale.HasValue || minOverscale.HasValue;
        }

        public int StartIndex
        {
            get
            {
                ENCLayer first = layers.FirstOrDefault();
                return globeData.IndexOf(first);
            }
        }

        public int EndIndex
        {
            get
            {
                ENCLayer last = layers.LastOrDefault();
                // Both index properties need AddLayers to have run first, because layers is null
                // before then.
                return globeData.IndexOf(last) + 2;
            }
        }

        private ENCTheme.PenProvider ScaleregionPen
        {
            get
            {
                // The pen, presenter and symbolisation for scale-region outlines are each created
                // on first use and reused afterwards.
                if (scaleRegionPen == null)
                {
                    scaleRegionPen = ENCTheme.ScaledPen("SOLD-3", (S52Brush)7);
                }
                return scaleRegionPen;
            }
        }

        private ThemedPresenter ScaleRegionPresenter
        {
            get
            {
                if (scaleRegionPresenter == null)
                {
                    scaleRegionPresenter = new ThemedPresenter(ScaleregionPen);
                }
                return scaleRegionPresenter;
            }
        }

        private Symbolisation ScaleRegionSymbolisation
        {
            get
            {
                if (scaleRegionSymbolisation == null)
                {
                    scaleRegionSymbolisation = new Symbolisation();
                    scaleRegionSymbolisation.Priority = 3;
                    scaleRegionSymbolisation.OverRadar = true;
                    scaleRegionSymbolisation.Category = DisplayCategory.Standard;
                    // Uses the same viewing group as the overscale overlay in
                    // MakeOverscaleOverlay.
                    scaleRegionSymbolisation.ViewingGroup = "21030";
                }
                return scaleRegionSymbolisation;
            }
        }

        protected void SymboliseScaleRegions(IS57ENC enc, S52Options options)
        {
            // Subclasses of type AIOLayerProvider never draw these outlines, and other providers
            // draw them only while the chart scale boundary option is visible. The Standard
            // category places the outlines on the layer for that category.
            if (!(this is AIOLayerProvider) && options.CategoryVisibility.ChartScaleBoundaries.IsVisible)
            {
                int layerIndex = GetLayerIndex(ScaleRegionSymbolisation);
                var shapes = AbstractSQLDBManager.GetShapesOrBounds(enc);
                for (int i = 0; i < shapes.Count; i++)
                {
                    ENCPolygon polygon = ENCShapeBuilder.BuildAreaPolygon(shapes[i]);
                    polygon.Presenter = ScaleRegionPresenter;
                    polygon.LayerIndex = layerIndex;
                    layers[layerIndex].AddPolygon(polygon);
                }
            }
        }

        public void SymboliseUnofficialBoundaries(IEnumerable<S57Cell> higherBandCells, IEnumerable<GPoint> visibleRegion, bool renderNoCoverageInOfficial)
        {
            // When no unofficial cell was drawn, this only draws the no-coverage areas of official
            // cells and then returns. When unofficial cells exist, official cells are handled in
            // the second loop instead.
            if (renderNoCoverageInOfficial && unofficialCellCount == 0)
            {
                foreach (S57Cell cell in renderedCells)
                {
                    IHOENCDataModel model = cellCache.GetModel(cell, (List<S63ImportResult>)null);
                    if (model.IsOfficial)
                    {
                        for (int i = 0; i < model.Features.Count; i++)
                        {
                            SymboliseNoCoverage(model.Features[i]);
                        }
                    }
                }
            }

            if (unofficialCellCount == 0)
            {
                return;
            }

            // Gathers the first part of each coverage region from every valid higher-band cell
            // into one list of clip polygons. Each unofficial cell's visible coverage is later cut
            // against this list.
            var higherBandCoverage = new List<List<IntPoint>>();
            foreach (S57Cell cell in higherBandCells)
            {
                Summary summary = cellCache.GetSummary(cell);
                if (Summary.IsValid(summary))
                {
                    for (int i = 0; i < summary.CoverageCount; i++)
                    {
                        higherBandCoverage.Add(ENCShapeBuilder.GetClipperPolygon(summary.ScaleRegionShapes[i].Part(0)));
                    }
                }
            }

            List<IntPoint> visiblePolygon = ENCShapeBuilder.GetClipperPolygon(visibleRegion);
            foreach (S57Cell cell in renderedCells)
            {
                IHOENCDataModel model = cellCache.GetModel(cell, (List<S63ImportResult>)null);
                if (model.IsOfficial)
                {
                    if (renderNoCoverageInOfficial)
                    foreach (Feature feature in model.Features)
                    {
                        SymboliseNoCoverage(feature);
                    }
                    // The continue runs whether or not no-coverage areas were drawn, so official
                    // cells never reach the boundary calculation below.
                    continue;
                }

                var coverageClipper = new Clipper(0);
                Summary summary = cellCache.GetSummary(cell);
                if (Summary.IsValid(summary))
                {
                    for (int i = 0; i < summary.CoverageCount; i++)
                    {
                        List<IntPoint> coverage = ENCShapeBuilder.GetClipperPolygon(summary.ScaleRegionShapes[i].Part(0));
                        coverageClipper.AddPath(coverage, PolyType.ptSubject, true);
                    }
                }
                // First step: intersect the cell's coverage polygons with the visible region using
                // the even-odd fill rule. The result is the part of this unofficial cell that is
                // on screen.
                coverageClipper.AddPath(visiblePolygon, PolyType.ptClip, true);
                var visibleCoverage = new List<List<IntPoint>>();
                coverageClipper.Execute(ClipType.ctIntersection, visibleCoverage, PolyFillType.pftEvenOdd);

                var differenceClipper = new Clipper(0);
                differenceClipper.AddPaths(visibleCoverage, PolyType.ptSubject, true);
                foreach (List<IntPoint> higherCoverage in higherBandCoverage)
                {
                    differenceClipper.AddPath(higherCoverage, PolyType.ptClip, true);
                }
                var uncovered = new PolyTree();
                // Second step: subtract all higher-band coverage using the non-zero rule. Whatever
                // remains is unofficial data that no higher band covers.
                differenceClipper.Execute(ClipType.ctDifference, uncovered, PolyFillType.pftNonZero, PolyFillType.pftNonZero);

                if (uncovered.ChildCount != 0)
                {
                    // A null feature is treated as DEPARE, which isn't a land label, so these
                    // outlines always go to layer 0.
                    int layerIndex = GetLayerIndex(3, DisplayCategory.DisplayBase, null);
                    // Only the top-level nodes of the PolyTree are iterated. Each one is converted
                    // by GetPolygonFromClipper.
                    foreach (PolyNode node in uncovered.Childs)
                    {
                        ENCPolygon polygon = ENCShapeBuilder.GetPolygonFromClipper(node);
                        polygon.Presenter = nonHOPresenter;
                        layers[layerIndex].AddPolygon(polygon);
                    }
                }
            }
        }

        private void SymboliseNoCoverage(Feature feature)
        {
            if (feature.GeoObjectLabel == GeoObjectLabel.M_COVR)
            {
                // Starts from -1 so that a feature without a CATCOV attribute can never match
                // NoCoverageAvailable.
                CATCOV coverage = (CATCOV)(-1);
                if (feature.GetEnumAttribute<CATCOV>(IHOAttribute.CATCOV, ref coverage) && coverage == CATCOV.NoCoverageAvailable)
                {
                    ENCPolygon polygon = ENCShapeBuilder.BuildAreaPolygon(feature);
                    // Reverses the perimeter when needed, so every no-coverage polygon passed to
                    // the layer winds clockwise.
                    if (!polygon.Perimeter.IsClockwise)
                    {
                        polygon = new ENCPolygon(polygon.Perimeter.CloneReverse());
                    }
                    polygon.Presenter = nonHOPresenter;
                    int layerIndex = GetLayerIndex(3, DisplayCategory.DisplayBase, feature);
                    layers[layerIndex].AddPolygon(polygon);
                }
            }
        }

        public List<Feature> GrosslyOverscaledFeatures
        {
            get { return grosslyOverscaled; }
        }

        protected void ProcessOverscale(IHOENCDataModel encModel)
        {
            // A cell is overscaled when the view scale is smaller than its compilation scale. For
            // example, compilation 50000 at view 12500 gives factor 4. Min and max are then both
            // set to 4, and because 4 is at least 2, every collected M_COVR feature counts as
            // grossly overscaled.
            bool cellOverscaled = activeScale < encModel.CompilationScale;
            grosslyOverscaled = new List<Feature>();
            if (cellOverscaled)
            {
                // These assignments overwrite any range built by earlier cells in the pass,
                // instead of widening it.
                maxOverscale = encModel.CompilationScale / activeScale;
                minOverscale = encModel.CompilationScale / activeScale;
                if (maxOverscale >= cGrossOverscale)
                {
                    grosslyOverscaled.AddRange(mcovr);
                }
            }

            foreach (Feature feature in mcscl)
            {
                int compilationScale = 0;
                // A missing CSCALE leaves 0, and no view scale is below 0, so such features are
                // skipped.
                feature.GetIntegerAttribute(IHOAttribute.CSCALE, ref compilationScale);
                if (activeScale < compilationScale)
                {
                    // M_CSCL regions widen the min and max range. For example, CSCALE 30000 at
                    // view 10000 gives factor 3. A region is added to the gross list on its own
                    // only when the whole cell isn't already overscaled, which avoids adding it
                    // twice.
                    double factor = compilationScale / activeScale;
                    if (!maxOverscale.HasValue || maxOverscale.Value < factor)
                    {
                        maxOverscale = factor;
                    }
                    if (!minOverscale.HasValue || minOverscale.Value > factor)
                    {
                        minOverscale = factor;
                    }
                    if (!cellOverscaled && factor >= cGrossOverscale)
                    {
                        grosslyOverscaled.Add(feature);
                    }
                }
            }

            // Overlays are drawn only when the option is on and PrepareRefresh reported that a
            // higher scale was loaded.
            if (Options.SymboliseOverScaleRegions && higherScaleLoaded)
            {
                foreach (Feature feature in grosslyOverscaled)
                {
                    Symbolisation overlay = MakeOverscaleOverlay();
                    encLookup.PresentArea(feature, overlay);
                }
            }
        }

        private Symbolisation MakeOverscaleOverlay()
        {
            // Rebuilt when it is missing or its pattern fill has been cleared. Otherwise the same
            // instance is returned for every grossly overscaled feature.
            if (overscaleSymbolisation == null || overscaleSymbolisation.PatternFill == null)
            {
                overscaleSymbolisation = new Symbolisation();
                overscaleSymbolisation.Priority = 3;
                overscaleSymbolisation.Category = DisplayCategory.Standard;
                overscaleSymbolisation.OverRadar = true;
                overscaleSymbolisation.ViewingGroup = "21030";
                overscaleSymbolisation.PatternFill = PatternFillInstruction.Direct("OVERSC01");
            }
            return overscaleSymbolisation;
        }

        public bool SymboliseModel(IHOENCDataModel encModel)
        {
            // Order matters: the lookup is prepared for this model and its symbolisation cache is
            // cleared before the features are processed. The result is true when any feature
            // passed the filters, even if none produced a visible symbol.
            encLookup.PrepareForSymbolisation(encModel);
            ClearSymbolisationCache();
            return SymboliseList(encModel, encModel.Features, false);
        }

        public bool SymboliseManualModel(IHOENCDataModel encModel, CellDisplayCache displayCache = null)
        {
            // Replaces the shared cellDisplayCache field. Later symbolisation and Output calls
            // write into this cache until LoadData sets it again.
            cellDisplayCache = displayCache ?? new CellDisplayCache(renderCache);
            return SymboliseModel(encModel);
        }

        protected bool IsTimeEnabled(Feature feature)
        {
            var fixedInterval = feature.GetTag("FIXEDTIMEDEPENDENT", null) as VisibilityInterval;
            // A fixed interval hides the feature only when it is disabled at both the start and
            // the end of the reference window.
            if (fixedInterval != null && !fixedInterval.IsEnabledAt(activeReferenceStartTime) && !fixedInterval.IsEnabledAt(activeReferenceEndTime))
            {
                return false;
            }

            var periodicInterval = feature.GetTag("PERIODICTIMEDEPENDENT", null) as VisibilityInterval;
            // Equal start and end times are tested as a single instant. A real range needs the
            // periodic tag to be a PeriodicInterval, because the range test is only available on
            // that type.
            if (activeReferenceStartTime == activeReferenceEndTime)
            {
                if (periodicInterval != null && !periodicInterval.IsEnabledAt(activeReferenceStartTime))
                {
                    return false;
                }
            }
            else if (periodicInterval != null && !((PeriodicInterval)periodicInterval).IsEnabledAt(activeReferenceStartTime, activeReferenceEndTime))
            {
                return false;
            }
            return true;
        }

        public void DisableLandDisplay()
        {
            // Only adds labels. To show land again, callers must remove the labels from
            // IgnoredFeatureTypes themselves.
            foreach (GeoObjectLabel label in landFeatures)
            {
                IgnoredFeatureTypes.Add(label);
            }
        }

        protected virtual bool AcceptFeature(Feature feature)
        {
            try
            {
                // Deleted features stay visible only when update highlighting is on, so they can
                // be marked with the deletion symbols.
                if (!encOptions.HighlightUpdates && feature.UpdateInstruction == UpdateInstruction.Delete)
                {
                    return false;
                }

                if (feature.GeoObjectLabel == GeoObjectLabel.M_COVR)
                {
                    // Defaults to 2, so an M_COVR feature without CATCOV is not collected. Meta
                    // features are always rejected for drawing; they are only collected.
                    int coverageCategory = 2;
                    feature.GetIntegerAttribute(IHOAttribute.CATCOV, ref coverageCategory);
                    if (coverageCategory == 1)
                    {
                        mcovr.Add(feature);
                    }
                    return false;
                }

                if (feature.GeoObjectLabel == GeoObjectLabel.M_CSCL)
                {
                    mcscl.Add(feature);
                    return false;
                }

                if (IgnoredFeatureTypes.Contains(feature.GeoObjectLabel))
                {
                    return false;
                }

                // Scale limits apply only after a scale has been set and only to features that
                // aren't depth dependent. With SCAMIN present, the override option accepts the
                // feature straight away and skips both the SCAMAX test and the bounds test.
                if (activeScale > -1d && !encLookup.IsDepthDependent(feature))
                {
                    double scale = -1d;
                    if (feature.GetDoubleAttribute(IHOAttribute.SCAMIN, ref scale))
                    {
                        if (Options.ScaminOverride)
                        {
                            return true;
                        }
                        // Hides features whose SCAMIN is smaller than the view scale. For example,
                        // SCAMIN 22000 at view 45000 is rejected, while at view 20000 it goes on
                        // to the next test.
                        if (scale < activeScale)
                        {
                            return false;
                        }
                    }
                    // Hides features whose SCAMAX is larger than the view scale. For example,
                    // SCAMAX 10000 at view 8000 is rejected.
                    if (feature.GetDoubleAttribute(IHOAttribute.SCAMAX, ref scale) && scale > activeScale)
                    {
                        return false;
                    }
                }

                // Without a cell summary there are no feature bounds to test, so the feature is
                // accepted.
                if (activeCellSummary == null)
                {
                    return true;
                }

                SummaryEntry entry = activeCellSummary.FromID(feature.Identifier);
                if (entry.bounds.Intersects(activeBounds))
                {
                    return true;
                }
                // Retries the test with the bounds shifted by -360 and then by +360 degrees of
                // longitude. This catches features whose stored longitudes lie a full turn away
                // from the view bounds.
                if (entry.bounds.Clone(-360d, 0d).Intersects(activeBounds))
                {
                    return true;
                }
                if (entry.bounds.Clone(360d, 0d).Intersects(activeBounds))
                {
                    return true;
                }
                return false;
            }
            catch
            {
            }
            // Any exception in the checks above ends up here and accepts the feature.
            return true;
        }

        private bool SymboliseList(IHOENCDataModel encModel, List<Feature> featureList, bool manualUpdates)
        {
            bool anySymbolised = false;
            try
            {
                var accepted = new HashSet<Feature>();
                for (int index = 0; index < featureList.Count; index++)
                {
                    Feature feature = featureList[index];
                    try
                    {
                        // Features in the model's Ignore set have failed before and are skipped in
                        // every later pass.
                        if (encModel.Ignore.Contains(feature))
                        {
                            continue;
                        }
                        if (ClientFilter != null && !ClientFilter(feature))
                        {
                            continue;
                        }
                        if (!IsTimeEnabled(feature))
                        {
                            // A feature outside the time window is evicted from the display cache,
                            // so cached shapes for it are not reused.
                            cellDisplayCache.Remove(feature);
                            continue;
                        }
                        // Manual-update lists skip AcceptFeature completely, including its scale,
                        // bounds and meta-feature handling.
                        if (!manualUpdates && !AcceptFeature(feature))
                        {
                            continue;
                        }

                        accepted.Add(feature);

                        // Reuses shapes built in an earlier pass. Each shape goes back onto the
                        // layer index stored by the Output methods, with the feature's current
                        // display priority, and the lookup is skipped.
                        HashSet<object> shapes = feature.GShapes;
                        if (shapes != null && shapes.Count > 0)
                        {
                            foreach (GlobeData.Shape shape in shapes)
                            {
                                var polygon = shape as ENCPolygon;
                                if (polygon != null)
                                {
                                    polygon.DisplayPriority = feature.DisplayPriority;
                                    layers[polygon.LayerIndex].AddPolygon(polygon);
                                    continue;
                                }

                                var line = shape as ENCLine;
                                if (line != null)
                                {
                                    line.DisplayPriority = feature.DisplayPriority;
                                    layers[line.LayerIndex].AddLine(line);
                                    continue;
                                }

                                var points = shape as ENCPoints;
                                if (points != null)
                                {
                                    points.DisplayPriority = feature.DisplayPriority;
                                    layers[points.LayerIndex].AddPoints(points);
                                }
                            }
                            continue;
                        }

                        bool symbolised = false;
                        switch (feature.GeometricPrimitive)
                        {
                            case GeometricPrimitive.Point:
                                symbolised = SymbolisePoint(feature, encModel);
                                break;
                            case GeometricPrimitive.Area:
                                symbolised = SymboliseArea(feature, encModel);
                                break;
                            case GeometricPrimitive.Line:
                                symbolised = SymboliseLine(feature, encModel);
                                break;
                        }

                        // Each successfully symbolised feature is recorded in the depth,
                        // national-text and date groups that apply to it, so the option handlers
                        // can evict exactly those features later. A feature that produces nothing
                        // is removed from the cache.
                        if (symbolised)
                        {
                            if (encLookup.IsDepthDependent(feature))
                            {
                                cellDisplayCache.depthDependent.Add(feature);
                            }
                            if (encLookup.IsNationalTextFeature(feature))
                            {
                                cellDisplayCache.nationalTextFeatures.Add(feature);
                            }
                            if (IsDateDependentSymbolRequired(feature))
                            {
                                cellDisplayCache.dateDependentFeatures.Add(feature);
                            }
                        }
                        else
                        {
                            cellDisplayCache.Remove(feature);
                        }
                    }
                    catch (Exception error)
                    {
                        string message = string.Format("Error symbolising feature {0} : {1}", feature.Identifier, error.Message);
                        new ExceptionHandler(error, message);
                        // After a failure the feature is reported and added to the model's Ignore
                        // set, so later passes skip it instead of failing again.
                        encModel.Ignore.Add(feature);
                    }
                }

                // Runs once, after every feature has been handled. Overload groups are only filled
                // for accepted features.
                encLookup.OutputLines();
                anySymbolised = accepted.Count > 0;
                foreach (Feature feature in accepted)
                {
                    AssociateWithSymbolisationOverloads(feature);
                }
                accepted.Clear();
            }
            catch
            {
            }
            // Remains false if the outer catch stopped the work before the accepted set was
            // counted.
            return anySymbolised;
        }

        public void ClearSymbolisationCache()
        {
            encLookup.ClearSymbolisationCache();
        }

        private bool IsDateDependentSymbolRequired(Feature feature)
        {
            // True as soon as any of the feature's attribute keys is in
            // ENCLookup.ImpliesDateDependentSymbol.
            foreach (object key in feature.AttributeKeys)
            {
                if (ENCLookup.ImpliesDateDependentSymbol.Contains((IHOAttribute)key))
                {
                    return true;
                }
            }
            return false;
        }

        private bool SymbolisePoint(Feature ptFeature, IHOENCDataModel ihoModel)
        {
            // A point feature with no lookup entry is not symbolised, and SymboliseList then
            // evicts it from the display cache.
            Symbolisation symbolisation = encLookup.PointsLookup.GetSymbolisation(ptFeature);
            if (symbolisation == null)
            {
                return false;
            }

            if (Options.HighlightDateDependent && IsDateDependentSymbolRequired(ptFeature))
            {
                symbolisation.Symbols.Add(new SymbolInstruction("SY(CHDATD01)"));
            }

            if (Options.HighlightUpdates)
            {
                // Only features added by the model's highest update number get an update marker.
                // The latestUpdate > 0 check means base-edition features, with update number 0,
                // are never marked.
                int latestUpdate = ihoModel.Features.Max(x => x.AddedByUpdateNumber);
                if (latestUpdate > 0 && ptFeature.AddedByUpdateNumber == latestUpdate)
                {
                    SymbolInstruction updateSymbol;
                    if (ptFeature.UpdateInstruction == UpdateInstruction.Delete)
                    {
                        updateSymbol = new SymbolInstruction("SY(CHRVDEL1)");
                    }
                    else
                    {
                        updateSymbol = new SymbolInstruction("SY(CHRVID01)");
                    }
                    symbolisation.Symbols.Add(updateSymbol);
                }
            }

            // For manual features, a non-empty attribute 192 is used directly as a symbol
            // instruction. With highlighting on, a revision marker is also added, chosen by
            // whether that instruction contains CHCRDEL1.
            if (ihoModel.ManualFeatures.Contains(ptFeature))
            {
                string manualSymbol = ptFeature.GetAttribute(192);
                if (!string.IsNullOrEmpty(manualSymbol))
                {
                    symbolisation.Symbols.Add(new SymbolInstruction(manualSymbol));
                    if (Options.HighlightUpdates)
                    {
                        if (manualSymbol.Contains("CHCRDEL1"))
                        {
                            symbolisation.Symbols.Add(new SymbolInstruction("SY(CHRVDEL1)"));
                        }
                        else
                        {
                            symbolisation.Symbols.Add(new SymbolInstruction("SY(CHRVID01)"));
                        }
                    }
                }
                else
                {
                    SymbolInstruction manualInstruction;
                    // Manual features without their own symbol get one of four markers, depending
                    // on whether the feature is a deletion and whether highlighting is on.
                    if (ptFeature.UpdateInstruction == UpdateInstruction.Delete)
                    {
                        if (Options.HighlightUpdates)
                        {
                            manualInstruction = new SymbolInstruction("SY(CHRVDEL1)");
                        }
                        else
                        {
                            manualInstruction = new SymbolInstruction("SY(CHCRDEL1)");
                        }
                    }
                    else if (Options.HighlightUpdates)
                    {
                        manualInstruction = new SymbolInstruction("SY(CHRVID01)");
                    }
                    else
                    {
                        manualInstruction = new SymbolInstruction("SY(CHCRID01)");
                    }
                    symbolisation.Symbols.Add(manualInstruction);
                }
            }

            // The symbols above are added before the visibility check, but the point is built only
            // if the lookup reports it is or could be visible.
            bool visible = encLookup.IsOrCouldBeVisible(ptFeature, symbolisation);
            if (visible)
            {
                encLookup.BuildPointSymbolisation(ptFeature, symbolisation);
            }
            return visible;
        }

        private bool SymboliseLine(Feature lineFeature, IHOENCDataModel encModel)
        {
            Symbolisation symbolisation = encLookup.LinesLookup.GetSymbolisation(lineFeature);
            // Unlike points, the visibility check comes first, and the date marker is only added
            // to visible lines.
            bool visible = encLookup.IsOrCouldBeVisible(lineFeature, symbolisation);
            if (visible)
            {
                if (Options.HighlightDateDependent && IsDateDependentSymbolRequired(lineFeature))
                {
                    symbolisation.Symbols.Add(new SymbolInstruction("SY(CHDATD01)"));
                }
                encLookup.BuildLineSymbolisation(lineFeature, symbolisation);

                // The overlay copies only the configuration of the base symbolisation. Update
                // markers go onto the overlay so they are built as a second line symbolisation on
                // top.
                Symbolisation overlay = symbolisation.CloneConfiguration();
                if (encModel.ManualFeatures.Contains(lineFeature))
                {
                    string manualSymbol = lineFeature.GetAttribute(192);
                    if (!string.IsNullOrEmpty(manualSymbol))
                    {
                        symbolisation.Symbols.Add(new SymbolInstruction(manualSymbol));
                    }
                }
                else if (Options.HighlightUpdates)
                {
                    int latestUpdate = encModel.Features.Max(x => x.AddedByUpdateNumber);
                    if (latestUpdate > 0 && lineFeature.AddedByUpdateNumber == latestUpdate || encModel.ManualFeatures.Contains(lineFeature))
                    {
                        if (lineFeature.UpdateInstruction == UpdateInstruction.Delete)
                        {
                            S52LookupTable.ParseSymbologyInstruction("LC(CHRVDEL2)", overlay);
                        }
                        else
                        {
                            S52LookupTable.ParseSymbologyInstruction("LC(CHRVID02)", overlay);
                        }
                    }
                }
                // The overlay is built for every visible line, whether or not any marker
                // instruction was parsed into it.
                encLookup.BuildLineSymbolisation(lineFeature, overlay);
            }
            return visible;
        }

        /// <summary>
        /// Follows the same pattern as SymboliseLine: the base symbolisation is built first, then a
        /// configuration-only overlay receives the manual, update and date markers and is built on
        /// top.
        /// </summary>
        private bool SymboliseArea(Feature areaFeature, IHOENCDataModel encModel)
        {
            Symbolisation symbolisation = encLookup.AreaLookup.GetSymbolisation(areaFeature);
            bool visible = encLookup.IsOrCouldBeVisible(areaFeature, symbolisation);
            if (visible)
            {
                encLookup.BuildAreaSymbolisation(areaFeature, symbolisation);

                Symbolisation overlay = symbolisation.CloneConfiguration();
                // For manual areas the markers are chosen by three things: a non-empty attribute
                // 192 symbol, a deletion instruction, and the highlight option.
                if (encModel.ManualFeatures.Contains(areaFeature))
                {
                    string manualSymbol = areaFeature.GetAttribute(192);
                    if (!string.IsNullOrEmpty(manualSymbol))
                    {
                        symbolisation.Symbols.Add(new SymbolInstruction(manualSymbol));
                        if (Options.HighlightUpdates)
                        {
                            if (manualSymbol.Contains("CHCRDEL1"))
                            {
                                S52LookupTable.ParseSymbologyInstruction("LC(CHRVDEL2)", overlay);
                                S52LookupTable.ParseSymbologyInstruction("SY(CHRVDEL1)", overlay);
                            }
                            else
                            {
                                S52LookupTable.ParseSymbologyInstruction("LC(CHRVID02)", overlay);
                                S52LookupTable.ParseSymbologyInstruction("SY(CHRVID01)", overlay);
                            }
                        }
                        else if (manualSymbol.Contains("CHCRDEL1"))
                        {
                            symbolisation.Symbols.Add(new SymbolInstruction("SY(CHRVDEL1)"));
                        }
                        else
                        {
                            symbolisation.Symbols.Add(new SymbolInstruction("SY(CHRVID01)"));
                        }
                    }
                    else if (areaFeature.UpdateInstruction == UpdateInstruction.Delete)
                    {
                        if (Options.HighlightUpdates)
                        {
                            S52LookupTable.ParseSymbologyInstruction("LC(CHRVDEL2)", overlay);
                            S52LookupTable.ParseSymbologyInstruction("SY(CHRVDEL1)", overlay);
                        }
                        else
                        {
                            S52LookupTable.ParseSymbologyInstruction("LC(CHCRDEL1)", overlay);
                            S52LookupTable.ParseSymbologyInstruction("SY(CHCRDEL1)", overlay);
                        }
                    }
                    else if (Options.HighlightUpdates)
                    {
                        S52LookupTable.ParseSymbologyInstruction("LC(CHRVID02)", overlay);
                        S52LookupTable.ParseSymbologyInstruction("SY(CHRVID01)", overlay);
                    }
                    else
                    {
                        S52LookupTable.ParseSymbologyInstruction("LC(CHCRID01)", overlay);
                        S52LookupTable.ParseSymbologyInstruction("SY(CHCRID01)", overlay);
                    }
                }
                else if (Options.HighlightUpdates)
                {
                    // Non-manual areas get a line and symbol marker pair only when they were added
                    // by the model's latest update, as for points and lines.
                    int latestUpdate = encModel.Features.Max(x => x.AddedByUpdateNumber);
                    if (latestUpdate > 0 && areaFeature.AddedByUpdateNumber == latestUpdate || encModel.ManualFeatures.Contains(areaFeature))
                    {
                        if (areaFeature.UpdateInstruction == UpdateInstruction.Delete)
                        {
                            S52LookupTable.ParseSymbologyInstruction("LC(CHRVDEL2)", overlay);
                            S52LookupTable.ParseSymbologyInstruction("SY(CHRVDEL1)", overlay);
                        }
                        else
                        {
                            S52LookupTable.ParseSymbologyInstruction("LC(CHRVID02)", overlay);
                            S52LookupTable.ParseSymbologyInstruction("SY(CHRVID01)", overlay);
                        }
                    }
                }

                // The date-dependent marker is put on the overlay, while SymbolisePoint and
                // SymboliseLine add it to the base symbolisation.
                if (Options.HighlightDateDependent && IsDateDependentSymbolRequired(areaFeature))
                {
                    S52LookupTable.ParseSymbologyInstruction("SY(CHDATD01)", overlay);
                }
                encLookup.BuildAreaSymbolisation(areaFeature, overlay);
            }
            return visible;
        }

        public void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        public virtual void OutputPoint(Feature feature, ENCPoints points, Symbolisation symbolisation)
        {
            // Order matters: the display options and scale limits are recorded and the layer index
            // is stored on the shape before it is added. Adding the shape to the feature's GShapes
            // is what lets SymboliseList reuse it in later passes.
            AssociateWithDisplayOptions(feature, symbolisation);
            ApplyShapeScale(feature, points, symbolisation);
            int layerIndex = GetLayerIndex(symbolisation, feature);
            points.LayerIndex = layerIndex;
            layers[layerIndex].AddPoints(points);
            points.DataContext = feature;
            feature.GShapes.Add(points);
        }

        public virtual void OutputPoints(Feature feature, ENCPoints pts, Symbolisation symbolisation)
        {
            AssociateWithDisplayOptions(feature, symbolisation);
            ApplyShapeScale(feature, pts, symbolisation);
            // Uses a fixed priority of 8. GetLayerIndex ignores the priority, so only the
            // symbolisation's category decides the layer.
            int layerIndex = GetLayerIndex(8, symbolisation.Category, feature);
            pts.LayerIndex = layerIndex;
            layers[layerIndex].AddPoints(pts);
            pts.DataContext = feature;
            feature.GShapes.Add(pts);
        }

        public virtual void OutputLine(Feature feature, ENCLine line, Symbolisation symbolisation)
        {
            // A null symbolisation means the line is not added to any layer and not recorded on
            // the feature.
            if (symbolisation != null)
            {
                AssociateWithDisplayOptions(feature, symbolisation);
                ApplyShapeScale(feature, line, symbolisation);
                int layerIndex = GetLayerIndex(symbolisation, feature);
                line.LayerIndex = layerIndex;
                layers[layerIndex].AddLine(line);
                line.DataContext = feature;
                feature.GShapes.Add(line);
            }
        }

        public virtual void OutputArea(Feature feature, ENCPolygon polygon, Symbolisation symbolisation)
        {
            AssociateWithDisplayOptions(feature, symbolisation);
            ApplyShapeScale(feature, polygon, symbolisation);
            int layerIndex = GetLayerIndex(symbolisation, feature);
            polygon.LayerIndex = layerIndex;
            layers[layerIndex].AddPolygon(polygon);
            polygon.DataContext = feature;
            feature.GShapes.Add(polygon);
        }

        private int GetLayerIndex(Symbolisation symbolisation, Feature feature = null)
        {
            return GetLayerIndex(symbolisation.Priority, symbolisation.Category, feature);
        }

        /// <summary>
        /// The priority argument is not used. Display base goes to layer 1 for land labels and
        /// layer 0 otherwise, with a null feature treated as DEPARE. Any other category maps to its
        /// numeric value plus 1, matching the order built by AddLayers.
        /// </summary>
        private int GetLayerIndex(int priority, DisplayCategory category, Feature feature = null)
        {
            if (category == DisplayCategory.DisplayBase)
            {
                GeoObjectLabel label = feature != null ? feature.GeoObjectLabel : GeoObjectLabel.DEPARE;
                return landFeatures.Contains(label) ? 1 : 0;
            }
            return (int)category + 1;
        }

        /// <summary>
        /// Both methods loop over layers, so they need AddLayers to have run first.
        /// </summary>
        private void SuppressLayerChanges()
        {
            for (int i = 0; i < layers.Length; i++)
            {
                layers[i].SuppressModify();
            }
        }

        private void ReactivateLayerChanges()
        {
            for (int i = 0; i < layers.Length; i++)
            {
                layers[i].ReactivateModify();
            }
        }

        protected void AssociateWithDisplayOptions(Feature feature, Symbolisation symbolisation)
        {
            if (symbolisation != null)
            {
                // Files the feature under each visibility control name in the current display
                // cache. DisplayCategoryChanged uses these sets to evict only the features tied to
                // the control that changed.
                foreach (VisibilityControl control in symbolisation.VisibilityOptions)
                {
                    HashSet<Feature> features = null;
                    if (!cellDisplayCache.categories.TryGetValue(control.Name, out features))
                    {
                        features = new HashSet<Feature>();
                        cellDisplayCache.categories[control.Name] = features;
                    }
                    features.Add(feature);
                }
            }
        }

        protected void ApplyShapeScale(Feature feature, IScaleDependent shape, Symbolisation symbolisation)
        {
            if (symbolisation != null)
            {
                // The lower limit comes from the symbolisation's SCAMIN override if there is one,
                // otherwise from the feature's SCAMIN. The upper limit comes from SCAMAX.
                if (symbolisation.SCAMINOverride.HasValue)
                {
                    shape.MinScale = symbolisation.SCAMINOverride.Value;
                }
                else
                {
                    double minScale = 0d;
                    if (feature.GetDoubleAttribute(IHOAttribute.SCAMIN, ref minScale))
                    {
                        shape.MinScale = minScale;
                    }
                }

                double maxScale = 0d;
                if (feature.GetDoubleAttribute(IHOAttribute.SCAMAX, ref maxScale))
                {
                    shape.MaxScale = maxScale;
                }

                // The global override comes last and replaces both limits: minimum int.MaxValue
                // and maximum 0, the widest possible range.
                if (Options.ScaminOverride)
                {
                    shape.MinScale = int.MaxValue;
                    shape.MaxScale = 0d;
                }
            }
        }

        protected void AssociateWithSymbolisationOverloads(Feature feature)
        {
            // Features sharing an overload key are grouped in the display cache, so evicting one
            // can evict the whole group.
            ulong? overloadKey = encLookup.HasOverloadedSymbolisation(feature);
            if (overloadKey.HasValue)
            {
                cellDisplayCache.AddSymbolisationOverload(overloadKey.Value, feature);
            }
        }

        private void NotifyManualUpdates(S57Cell updatedCell)
        {
            ManualUpdateRefresh refresh = RegisterManualUpdateRefresh;
            // The callback runs only when one is registered and the cell has a manual update path.
            if (refresh != null && updatedCell.ManualUpdatePath != null)
            {
                refresh(UsageBand, updatedCell.ManualUpdatePath);
            }
        }

        private void ConnectCacheManagement()
        {
            // Nothing is subscribed when no cell cache was supplied, including the theme and
            // options events.
            if (cellCache != null)
            {
                cellCache.ClientDataRemoved += HandleCellCacheCleaned;
                ENCTheme.ThemeChanged += HandleThemeChanged;
                encOptions.CategoryVisibility.DisplayCategoryChanged += DisplayCategoryChanged;
                encOptions.TextGroupVisibility.TextGroupChanged += DisplayCategoryChanged;
                encOptions.DepthChanged += DepthChanged;
                encOptions.NationalTextChanged += NationalTextChanged;
                encOptions.DateDependentChanged += DateDependentChanged;
            }
        }

        private void HandleCellCacheCleaned(object sender, CacheClearEventArgs args)
        {
            var displayCache = args.ClientData as CellDisplayCache;
            if (displayCache != null)
            {
                // When the cell cache drops a cell's client data, that cell's display cache is
                // cleared as well.
                displayCache.Clear();
            }
        }

        private void HandleThemeChanged(string newTheme)
        {
            if (renderCache != null)
            {
                // A theme change clears the whole render cache but leaves the display caches
                // alone.
                renderCache.Clear();
            }
        }

        private void DisplayCategoryChanged(object sender, VisibilityChangedArgs args)
        {
            // Changes to the Standard or Other controls evict every overload group in every cell.
            // Any other control evicts only the features recorded under its name by
            // AssociateWithDisplayOptions.
            if (args.ChangedControl == encOptions.CategoryVisibility.Standard || args.ChangedControl == encOptions.CategoryVisibility.Other)
            {
                foreach (S57Cell cell in Cells)
                {
                    var displayCache = cellCache.GetClientData(cell) as CellDisplayCache;
                    if (displayCache != null)
                    {
                        foreach (KeyValuePair<ulong, HashSet<Feature>> overload in displayCache.overloadedSymbolisations)
                        {
                            ClearCache(displayCache, overload.Value);
                        }
                    }
                }
            }
            else
            {
                foreach (S57Cell cell in Cells)
                {
                    var displayCache = cellCache.GetClientData(cell) as CellDisplayCache;
                    HashSet<Feature> features;
                    if (displayCache != null && displayCache.categories.TryGetValue(args.ChangedControl.Name, out features))
                    {
                        ClearCache(displayCache, features);
                    }
                }
            }
        }

        private void DepthChanged(object sender, EventArgs args)
        {
            foreach (S57Cell cell in Cells)
            {
                var displayCache = cellCache.GetClientData(cell) as CellDisplayCache;
                if (displayCache != null)
                {
                    // The depth, national-text and date handlers each evict their group from every
                    // cell. ClearCache then empties the group, and it fills again as features are
                    // symbolised once more.
                    ClearCache(displayCache, displayCache.depthDependent);
                }
            }
        }

        private void NationalTextChanged(object sender, EventArgs args)
        {
            foreach (S57Cell cell in Cells)
            {
                var displayCache = cellCache.GetClientData(cell) as CellDisplayCache;
                if (displayCache != null)
                {
                    ClearCache(displayCache, displayCache.nationalTextFeatures);
                }
            }
        }

        private void DateDependentChanged(object sender, EventArgs args)
        {
            foreach (S57Cell cell in Cells)
            {
                var displayCache = cellCache.GetClientData(cell) as CellDisplayCache;
                if (displayCache != null)
                {
                    ClearCache(displayCache, displayCache.dateDependentFeatures);
                }
            }
        }

        protected void PointsTableChanged(object sender, EventArgs args)
        {
            encLookup.Presenters.Points.Clear();
            encLookup.Presenters.Text.Clear();
            ClearCache(GeometricPrimitive.Point);
        }

        protected void LinesTableChanged(object sender, EventArgs args)
        {
            encLookup.Presenters.Lines.Clear();
            // A line table change also runs the point handler, so point features and the point and
            // text presenters are cleared too.
            PointsTableChanged(sender, args);
            ClearCache(GeometricPrimitive.Line);
        }

        protected void AreasTableChanged(object sender, EventArgs args)
        {
            // An area table change clears every presenter, not only the area presenters.
            encLookup.Presenters.Clear();
            ClearCache(GeometricPrimitive.Area);
        }

        protected void ManualModelUpdate(object sender, ModelUpdateEventArgs e)
        {
            if (e.Feature != null)
            {
                S57Cell cell = cellCache.FindCellFromFeature(e.Feature);
                if (cell != null)
                {
                    // Nothing is evicted for a cell that has no display cache yet. Otherwise the
                    // edited feature, or its whole overload group, is removed, and ClearTags is
                    // called on the feature.
                    var displayCache = cellCache.GetClientData(cell) as CellDisplayCache;
                    if (displayCache == null)
                    {
                        return;
                    }
                    var dirty = new HashSet<Feature>();
                    dirty.Add(e.Feature);
                    ClearCache(displayCache, dirty);
                    e.Feature.ClearTags(null);
                }
            }
        }

        private void ClearCache(GeometricPrimitive featureType)
        {
            // Only reaches cells that have a display cache and a model returned by TestForModel.
            foreach (S57Cell cell in Cells)
            {
                var displayCache = cellCache.GetClientData(cell) as CellDisplayCache;
                if (displayCache != null)
                {
                    IHOENCDataModel model = cellCache.TestForModel(cell);
                    if (model != null)
                    {
                        foreach (Feature feature in model.Features)
                        {
                            if (feature.GeometricPrimitive == featureType)
                            {
                                displayCache.Remove(feature);
                            }
                        }
                    }
                }
            }
        }

        private void ClearCache(CellDisplayCache displayCache, HashSet<Feature> dirty)
        {
            foreach (Feature feature in dirty)
            {
                // A feature with an overload key evicts every feature in its group. The set passed
                // in is emptied at the end, and for the per-option groups that empties the
                // caller's set.
                ulong? overloadKey = encLookup.HasOverloadedSymbolisation(feature);
                if (overloadKey.HasValue)
                {
                    IEnumerable<Feature> overloads = displayCache.SymbolisationOverloads(overloadKey.Value);
                    if (overloads != null)
                    {
                        foreach (Feature overloaded in overloads)
                        {
                            displayCache.Remove(overloaded);
                        }
                    }
                }
                else
                {
                    displayCache.Remove(feature);
                }
            }
            dirty.Clear();
        }

        private void ClearOverloadedScaleDependent(CellDisplayCache displayCache)
        {
            // A whole overload group is evicted when any member has a SCAMIN or SCAMAX string
            // attribute, because its display may change with scale.
            foreach (HashSet<Feature> overloads in displayCache.overloadedSymbolisations.Values)
            {
                bool scaleDependent = false;
                foreach (Feature feature in overloads)
                {
                    if (feature.GetStringAttribute(IHOAttribute.SCAMAX, null) != null || feature.GetStringAttribute(IHOAttribute.SCAMIN, null) != null)
                    {
                        scaleDependent = true;
                        break;
                    }
                }
                if (scaleDependent)
                {
                    foreach (Feature feature in overloads)
                    {
                        displayCache.Remove(feature);
                    }
                }
            }
        }

        public IRenderCache Cache
        {
            get { return renderCache; }
            set
            {
                // Write-once: later assignments are ignored while a render cache is already set.
                if (renderCache == null)
                {
                    renderCache = value;
                }
            }
        }

        public int LineCount
        {
            get
            {
                int count = 0;
                // The three counts return 0 before AddLayers has created the layers.
                if (layers != null)
                {
                    foreach (ENCLayer layer in layers)
                    {
                        count += layer.LineCount;
                    }
                }
                return count;
            }
        }

        public int PolygonCount
        {
            get
            {
                int count = 0;
                if (layers != null)
                {
                    foreach (ENCLayer layer in layers)
                    {
                        count += layer.PolygonCount;
                    }
                }
                return count;
            }
        }

        public int PointCount
        {
            get
            {
                int count = 0;
                if (layers != null)
                {
                    foreach (ENCLayer layer in layers)
                    {
                        count += layer.Points.Count();
                    }
                }
                return count;
            }
        }

        public CellDisplayCache DisplayCache
        {
            // Exposes the same shared display cache that LoadData and SymboliseManualModel set for
            // the cell being processed.
            get { return cellDisplayCache; }
            set { cellDisplayCache = value; }
        }

        public Drasavo.Data.IHO.Cache CellCache
        {
            get { return cellCache; }
        }

        public List<Feature> MCOVR
        {
            // The list collected during AcceptFeature, kept until the next PrepareRefresh.
            get { return mcovr; }
        }
    }
}
