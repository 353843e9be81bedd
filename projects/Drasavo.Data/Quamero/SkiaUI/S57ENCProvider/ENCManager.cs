/*
 * Coordinates ENC chart display on the globe. Six ENCLayerProvider objects, one per usage band,
 * and one AIOLayerProvider share a model Cache, an S52Options instance and their lookup tables,
 * and each PreRender event from the query host drives RefreshCells. In auto-load mode RefreshCells
 * asks the SQL cell finder for cells in the view and picks a covering set band by band using
 * Clipper polygon arithmetic. It hands those cells to the providers and draws the uncovered
 * remainder as non-HO area; in manual mode it redisplays the cells given to AddCell. After each
 * refresh it redraws user-marked features, asks a client callback to run route-validation
 * highlighting, and rebuilds the live warning list reported through PropertyChanged.
 * SetQueryPresenter has to be called before any refresh can happen, and AddLayers puts the layers
 * on the globe once.
 */
#region Using Directives

using ClipperLib;
using Drasavo.Data.DB;
using Drasavo.Data.ENC;
using Drasavo.Data.ENC.OEMProcesses;
using Drasavo.Data.ENC.SQLDB;
using Drasavo.Data.General;
using Drasavo.Data.IHO;
using Drasavo.Data.Navigation;
using Drasavo.Data.S52;
using Drasavo.Data.Utils;
using Drasavo.IO.Spatial;
using Drasavo.Quamero;
using Quamero.Data.ENC.Sqlite;
using Quamero.SkiaUI.GlobeViewer;
using Quamero.Data.IHO;
using Quamero.Data.IHO.Data;
using Quamero.Data.IHO.Model;
using Quamero.GlobeViewer.GlobeView;
using static Quamero.GlobeViewer.GlobeView.GlobeData;
using Line = Quamero.GlobeViewer.GlobeView.GlobeData.Line;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Text;

#endregion

namespace Quamero.SkiaUI.S57ENCProvider
{
    /// <summary>
    /// Holds all display state for one globe: the band providers, the cell finder, the model cache,
    /// marked features, route-validation highlights and live warnings. The instance fields declared
    /// near the end of the class (enc, aio, cache, autoLoad, queryHost) are used by nearly every
    /// method.
    /// </summary>
    public class ENCManager : IS57ENCManager, IGlobeLayerProvider, INotifyPropertyChanged
    {
        /// <summary>
        /// Serialises PrepareForRender, so storing the frame context and running the whole
        /// RefreshCells pass happen for one PreRender event at a time.
        /// </summary>
        private readonly object _lock = new object();

        /// <summary>
        /// Chains to the private constructor first, so the providers already exist when this body
        /// runs. The body then points every provider's lookup manager at the globe presenter. The
        /// Cache is built here from HW_ID, the finder's volume root folder and useSenc, before
        /// either constructor body runs.
        /// </summary>
        public ENCManager(
            GlobeController controller,
            AbstractSQLDBManager finder,
            S63Value HW_ID,
            bool useSenc = true)
            : this(controller, finder, new Cache(HW_ID, finder.VolumeLoader.RootFolder, useSenc))
        {
            // GlobeController is assigned only here; the private constructor sets globeData but
            // not GlobeController.
            GlobeController = controller;
            globeData = controller.TheGlobe;
            for (int i = 0; i < enc.Length; i++)
            {
                enc[i].LookupManager.GISView = GlobeController.GlobePresenter;
                enc[i].LookupManager.GlobePresenter = GlobeController.GlobePresenter; 
            }

            // With this value, route validation draws highlights for up to 100 distinct features
            // and adds a warning instead once there are 101 or more.
            MaxRouteValidationResults = 100;
        }

        /// <summary>
        /// Deletes through the finder and refreshes the finder, then clears the entire model cache,
        /// so cached models for every cell are dropped, not only the one for the deleted ENC.
        /// </summary>
        public void DeleteENC(IS57ENC enc)
        {
            CellFinder.Delete(enc, true);
            CellFinder.Refresh();
            Cache.Clear();
        }

        /// <summary>
        /// Matches the loaded cell whose ENC is the same object as the argument; == on
        /// interface-typed operands compares references. Manual updates are cleared only when the
        /// cache returns a model for that cell.
        /// </summary>
        public void DeleteENCManualUpdatesFromDisplay(IS57ENC enc)
        {
            var cell = LoadedCells.Where(x => x.ENC == enc)
                .FirstOrDefault();
            var model = ModelCache.GetModel(cell);
            if (model != null)
            {
                model.DeleteAllManualUpdatesFromDisplay();
            }
        }

        public GlobeController GlobeController { get; private set; }

        /// <summary>
        /// Sums the load times of the six ENC providers; the AIO provider's time is not part of
        /// this total.
        /// </summary>
        public double CellsLoadTimeTotal
        {
            get
            {
                double result = 0;

                for(int i = 0; i < enc.Length; ++i)
                {
                    result += enc[i].CellsLoadTimeTotal;
                }

                return result;
            }
        }

        /// <summary>
        /// SetCautions calls this once for each cell with an expiring or expired permit; when it is
        /// left null, no cautions are raised.
        /// </summary>
        public OnSetCaution SetCaution { get; set; }

        public OnClearCaution ClearCaution { get; set; }

        /// <summary>
        /// If false, don't highlight HIGHLIT info - during display of marked features
        /// or route validation
        /// </summary>
        public DisplayHazardIndication DisplayHazardIndication { get; set; }

        /// <summary>
        /// Display or not the two highlight hazard indication warning messages
        /// </summary>
        public DisplayHazardIndicationWarning DisplayHazardIndicationWarning { get; set; }

        /// <summary>
        /// If false don't highlight the DANGHILIT layer
        /// </summary>
        public System.Func<bool> DisplayNavigationHazard { get; set; }

        /// <summary>
        /// If true show screen grab colours for calibration
        /// </summary>
        public System.Func<bool> DisplayColourCalibrationWarining { get; set; }

        /// <summary>
        /// Display warning messages
        /// </summary>
        public bool DisplayWarnings { get; set; }

        /// <summary>
        /// Running total of cells added by auto-load refreshes; once it passes two billion it is
        /// reset together with the two timers.
        /// </summary>
        public int CellsLoadedCounter;

        /// <summary>
        /// Milliseconds spent in PreRefreshCellMaintenance and GetCells, summed over every
        /// auto-load refresh.
        /// </summary>
        public double CellsFindTimeTotal;

        /// <summary>
        /// Milliseconds from the start of provider refresh through manual-model symbolisation and
        /// background-map handling, summed over every refresh.
        /// </summary>
        public double CellsLoadTimeTotalS57Only;

        /// <summary>
        /// Set true by the first refresh; before that, UpdateRouteValidation does not test any
        /// danger cell against currentViewBounds.
        /// </summary>
        bool currentViewBountsSet;

        /// <summary>
        /// View rectangle copied from the frame context at each refresh. It is used for the cell
        /// search, background-map hiding and the danger-cell view test.
        /// </summary>
        GBounds currentViewBounds;

        /// <summary>
        /// Scale value of the last frame; RefreshCells compares it with ENCCellMaxDisplayScale and
        /// UpdateRouteValidation with RouteValidationDisplayScale.
        /// </summary>
        double viewScale;

        ENCLayerProvider s100Adapter;

        /// <summary>
        /// Source of cell records and geometry. RefreshCells casts it to S57DBManager when changed
        /// cells need saving.
        /// </summary>
        AbstractSQLDBManager cellFinder;

        /// <summary>
        /// Frame context stored by PrepareForRender. RefreshCells, GetCells and ClipByViewBounds
        /// read its scale, bounds, corners and mode from here.
        /// </summary>
        RenderingContext currentContext;

        /// <summary>
        /// Zeroes the three accumulators. RefreshCells calls this when CellsLoadedCounter gets
        /// close to the int limit; CellsLoadTimeTotal is computed from the providers and is not
        /// affected.
        /// </summary>
        public void ResetTimers()
        {
            CellsLoadedCounter = 0;
            CellsFindTimeTotal = 0;
            CellsLoadTimeTotalS57Only = 0;
        }

        /// <summary>
        /// Provide the route zone lat lon bounds
        /// </summary>
        public System.Func<List<GPoint>> OnGetRouteZoneClip {get; set;}

        /// <summary>
        /// Returns the operational area
        /// </summary>
        public System.Func<List<GPoint>> OnGetOperationalAreaClip { get; set; }

        /// <summary>
        /// Return the viewable area
        /// </summary>
        public System.Func<List<GPoint>> OnGetViewbleArea { get; set; }

        /// <summary>
        /// Returns the outside operational area north
        /// </summary>
        public System.Func<List<GPoint>> OnGetOutsideOprationalAreaNorth { get; set; }

        /// <summary>
        /// Returns the outside operational area south
        /// </summary>
        public System.Func<List<GPoint>> OnGetOutsideOprationalAreaSouth { get; set; }

        /// <summary>
        /// Builds a new list on every read from providers enc[1] to enc[5]. Neither the provider at
        /// index 0 nor the AIO provider contributes to it.
        /// </summary>
        public List<Feature> GrosslyOverscaledFeatures
        {
            get
            {
                var result = new List<Feature>();

                for (int i = 1; i < enc.Length; ++i)
                {
                    result.AddRange(enc[i].GrosslyOverscaledFeatures);
                }

                return result;
            }
        }

        /// <summary>
        /// This setter and the four that follow are equivalent to assigning the matching On...
        /// property. The route zone is read by GetClipRegion, and the operational-area functions
        /// are read by RenderNonENCBoundaries and UpdateCoverageWarnings.
        /// </summary>
        public void SetRouteZoneClipQuery(System.Func<List<GPoint>> f)
        {
            OnGetRouteZoneClip = f;
        }

        public void SetOutSideOperationalAreaNorthClipQuery(System.Func<List<GPoint>> f)
        {
            OnGetOutsideOprationalAreaNorth = f;
        }

        public void SetOperationalAreaClipQuery(System.Func<List<GPoint>> f)
        {
            OnGetOperationalAreaClip = f;
        }

        public void SetOutSideOperationalAreaSouthClipQuery(System.Func<List<GPoint>> f)
        {
            OnGetOutsideOprationalAreaSouth = f;
        }

        public void SetViewableArea(System.Func<List<GPoint>> f)
        {
            OnGetViewbleArea = f;
        }

        /// <summary>
        /// Compared with the number of distinct feature identifiers in routeValidationPoints, not
        /// with the number of points.
        /// </summary>
        public int MaxRouteValidationResults { get; set; }

        /// <summary>
        /// Counts identifiers, so a feature reported at several points counts once.
        /// </summary>
        public int RouteValidationResultsCount
        {
            get
            {
                return routeValidationPoints.Count();
            }
        }

        /// <summary>
        /// A view is in scale when ViewScale is at most this value. With the default, a view at
        /// 250000 is in scale and one at 1500000 is not.
        /// </summary>
        public int ENCCellMaxDisplayScale { get; set; } = 1000000;

        /// <summary>
        /// Route-validation highlights are drawn only while ViewScale is strictly below this value.
        /// </summary>
        public int RouteValidationDisplayScale { get; set; } = 500000;

        public int AutoENCOptionsDisplayScale { get; set; } = 500000;

        /// <summary>
        /// CoverVisibleArea stops its band loop above this band when all four view corners lie in
        /// band 2-5 cells. With the default of 1, band 1 is then skipped; a value of 0 or less
        /// disables the corner test, and the loop then runs down to band 1.
        /// </summary>
        public int FromUsageBand { get; set; } = 1;

        /// <summary>
        /// Counts the cells in the current CellLoadDetails. Each auto-load search replaces that
        /// object, and AddCell(S57Cell) appends to it.
        /// </summary>
        public int LoadedCount
        {
            get
            {
                return loadDetails.CellsLoaded.Count();
            }
        }

        /// <summary>
        /// ShowHideBackgroundmap sets this to in-scale AND auto-load; while it is false,
        /// AutoHideBackgroundMap reports the world as not covered.
        /// </summary>
        public bool AutoHideBackgroundMapView = true;

        CellLoadDetails loadDetails = new CellLoadDetails();

        /// <summary>
        /// Lets AddLayers insert the layers into the globe only on its first call.
        /// </summary>
        bool needToAddLayer = true;

        /// <summary>
        /// This is a single set of draw options for all layers
        /// </summary>
        S52Options sharedOptions = new S52Options();

        /// <summary>
        /// Contains the non HO data markers that are shown in the background
        /// </summary>
        QueryLayer nonHOLayer = new QueryLayer("ENC non-HO data-marker layer");

        /// <summary>
        /// Rebuilt from scratch on every refresh: RefreshCells clears it at the start and
        /// AddWarning fills it.
        /// </summary>
        List<string> liveWarnings = new List<string>();

        /// <summary>
        /// Holds the list of danger highlight polygons that must be clipped 
        /// when the next combined polygon is being processed
        /// </summary>
        Dictionary<int, List<Line>> dangerPolygonsDictionary = new Dictionary<int,List<Line>>();

        /// <summary>
        /// The list of highlights that need to be clipped when the next polygons 
        /// dictionaries are processed
        /// </summary>
        Dictionary<ulong, List<Line>> hltPolygonsDictionary = new Dictionary<ulong, List<Line>>();

        /// <summary>
        /// Cells manually loaded
        /// </summary>
        HashSet<S57Cell> manuallyLoadedSet = new HashSet<S57Cell>();

        /// <summary>
        /// Holds user-marked feature shapes; UpdateMarkedFeatures resets and refills it on every
        /// refresh.
        /// </summary>
        Layer marksLayer = new Layer("ENC user highlights/selections");

        /// <summary>
        /// Holds route-validation highlights; UpdateRouteValidation resets it at the start of each
        /// pass.
        /// </summary>
        Layer routeValidationLayer = new Layer("Route Validation");

        public Layer RouteValidationLayer
        {
            get { return routeValidationLayer; }
        }

        /// <summary>
        /// Set of identifiers that have been marked
        /// </summary>
        HashSet<ulong> highlighted = new HashSet<ulong>();

        /// <summary>
        /// Maps from feature identifiers to the features (for marked features)
        /// </summary>
        Dictionary<ulong, Feature> userMarkFeatures = new Dictionary<ulong, Feature>();

        /// <summary>
        /// Maps from features to shapes (for marked features)
        /// </summary>
        Dictionary<Feature, List<Shape>> userMarkShapes = new Dictionary<Feature, List<Shape>>();

        /// <summary>
        /// Maps from features to the cell in the chace that has previously loaded them
        /// </summary>
        Dictionary<Feature, long> userMarkCells = new Dictionary<Feature, long>();


        /// <summary>
        /// Maps from features to shapes (for route validation features)
        /// </summary>
        Dictionary<Feature, List<Shape>> routeValidationShapes = new Dictionary<Feature, List<Shape>>();

        /// <summary>
        /// Maps each feature identifier to every point at which route validation reported that
        /// feature. These points also position the per-point symbols built for label value 129 in
        /// EnsureRouteValidationShapes.
        /// </summary>
        Dictionary<ulong, List<GPoint>> routeValidationPoints = new Dictionary<ulong, List<GPoint>>();

        /// <summary>
        /// Feature objects for route-validation identifiers. RouteValidationHighlight(Feature,
        /// GPoint) fills it directly and GetFeatureFromCache fills it after a successful lookup.
        /// </summary>
        Dictionary<ulong, Feature> routeValidationFeatures = new Dictionary<ulong, Feature>();

        /// <summary>
        /// Models that are displayed via this interface but not automatically
        /// </summary>
        List<IHOENCDataModel> manuallyAddedModels = new List<IHOENCDataModel>();

        /// <summary>
        /// Field initialisers have already run, so S52Options returns the shared options object,
        /// and every band provider is built with it. All providers, AIO included, share the one
        /// Cache passed in.
        /// </summary>
        private ENCManager(GlobeController controller, AbstractSQLDBManager finder, Cache cache)
        {
            this.cache = cache;
            this.cellFinder = finder;

            // enc[0] is built with UsageBand.Overview and enc[i] for i of 1 and above with
            // (UsageBand)(i + 1), so enc[5] gets band 6. ProviderForCell and
            // GetLayerProviderByUsageBand index this array by band minus one.
            enc = new ENCLayerProvider[6];

            enc[0] = new ENCLayerProvider(UsageBand.Overview, controller, cache, S52Options);
            // Every provider, AIO included, reports boundary summaries to UpdateCellBoundary,
            // which writes them into the cell finder.
            enc[0].CellBoundaryChanged = UpdateCellBoundary;


            for (int i = 1; i < enc.Length; i++)
            {
                enc[i] = new ENCLayerProvider((UsageBand)(i + 1), controller, cache, S52Options);
                // Bands 2-6 reuse enc[0]'s presenter collection and start with its active table
                // names. That is why the table getters below read only enc[0].
                enc[i].LookupManager.Presenters = enc[0].LookupManager.Presenters;
                enc[i].LookupManager.ActivePointTable = enc[0].LookupManager.ActivePointTable;
                enc[i].LookupManager.ActiveLineTable = enc[0].LookupManager.ActiveLineTable;
                enc[i].LookupManager.ActiveAreaTable = enc[0].LookupManager.ActiveAreaTable;
                enc[i].CellBoundaryChanged = UpdateCellBoundary;
            }

            // The AIO provider creates its layers now; AddLayers puts them on the globe later, one
            // per loop index.
            aio = new AIOLayerProvider(controller, cache, cache.HW_ID);
            aio.CellBoundaryChanged = UpdateCellBoundary;
            aio.CreateLayers();
            globeData = controller.TheGlobe;
        }

        public Cache Cache
        {
            get { return cache; }
        }

        /// <summary>
        /// Subscribes this manager to the host's PreRender and dynamic-action events. Call it once;
        /// switching hosts goes through ReSetQueryPresenter, so handlers are not attached twice.
        /// </summary>
        public void SetQueryPresenter(ILayerQueryHost queryHost)
        {
            this.queryHost = queryHost;
            queryHost.PreRender += PrepareForRender;
            queryHost.DynamicActionStarting += DisableAutoload;
            queryHost.DynamicActionEnding += EnableAutoload;
        }

        /// <summary>
        /// Detaches the handlers from the current host before attaching them to the new one.
        /// SetQueryPresenter must have run before, because this.queryHost is dereferenced here.
        /// </summary>
        public void ReSetQueryPresenter(ILayerQueryHost queryHost)
        {
            this.queryHost.PreRender -= PrepareForRender;
            this.queryHost.DynamicActionStarting -= DisableAutoload;
            this.queryHost.DynamicActionEnding -= EnableAutoload;

            SetQueryPresenter(queryHost);
        }

        /// <summary>
        /// autoLoad starts false, so the manager shows only manually added cells until this is set
        /// to true.
        /// </summary>
        public bool AutoLoad
        {
            get { return autoLoad; }
            set { autoLoad = value; }
        }

        public Cache ModelCache
        {
            get { return cache; }
        }

        /// <summary>
        /// Options of the first ENC provider, which was constructed with the shared S52Options.
        /// </summary>
        public S52Options ENCOptions
        {
            get { return enc[0].Options; }
        }

        public AIOOptions AIOOptions
        {
            get { return aio.AIOOptions; }
        }

        /// <summary>
        /// Reads from enc[0] and, only when the name actually changes, writes it to all six
        /// providers. This keeps every band on the same table, and that is what lets the getter
        /// read only enc[0].
        /// </summary>
        public string ActivePointTable
        {
            get { return enc[0].LookupManager.ActivePointTable; }
            set
            {
                if (enc[0].LookupManager.ActivePointTable != value)
                {
                    for (int i = 0; i < enc.Length; i++)
                    {
                        enc[i].LookupManager.ActivePointTable = value;
                    }
                }
            }
        }

        /// <summary>
        /// Same read-from-first, write-to-all pattern as ActivePointTable, for the line table.
        /// </summary>
        public string ActiveLineTable
        {
            get { return enc[0].LookupManager.ActiveLineTable; }
            set
            {
                if (enc[0].LookupManager.ActiveLineTable != value)
                {
                    for (int i = 0; i < enc.Length; i++)
                    {
                        enc[i].LookupManager.ActiveLineTable = value;
                    }
                }
            }
        }

        /// <summary>
        /// Same pattern again, for the area table.
        /// </summary>
        public string ActiveAreaTable
        {
            get { return enc[0].LookupManager.ActiveAreaTable; }
            set
            {
                if (enc[0].LookupManager.ActiveAreaTable != value)
                {
                    for (int i = 0; i < enc.Length; i++)
                    {
                        enc[i].LookupManager.ActiveAreaTable = value;
                    }
                }
            }
        }

        /// <summary>
        /// Associate a prediacte with the ENC renderer to decide which features not to render. Useful
        /// for implementing client-side clipping
        /// </summary>
        public Predicate<Feature> ENCClientFilter
        {
            get
            {
                // The getter reports enc[0]'s filter; the setter assigns the same predicate to all
                // six ENC providers, but not to AIO.
                return enc[0].ClientFilter;
            }
            set
            {
                for(int i = 0; i < enc.Length; ++i)
                {
                    enc[i].ClientFilter = value;
                }
            }
        }

        /// <summary>
        /// Associate a prediacte with the AIO renderer to decide which features not to render. Useful
        /// for implementing client-side clipping
        /// </summary>
        public Predicate<Feature> AIOClientFilter
        {
            get { return aio.ClientFilter; }
            set { aio.ClientFilter = value; }
        }

        /// <summary>
        /// Provides the warning messages for the 3 ecdis warnings displayed in the bottom left of the screen.
        /// </summary>
        public List<string> LiveWarnings
        {
            get { return liveWarnings; }
        }

        /// <summary>
        /// Replaces the manual selection with this single cell: the set is cleared first, so only
        /// the last cell added this way is shown in manual mode. A null argument just empties the
        /// set. The cached cell is preferred; otherwise the finder's latest version is used, and
        /// nothing is added when neither exists.
        /// </summary>
        public void AddCell(IS57ENC enc)
        {
            manuallyLoadedSet.Clear();

            if (enc != null)
            {
                // Locks on the ENC object itself, so concurrent calls for the same ENC do not
                // interleave their cache and finder lookups.
                lock (enc)
                {
                    S57Cell cell = null;

                    cell = cache.TestForCell(enc.ID);

                    if (cell == null)
                    {
                        cell = this.CellFinder.FindLatest(enc.ID);

                    }
                    if (cell != null)
                    {
                        this.manuallyLoadedSet.Add(cell);
                    }

                }
            }
        }

        /// <summary>
        /// Records the cell in LoadDetails first, then adds it to the provider for its band unless
        /// that provider already has a cell with the same ENC.ID. Bands null, 0 and 7 have no
        /// provider and raise ArgumentException after the cell has been recorded; band 8 goes to
        /// the AIO provider.
        /// </summary>
        public void AddCell(S57Cell cell)
        {
            this.LoadDetails.Add(cell);

            ENCLayerProvider provider = ProviderForCell(cell);

            if (provider == null)
            {
                throw new ArgumentException("Invalid cell supplied");
            }

            foreach (S57Cell test in provider.Cells)
            {
                if (test.ENC.ID == cell.ENC.ID)
                {
                    return;
                }
            }

            provider.Add(cell);
        }

        /// <summary>
        /// Matches by ENC.ID against all loaded cells, AIO included. It then removes the loaded
        /// instance it found, not the argument, because the two can be distinct objects with the
        /// same ID.
        /// </summary>
        public void Remove(S57Cell s57Cell)
        {
            S57Cell foundCell = null;

            foreach (S57Cell cell in LoadedCells)
            {
                if (cell.ENC.ID == s57Cell.ENC.ID)
                {
                    foundCell = cell;
                    break;
                }
            }

            if (foundCell != null)
            {
                ENCLayerProvider provider = ProviderForCell(foundCell);

                if (provider != null)
                {
                    provider.Remove(foundCell);
                }
            }
        }

        /// <summary>
        /// Models added here are symbolised on each refresh by the last ENC provider.
        /// ClearManualModels empties the list, and so does ClearAll, which RefreshCells calls on
        /// every manual-mode frame.
        /// </summary>
        public void AddManualModel(IHOENCDataModel model)
        {
            manuallyAddedModels.Add(model);
        }

        public void ClearManualModels()
        {
            manuallyAddedModels.Clear();
        }

        /// <summary>
        /// Empties only LoadDetails' cell list; ClearAll instead calls LoadDetails.Reset.
        /// </summary>
        public void ClearAutLoadedCells()
        {
            LoadDetails.CellsLoaded.Clear();
        }

        /// <summary>
        /// Adds, in order: the non-HO marker layer; each band's ENC layers, each followed by the
        /// AIO layer for that index; then the route-validation layer and the marks layer.
        /// StartIndexENC is the layer count right after the non-HO layer, which is where the first
        /// ENC layer goes.
        /// </summary>
        public void AddLayers()
        {
            if (needToAddLayer)
            {
                globeData.AddLayer(nonHOLayer);
                globeData.StartIndexENC = globeData.GetAllLayers().Count();

                for (int i = 0; i < enc.Length; i++)
                {
                    enc[i].AddLayers();
                    aio.AddLayer(i);
                }

                globeData.AddLayer(routeValidationLayer);
                globeData.AddLayer(marksLayer);
                needToAddLayer = false;
            }
        }

        /// <summary>
        /// Collects cached models for every ENC and AIO cell. Cells for which TestForModel returns
        /// null are skipped, and the HashSet keeps a model only once even when more than one cell
        /// leads to it.
        /// </summary>
        public HashSet<IHOENCDataModel> GetLoadedModels()
        {
            var result = new HashSet<IHOENCDataModel>();

            /// ENCs first (includes manually loaded)

            for (int i = 0; i < enc.Length; i++)
            {
                foreach (S57Cell cell in enc[i].Cells)
                {
                    IHOENCDataModel model = cache.TestForModel(cell);

                    if (model != null)
                        result.Add(model);
                }
            }

            /// AIOs

            foreach (S57Cell cell in aio.Cells)
            {
                IHOENCDataModel model = cache.TestForModel(cell);

                if (model != null)
                    result.Add(model);
            }

            return result;
        }

        /// <summary>
        /// Walks the bands from the highest (enc[5]) down and stops at the first band that has a
        /// cached model whose cell contains the point. AIO models are then appended whether or not
        /// they contain the point. Example: a point inside a band 5 cell and a band 3 cell yields
        /// the band 5 models plus the AIO models.
        /// </summary>
        public List<IHOENCDataModel> GetHighestBandLoadedModelForPoint(GPoint point)
        {
            var result = new List<IHOENCDataModel>();

            /// ENCs first (includes manually loaded)

            for (int i = enc.Length - 1; i >= 0; i--)
            {
                foreach (S57Cell cell in enc[i].Cells)
                {
                    IHOENCDataModel model = cache.TestForModel(cell);
                    if (model != null)
                    {
                        if (CellFinder.TestCellContains(cell.ENC, point))
                        {
                            result.Add(model);
                        }
                    }

                    
                }

                // Stops at the highest band that produced a match, so lower bands are never
                // searched once one matches.
                if(result.Count > 0)
                {
                    break;
                }
            }

            /// AIOs

            foreach (S57Cell cell in aio.Cells)
            {
                IHOENCDataModel model = cache.TestForModel(cell);

                if (model != null)
                    result.Add(model);
            }

            return result;
        }

        /// <summary>
        /// Looks up the feature's symbolisation in enc[0]'s lookup tables and returns its drawing
        /// priority. The result is 0 for any other primitive, when no symbolisation is found, or
        /// after an exception.
        /// </summary>
        public int GetDrawingPriorityForFeature(Feature feature)
        {
            int retPriority = 0;

            try
            {
                if (enc != null && enc.Length != 0)
                {
                    Symbolisation symbolisation = null;

                    switch (feature.GeometricPrimitive)
                    {
                        case GeometricPrimitive.Point:
                            symbolisation = enc[0]?.LookupManager?.PointsLookup?.GetSymbolisation(feature);
                            break;
                        case GeometricPrimitive.Line:
                            symbolisation = enc[0]?.LookupManager?.LinesLookup?.GetSymbolisation(feature);
                            break;
                        case GeometricPrimitive.Area:
                            symbolisation = enc[0]?.LookupManager?.AreaLookup?.GetSymbolisation(feature);
                            break;
                        default:
                            break;
                    }

                    if (symbolisation != null)
                    {
                        retPriority = symbolisation.Priority;
                    }
                }
            }
            catch(Exception ex)
            {
                new ExceptionHandler(ex);
            }

            return retPriority;
        }

        /// <summary>
        /// ENC bands only, in band order, with no de-duplication; TotalModelsInScope and
        /// TotalIHOFeaturesInScope are built on this list.
        /// </summary>
        public List<IHOENCDataModel> GetLoadedENCModels()
        {
            var result = new List<IHOENCDataModel>();

            /// ENCs only (includes manually loaded)

            for (int i = 0; i < enc.Length; i++)
            {
                foreach (S57Cell cell in enc[i].Cells)
                {
                    IHOENCDataModel model = cache.TestForModel(cell);
                    if (model != null)
                    {
                        result.Add(model);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Calls ClearAll on each ENC provider; the AIO provider and the model cache are left as
        /// they are.
        /// </summary>
        public void ClearENC()
        {
            if (enc != null)
            {
                for (int i = 0; i < enc.Length; i++)
                {
                    enc[i].ClearAll();
                }
            }
        }

        void ClearAIOReferences()
        {
            if (aio != null)
            {
                aio.ClearENCReferences();
            }
        }

        /// <summary>
        /// Indices at or beyond enc.Length are ignored.
        /// </summary>
        public void ClearENCLayer(int index)
        {
            if (enc != null)
            {
                if (index < enc.Length)
                {
                    enc[index].ClearAll();
                }
            }
        }

        /// <summary>
        /// Empties only that provider's Cells collection, whereas ClearENCLayer calls the
        /// provider's full ClearAll.
        /// </summary>
        public void ClearENCLayerCells(int index)
        {
            if (enc != null)
            {
                if (index < enc.Length)
                {
                    enc[index].Cells.Clear();
                }
            }
        }

        public void ClearAIO()
        {
            if (aio != null)
            {
                aio.ClearAll();
            }
        }

        /// <summary>
        /// Order of steps: model cache, load details, every ENC provider, the manual model list,
        /// AIO's ENC references and then its contents, and finally the providers' display caches.
        /// RefreshCells runs this on every manual-mode frame and then re-adds the manual cells from
        /// manuallyLoadedSet.
        /// </summary>
        public void ClearAll()
        {
            if (cache != null)
            {
                cache.Clear();
            }

            LoadDetails.Reset();

            ClearENC();
            ClearManualModels();
            ClearAIOReferences();
            ClearAIO();
            ClearDisplayCache();
        }

        public void ClearDisplayCache()
        {
            for (int i = 0; i < enc.Length; i++)
            {
                if (enc[i].DisplayCache != null)
                {
                    enc[i].DisplayCache.Clear();
                }

                if (enc[i].Cache != null)
                {
                    enc[i].Cache.Clear();
                }
            }
        }

        /// <summary>
        /// Builds a new list on each read: ENC bands in index order, then the AIO cells. The
        /// warning methods read it several times per refresh.
        /// </summary>
        public IEnumerable<S57Cell> LoadedCells
        {
            get
            {
                List<S57Cell> result = new List<S57Cell>();

                for (int i = 0; i < enc.Length; i++)
                {
                    result.AddRange(enc[i].LoadedCells);
                }

                result.AddRange(aio.LoadedCells);

                return result;
            }
        }

        /// <summary>
        /// ENC bands only; AIO cells are not included.
        /// </summary>
        public IEnumerable<S57Cell> RenderedCells
        {
            get
            {
                List<S57Cell> result = new List<S57Cell>();

                for (int i = 0; i < enc.Length; i++)
                {
                    result.AddRange(enc[i].RenderedCells);
                }

                return result;
            }
        }

        public bool IsAIOLoaded
        {
            get
            {
                return this.aio.Cells.Count() > 0;
            }
        }

        public S57Cell LookUpS57Cell(Feature searchFeature)
        {
            return LookUpS57Cell(searchFeature.Identifier);
        }

        /// <summary>
        /// Asks each cell's model, obtained through cache.GetModel, for the identifier. ENC bands
        /// are searched from index 0 up and then AIO; the first cell whose model has the feature is
        /// returned, or null when none has it.
        /// </summary>
        public S57Cell LookUpS57Cell(ulong featureID)
        {
            for (int i = 0; i < enc.Length; i++)
            {
                foreach (var s57Cell in enc[i].Cells)
                {
                    var iHOenc = cache.GetModel(s57Cell);
                    var feature = iHOenc.FindFeatureObject(featureID);

                    if (feature != null)
                    {
                        return s57Cell;
                    }
                }
            }

            foreach (var s57Cell in aio.Cells)
            {
                var iHOenc = cache.GetModel(s57Cell);
                var feature = iHOenc.FindFeatureObject(featureID);

                if (feature != null)
                {
                    return s57Cell;
                }
            }

            return null;
        }

        /// <summary>
        /// Writes key=value lines: the identifier and a fixed version, then four chart lines per
        /// loaded cell (AIO included), then the four depth settings with an 'm' suffix. With no
        /// loaded cells, only the identifier, version and depth lines appear.
        /// </summary>
        public string GetSourceInformation(string vdrId)
        {
            /// This routine provides the back-ground for the 'Source Information' output for any particular VDR id.

            string result = string.Empty;

            var sb = new StringBuilder();

            sb.AppendLine(string.Format("identifier={0}", vdrId));
            sb.AppendLine("identifier.version=1.0");

            foreach (var s57Cell in LoadedCells)
            {
                sb.AppendLine(string.Format("chart.chart={0}", s57Cell.ENC.CellName));
                sb.AppendLine(string.Format("chart.chart.edition={0}", s57Cell.ENC.OnBoardEdition));
                sb.AppendLine(string.Format("chart.chart.update={0}", s57Cell.ENC.LastUpdateNumberApplied));
                sb.AppendLine(string.Format("chart.chart.issuing HO={0}", s57Cell.ENC.IssuingAuthority));
            }

            sb.AppendLine(string.Format("ownship.safety_depth={0}m", ENCOptions.SAFETY_DEPTH));
            sb.AppendLine(string.Format("ownship.safety_contour={0}m", ENCOptions.SAFETY_CONTOUR));
            sb.AppendLine(string.Format("ownship.shallow_contour={0}m", ENCOptions.SHALLOW_CONTOUR));
            sb.AppendLine(string.Format("ownship.deep_contour={0}m", ENCOptions.DEEP_CONTOUR));

            result = sb.ToString();

            return result;
        }

        public double ViewScale
        {
            get { return viewScale; }
        }

        public void DisableLand()
        {
            for (int i = 0; i < enc.Length; ++i)
            {
                enc[i].DisableLandDisplay();
            }
        }

        /// <summary>
        /// Applies a fixed display profile to ENCOptions; the two table setters also switch every
        /// provider. SymbolisedAreaBoundaries visibility is read back after ActiveAreaTable has
        /// been set, so it becomes true.
        /// </summary>
        public void SetUpWebDisplayOptions()
        {
            try
            {
                ENCOptions.CategoryVisibility.Standard.IsVisible = true;
                ENCOptions.CategoryVisibility.DryingLine.IsVisible = true;
                ENCOptions.CategoryVisibility.BuoysBeaconsEtc.IsVisible = true;
                ENCOptions.CategoryVisibility.BoundariesAndLimits.IsVisible = true;
                ENCOptions.CategoryVisibility.ProhibitedAndRestrictedAreas.IsVisible = true;
                ENCOptions.CategoryVisibility.ChartScaleBoundaries.IsVisible = true;
                ENCOptions.CategoryVisibility.CautionaryNotes.IsVisible = true;
                ENCOptions.CategoryVisibility.ShipsRoutingSystemsAndFerryRoutes.IsVisible = true;
                ENCOptions.CategoryVisibility.ArchipelagicSeaLanes.IsVisible = true;
                ENCOptions.CategoryVisibility.MiscellaneousStandard.IsVisible = true;
                ENCOptions.CategoryVisibility.UnknownObjects.IsVisible = true;
                ENCOptions.CategoryVisibility.Other.IsVisible = true;
                ENCOptions.CategoryVisibility.SpotSoundings.IsVisible = true;
                ENCOptions.CategoryVisibility.SubmarineCablesAndPipelines.IsVisible = true;
                ENCOptions.CategoryVisibility.IsolatedDangers.IsVisible = true;
                ENCOptions.CategoryVisibility.MagneticVariation.IsVisible = true;
                ENCOptions.CategoryVisibility.DepthContour.IsVisible = true;
                ENCOptions.CategoryVisibility.Seabed.IsVisible = true;
                ENCOptions.CategoryVisibility.Tidal.IsVisible = true;
                ENCOptions.CategoryVisibility.MiscellaneousOther.IsVisible = true;
                ENCOptions.CategoryVisibility.MetaFeatures.IsVisible = false;
                ENCOptions.TextGroupVisibility.Important.IsVisible = false;
                ENCOptions.TextGroupVisibility.OtherText.IsVisible = false;
                ENCOptions.DisplayNationalLanguage = true;

                ActivePointTable = "Simplified";
                ActiveAreaTable = "Symbolised";

                ENCOptions.CategoryVisibility.SymbolisedAreaBoundaries.IsVisible = (ActiveAreaTable == "Symbolised");

                ENCOptions.ScaminOverride = true;

                ENCOptions.FULL_SECTORS.IsVisible = false;

                ENCOptions.SymboliseOverScaleRegions = false;

                ENCOptions.CategoryVisibility.InfoSymbols.IsVisible = false; // They don't show on an official chart!
                ENCOptions.CategoryVisibility.DocumentSymbols.IsVisible = false; // They don't show on an official chart!

                /// Switch off automated highlighting
                ENCOptions.HighlightDateDependent = false;
                ENCOptions.HighlightUpdates = false;

                /// Switch off isolated danger in shallow water
                ENCOptions.CategoryVisibility.IsolatedDangerInShallowWater.IsVisible = false;
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex);
            }

        }

        /// <summary>
        /// Runs the refresh under _lock. An EncLayerIndex of -1 passes doDataLoad as true; any
        /// other index passes false.
        /// </summary>
        void PrepareForRender(object sender, PreRenderEventArgs args)
        {
            lock (_lock)
            {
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

        }

        void DisableAutoload(object sender, DynamicActionEventArgs args)
        {
        }

        /// <summary>
        /// When a dynamic action ends, calls ENCOptions.DoDepthChanged.
        /// </summary>
        void EnableAutoload(object sender, DynamicActionEventArgs args)
        {
            ENCOptions.DoDepthChanged();
        }

        /// <summary>
        /// Hiding the background map is allowed only when the view is in scale and auto-load is on;
        /// otherwise AutoHideBackgroundMap sets IsWorldCovered to false. Because of that, in manual
        /// mode the world map is forced visible on every refresh.
        /// </summary>
        void ShowHideBackgroundmap(bool encInScale)
        {
            AutoHideBackgroundMapView = (encInScale && autoLoad);

            AutoHideBackgroundMap(currentViewBounds);

            if (!autoLoad && !GlobeController.IsWorldCovered)
            {
                /// User probably wants to override.
                GlobeController.IsWorldMapVisible = true;
            }

        }

        /// <summary>
        /// One pass for each PreRender event. It records the view, clears the warnings, chooses and
        /// adds cells, draws the uncovered area and refreshes the providers. It then symbolises
        /// manual models, refreshes AIO, cleans the cache, redraws marks, requests route validation
        /// and rebuilds the warnings. An exception anywhere skips all remaining steps for that
        /// frame.
        /// </summary>
        void RefreshCells(bool doDataLoad)
        {
            try
            {
                viewScale = currentContext.ViewScale;

                // GBounds takes left, bottom, right, top. The copy is kept after the frame context
                // changes, for route validation and the background-map corner checks.
                this.currentViewBounds = new GBounds(
                    this.currentContext.viewBounds.LeftLongitude,
                    this.currentContext.viewBounds.BottomLatitude,
                    this.currentContext.viewBounds.RightLongitude,
                    this.currentContext.viewBounds.TopLatitude);

                this.currentViewBountsSet = true;

                // Warnings are rebuilt every frame, so a condition that has cleared disappears at
                // the next refresh.
                liveWarnings.Clear();

                cache.ClearCounters();

                UpdateColourCalibrationWarning();


                Stopwatch st = Stopwatch.StartNew();

                // With the default maximum of 1000000, a ViewScale of 250000 is in scale and
                // 1500000 is not.
                bool inScale = ViewScale <= ENCCellMaxDisplayScale;

                // Cells are searched for automatically only in ship-dynamics or playback mode;
                // other modes refresh whatever the providers already hold.
                bool dynamicMode = currentContext.mode == RenderingContext.Mode.ShipDynamics
                    || currentContext.mode == RenderingContext.Mode.Playback;

                if (inScale && dynamicMode && AutoLoad)
                {
                    Stopwatch stFind = Stopwatch.StartNew();

                    PreRefreshCellMaintenance();

                    // When the multithreaded option is on, no search happens here and loadDetails
                    // keeps its previous contents. PreRefreshCellMaintenance then also leaves the
                    // providers' contents in place.
                    if ((!S63ProtectionScheme.GetOptionIsEnabled(Option.Multithreaded)))
                    {
                        loadDetails = GetCells(currentViewBounds, ViewScale);
                    }

                    stFind.Stop();

                    // Each found cell goes to its band's provider; AddCell skips any cell whose
                    // ENC.ID the provider already holds.
                    foreach (S57Cell cell in LoadDetails.CellsLoaded)
                    {
                        AddCell(cell);
                    }


                    CellsLoadedCounter += LoadDetails.CellsLoaded.Count;
                    CellsFindTimeTotal += stFind.ElapsedMilliseconds;
                }
                else
                {
                    /// When loaded via a search operation, the cells definitely dont go away until the
                    /// user performs a clear operation.

                    if (!AutoLoad)
                    {
                        // Manual mode rebuilds everything every frame: ClearAll empties the cache,
                        // providers and manual models, then the saved manual cells are re-added
                        // through AddCell(S57Cell).
                        ClearAll();
                        manuallyLoadedSet.ToList().ForEach(AddCell);
                    }
                }

                // Draws the uncovered area recorded in LoadDetails. This comes from this frame's
                // search when one ran; in manual mode ClearAll has just reset LoadDetails.
                RenderNonENCBoundaries(LoadDetails.NonHO);

                Stopwatch stLoad = Stopwatch.StartNew();

                /// Get out of autoLoad mode if the cells have been manually loaded
                bool canSymbolise = false;

                // canSymbolise starts true in manual mode. In auto-load mode it becomes true once
                // a band visited earlier in the loop has loaded cells, and it stays true after
                // that.
                if (!AutoLoad)
                {
                    canSymbolise = true;
                }

                List<S57Cell> renderedCells = new List<S57Cell>();

                if (inScale && dynamicMode && AutoLoad)
                {
                    // Auto-load walks from band 6 down to band 1, so each lower band's
                    // canSymbolise reflects the higher bands. Each band's unofficial boundaries
                    // are symbolised against the cells already rendered by higher bands.
                    for (int i = enc.Length - 1; i >= 0; i--)
                    {
                        enc[i].PrepareRefresh(canSymbolise, false);
                        enc[i].RefreshCells(currentContext, doDataLoad, AutoLoad);
                        canSymbolise |= enc[i].LoadedCells.Count() > 0;

                        foreach (var cell in enc[i].RenderedCells)
                        {
                            // AIO gets a reference to each rendered ENC cell;
                            // PreRefreshCellMaintenance cleared the old references before the
                            // search.
                            aio.AddENCReference(cell);
                        }

                        enc[i].SymboliseUnofficialBoundaries(renderedCells, currentContext.viewCorners, !AutoLoad);

                        renderedCells.AddRange(enc[i].RenderedCells);

                        // Search loaded cells and save if database available
                        foreach (var cell in enc[i].LoadedCells)
                        {
                            // A changed cell backed by the SQL database ENC type makes the whole
                            // S57DBManager save; a finder of any other type is not saved.
                            var iS57ENC = cell.ENC as Drasavo.Data.ENC.SQLDB.ENC;

                            if (
                                    (iS57ENC != null) && (iS57ENC as ChangeTrackingRecord).HasChanges
                                )
                            {
                                var s57DBManager = cellFinder as S57DBManager;

                                if (s57DBManager != null)
                                {
                                    s57DBManager.SaveChanges();
                                }
                            }

                        }

                    }

                }
                else if (inScale || !AutoLoad)
                {
                    // Without a search, bands are refreshed from enc[0] upward, and refreshing
                    // stops once any band has rendered a cell. Example: if the provider at index 0
                    // renders one cell, bands 2-6 are not refreshed in this frame.
                    bool someRendered = false;

                    for (int i = 0; i < enc.Length; i++)
                    {
                        if (!someRendered)
                        {
                            enc[i].PrepareRefresh(canSymbolise, false);
                            enc[i].RefreshCells(currentContext, doDataLoad, AutoLoad);
                            canSymbolise |= enc[i].LoadedCells.Count() > 0;

                            foreach (var cell in enc[i].RenderedCells)
                            {
                                aio.AddENCReference(cell);
                            }

                            enc[i].SymboliseUnofficialBoundaries(renderedCells, currentContext.viewCorners, !AutoLoad);

                            renderedCells.AddRange(enc[i].RenderedCells);

                            someRendered = renderedCells.Count > 0;
                        }
                    }
                }
                else if (AutoLoad)
                {
                    // Out of scale in auto-load mode, the ENC providers are emptied; AIO is still
                    // refreshed further down.
                    ClearENC();
                }

                foreach (var model in manuallyAddedModels)
                {
                    // Manual models are always symbolised by the last provider, enc[5].
                    enc.Last().SymboliseManualModel(model);
                }

                // Background-map visibility is left unchanged while the multithreaded option is
                // on.
                if (!S63ProtectionScheme.GetOptionIsEnabled(Option.Multithreaded))
                {
                    ShowHideBackgroundmap(inScale);
                }

                stLoad.Stop();
                CellsLoadTimeTotalS57Only += stLoad.Elapsed.TotalMilliseconds;

                // Resets before the int counter can overflow; int.MaxValue is 2147483647.
                if (CellsLoadedCounter > 2000000000)
                {
                    ResetTimers();
                }
                /// Add the AIO data of choice. 

                aio.PrepareRefresh(false, false);
                // The AIO refresh always passes true as its auto-load argument, whatever mode the
                // ENC providers are in.
                aio.RefreshCells(currentContext, doDataLoad, true);

                // Runs only after every provider, AIO included, has refreshed for this frame.
                cache.CleanCache();

                UpdateMarkedFeatures();

                // Route validation is requested only in ship-dynamics mode and in scale; playback
                // and every other mode skip it.
                if (inScale && currentContext.mode == RenderingContext.Mode.ShipDynamics)
                {
                    DoUpdateRouteValidation();
                }

                // Warnings are appended in this fixed order, after the colour-calibration warning
                // added at the start, and LiveWarnings keeps that order.
                UpdateCoverageWarnings();

                UpdateOverscaleWarning();

                UpdateGeneralENCWarnining();

                UpdateENCOutofDateWarnining();

                UpdateViewingDateWarning();

                UpdateHazardIndicationWarning();

                UpdateLargerScaleAvailableWarning();

                DoS100AdapterRefresh();

                st.Stop();



            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex);
            }
        }

        /// <summary>
        /// Empties the ENC providers before a new search, except when the multithreaded option is
        /// on. The AIO provider's ENC references are always dropped, so they are rebuilt from this
        /// frame's rendered cells.
        /// </summary>
        void PreRefreshCellMaintenance()
        {
            if ((!S63ProtectionScheme.GetOptionIsEnabled(Option.Multithreaded)))
            {
                ClearENC();
            }
            ClearAIOReferences();
        }

        /// <summary>
        /// Sets IsWorldCovered true only when each of the four view corners lies in the bounding
        /// box of some rendered cell with a band below 8; different corners may be covered by
        /// different cells. Corners are tested in the order top-left, bottom-right, bottom-left,
        /// top-right, and each test runs only if the previous one passed. Only bounding boxes are
        /// checked, not cell outlines.
        /// </summary>
        void AutoHideBackgroundMap(GBounds wgsBounds)
        {
            var cells = this.RenderedCells;

            if ((AutoHideBackgroundMapView) && (cells.Count() > 0))
            {

                bool topLeft = false;
                bool bottomLeft = false;
                bool topRight = false;
                bool bottomRight = false;

                foreach (var cell in cells)
                {
                    // A cell with a null UsageBand compares false here and is never counted.
                    if ((cell.ENC.UsageBand < 8) && cell.ENC.Bounds.Contains(wgsBounds.TopLeft))
                    {
                        topLeft = true;
                        break;
                    }
                }

                if (topLeft)
                {
                    foreach (var cell in cells)
                    {
                        if ((cell.ENC.UsageBand < 8) && cell.ENC.Bounds.Contains(wgsBounds.BottomRight))
                        {
                            bottomRight = true;
                            break;
                        }
                    }
                }

                if (bottomRight)
                {
                    foreach (var cell in cells)
                    {
                        if ((cell.ENC.UsageBand < 8) && cell.ENC.Bounds.Contains(wgsBounds.BottomLeft))
                        {
                            bottomLeft = true;
                            break;
                        }
                    }
                }

                if (bottomLeft)
                {
                    foreach (var cell in cells)
                    {
                        if ((cell.ENC.UsageBand < 8) && cell.ENC.Bounds.Contains(wgsBounds.TopRight))
                        {
                            topRight = true;
                            break;
                        }
                    }
                }

                GlobeController.IsWorldCovered = (topLeft && bottomRight && bottomLeft && topRight);
            }
            else
            {
                GlobeController.IsWorldCovered = false;
            }

        }

        public ENCLayerProvider[] ENCLayerProviders
        {
            get { return enc; }
        }

        /// <summary>
        /// Uses band minus one as the index: band 3 returns enc[2], and any band above 6 returns
        /// null.
        /// </summary>
        public IS57GlobeLayerProvider GetLayerProviderByUsageBand(int usageBand)
        {
            int idx = usageBand - 1;

            if (idx < this.ENCLayerProviders.Length)
            {
                return this.ENCLayerProviders[idx];
            }
            return null;
        }

        /// <summary>
        /// Finds candidate cells overlapping the view, limits the search to bands up to one above
        /// the band for the current scale (at most 6), and passes them to CoverVisibleArea. Cached
        /// cells are used as found; cells from the finder are kept only when on board. Candidates
        /// named AIOCellName are appended afterwards.
        /// </summary>
        CellLoadDetails GetCells(GBounds bounds, double mapScale)
        {
            CellLoadDetails result = new CellLoadDetails();

            if (result.CellsLoaded.Count == 0)
            {
                // Example: if FromScale gives 3 and the view is in scale, highestUsage becomes 4
                // and the finder searches bands 0 to 4. A value of 6 becomes 7; MaxUsage is capped
                // at 6, but CoverVisibleArea still starts at an empty band 7, so band 6 goes
                // through the clipping path.
                int highestUsage = (int)Drasavo.Data.ENC.UsageBandInfo.FromScale(mapScale);

                if (mapScale <= ENCCellMaxDisplayScale)
                {
                    highestUsage++;
                }

                // The usage limits are set on the shared finder before FindByBounds is called.
                CellFinder.MinUsage = 0;
                CellFinder.MaxUsage = Math.Min(6, highestUsage);

                var possible = CellFinder.FindByBounds(bounds);

                List<S57Cell> inBouds = new List<S57Cell>();

                foreach (var id in possible)
                {
                    // Cached cells are accepted without the on-board check that finder results
                    // must pass.
                    var iHOEnc = cache.TestForCell(id);

                    if (iHOEnc != null)
                    {
                        inBouds.Add(iHOEnc);
                    }
                    else
                    {
                        var s57db = CellFinder.FindLatest(id);

                        if (s57db != null)
                        {
                            if (s57db.ENC.IsOnBoard)
                            {
                                inBouds.Add(s57db);
                            }
                        }

                    }
                }

                List<GPoint> viewPort = new List<GPoint>();
                viewPort.AddRange(currentContext.viewCorners);

                result = CoverVisibleArea(inBouds, viewPort, highestUsage, bounds.CrossesDateline);

                /// Load approved AIO cell
                foreach (var id in possible)
                {
                    // Every candidate is fetched from the finder again here, cached or not, so the
                    // AIO cell is found by name.
                    var iHOEnc = this.CellFinder.FindLatest(id);

                    if (iHOEnc != null)
                    {
                        if (iHOEnc.Name == AIOCellName)
                        {
                            result.Add(iHOEnc);
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Always returns keys 1 to 8, each with a list, so any band in that range can be indexed
        /// directly. Cells with a null band or a band outside 1-8 are dropped.
        /// </summary>
        Dictionary<int, List<S57Cell>> PartitionCells(List<S57Cell> cells)
        {
            Dictionary<int, List<S57Cell>> results = new Dictionary<int, List<S57Cell>>();

            for (int i = 1; i < 9; i++)
            {
                results[i] = new List<S57Cell>();
            }

            foreach (S57Cell cell in cells)
            {
                if (cell.ENC.UsageBand > 0 && cell.ENC.UsageBand < 9)
                {
                    results[cell.ENC.UsageBand.Value].Add(cell);
                }
            }

            return results;
        }

        /// <summary>
        /// Chooses cells band by band from highestUsage down until the view is covered. Every cell
        /// of highestUsage is taken; a lower-band cell is taken when one of its boundary polygons
        /// reaches into the view, or whenever the view crosses the dateline. Lower-band boundaries
        /// are subtracted from the view as they are visited. NonHO ends up holding the region left
        /// uncovered, which RefreshCells draws and UpdateCoverageWarnings counts. An exception
        /// returns whatever has been gathered so far.
        /// </summary>
        CellLoadDetails CoverVisibleArea(List<S57Cell> inBounds, List<GPoint> bounds, int highestUsage, bool crossesDateLine)
        {
            Stopwatch sp = Stopwatch.StartNew();

            CellLoadDetails cellDetails = new CellLoadDetails();

            try
            {
                // The view corners become the Clipper subject; lower-band boundaries are added as
                // clip paths, and the difference is recomputed after each cell.
                List<IntPoint> worldPoly = ENCShapeBuilder.GetClipperPolygon(bounds);

                if (inBounds.Count > 0)
                {
                    Dictionary<int, List<S57Cell>> partitioned = PartitionCells(inBounds);

                    Clipper clipper = new Clipper();
                    clipper.AddPath(worldPoly, PolyType.ptSubject, true);

                    HashSet<int> done = new HashSet<int>();
                    int minUsage = FromUsageBand;

                    // Corner test: if every corner lies inside some band 2-5 cell (bounding box
                    // first, then the finder's exact test), the loop stops above FromUsageBand. If
                    // any corner is outside, minUsage drops to 0 and band 1 is also considered.
                    if (minUsage > 0 && bounds.Count == 4)
                    {
                        bool topLeftInAnyUsage = false;
                        bool topRightInAnyUsage = false;
                        bool bottomRightInAnyUsage = false;
                        bool bottomLeftInAnyUsage = false;

                        for (int i = 2; i <= 5; i++)
                        {
                            var cells = partitioned[i];

                            if (cells != null)
                            {

                                foreach (var c in cells)
                                {
                                    if (!topLeftInAnyUsage)
                                    {
                                        // The bounding-box check filters cheaply; TestCellContains
                                        // decides, and a false result leaves the flag open for
                                        // later cells.
                                        if (c.ENC.Bounds.Contains(bounds[0]))
                                        {
                                            topLeftInAnyUsage = cellFinder.TestCellContains(c.ENC, bounds[0]);
                                        }
                                    }

                                    if (!topRightInAnyUsage)
                                    {
                                        if (c.ENC.Bounds.Contains(bounds[1]))
                                        {
                                            topRightInAnyUsage = cellFinder.TestCellContains(c.ENC, bounds[1]);
                                        }
                                    }

                                    if (!bottomRightInAnyUsage)
                                    {
                                        if (c.ENC.Bounds.Contains(bounds[2]))
                                        {
                                            bottomRightInAnyUsage = cellFinder.TestCellContains(c.ENC, bounds[2]);
                                        }
                                    }

                                    if (!bottomLeftInAnyUsage)
                                    {
                                        if (c.ENC.Bounds.Contains(bounds[3]))
                                        {
                                            bottomLeftInAnyUsage = cellFinder.TestCellContains(c.ENC, bounds[3]);
                                        }
                                    }
                                }
                            }

                        }

                        if (!(topLeftInAnyUsage && topRightInAnyUsage && bottomRightInAnyUsage && bottomLeftInAnyUsage))
                        {
                            minUsage = 0;
                        }
                    }

                    bool covered = false;

                    // Example: highestUsage 4 with minUsage 1 visits bands 4, 3 and 2; minUsage 0
                    // adds band 1. Once covered is true, no further band is visited.
                    for (int usage = highestUsage; usage > minUsage && !covered; usage--)
                    {
                        var cells = partitioned[usage];

                        // Sorts by bounding-box area, smallest first, so smaller cells in a band
                        // are tried and subtracted before larger ones.
                        cells.Sort((S57Cell lhs, S57Cell rhs) =>
                        {
                            return lhs.ENC.Bounds.Area.CompareTo(rhs.ENC.Bounds.Area);
                        });

                        /// Load this usage level
                        if (usage == highestUsage)
                        {
                            /// Open area of the world
                            foreach (var cell in cells)
                            {
                                // Top-band cells are taken without an intersection test and are
                                // never subtracted from the view polygon.
                                cellDetails.CellsLoaded.Add(cell);
                            }

                            done.Add(usage);
                        }
                        else
                        {
                            foreach (var cell in cells)
                            {
                                // A cell whose boundary is null is neither taken nor subtracted.
                                var bound = GetCellBoundary(cell);

                                if (bound != null)
                                {
                                    List<List<IntPoint>> boundPolyList = new List<List<IntPoint>>();

                                    foreach (var polygonShape in bound)
                                    {
                                        var boundPoly = ENCShapeBuilder.GetClipperPolygon(polygonShape.Points);
                                        boundPolyList.Add(boundPoly);

                                        // Each test intersects the view with all boundary polygons
                                        // collected so far for this cell; a non-empty result means
                                        // the cell reaches into the view. NonHO serves as scratch
                                        // output here before being cleared below.
                                        Clipper subClipper = new Clipper();
                                        subClipper.AddPaths(boundPolyList, PolyType.ptSubject, true);

                                        subClipper.AddPath(worldPoly, PolyType.ptClip, true);

                                        cellDetails.NonHO.Clear();

                                        subClipper.Execute(ClipType.ctIntersection, cellDetails.NonHO);

                                        // When the view crosses the dateline, the cell is taken
                                        // whatever the intersection result.
                                        if ((cellDetails.NonHO.ChildCount > 0) || crossesDateLine)
                                        {
                                            /// Only add this cell if it protrudes into the viewer area
                                            done.Add(usage);
                                            cellDetails.CellsLoaded.Add(cell);
                                            break;
                                        }
                                    }

                                    // NonHO is refilled with the view minus every lower-band
                                    // boundary added so far, whether or not this cell was taken;
                                    // an empty result means the view is fully covered.
                                    cellDetails.NonHO.Clear();

                                    clipper.AddPaths(boundPolyList, PolyType.ptClip, true);
                                    clipper.Execute(ClipType.ctDifference, cellDetails.NonHO, PolyFillType.pftNonZero, PolyFillType.pftNonZero);

                                    if (cellDetails.NonHO.ChildCount == 0)
                                    {
                                        covered = true;
                                        break;
                                    }


                                }

                            }


                        }

                    }

                    sp.Stop();

                }
            }
            catch
            {
            }

            return cellDetails;
        }

        IEnumerable<Drasavo.IO.SHP.Shape> GetCellBoundary(S57Cell cell)
        {
            return Drasavo.Data.ENC.SQLDB.AbstractSQLDBManager.GetShapesOrBounds(cell.ENC);
        }

        /// <summary>
        /// Closed rectangle from latitude -85 to 85 and longitude -180 to 180; AddPoint takes
        /// latitude first, as in the other LineBuilder calls in this class.
        /// </summary>
        Polygon MakeWorldCoveragePolygon()
        {
            LineBuilder lb = new LineBuilder();

            lb.AddPoint(85, -180);
            lb.AddPoint(85, 180);
            lb.AddPoint(-85, 180);
            lb.AddPoint(-85, -180);

            return new Polygon(lb.ToClosedPolyline(true));
        }

        /// <summary>
        /// Rebuilds the non-HO layer from scratch. It draws each top-level polygon of the uncovered
        /// tree, then the north and south outside-operational-area lines, all with the NONHODAT
        /// complex pen. Nested children of the tree are not visited.
        /// </summary>
        void RenderNonENCBoundaries(PolyTree notCovered)
        {
            try
            {
                nonHOLayer.Reset();

                ThemedPresenter presenter = new ThemedPresenter(ENCTheme.ComplexPen("NONHODAT"));

                foreach (var poly in notCovered.Childs)
                {
                    var nHO = ENCShapeBuilder.GetPolygonFromClipper(poly);
                    nHO.Presenter = presenter;

                    nonHOLayer.AddPolygon(nHO);
                }

                // Add the operational area highlights
                List<Line> highlightNorthLines = this.HighlightOutSideOperationalAreaNorth();
                foreach (var line in highlightNorthLines)
                {
                    line.Presenter = presenter;
                    nonHOLayer.AddLine(line);
                }

                List<Line> highlightSouthLines = this.HighlightOutSideOperationalAreaSouth();
                foreach (var line in highlightSouthLines)
                {
                    line.Presenter = presenter;
                    nonHOLayer.AddLine(line);
                }
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex);
            }
        }

        /// <summary>
        /// Built on first read as a Coastal-band provider on the same cache, with its layers added
        /// and renamed from ENC to S100. It uses the constructor overload without the shared
        /// S52Options.
        /// </summary>
        public ENCLayerProvider S100Adapter
        {
            get
            {
                if (s100Adapter == null)
                {
                    s100Adapter = new ENCLayerProvider(UsageBand.Coastal, GlobeController, Cache);

                    s100Adapter.LookupManager.GlobePresenter = GlobeController.GlobePresenter;

                    s100Adapter.AddLayers();

                    foreach (ENCLayer layer in s100Adapter.layers)
                    {
                        layer.Name = layer.Name.Replace("ENC", "S100");
                    }

                }

                return s100Adapter;
            }
        }

        /// <summary>
        ///  A method with the form:
        ///  <code>public delegate int RefreshS100(ENCLayerProvider layerProvider);</code>
        ///  
        /// This method will be invoked when an adapter is available so that geographic highlights can be made of S-100 features.
        ///</summary>
        public System.Func<ENCLayerProvider, int> OnRefreshS100 { get; set; }

        /// <summary>
        /// Called at the end of each completed refresh. When a callback is set, the first call
        /// creates the adapter; the callback's return value is ignored.
        /// </summary>
        void DoS100AdapterRefresh()
        {

            if (OnRefreshS100 != null)
            {
                OnRefreshS100(S100Adapter);
            }
        }

        void UpdateCoverageWarnings()
        {

            int sources = 0;
            int rnc_enc_cells = 0;
            int nonho_data_ok = 0;

            MercatorProjection projection = new MercatorProjection();
            List<IntPoint> poly = new List<IntPoint>();

            // The viewable area is projected to Mercator and truncated to long Clipper
            // coordinates. Without a callback or points the polygon stays empty, and
            // Clipper.PointInPolygon returns 0 for a path of fewer than three points, so no MCOVR
            // point can match.
            if (OnGetViewbleArea != null)
            {
                List<GPoint> viewableArea = OnGetViewbleArea();
                if(viewableArea != null)
                {
                    foreach(var itGeo in viewableArea)
                    {
                        GPoint projectedPoint = projection.Project(itGeo);
                        long x = (long)projectedPoint.x;
                        long y = (long)projectedPoint.y;

                        poly.Add(new IntPoint(x, y));
                    }
                }
            }

            for (int i = 0; i < enc.Length; i++)
            {
                int load_sources;
                int enc_cells;

                // Adds up the two counts each provider reports.
                enc[i].ReportCellSources(out load_sources, out enc_cells);

                sources += load_sources;
                rnc_enc_cells += enc_cells;

                // The MCOVR test runs only while exactly one cell, AIO included, is loaded. Each
                // MCOVR feature with a perimeter point inside or on the viewable polygon (non-zero
                // result) adds one to nonho_data_ok.
                if (this.LoadedCells.Count() == 1)
                {
                    /// We have a problem if this ECDIS only has one chart loaded and the MCOVR data on the current layer is not
                    /// present (overview data does not cover the current view)
                    List<Feature> mCovrData = enc[i].MCOVR;

                    foreach(var iFeature in mCovrData)
                    {
                        Polygon castPolygon = ENCShapeBuilder.BuildAreaPolygon(iFeature);
                        foreach(var iPoint in castPolygon.Perimeter.GPoints)
                        {
                            GPoint projectedPoint = projection.Project(iPoint);
                            long x = (long)projectedPoint.x;
                            long y = (long)projectedPoint.y;

                            var resultEquals = Clipper.PointInPolygon(new IntPoint(x, y), poly);

                            if (resultEquals != 0)
                            {
                                nonho_data_ok++;
                                break;
                            }
                        }

                    }
                }
            }

            // The regions left uncovered by the last cell search count together with the
            // providers' second count.
            rnc_enc_cells += LoadDetails.NonHO.ChildCount;

            // Worked cases: sources 0 always gives the no-ENC warning. Sources 2 with one
            // uncovered region gives the unofficial-data warning. Sources 2 with no uncovered
            // region and no MCOVR match gives neither warning.
            if (rnc_enc_cells > 0)
            {
                if (sources == 0)
                {
                    nonho_data_ok++;
                }
                else
                {
                    AddWarning(cNonHODataWarning);
                }
            }
            else
            {
                if (sources == 0)
                {
                    nonho_data_ok++;
                }
            }

            if (nonho_data_ok > 0)
            {
                AddWarning(cNoENCDataWarning);
            }

        }

        /// <summary>
        /// Merges each provider's overscale range into one warning; min starts at 1000000 and max
        /// at 1, so any reported values replace them. Example: ranges 2.5-3 and 4-4 give 'Overscale
        /// warning: X2.50-X4.00', and a single value 2 gives 'Overscale warning: X2.00'.
        /// </summary>
        void UpdateOverscaleWarning()
        {
            double min = 1000000;
            double max = 1;
            bool overscale = false;

            foreach (ENCLayerProvider provider in enc)
            {
                double minFromLayer;
                double maxFromLayer;

                if (provider.ReportOverscaleInfo(out minFromLayer, out maxFromLayer))
                {
                    overscale = true;
                    if (min > minFromLayer)
                    {
                        min = minFromLayer;
                    }

                    if (max < maxFromLayer)
                    {
                        max = maxFromLayer;
                    }
                }
            }

            string overscaleWarning = "";

            if (overscale)
            {
                string minString = min.ToString("f2");
                string maxString = max.ToString("f2");

                if (minString != maxString)
                {
                    overscaleWarning = String.Format("Overscale warning: X{0}-X{1}", minString, maxString);
                }
                else
                {
                    overscaleWarning = "Overscale warning: X" + minString;
                }
            }

            if (!string.IsNullOrEmpty(overscaleWarning))
            {
                AddWarning(overscaleWarning);
            }
        }

        /// <summary>
        /// Three independent passes over LoadedCells, each counting only cells that have a permit:
        /// permits expiring within 30 days, expired permits, and cells whose S63Code is 27. Names
        /// are joined as ' NAME ' fragments. The first two passes also raise a caution per cell
        /// through SetCautions; the third does not.
        /// </summary>
        void UpdateGeneralENCWarnining()
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                string warningMsg;
                int numOfCells = 0;
                List<S57Cell> expiringCells = new List<S57Cell>();

                foreach (var s57Cell in LoadedCells)
                {
                    /// "WRN11" == Permit for ENC s/b in C after 30 days from expire date
                    if (s57Cell.ENC.Permit != null && s57Cell.ENC.Permit.IsExpiringWithin30Days)
                    {
                        sb.Append(string.Format(" {0} ", s57Cell.Name));
                        numOfCells++;
                        expiringCells.Add(s57Cell);
                    }
                }

                // The singular and plural branches differ only in wording; both use the same
                // joined name list.
                if (numOfCells == 1)
                {
                    warningMsg = string.Format("SSE20- Permit for cell {0} expiring within 30 days", sb.ToString());
                    AddWarning(warningMsg);
                    SetCautions(expiringCells, warningMsg);
                }
                else if (numOfCells > 1)
                {
                    warningMsg = string.Format("SSE20- Permits for cells {0} expiring within 30 days", sb.ToString());
                    AddWarning(warningMsg);
                    SetCautions(expiringCells, warningMsg);
                }

                numOfCells = 0;
                sb = new StringBuilder();
                List<S57Cell> expiredCells = new List<S57Cell>();
                foreach (var s57Cell in LoadedCells)
                {
                    if (s57Cell.ENC.Permit != null && s57Cell.ENC.Permit.IsExpired)
                    {
                        sb.Append(string.Format(" {0} ", s57Cell.Name));
                        numOfCells++;
                        expiredCells.Add(s57Cell);
                    }
                }

                if (numOfCells == 1)
                {
                    warningMsg = string.Format("SSE25- The permit for ENC {0} has expired. This cell may be out of date and MUST NOT be used for Primary NAVIGATION.", sb.ToString());
                    AddWarning(warningMsg);
                    SetCautions(expiredCells, warningMsg);
                }
                else if (numOfCells > 1)
                {
                    warningMsg = string.Format("SSE25-The permit for ENC {0} have expired. This cell may be out of date and MUST NOT be used for Primary NAVIGATION.", sb.ToString());
                    AddWarning(warningMsg);
                    SetCautions(expiredCells, warningMsg);
                }

                numOfCells = 0;
                sb = new StringBuilder();
                foreach (var s57Cell in LoadedCells)
                {
                    if (s57Cell.ENC.Permit != null)
                    {
                        if (s57Cell.ENC.S63Code == 27)
                        {
                            sb.Append(string.Format(" {0} ", s57Cell.Name));
                            numOfCells++;
                        }
                    }
                }

                // Both branches add the same text.
                if (numOfCells == 1)
                {
                    warningMsg = string.Format("SSE27- Chart information not up to date for ENC {0}.", sb.ToString());
                    AddWarning(warningMsg);
                }
                else if (numOfCells > 1)
                {
                    warningMsg = string.Format("SSE27- Chart information not up to date for ENC {0}.", sb.ToString());
                    AddWarning(warningMsg);
                }

            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex);
            }
        }

        /// <summary>
        /// Adds its warning only when exactly one loaded cell with a permit has S63Code 27; with
        /// two or more, this method adds nothing.
        /// </summary>
        void UpdateENCOutofDateWarnining()
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                string warningMsg;
                int numOfCells = 0;

                foreach (var s57Cell in LoadedCells)
                {
                    if (s57Cell.ENC.Permit != null)
                    {
                        if (s57Cell.ENC.S63Code == 27)
                        {
                            sb.Append(string.Format(" {0} ", s57Cell.Name));
                            numOfCells++;
                        }
                    }
                }

                if (numOfCells == 1)
                {
                    warningMsg = string.Format("SSE27- ENC is not up to date", sb.ToString());
                    AddWarning(warningMsg);
                }
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex);
            }
        }

        /// <summary>
        /// Handler for every provider's CellBoundaryChanged: passes the summary's scale-region
        /// shapes for that ENC to the finder's UpdateGeomNoSave.
        /// </summary>
        void UpdateCellBoundary(IS57ENC enc, Summary summary)
        {
            this.cellFinder.UpdateGeomNoSave(enc, summary.ScaleRegionShapes);
        }

        /// <summary>
        /// With both dates set, there is no warning while today lies in the inclusive range;
        /// otherwise the range warning shows both dates as dd MMM yyyy. With only a start date, the
        /// day difference is truncated to int, so a start less than a day away in either direction
        /// counts as today. With only an end date, or none, there is no warning.
        /// </summary>
        void UpdateViewingDateWarning()
        {
            if (ENCOptions.ReferenceStartTime != null && ENCOptions.ReferenceEndTime != null)
            {
                if ((ENCOptions.ReferenceStartTime <= DateTime.Today) && (ENCOptions.ReferenceEndTime >= DateTime.Today))
                {
                    /// Date is OK for today
                }
                else
                {
                    AddWarning(String.Format(cDisplayNotRealTimeWarningDateRange, ENCOptions.ReferenceStartTime.Value.ToString("dd MMM yyyy"), ENCOptions.ReferenceEndTime.Value.ToString("dd MMM yyyy")));
                }
            }
            else if (ENCOptions.ReferenceStartTime != null)
            {
                /// Start date only
                if ((int)(ENCOptions.ReferenceStartTime.Value - DateTime.Today).TotalDays == 0)
                {
                    /// OK
                }
                else
                {
                    AddWarning(String.Format(cDisplayNotRealTimeWarning, ENCOptions.ReferenceStartTime.Value.ToString("dd MMM yyyy")));
                }
            }
        }

        /// <summary>
        /// Compares each loaded cell's band with the band of the first loaded cell's model, which
        /// comes from the lowest-index provider holding cells. Warns once if any cell's band is
        /// higher; for example, a first cell in band 3 and another in band 5 gives the warning.
        /// </summary>
        void UpdateLargerScaleAvailableWarning()
        {
            bool largerScaleDataAvailable = false;

            var firstModel = ModelCache.GetModel(LoadedCells.FirstOrDefault());

            if (firstModel != null)
            {
                foreach (var loadedCell in LoadedCells)
                {
                    if (loadedCell.ENC.UsageBand > firstModel.UsageBand)
                    {
                        largerScaleDataAvailable = true;
                    }
                }

                if (largerScaleDataAvailable)
                {
                    AddWarning(cLargerScaleDataAvailable);
                }
            }
        }

        /// <summary>
        /// Each callback result of true adds its warning; with a null callback, neither warning is
        /// added.
        /// </summary>
        void UpdateHazardIndicationWarning()
        {
            if (DisplayHazardIndicationWarning != null)
            {
                if (this.DisplayHazardIndicationWarning(HazardIndicationWarningType.ProhibitedAreas))
                {
                    AddWarning(cDisplayIndicationofProhibitedAreasOff);
                }

                if (this.DisplayHazardIndicationWarning(HazardIndicationWarningType.NavigationHazards))
                {
                    AddWarning(cDisplayIndicationofNavigationHazardsOff);
                }
            }
        }

        /// <summary>
        /// The warning is added unless a calibration callback exists and returns true, so with no
        /// callback it appears on every refresh.
        /// </summary>
        void UpdateColourCalibrationWarning()
        {
            if (!CheckColourCalibration())
            {
                AddWarning(cDisplayCalibrationWarning);
            }
        }

        /// <summary>
        /// When DisplayWarnings is false, warnings are dropped rather than queued. PropertyChanged
        /// fires once for each warning added.
        /// </summary>
        /// <summary>
        /// Hands the caution for each cell to SetCaution, when a holder is set.
        /// </summary>
        void SetCautions(IEnumerable<S57Cell> cells, string msg)
        {
            // Reads the property once, so the null check and every call use the same delegate.
            OnSetCaution setCaution = SetCaution;
            if (setCaution == null)
            {
                return;
            }
            foreach (S57Cell cell in cells)
            {
                setCaution(cell, msg);
            }
        }

        /// <summary>
        /// The Update*Warning methods and UpdateRouteValidation all add through here.
        /// DisplayWarnings defaults to false, so nothing reaches LiveWarnings until it is turned
        /// on.
        /// </summary>
        void AddWarning(string warning)
        {
            if (DisplayWarnings)
            {
                liveWarnings.Add(warning);
                NotifyPropertyChanged("LiveWarnings");
            }
        }

        const string cNonHODataWarning = "Unofficial data displayed; refer to official RNC or paper chart.";
        const string cNoENCDataWarning = "No ENC available; refer to official RNC or paper chart.";

        const string cLargerScaleDataAvailable = "More detailed navigational purpose data is available";

        /// "Display Not Real Time - Display is based on date 01 Jan 2009"
        const string cDisplayNotRealTimeWarning = "Display Not Real Time - Display is based on date {0}";

        /// "Display Not Real Time - Display is based on viewing date range from 01 Jan 2009 to 02 Jan 2009"
        const string cDisplayNotRealTimeWarningDateRange = "Display Not Real Time - Display is based on viewing date range from {0} to {1}";

        const string cDisplayIndicationofProhibitedAreasOff = "Indication of some prohibited areas or areas with special conditions is Off";

        const string cDisplayIndicationofNavigationHazardsOff = "Indication of navigational hazards is Off";

        const string cDisplayCalibrationWarning = "Display is not calibrated for ECDIS";

        /// <summary>
        /// clipPoly, clipper and projection are set together by SetupRouteValidationClipper and
        /// read by GetClippedLine. Until the first route-validation pass, clipper is null and
        /// GetClippedLine returns nothing.
        /// </summary>
        List<IntPoint> clipPoly;

        Clipper clipper;

        MercatorProjection projection;

        GlobeData globeData;

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        /// <summary>
        /// AddWarning raises this with the name "LiveWarnings".
        /// </summary>
        public void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        public AbstractSQLDBManager CellFinder
        {
            get { return cellFinder; }
        }

        public CellLoadDetails LoadDetails
        {
            get
            {
                return this.loadDetails;
            }
        }

        public S52Options S52Options
        {
            get
            {
                return sharedOptions;
            }
        }

        /// <summary>
        /// Only records the identifier, ignoring duplicates; UpdateMarkedFeatures draws the feature
        /// on the next refresh.
        /// </summary>
        public void HighlightFeature(ulong featureID)
        {
            if (highlighted.Contains(featureID))
            {
                return;
            }
            highlighted.Add(featureID);
        }

        /// <summary>
        /// Appends the point to the feature's list and keeps the feature object, so later lookups
        /// need no cache search. Calling again with the same feature adds another point.
        /// </summary>
        public void RouteValidationHighlight(Feature feature, GPoint pt)
        {
            if (!routeValidationPoints.ContainsKey(feature.Identifier))
            {
                routeValidationPoints[feature.Identifier] = new List<GPoint>();
            }
            routeValidationPoints[feature.Identifier].Add(pt);
            routeValidationFeatures[feature.Identifier] = feature;
        }

        /// <summary>
        /// Records the point only; GetFeatureFromCache finds the feature later.
        /// </summary>
        public void RouteValidationHighlight(ulong objectIdentifier, GPoint pt)
        {
            if (!routeValidationPoints.ContainsKey(objectIdentifier))
            {
                routeValidationPoints[objectIdentifier] = new List<GPoint>();
            }
            routeValidationPoints[objectIdentifier].Add(pt);
        }

        /// <summary>
        /// Clears the marked identifiers together with their cached features, shapes and cells,
        /// then resets the marks layers.
        /// </summary>
        public void ClearUserMarks()
        {
            highlighted.Clear();
            userMarkFeatures.Clear();
            userMarkShapes.Clear();
            userMarkCells.Clear();

            ClearMarksDisplay();
        }

        /// <summary>
        /// Drops all route-validation points, features, cached shapes and danger perimeters, and
        /// resets the highlight layer.
        /// </summary>
        public void ClearRouteValidation()
        {
            routeValidationPoints.Clear();
            routeValidationFeatures.Clear();
            routeValidationShapes.Clear();
            this.ClearTesters();
            this.ClearRouteValidationDisplay();
            hltPolygonsDictionary.Clear();
        }

        /// <summary>
        /// Keeps the cached features, shapes and cells, so marking the same identifiers again
        /// reuses them.
        /// </summary>
        public void ClearHighlightedOnly()
        {
            highlighted.Clear();
        }

        /// <summary>
        /// Redraws marks for highlighted identifiers whose cell is currently loaded. Marks in cells
        /// that are not loaded stay in highlighted and reappear once their cell loads. The finally
        /// block reactivates modification even after an exception.
        /// </summary>
        public void UpdateMarkedFeatures()
        {
            try
            {
                marksLayer.SuppressModify();

                ClearMarksDisplay();

                HashSet<long> cells = new HashSet<long>();

                foreach (S57Cell cell in LoadedCells)
                {
                    cells.Add(cell.ENC.ID);
                }

                foreach (var id in highlighted.Select(id => id))
                {
                    long cellID = -1;

                    Feature feature;
                    // A known feature uses its remembered cell; any other is located through the
                    // cache, and a negative ID never matches a loaded cell.
                    if (userMarkFeatures.TryGetValue(id, out feature))
                    {
                        cellID = userMarkCells[feature];
                    }
                    else
                    {
                        cellID = cache.FindCellContainingFeature(id);
                    }

                    if (cells.Contains(cellID))
                    {
                        // GetFeature caches the feature, its cell and its shapes, which
                        // HighlightFeature(Feature) needs.
                        feature = GetFeature(id);

                        if (highlighted.Contains(id))
                        {
                            HighlightFeature(feature);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex);
            }
            finally
            {
                marksLayer.ReactivateModify();
            }
        }

        /// <summary>
        /// A method with the form <code>public delegate void UpdateRouteValidation();</code>
        /// so the client can be informed to go and pull details of functions from this class.
        /// </summary>
        public System.Action OnUpdateRouteValidation { get; set; }

        public void DoUpdateRouteValidation()
        {
            if (OnUpdateRouteValidation != null)
            {
                OnUpdateRouteValidation();
            }
        }

        /// <summary>
        /// Rebuilds route-validation highlights from the recorded points. The danger collection is
        /// cleared, the layer is batched and emptied, and the route-zone clipper is prepared before
        /// anything is drawn.
        /// </summary>
        public void UpdateRouteValidation()
        {

            try
            {
                /// Only recover test data when we are sure it is needed
                this.ClearTesters();

                routeValidationLayer.SuppressModify();

                ClearRouteValidationDisplay();

                SetupRouteValidationClipper();

                // Nothing is drawn unless ViewScale is below RouteValidationDisplayScale and
                // DisplayNavigationHazard exists and returns true. The local default here is
                // false, whereas CheckHighlightNavigationalHazard defaults to true.
                if (ViewScale < RouteValidationDisplayScale)
                {
                    bool HighlightNavigationalHazard = false;
                    if (DisplayNavigationHazard != null)
                    {
                        HighlightNavigationalHazard = DisplayNavigationHazard();
                    }

                    HashSet<Feature> routeValFeats = new HashSet<Feature>();
                    if (HighlightNavigationalHazard)
                    {
                        // With MaxRouteValidationResults at 100, 100 identifiers are drawn, while
                        // 101 draw nothing and add a warning instead.
                        if (routeValidationPoints.Count <= MaxRouteValidationResults)
                        {
                            // First pass: resolve each feature and build its shapes once. If
                            // hazard indication allows it, danger lines and points are drawn at
                            // once, while danger area perimeters are collected per cell.
                            foreach (ulong id in routeValidationPoints.Keys)
                            {
                                Feature f = GetFeatureFromCache(id);
                                if (f != null)
                                {
                                    EnsureRouteValidationShapes(f);
                                    if (this.CheckFeatureHighlight(f))
                                    {
                                        RouteValidationHighlightDangerFeature(f);
                                    }
                                    routeValFeats.Add(f);
                                }
                            }

                            List<IS57ENC> cellsWithDangerHighlights = new List<IS57ENC>();
                            // Only danger cells whose bounds intersect the last view are used;
                            // before the first refresh, currentViewBountsSet is false and none
                            // are.
                            foreach (int cellID in dangerPolygonsDictionary.Keys)
                            {
                                IS57ENC searchedCell = this.cellFinder.FindLatest(cellID).ENC;
                                if ((this.currentViewBountsSet) && (this.currentViewBounds.Intersects(searchedCell.Bounds)))
                                {
                                    cellsWithDangerHighlights.Add(searchedCell);
                                }
                            }

                            int maxPolygonCounter = 0;
                            // Cells are processed from the lowest band to the highest. Each cell's
                            // perimeters go through ClipByCell and CellClipper.CombinePolygons,
                            // and every resulting perimeter is clipped to the route zone and drawn
                            // as a filled danger polygon.
                            foreach (IS57ENC cell in cellsWithDangerHighlights.OrderBy(c => c.UsageBand))
                            {
                                List<Line> polygonList = dangerPolygonsDictionary[(int)cell.ID];
                                foreach (Polygon poly in CellClipper.CombinePolygons(this.ClipByCell(cell, polygonList), true))
                                {
                                    foreach (Line cl in this.GetClippedLine(poly.Perimeter))
                                    {
                                        Polygon clippedPolygon = new Polygon(cl);
                                        Dnghlt(clippedPolygon);
                                    }
                                }

                                if (maxPolygonCounter == 2)
                                {
                                    break;
                                }
                            }

                            //Output the highlights of all the other features that could use 'Navigational purpose' data
                            foreach (var f in routeValFeats)
                            {
                                // Second pass: every resolved feature that hazard indication
                                // allows also gets the non-danger styles, which skip danger lines,
                                // danger areas and DangerHiLit points.
                                if (CheckFeatureHighlight(f))
                                {
                                    RouteValidationHighlightFeature(f);
                                }
                            }
                        }
                        else
                        {
                            AddWarning("Max route validation results exceeded.");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex);
            }
            finally
            {
                routeValidationLayer.ReactivateModify();
            }
        }

        /// <summary>
        /// Recreates the shared projection and clipper and rebuilds the clip region from
        /// OnGetRouteZoneClip; GetClippedLine depends on these for the rest of the pass.
        /// </summary>
        void SetupRouteValidationClipper()
        {
            projection = new MercatorProjection();
            clipper = new Clipper();

            clipPoly = GetClipRegion();
        }

        /// <summary>
        /// Returns the remembered feature, or, only when the cache has entries, finds its cell
        /// through the cache. It prefers the cached cell over the finder's latest version and asks
        /// that cell's model for the feature. A found feature is remembered; a miss is not, so the
        /// search repeats on the next call.
        /// </summary>
        Feature GetFeatureFromCache(ulong featureID)
        {
            Feature retFeat = null;
            if (!routeValidationFeatures.TryGetValue(featureID, out retFeat))
            {
                if (retFeat == null && cache.CacheEntryCount > 0)
                {
                    int cellID = (int)cache.FindCellContainingFeature(featureID);
                    if (cellID > -1)
                    {
                        var cell = cache.TestForCell(cellID);

                        if (cell == null)
                        {
                            cell = CellFinder.FindLatest(cellID);
                        }

                        var model = cache.GetModel(cell);

                        if (model != null)
                        {
                            retFeat = model.FindFeatureObject(featureID);
                        }
                       
                    }
                }
                if (retFeat != null)
                {
                    routeValidationFeatures[retFeat.Identifier] = retFeat;
                }
            }
            return retFeat;
        }

        /// <summary>
        /// With no DisplayHazardIndication callback, every feature is highlighted.
        /// </summary>
        bool CheckFeatureHighlight(IFeature f)
        {
            bool highlight = true;
            if (this.DisplayHazardIndication != null)
            {
                highlight = this.DisplayHazardIndication(f);
            }
            return highlight;
        }

        /// <summary>
        /// Returns true when no callback is set.
        /// </summary>
        bool CheckHighlightNavigationalHazard()
        {
            bool highlight = true;
            if (this.DisplayNavigationHazard != null)
            {
                highlight = this.DisplayNavigationHazard();
            }
            return highlight;
        }

        bool CheckColourCalibration()
        {
            bool highlight = false;
            if (this.DisplayColourCalibrationWarining != null)
            {
                highlight = this.DisplayColourCalibrationWarining();
            }
            return highlight;
        }

        /// <summary>
        /// Creates the cell's entry in dangerPolygonsDictionary even when no area perimeter is
        /// added, so a cell holding only danger lines or points still takes part in the per-cell
        /// pass. Danger lines are clipped and drawn immediately, danger area perimeters are only
        /// collected, and DangerHiLit points get the DNGHILIT symbol.
        /// </summary>
        void RouteValidationHighlightDangerFeatureShapes(int cellID, Feature f, List<Shape> shapes)
        {
            List<Line> lines;
            if (!dangerPolygonsDictionary.TryGetValue(cellID, out lines))
            {
                lines = new List<Line>();
                dangerPolygonsDictionary[cellID] = lines;
            }

            foreach (var shape in shapes)
            {
                switch (f.GeometricPrimitive)
                {
                    case GeometricPrimitive.Line:
                        {
                            /// Highlight all dangerous features.
                            if (ENCValidator.DangerLines.ToList().Contains(f.GeoObjectLabel))
                            {
                                ENCLine line = shape as ENCLine;

                                // false clips the line as an open path, so Clipper returns clipped
                                // segments instead of an area.
                                var clipped = GetClippedLine(line, false);
                                foreach (var c in clipped)
                                {
                                    Dnghlt(c);
                                }
                            }
                            break;
                        }
                    case GeometricPrimitive.Area:
                        {
                            if (ENCValidator.DangerAreas.ToList().Contains(f.GeoObjectLabel))
                            {
                                ENCPolygon poly = shape as ENCPolygon;

                                lines.Add(poly.Perimeter);
                            }
                            break;
                        }
                    case GeometricPrimitive.Point:
                        {
                            if (f.GeoObjectLabel == GeoObjectLabel.DangerHiLit)
                            {
                                ENCPoints point = shape as ENCPoints;
                                ENCResourceSymbolRef[] pos = ENCTheme.SymbolData("DNGHILIT");
                                SymbolPresenter pres2 = new SymbolPresenter(null);
                                pres2.AddSymbols(pos);

                                point.Presenter = pres2;
                                routeValidationLayer.AddPoints(point);
                            }
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Clears only the collected danger perimeters.
        /// </summary>
        void ClearTesters()
        {
            dangerPolygonsDictionary.Clear();
        }

        /// <summary>
        /// Draws the shapes that are not treated as dangers. Lines outside DangerLines (except
        /// Highlit labels) and clipped area outlines get the double Indhlit1 stroke; points other
        /// than DangerHiLit get the INDHLT01 symbol.
        /// </summary>
        void RouteValidationHighlightFeatureShapes(Feature f, List<Shape> shapes)
        {
            foreach (var shape in shapes)
            {
                switch (f.GeometricPrimitive)
                {
                    case GeometricPrimitive.Line:
                        {
                            if (!ENCValidator.DangerLines.ToList().Contains(f.GeoObjectLabel))
                            {
                                ENCLine line = shape as ENCLine;

                                var clipped = GetClippedLine(line, false);

                                foreach (var c in clipped)
                                {
                                    if (f.GeoObjectLabel != GeoObjectLabel.Highlit)
                                    {
                                        Indhlit1(c);
                                    }
                                }
                            }
                            break;
                        }
                    case GeometricPrimitive.Area:
                        {
                            if (!ENCValidator.DangerAreas.ToList().Contains(f.GeoObjectLabel))
                            {
                                ENCPolygon poly = shape as ENCPolygon;

                                foreach (var pl in GetClippedLine(poly.Perimeter))
                                {
                                    // Each clipped outline is rebuilt as a closed polyline before
                                    // drawing.
                                    var secondaryLine = new LineBuilder(pl.Points).ToClosedPolyline();

                                    Indhlit1(secondaryLine);
                                }
                            }
                            break;
                        }
                    case GeometricPrimitive.Point:
                        {
                            if (f.GeoObjectLabel != GeoObjectLabel.DangerHiLit)
                            {
                                ENCPoints point = shape as ENCPoints;
                                ENCResourceSymbolRef[] pos = ENCTheme.SymbolData("INDHLT01");
                                SymbolPresenter pres2 = new SymbolPresenter(null);
                                pres2.AddSymbols(pos);
                                point.Presenter = pres2;
                                routeValidationLayer.AddPoints(point);
                            }
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Returns the parts of the viewable area that lie inside the north
        /// outside-operational-area polygon, as latitude/longitude polylines in reversed point
        /// order. Both polygons are projected to integer Mercator coordinates and intersected with
        /// even-odd fill. The list is empty when either callback is unset or the viewable area is
        /// null.
        /// </summary>
        List<Line> HighlightOutSideOperationalAreaNorth()
        {
            List<Line> resultLines = new List<Line>();
            MercatorProjection projection = new MercatorProjection();
            Clipper clipper = null;
            List<IntPoint> worldPolyOutsideLarge = new List<IntPoint>();

            if (this.OnGetOutsideOprationalAreaNorth != null)
            {
                clipper = new Clipper();
                var viewableArea = this.OnGetOutsideOprationalAreaNorth();

                foreach (var itGeo in viewableArea)
                {
                    GPoint projectedPoint = projection.Project(itGeo);
                    long x = (long)projectedPoint.x;
                    long y = (long)projectedPoint.y;

                    worldPolyOutsideLarge.Add(new IntPoint(x, y));
                }

                clipper.AddPath(worldPolyOutsideLarge, PolyType.ptClip, true);

                if (this.OnGetViewbleArea != null)
                {
                    var viewableAreaVisible = this.OnGetViewbleArea();

                    List<List<IntPoint>> subjectPath = new List<List<IntPoint>>();
                    List<IntPoint> intPointsViewableVisible = new List<IntPoint>();

                    if (viewableAreaVisible != null)
                    {
                        foreach (var itGeo in viewableAreaVisible)
                        {
                            GPoint projectedPoint = projection.Project(itGeo);
                            long x = (long)projectedPoint.x;
                            long y = (long)projectedPoint.y;

                            intPointsViewableVisible.Add(new IntPoint(x, y));
                        }

                        subjectPath.Add(intPointsViewableVisible);
                        clipper.AddPaths(subjectPath, PolyType.ptSubject, true);

                        List<List<IntPoint>> worldPolyOutsideLargeReturned = new List<List<IntPoint>>();
                        clipper.Execute(ClipType.ctIntersection, worldPolyOutsideLargeReturned, PolyFillType.pftEvenOdd, PolyFillType.pftEvenOdd);

                        foreach (var pathIntPoints in worldPolyOutsideLargeReturned)
                        {
                            var primaryLine = new LineBuilder();

                            foreach (var geoPoint in pathIntPoints)
                            {
                                GPoint projectedPointNew = new GPoint(geoPoint.X, geoPoint.Y);
                                GPoint deproject = projection.Deproject(projectedPointNew);

                                primaryLine.AddPoint(deproject.y, deproject.x);
                            }

                            var line = primaryLine.ToPolyline();
                            // Each result path is deprojected point by point, with y as latitude
                            // and x as longitude, before being reversed.
                            resultLines.Add(line.CloneReverse());
                        }
                    }
                }
            }

            return resultLines;
        }

        /// <summary>
        /// Same computation as HighlightOutSideOperationalAreaNorth, using the south polygon.
        /// </summary>
        List<Line> HighlightOutSideOperationalAreaSouth()
        {
            List<Line> resultLines = new List<Line>();
            MercatorProjection projection = new MercatorProjection();
            Clipper clipper = null;
            List<IntPoint> worldPolyOutsideLarge = new List<IntPoint>();

            if (this.OnGetOutsideOprationalAreaSouth != null)
            {
                clipper = new Clipper();
                var viewableArea = OnGetOutsideOprationalAreaSouth();

                foreach (var itGeo in viewableArea)
                {
                    GPoint projectedPoint = projection.Project(itGeo);
                    long x = (long)projectedPoint.x;
                    long y = (long)projectedPoint.y;

                    worldPolyOutsideLarge.Add(new IntPoint(x, y));
                }

                clipper.AddPath(worldPolyOutsideLarge, PolyType.ptClip, true);

                if (this.OnGetViewbleArea != null)
                {
                    var viewableAreaVisible = OnGetViewbleArea();

                    List<List<IntPoint>> subjectPath = new List<List<IntPoint>>();
                    List<IntPoint> intPointsViewableVisible = new List<IntPoint>();

                    if (viewableAreaVisible != null)
                    {
                        foreach (var itGeo in viewableAreaVisible)
                        {
                            GPoint projectedPoint = projection.Project(itGeo);
                            long x = (long)projectedPoint.x;
                            long y = (long)projectedPoint.y;

                            intPointsViewableVisible.Add(new IntPoint(x, y));
                        }

                        subjectPath.Add(intPointsViewableVisible);
                        clipper.AddPaths(subjectPath, PolyType.ptSubject, true);

                        List<List<IntPoint>> worldPolyOutsideLargeReturned = new List<List<IntPoint>>();
                        clipper.Execute(ClipType.ctIntersection, worldPolyOutsideLargeReturned, PolyFillType.pftEvenOdd, PolyFillType.pftEvenOdd);

                        foreach (var pathIntPoints in worldPolyOutsideLargeReturned)
                        {
                            var primaryLine = new LineBuilder();

                            foreach (var geoPoint in pathIntPoints)
                            {
                                GPoint projectedPointNew = new GPoint(geoPoint.X, geoPoint.Y);
                                GPoint deproject = projection.Deproject(projectedPointNew);

                                primaryLine.AddPoint(deproject.y, deproject.x);
                            }

                            var line = primaryLine.ToPolyline();
                            resultLines.Add(line.CloneReverse());
                        }
                    }
                }
            }

            return resultLines;
        }
        
        /// <summary>
        /// Clips a line to the route zone with the shared clipper. The clipper is cleared and given
        /// clipPoly again on each call, so earlier subjects do not carry over. closed=true (the
        /// default) treats the line as an area outline, while false clips it as an open path. An
        /// exception returns whatever was collected.
        /// </summary>
        List<Line> GetClippedLine(Line line, bool closed = true)
        {
            List<Line> clippedLines = new List<Line>();

            try
            {
                if (this.clipper != null)
                {
                    clipper.Clear();
                    clipper.AddPath(clipPoly, PolyType.ptClip, true);

                    TryClip(line, closed, clippedLines, projection, clipper);
                }
            }
            catch { }

            return clippedLines;
        }

        /// <summary>
        /// Projects the route-zone points to truncated long Mercator coordinates. The list is empty
        /// when no callback is set or it returns null, and an empty clip region leaves every
        /// route-validation intersection empty.
        /// </summary>
        List<IntPoint> GetClipRegion()
        {
            MercatorProjection projection = new MercatorProjection();
            List<IntPoint> primaryPolygon = new List<IntPoint>();

            //Get the bounds for the Clipping Area
            if (this.OnGetRouteZoneClip != null)
            {
                List<GPoint> routeValidationZones = this.OnGetRouteZoneClip();
                if (routeValidationZones != null)
                {
                    foreach (var itGeo in routeValidationZones)
                    {
                        GPoint projectedPoint = projection.Project(itGeo);
                        long x = (long)projectedPoint.x;
                        long y = (long)projectedPoint.y;


                        primaryPolygon.Add(new IntPoint(x, y));
                    }
                }
            }
            return primaryPolygon;
        }

        /// <summary>
        /// Builds the view rectangle from the frame bounds in the order top-left, top-right,
        /// bottom-right, bottom-left, projects it, and returns its even-odd intersection with the
        /// given route-zone polygon.
        /// </summary>
        List<List<IntPoint>> ClipByViewBounds(MercatorProjection projection, List<IntPoint> routeZonePoly)
        {
            List<IntPoint> viewPolygon = new List<IntPoint>();

            GPoint tempPoint = new GPoint(currentContext.viewBounds.LeftLongitude, currentContext.viewBounds.TopLatitude);
            GPoint CRPProjected = projection.Project(tempPoint);
            viewPolygon.Add(new IntPoint((long)CRPProjected.x, (long)CRPProjected.y));

            tempPoint = new GPoint(currentContext.viewBounds.RightLongitude, currentContext.viewBounds.TopLatitude);
            CRPProjected = projection.Project(tempPoint);
            viewPolygon.Add(new IntPoint((long)CRPProjected.x, (long)CRPProjected.y));

            tempPoint = new GPoint(currentContext.viewBounds.RightLongitude, currentContext.viewBounds.BottomLatitude);
            CRPProjected = projection.Project(tempPoint);
            viewPolygon.Add(new IntPoint((long)CRPProjected.x, (long)CRPProjected.y));

            tempPoint = new GPoint(currentContext.viewBounds.LeftLongitude, currentContext.viewBounds.BottomLatitude);
            CRPProjected = projection.Project(tempPoint);
            viewPolygon.Add(new IntPoint((long)CRPProjected.x, (long)CRPProjected.y));

            Clipper testClipper = new Clipper();
            testClipper.AddPath(viewPolygon, PolyType.ptClip, true);
            testClipper.AddPath(routeZonePoly, PolyType.ptSubject, true);
            List<List<IntPoint>> solution = new List<List<IntPoint>>();
            testClipper.Execute(ClipType.ctIntersection, solution, PolyFillType.pftEvenOdd, PolyFillType.pftEvenOdd);

            return solution;

        }
        
        /// <summary>
        /// Truncates the line's already projected points to integers and reverses counter-clockwise
        /// lines, so every subject has the same orientation under non-zero fill. Closed subjects
        /// are intersected into plain paths. Open subjects need a PolyTree, which Clipper requires
        /// for open-path results, and each top-level child's contour becomes one line. Output
        /// points are deprojected into latitude/longitude.
        /// </summary>
        void TryClip(Line line, bool closed, List<Line> clippedLines, MercatorProjection projection, Clipper clipper)
        {
            if (clipper != null)
            {
                Drasavo.Data.Point[] pts = line.ProjectedPoints;

                List<List<IntPoint>> tempPointList = new List<List<IntPoint>>();
                List<IntPoint> intPoints = new List<IntPoint>();

                foreach (var PFTpoint in pts)
                {
                    long x = (long)PFTpoint.X;
                    long y = (long)PFTpoint.Y;

                    intPoints.Add(new IntPoint(x, y));

                }

                if (!line.IsClockwise)
                {
                    intPoints.Reverse();
                }

                tempPointList.Add(intPoints);

                clipper.AddPaths(tempPointList, PolyType.ptSubject, closed);

                if (closed)
                {
                    List<List<IntPoint>> solution = new List<List<IntPoint>>();
                    clipper.Execute(ClipType.ctIntersection, solution, PolyFillType.pftNonZero, PolyFillType.pftNonZero);

                    foreach (var solutionCountSub in solution)
                    {
                        var primaryLine = new LineBuilder();

                        foreach (IntPoint geoPoint in solutionCountSub)
                        {
                            GPoint projectedPoint = new GPoint(geoPoint.X, geoPoint.Y);
                            GPoint deproject = projection.Deproject(projectedPoint);

                            primaryLine.AddPoint(deproject.y, deproject.x);
                        }

                        Line clippedLine = primaryLine.ToPolyline();
                        clippedLines.Add(clippedLine);
                    }
                }
                else
                {
                    PolyTree tree = new PolyTree();
                    clipper.Execute(ClipType.ctIntersection, tree, PolyFillType.pftEvenOdd, PolyFillType.pftEvenOdd);

                    foreach (var solutionCountSub in tree.Childs)
                    {
                        var primaryLine = new LineBuilder();

                        foreach (IntPoint geoPoint in solutionCountSub.Contour)
                        {
                            GPoint projectedPoint = new GPoint(geoPoint.X, geoPoint.Y);
                            GPoint deproject = projection.Deproject(projectedPoint);

                            primaryLine.AddPoint(deproject.y, deproject.x);
                        }

                        Line clippedLine = primaryLine.ToPolyline();
                        clippedLines.Add(clippedLine);
                    }
                }
            }
        }

        /// <summary>
        /// Uses only the first of the cell's stored shapes as the clip and returns the parts of the
        /// polygon lying outside it (difference, non-zero fill), deprojected to latitude/longitude.
        /// No shapes, or an exception while clipping, gives an empty list.
        /// </summary>
        List<Polygon> ClipByCellShape(Polygon line, long cellID)
        {
            List<Polygon> clippedLines = new List<Polygon>();
            var cellTBS = CellFinder.FindLatest(cellID);
            // First Clip the highlight feature against the selected cell... If it sits beyond it's boundaries, draw nothing...
            List<Drasavo.IO.SHP.Shape> shapes = Drasavo.Data.ENC.SQLDB.AbstractSQLDBManager.GetShapes(cellTBS.ENC);

            if (shapes != null)
            {
                if (shapes.Count > 0)
                {
                    try
                    {
                        Drasavo.IO.SHP.Shape shape = shapes[0];

                        MercatorProjection projection = new MercatorProjection();
                        Clipper clipper = null;
                        List<IntPoint> intPointsCell = new List<IntPoint>();
                        List<IntPoint> cell = new List<IntPoint>();

                        clipper = new Clipper();

                        foreach (GPoint itGeo in shape.Points)
                        {
                            GPoint projectedPoint = projection.Project(itGeo);
                            long x = (long)projectedPoint.x;
                            long y = (long)projectedPoint.y;

                            intPointsCell.Add(new IntPoint(x, y));
                        }

                        clipper.AddPath(intPointsCell, PolyType.ptClip, true);

                        Drasavo.Data.Point[] pts = line.Perimeter.ProjectedPoints;

                        cell = new List<IntPoint>();

                        foreach (var PFTpoint in pts)
                        {
                            long x = (long)PFTpoint.X;
                            long y = (long)PFTpoint.Y;

                            cell.Add(new IntPoint(x, y));

                        }

                        if (!line.Perimeter.IsClockwise)
                        {
                            cell.Reverse();
                        }

                        clipper.AddPath(cell, PolyType.ptSubject, true);

                        List<List<IntPoint>> result = new List<List<IntPoint>>();
                        clipper.Execute(ClipType.ctDifference, result, PolyFillType.pftNonZero, PolyFillType.pftNonZero);

                        foreach (var solutionCountSub in result)
                        {
                            var primaryLine = new LineBuilder();

                            foreach (IntPoint geoPoint in solutionCountSub)
                            {
                                GPoint projectedPoint = new GPoint(geoPoint.X, geoPoint.Y);
                                GPoint deproject = projection.Deproject(projectedPoint);

                                primaryLine.AddPoint(deproject.y, deproject.x);
                            }

                            Polygon clippedLine = new Polygon(primaryLine.ToPolyline());
                            clippedLines.Add(clippedLine);

                        }
                    }
                    catch { }
                }
            }

            return clippedLines;
        }

        /// <summary>
        /// Clips the highlight against the cells that hold danger highlights.
        /// </summary>
        /// <param name="cell"></param>
        /// <param name="lines">Clip zone highlight</param>
        /// <returns>The highlight, clipped so that it doesnt appear outside the cell in which it resides</returns>
        List<Line> ClipByCell(IS57ENC cell, List<Line> lines)
        {
            // Every call looks up, through the finder, each cell that currently has danger
            // perimeters, and passes that list, the target cell and its perimeters to CellClipper.
            List<IS57ENC> cellsWithDangerHighlights = new List<IS57ENC>();
            foreach (int cellID in this.dangerPolygonsDictionary.Keys)
            {
                IS57ENC searchedCell = this.cellFinder.FindLatest(cellID).ENC;
                cellsWithDangerHighlights.Add(searchedCell);
            }

            return new CellClipper(GlobeController.GlobePresenter).Clip(cellsWithDangerHighlights, cell, lines);
        }

        /// <summary>
        /// Intersects the first polygon (subject) with the union of all the others (clip, non-zero
        /// fill); with a single polygon there is no clip path and the result is empty. Results are
        /// closed latitude/longitude polylines, and an exception returns what was collected.
        /// </summary>
        List<Polygon> CombinePolygons(List<Polygon> lines, bool closed = true)
        {
            Polygon areaFeature = null;
            List<Polygon> clippedLines = new List<Polygon>();

            try
            {
                MercatorProjection projection = new MercatorProjection();
                Clipper clipper = new Clipper();

                int count = 0;

                foreach (Polygon line in lines)
                {
                    Drasavo.Data.Point[] pts = line.Perimeter.ProjectedPoints;
                    List<IntPoint> intPoints = new List<IntPoint>();

                    foreach (var PFTpoint in pts)
                    {
                        long tempX = (long)PFTpoint.X;
                        long tempY = (long)PFTpoint.Y;

                        intPoints.Add(new IntPoint(tempX, tempY));

                    }

                    if (!line.Perimeter.IsClockwise)
                    {
                        intPoints.Reverse();
                    }

                    if (count == 0)
                    {
                        clipper.AddPath(intPoints, PolyType.ptSubject, closed);
                    }
                    else
                    {
                        clipper.AddPath(intPoints, PolyType.ptClip, closed);
                    }

                    count++;
                }

                List<List<IntPoint>> result = new List<List<IntPoint>>();
                clipper.Execute(ClipType.ctIntersection, result, PolyFillType.pftNonZero, PolyFillType.pftNonZero);

                foreach (var solutionCountSub in result)
                {
                    var primaryLine = new LineBuilder();

                    foreach (IntPoint geoPoint in solutionCountSub)
                    {
                        GPoint projectedPoint = new GPoint(geoPoint.X, geoPoint.Y);
                        GPoint deproject = projection.Deproject(projectedPoint);

                        primaryLine.AddPoint(deproject.y, deproject.x);
                    }

                    areaFeature = new Polygon(primaryLine.ToClosedPolyline());
                    clippedLines.Add(areaFeature);
                }
            }
            catch { }

            return clippedLines;
        }

        /// <summary>
        /// Draws the line twice: the original with RouteValidationHighlightLine and a clone with
        /// RouteValidationHighlightLine2, using the SOLD-6 and SOLD-3 pens built in the static
        /// constructor.
        /// </summary>
        private void Indhlit1(Line primaryLine)
        {
            primaryLine.Presenter = RouteValidationHighlightLine;
            routeValidationLayer.AddLine(primaryLine);

            var secondaryLine = primaryLine.CloneLine();
            secondaryLine.Presenter = RouteValidationHighlightLine2;
            routeValidationLayer.AddLine(secondaryLine);
        }

        /// <summary>
        /// this is the polygon equivalent of GeoObjectLabel.Highlit
        /// </summary>
        private void Dnghlt(Polygon primaryLine)
        {
            primaryLine.Presenter = RouteValidationDangerHighlight;
            routeValidationLayer.AddPolygon(primaryLine);
        }
        /// <summary>
        /// this is the line equivalent of GeoObjectLabel.Highlit
        /// </summary>
        private void Dnghlt(Line primaryLine)
        {
            primaryLine.Presenter = RouteValidationDangerHighlight;
            routeValidationLayer.AddLine(primaryLine);
        }

        /// <summary>
        /// Turns the Other category and the sounding text group on or off together.
        /// </summary>
        public void SetOtherOption(bool isVisible)
        {
            ENCOptions.CategoryVisibility.Other.IsVisible = isVisible;
            ENCOptions.TextGroupVisibility.Soundings.IsVisible = isVisible;
        }

        /// <summary>
        /// Resets the manager's marks layer and each ENC provider's marks layer; the AIO provider
        /// is not touched.
        /// </summary>
        void ClearMarksDisplay()
        {
            marksLayer.Reset();

            for (int i = 0; i < enc.Length; ++i)
            {
                if (enc[i].MarksLayer != null)
                {
                    enc[i].MarksLayer.Reset();
                }
            }
        }

        public void ClearRouteValidationDisplay()
        {
            this.RouteValidationLayer.Reset();
        }

        /// <summary>
        /// EnsureShapes must have run for f, or GetShapes throws KeyNotFoundException. Lines and
        /// areas get the static highlight presenters; points keep their normal symbol, wrapped in a
        /// UserMarkPresenter with the highlight brush and pen.
        /// </summary>
        void HighlightFeature(Feature f)
        {
            List<Shape> shapes = GetShapes(f);

            foreach (var shape in shapes)
            {
                switch (f.GeometricPrimitive)
                {
                    case GeometricPrimitive.Line:
                        {
                            ENCLine line = shape as ENCLine;

                            line.Presenter = lineHighlight;

                            marksLayer.AddLine(line);
                            break;
                        }
                    case GeometricPrimitive.Area:
                        {
                            ENCPolygon poly = shape as ENCPolygon;
                            poly.Presenter = areaHighlight;
                            marksLayer.AddPolygon(poly);
                            break;
                        }
                    case GeometricPrimitive.Point:
                        {
                            ENCPoints point = shape as ENCPoints;
                            var unstyledPointShape = ENCShapeBuilder.GetPointShape(f);

                            point.Presenter = new UserMarkPresenter(unstyledPointShape.Presenter, pointHighlightBrush, pointHighlightPen);

                            marksLayer.AddPoints(point);
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Does nothing when the cache cannot find the feature's cell. The cell ID is narrowed to
        /// int to key dangerPolygonsDictionary, and EnsureRouteValidationShapes must have run for
        /// f.
        /// </summary>
        void RouteValidationHighlightDangerFeature(Feature f)
        {
            Drasavo.Data.ENC.S57Cell s57Cell = cache.FindCellFromFeature(f);
            if (s57Cell != null)
            {
                int cellID = (int)s57Cell.ENC.ID;
                List<Shape> shapes = GetRouteValidationShapes(f);
                RouteValidationHighlightDangerFeatureShapes(cellID, f, shapes);
            }
        }

        void RouteValidationHighlightFeature(Feature f)
        {
            List<Shape> shapes = GetRouteValidationShapes(f);

            this.RouteValidationHighlightFeatureShapes(f, shapes);
        }

        /// <summary>
        /// Returns the remembered feature, or finds it through the cache, remembers it with its
        /// cell ID and builds its shapes. A negative cell ID returns null, and only the cached cell
        /// is used, not the finder.
        /// </summary>
        Feature GetFeature(ulong featureID)
        {
            Feature f = null;

            if (userMarkFeatures.TryGetValue(featureID, out f))
            {
                return f;
            }

            long cellID = cache.FindCellContainingFeature(featureID);

            if (cellID < 0)
            {
                return null;
            }

            var cell = cache.TestForCell(cellID);

            f = cache.GetModel(cell).FindFeatureObject(featureID);

            userMarkFeatures[featureID] = f;
            userMarkCells[f] = cell.ENC.ID;

            EnsureShapes(f);

            return f;
        }

        ENCLayerProvider ProviderForCell(S57Cell cell)
        {
            if (cell == null)
            {
                return null;
            }

            if (cell.ENC == null)
            {
                return null;
            }

            return ProviderForCell(cell.ENC);
        }

        /// <summary>
        /// Band mapping: null, 0 and 7 have no provider; 8 is the AIO provider; 1 to 6 return
        /// enc[usage - 1], so band 4 gives enc[3]. Returning aio where an ENCLayerProvider is
        /// expected means AIOLayerProvider derives from that class.
        /// </summary>
        ENCLayerProvider ProviderForCell(IS57ENC ienc)
        {
            if (ienc.UsageBand == null)
            {
                return null;
            }

            int usage = ienc.UsageBand.Value;

            if (usage == 0 || usage == 7)
            {
                return null;
            }

            if (usage == 8)
            {
                return aio;
            }
            return enc[usage - 1];
        }

        /// <summary>
        /// Builds a feature's mark shapes once and reuses them: one ENCLine per spatial link for
        /// lines, one polygon for areas, and one point collection for points or any other
        /// primitive.
        /// </summary>
        void EnsureShapes(Feature f)
        {
            List<Shape> shapes = null;
            if (!userMarkShapes.TryGetValue(f, out shapes))
            {
                shapes = new List<Shape>();
                userMarkShapes[f] = shapes;

                switch (f.GeometricPrimitive)
                {
                    case GeometricPrimitive.Line:
                        {
                            f.IsLocatedBy.ForEach(delegate(SpatialLink link)
                            {
                                ENCLine line = ENCShapeBuilder.BuildLine(link);
                                shapes.Add(line);
                            });

                            break;
                        }

                    case GeometricPrimitive.Area:
                        {
                            ENCPolygon poly = ENCShapeBuilder.BuildAreaPolygon(f);
                            shapes.Add(poly);

                            break;
                        }

                    default:
                        {
                            ENCPoints points = ENCShapeBuilder.BuildPointCollection(f);
                            shapes.Add(points);

                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Same build-once caching as EnsureShapes, for route validation. For label value 129, one
        /// point collection is built at each recorded route-validation point of the feature, and
        /// null collections are skipped.
        /// </summary>
        void EnsureRouteValidationShapes(Feature f)
        {
            List<Shape> shapes = null;
            if (!routeValidationShapes.TryGetValue(f, out shapes))
            {
                shapes = new List<Shape>();
                routeValidationShapes[f] = shapes;

                switch (f.GeometricPrimitive)
                {
                    case GeometricPrimitive.Line:
                        {
                            f.IsLocatedBy.ForEach(delegate(SpatialLink link)
                                                        {
                                                            ENCLine line = ENCShapeBuilder.BuildLine(link);
                                                            shapes.Add(line);
                                                        });

                            break;
                        }

                    case GeometricPrimitive.Area:
                        {
                            ENCPolygon poly = ENCShapeBuilder.BuildAreaPolygon(f);
                            shapes.Add(poly);

                            break;
                        }

                    default:
                        {
                            ENCPoints points = null;

                            if ((int)f.GeoObjectLabel == 129)
                            {
                                //Create the 'sounding' symbol for each safety contour
                                foreach (GPoint mPt in routeValidationPoints[f.Identifier])
                                {
                                    points = ENCShapeBuilder.BuildPointCollection(f, mPt);
                                    if (points != null)
                                    {
                                        shapes.Add(points);
                                    }
                                }
                            }
                            else
                            {
                                points = ENCShapeBuilder.BuildPointCollection(f);
                                if (points != null)
                                {
                                    shapes.Add(points);
                                }

                            }

                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Dictionary indexer, so it throws KeyNotFoundException when EnsureShapes has not run for
        /// f.
        /// </summary>
        List<Shape> GetShapes(Feature f)
        {
            return userMarkShapes[f];
        }

        /// <summary>
        /// Throws KeyNotFoundException when EnsureRouteValidationShapes has not run for f.
        /// </summary>
        List<Shape> GetRouteValidationShapes(Feature f)
        {
            return routeValidationShapes[f];
        }

        /// <summary>
        /// Builds the highlight presenters once for all instances. User marks use the HLIGHT brush
        /// and SOLD-2 pen; route validation uses the CHRED, SCLBR and DNGHL styles.
        /// </summary>
        static ENCManager()
        {
            pointHighlightBrush = ENCTheme.Brush(S52Brush.HLIGHT, 75);
            areaHighlight = new ThemedPresenter(pointHighlightBrush, ENCTheme.ScaledPen("SOLD-2", S52Brush.HLIGHT));
            lineHighlight = new ThemedPresenter(new ENCTheme.BrushProvider(ENCTheme.NullBrush), ENCTheme.ScaledPen("SOLD-2", S52Brush.HLIGHT));
            pointHighlightPen = ENCTheme.ScaledPen("SOLD-2", S52Brush.HLIGHT);

            RouteValidationHighlightLine = new ThemedPresenter(new ENCTheme.BrushProvider(ENCTheme.NullBrush), ENCTheme.ScaledPen("SOLD-6", S52Brush.CHRED));
            RouteValidationHighlightLine2 = new ThemedPresenter(new ENCTheme.BrushProvider(ENCTheme.NullBrush), ENCTheme.ScaledPen("SOLD-3", S52Brush.SCLBR));
            RouteValidationDangerHighlight = new ThemedPresenter(ENCTheme.Brush(S52Brush.DNGHL, 75), ENCTheme.ScaledPen("SOLD-6", S52Brush.DNGHL));
            RouteValidationHighlightPointBrush = ENCTheme.Brush(S52Brush.SCLBR, 0);
            RouteValidationHighlightPointPen = ENCTheme.ScaledPen("SOLD-2", S52Brush.CHRED);
        }

        public int TotalModelsLoaded
        {
            get
            {
                return cache.LoadedModelCount;
            }
        }

        public int TotalIHOFeaturesLoaded
        {
            get
            {
                return cache.LoadedIHOFeatureCount;
            }
        }

        public int TotalModelsSymbolised
        {
            get
            {
                return cache.LoadedClientDataCount;
            }
        }

        /// <summary>
        /// Counts the entries of GetLoadedENCModels: ENC bands without AIO, with one entry per cell
        /// that has a cached model.
        /// </summary>
        public int TotalModelsInScope
        {
            get
            {
                int countSymbolised = 0;

                foreach (var model in GetLoadedENCModels())
                {
                    countSymbolised++;
                }

                return countSymbolised;
            }
        }

        /// <summary>
        /// Sums Features.Count() over the same list, enumerating every model's features on each
        /// read.
        /// </summary>
        public int TotalIHOFeaturesInScope
        {
            get
            {
                int countSymbolised = 0;

                foreach (var model in GetLoadedENCModels())
                {
                    countSymbolised += model.Features.Count();
                }

                return countSymbolised;
            }
        }

        /// <summary>
        /// Providers without a display cache contribute 0 to this total and to the two that follow.
        /// </summary>
        public int TotalFeaturesAdded
        {
            get
            {
                int featuresAdded = 0;

                for (int i = 0; i < enc.Length; i++)
                {
                    if (enc[i].DisplayCache != null)
                    {
                        featuresAdded += enc[i].DisplayCache.FeatureAddedCount;
                    }
                }

                return featuresAdded;
            }
        }

        public int TotalFeaturesMapped
        {
            get
            {
                int featuresMapped = 0;

                for (int i = 0; i < enc.Length; i++)
                {
                    if (enc[i].DisplayCache != null)
                    {
                        featuresMapped += enc[i].DisplayCache.FeatureMapppedCount;
                    }
                }

                return featuresMapped;
            }
        }

        public int TotalFeaturesShapes
        {
            get
            {
                int featuresShapes = 0;

                for (int i = 0; i < enc.Length; i++)
                {
                    if (enc[i].DisplayCache != null)
                    {
                        featuresShapes += enc[i].DisplayCache.FeatureShapeCount;
                    }
                }

                return featuresShapes;
            }
        }

        /// <summary>
        /// Providers whose rendering Cache is null are skipped here and in
        /// TotalRenderingScalableCount.
        /// </summary>
        public int TotalRenderingReusableCount
        {
            get
            {
                int renderingReusableCount = 0;

                for (int i = 0; i < enc.Length; i++)
                {
                    if (enc[i].Cache != null)
                    {
                        renderingReusableCount += enc[i].Cache.ReusableCount();
                    }
                }

                return renderingReusableCount;
            }
        }

        public int TotalRenderingScalableCount
        {
            get
            {
                int renderingScalableCount = 0;

                for (int i = 0; i < enc.Length; i++)
                {
                    if (enc[i].Cache != null)
                    {
                        renderingScalableCount += enc[i].Cache.ScalableCount();
                    }
                }

                return renderingScalableCount;
            }
        }

        public int TotalDisplayLineCount
        {
            get
            {
                int displayLineCount = 0;

                for (int i = 0; i < enc.Length; i++)
                {
                    displayLineCount += enc[i].LineCount;
                }

                return displayLineCount;
            }
        }

        public int TotalDisplayPolygonCount
        {
            get
            {
                int displayPolygonCount = 0;

                for (int i = 0; i < enc.Length; i++)
                {
                    displayPolygonCount += enc[i].PolygonCount;
                }

                return displayPolygonCount;
            }
        }

        public int TotalDisplayPointCount
        {
            get
            {
                int displayPointCount = 0;

                for (int i = 0; i < enc.Length; i++)
                {
                    displayPointCount += enc[i].PointCount;
                }

                return displayPointCount;
            }
        }

        /// <summary>
        /// Captures the theme, the three active table names and the names of all loaded cells, AIO
        /// included.
        /// </summary>
        public void ConfigureScreenGrab(ENCScreenGrabSettings grabSettings)
        {
            grabSettings.ActiveTheme = ENCTheme.ActiveTheme;
            grabSettings.Points = ActivePointTable;
            grabSettings.Lines = ActiveLineTable;
            grabSettings.Areas = ActiveAreaTable;

            foreach (var s57Cell in LoadedCells)
            {
                grabSettings.LoadedCells.Add(s57Cell.Name);
            }

        }

        /// <summary>
        /// Restores only the theme and the tables, each table setter updating all providers;
        /// LoadedCells is not read.
        /// </summary>
        public void ConfigureFromScreenGrab(ENCScreenGrabSettings grabSettings)
        {
            ENCTheme.ActiveTheme = grabSettings.ActiveTheme;
            ActivePointTable = grabSettings.Points;
            ActiveLineTable = grabSettings.Lines;
            ActiveAreaTable = grabSettings.Areas;
        }

        /// <summary>
        /// Plain settings holder; LoadedCells starts as an empty list, so callers can add to it
        /// directly.
        /// </summary>
        public class ENCScreenGrabSettings
        {
            public ENCScreenGrabSettings()
            {
                LoadedCells = new List<string>();
            }

            public string ActiveTheme { get; set; }

            public string Points { get; set; }
            public string Lines { get; set; }

            public string Areas { get; set; }

            public List<string> LoadedCells { get; set; }
        }

        /// <summary>
        /// GetCells appends any candidate cell whose Name equals this value.
        /// </summary>
        public const string AIOCellName = "GB800001";

        /// <summary>
        /// enc holds the six band providers indexed by band minus one; aio is the single AIO
        /// provider.
        /// </summary>
        ENCLayerProvider[] enc;
        AIOLayerProvider aio;
        Cache cache;
        /// <summary>
        /// Defaults to false, so the manager runs in manual mode until AutoLoad is set.
        /// </summary>
        bool autoLoad;

        /// <summary>
        /// Set by SetQueryPresenter; ReSetQueryPresenter detaches from it before switching.
        /// </summary>
        ILayerQueryHost queryHost;

        static ThemedPresenter areaHighlight;
        static ThemedPresenter lineHighlight;

        static ENCTheme.BrushProvider pointHighlightBrush;

        public static ThemedPresenter RouteValidationHighlightLine;
        public static ThemedPresenter RouteValidationHighlightLine2;

        public static ThemedPresenter RouteValidationDangerHighlight;
        public static ENCTheme.BrushProvider RouteValidationHighlightPointBrush;
        public static ENCTheme.PenProvider RouteValidationHighlightPointPen;

        static ENCTheme.PenProvider pointHighlightPen;
    }
}
