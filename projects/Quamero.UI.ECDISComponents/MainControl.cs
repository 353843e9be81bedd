using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

using Drasavo.Data.ENC.SQLDB;
using Drasavo.Data.General;
using Drasavo.IO;
using Drasavo.IO.Spatial;
using Drasavo.IO.NMEA.Exec;
using Drasavo.IO.NMEA.Instruments;
using Drasavo.UI.Components;
using Drasavo.UI.Components.Instrumentation.PropertiesPanels;
using Drasavo.UI.Components.PropertiesPanel;
using Drasavo.UI.Utils;
using Drasavo.UI.Utils.Adorners;
using Drasavo.UI.Utils.HelperClasses;
using Drasavo.UI.Utils.SkiaUI.MouseHandling;
using Drasavo.UI.Utils.SkiaUI.MultiTouchHandling;
using Drasavo.UI.Utils.Instrumentation.Adorners;
using Drasavo.UI.Utils.LayerProviders;
using Drasavo.UI.Utils.SkiaUI.LayerProviders;

using Quamero.SkiaUI.GlobeViewer;
using Quamero.SkiaUI.S101ENCProvider;
using Quamero.SkiaUI.Utils;
using Quamero.SkiaUI.Utils.Adorners;
using Quamero.SkiaUI.Utils.S100;
using Quamero.SkiaUI.Utils.S100.S102;
using Quamero.SkiaUI.WPF;
using Quamero.SkiaUI.WPF.Adorners;
using Quamero.Sqlite;

using Quamero.GFS;
using XMLtoSHP;

namespace Quamero.UI.ECDISComponents
{
    using GlobeViewer = global::Quamero.SkiaUI.Utils.GlobeViewer;
    using WeatherAdorner = global::Quamero.GFS.SkiaUI.WeatherAdorner;
    using WeatherImageGenerator = global::Quamero.GFS.SkiaUI.WeatherImageGenerator;
    using StormWarningsAdorder = global::Quamero.GFS.SkiaUI.StormWarningsAdorder;
    using KMLLayerProvider = global::Quamero.GlobeViewer.GlobeView.KMLLayerProvider;
    using ENCTheme = global::Quamero.SkiaUI.S57ENCProvider.ENCTheme;
    using SimpleSymbolPresenter = global::Quamero.SkiaUI.S57ENCProvider.SimpleSymbolPresenter;
    using MouseToolMode = global::Quamero.GlobeViewer.GlobeView.MouseToolMode;

    /// <summary>
    /// The chart area of the main window: on load it builds the globe viewer with its background,
    /// S-57, CM93 and S-100 displays from AppConfig.Current.RootDataFolder, the mouse and touch
    /// helpers, the layer providers and the side panels, and the instrument panel when the licence
    /// enables instruments. InitialisationComplete is raised when all of that exists.
    /// </summary>
    public partial class MainControl : UserControl
    {
        // ------------------------------------------------------------------------
        // Private Fields

        private readonly Grid uiRoot = new Grid();
        private readonly TabControl uiSidePanels = new TabControl();
        private bool initialised;

        private MouseHelperDefault mouseHelperDefault;
        private MouseHelperPan mouseHelperPan;
        private MouseHelperEditRoute mouseHelperEditRoute;
        private MultiTouchHelperEditRoute multiTouchHelperEditRoute;
        private MouseHelperRangeBrg mouseHelperRangeBrg;
        private MouseHelperRangeBrgOwnShip mouseHelperRangeBrgOwnShip;
        private MuiltiTouchHelperRangeBrgOwnShip multiTouchHelperRangeBrgOwnShip;
        private MouseHelperZoomPanRightButton mouseHelperZoomPanRightButton;
        private MouseHelperEditAnnotations mouseHelperEditAnnotations;
        private MultiTouchHelperEditAnnotation multiTouchHelperEditAnnotation;
        private VDRImageCapture vdrImageCapture;

        /// <summary>
        /// IEC 61996 asks for a chart image at least every 15 seconds.
        /// </summary>
        private const int VDRImageIntervalMs = 15000;

        // ------------------------------------------------------------------------
        // Constructor

        public MainControl()
        {
            this.uiRoot.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            this.uiRoot.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
            Grid.SetColumn(this.uiSidePanels, 1);
            this.uiRoot.Children.Add(this.uiSidePanels);
            this.Content = this.uiRoot;

            this.Loaded += this.MainControl_Loaded;
        }

        // ------------------------------------------------------------------------
        // Events and delegates the main window hooks

        /// <summary>
        /// Raised once, when the globe, its displays, the panels and the instruments exist.
        /// </summary>
        public event Action InitialisationComplete;

        /// <summary>
        /// Supplies a screen grab (PNG/JPEG bytes) to whoever asks for one.
        /// </summary>
        public Func<byte[]> RetreiveImage;

        /// <summary>
        /// Closes the title bar's popups, which would overlay a panel opened here.
        /// </summary>
        public Action HideTitleBarPanels;

        // ------------------------------------------------------------------------
        // Properties

        public GlobeViewer GlobeViewer { get; private set; }

        public GlobeController GlobeController => this.GlobeViewer?.GlobeController;

        public AbstractSQLDBManager SQLiteDBManager => this.GlobeViewer?.DBManager;

        public ENCBordersLayerProvider ENCBordersLayerProvider { get; private set; }

        public PiracyLayerProvider PiracyLayerProvider { get; private set; }

        public MSILayerProvider NavWarningsLayerProvider { get; private set; }

        public KMLLayerProvider ModuLayerProvider { get; private set; }

        /// <summary>
        /// The nav warnings file read as KML folders for the plan validator's look-ups; it has no
        /// layer on the globe (NavWarningsLayerProvider draws the warnings).
        /// </summary>
        public KMLLayerProvider NavWarningsKML { get; private set; }

        public PastTrackLayerProvider PastTrackLayerProvider { get; private set; }

        public DigitalPublicationsLayerProvider DigitalPublicationsLayerProvider { get; private set; }

        public HighlightAdorner HighlightAdorner { get; private set; }

        public AnnotationsAdorner AnnotationsAdorner { get; private set; }

        public SearchAdorner SearchAdorner { get; private set; }

        public AISAdorner AISAdorner { get; private set; }

        public WeatherAdorner WeatherAdorner { get; private set; }

        public BELRITIAProductCatalogueManager ProductCatalogueManager { get; private set; }

        public SearchResultsPanel SearchResultsPanel { get; private set; }

        public PlanValidationPanel PlanValidationPanel { get; private set; }

        public RoutePointPanel RoutePointPanel { get; private set; }

        public OrderBasket OrderBasket { get; private set; }

        public CrossTrackControl CrossTrackControl { get; private set; }

        public Instruments InstrumentsPanel { get; private set; }

        public AISGrid AISGrid { get; private set; }

        public ARPAGrid ARPAGrid { get; private set; }

        public TargetTrackingAdorner TargetTrackingAdorner { get; private set; }

        // ------------------------------------------------------------------------
        // Start

        private async void MainControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded is raised again whenever the control re-enters the visual tree.
            if (this.initialised)
            {
                return;
            }

            this.initialised = true;

            try
            {
                string rootDataFolder = AppConfig.Current.RootDataFolder;

                // --- the globe and its displays
                this.GlobeViewer = new GlobeViewer();
                this.uiRoot.Children.Insert(0, this.GlobeViewer);

                this.GlobeViewer.InitialiseBackGroundLayer();
                this.GlobeViewer.InitialiseS57ENCDisplay(rootDataFolder);
                // CM93 registers its cache with the cell loader that InitialiseSupportS101 creates.
                this.GlobeViewer.InitialiseSupportS101(rootDataFolder);
                await this.GlobeViewer.InitialiseCM93ENCDisplay(rootDataFolder);

                S100AppSettings s100AppSettings = new S100AppSettings(rootDataFolder);
                s100AppSettings.Load();

                // As on a licence change (MainWindow.LicenceUpdated): without the S-100 extensions
                // nothing of S-1xx is loaded by itself.
                if (!AppConfig.Current.IsS100ExtensionsEnabled)
                {
                    s100AppSettings.S101AutoLoad = s100AppSettings.S102AutoLoad = s100AppSettings.S104AutoLoad = s100AppSettings.S111AutoLoad = false;
                }

                this.GlobeViewer.S100AppSettings = s100AppSettings;
                AppConfig.Current.S100AppSettings = this.GlobeViewer.S100AppSettings;
                // The S-100 cell manager and the S-102 image cache read the same settings.
                this.GlobeViewer.S100CellManager.AppSettings = s100AppSettings;
                this.GlobeViewer.S100CellManager.S102DisplaySettings = s100AppSettings.S102DisplaySettings;
                S102Cache.S100AppSettings = s100AppSettings;
                this.GlobeViewer.SetTheme(AppConfig.Current.ENCTheme);

                // --- mouse and touch (each helper hooks the viewer's events itself)
                GlobePresenter presenter = this.GlobeController.GlobePresenter;
                this.mouseHelperDefault = new MouseHelperDefault(presenter);
                this.mouseHelperPan = new MouseHelperPan(presenter);
                this.mouseHelperEditRoute = new MouseHelperEditRoute(presenter);
                this.multiTouchHelperEditRoute = new MultiTouchHelperEditRoute(presenter);

                // --- the S-52 pens, brushes and symbols the adorners draw with
                AdornerHelper.PenProvider = (symbol, brushID) => ENCTheme.ScaledPen(symbol, brushID)();
                AdornerHelper.BrushProvider = (symbol, transparency) => ENCTheme.Brush(symbol, transparency)();
                AdornerHelper.OnGetWayPointPresenter = symbol => new SimpleSymbolPresenter(symbol, presenter);
                AdornerHelper.GetWayPointRotationPresenter = (symbol, rotationAngle) => new SimpleSymbolPresenter(symbol, rotationAngle, presenter);
                // Bearings drawn on the chart turn with it in head-up mode.
                AdornerHelper.ApplyHeadUpRotation = rotationAngle => InstrumentPanel.ApplyHeadUpRotation(rotationAngle);

                this.CreateInputAdorners(presenter);
                this.CreateToolControls();

                // --- layers, adorners and panels
                this.CreateLayerProviders();
                this.CreatePanels();

                // --- instruments
                await this.StartUpInstrumentsAsync();
            }
            catch (Exception exc)
            {
                new ExceptionHandler(exc);
            }

            this.InitialisationComplete?.Invoke();
        }

        /// <summary>
        /// The adorners the range/bearing, zoom box and annotation tools draw on, each with its
        /// mouse and touch helpers.
        /// </summary>
        private void CreateInputAdorners(GlobePresenter presenter)
        {
            RangeBearingAdorner rangeBearingAdorner = new RangeBearingAdorner(presenter);
            RangeBearingFromOwnShipAdorner rangeBearingFromOwnShipAdorner = new RangeBearingFromOwnShipAdorner(presenter);
            SelectionSquareAdorner selectionSquareAdorner = new SelectionSquareAdorner(presenter);
            this.AnnotationsAdorner = new AnnotationsAdorner(presenter) { DisplayAnnotationEditor = this.DisplayAnnotationEditor };

            this.GlobeViewer.Canvas.Add(rangeBearingAdorner);
            this.GlobeViewer.Canvas.Add(rangeBearingFromOwnShipAdorner);
            this.GlobeViewer.Canvas.Add(selectionSquareAdorner);
            this.GlobeViewer.Canvas.Add(this.AnnotationsAdorner);

            this.mouseHelperRangeBrg = new MouseHelperRangeBrg(presenter, rangeBearingAdorner);
            this.mouseHelperRangeBrgOwnShip = new MouseHelperRangeBrgOwnShip(presenter, rangeBearingFromOwnShipAdorner);
            this.multiTouchHelperRangeBrgOwnShip = new MuiltiTouchHelperRangeBrgOwnShip(presenter, rangeBearingFromOwnShipAdorner);
            this.mouseHelperZoomPanRightButton = new MouseHelperZoomPanRightButton(this.GlobeViewer, selectionSquareAdorner);
            this.mouseHelperEditAnnotations = new MouseHelperEditAnnotations(presenter, this.AnnotationsAdorner);
            this.multiTouchHelperEditAnnotation = new MultiTouchHelperEditAnnotation(presenter, this.AnnotationsAdorner);
        }

        /// <summary>
        /// Over the chart: the tool mode of each mouse and touch helper the start creates (Pan is
        /// the default mode), and zoom in and out. The right-drag zoom box sets its own mode.
        /// </summary>
        private void CreateToolControls()
        {
            ComboBox uiToolMode = new ComboBox() { DisplayMemberPath = "Key", SelectedValuePath = "Value" };
            uiToolMode.ItemsSource = new Dictionary<string, MouseToolMode>()
            {
                { "Pan", MouseToolMode.None },
                { "Edit route", MouseToolMode.RouteEdit },
                { "Range/bearing points", MouseToolMode.RangeBearingEventRaise },
                { "Range/bearing drag", MouseToolMode.RangeAndBearing },
                { "Range/bearing own ship", MouseToolMode.OwnShipBrgDist },
                { "Annotation", MouseToolMode.AnnotationEdit },
                { "Line", MouseToolMode.LineEdit },
                { "Position line", MouseToolMode.PositionLineEdit },
                { "Danger line", MouseToolMode.PlotDangerLine },
            };
            uiToolMode.SelectedValue = this.GlobeViewer.MouseToolMode;
            uiToolMode.SelectionChanged += (s, e) => this.GlobeViewer.MouseToolMode = (MouseToolMode)uiToolMode.SelectedValue;

            Button uiZoomIn = new Button() { Content = "+" };
            Button uiZoomOut = new Button() { Content = "-" };
            uiZoomIn.Click += (s, e) => this.GlobeController.ZoomIn();
            uiZoomOut.Click += (s, e) => this.GlobeController.ZoomOut();

            StackPanel uiTools = new StackPanel() { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Top };
            uiTools.Children.Add(uiToolMode);
            uiTools.Children.Add(uiZoomIn);
            uiTools.Children.Add(uiZoomOut);
            this.uiRoot.Children.Add(uiTools);
        }

        /// <summary>
        /// Opens the editor of the annotation point the annotation tool selected (right click).
        /// </summary>
        private void DisplayAnnotationEditor()
        {
            AnnotationPointPanel panel = new AnnotationPointPanel() { DataContext = this.AnnotationsAdorner.Annotations.SelectedAnnotationPoint };
            QuameroPopup.CreateButtonPopup(this.GlobeViewer, panel, "Annotation").IsOpen = true;
        }

        private void CreateLayerProviders()
        {
            this.ENCBordersLayerProvider = new ENCBordersLayerProvider(this.GlobeViewer) { SQLiteDBManager = this.SQLiteDBManager };
            this.PiracyLayerProvider = new PiracyLayerProvider(this.GlobeViewer);
            this.NavWarningsLayerProvider = new MSILayerProvider(this.GlobeViewer) { PenProvider = AdornerHelper.PenProvider };
            this.PastTrackLayerProvider = new PastTrackLayerProvider(this.GlobeViewer);
            this.DigitalPublicationsLayerProvider = new DigitalPublicationsLayerProvider(this.GlobeViewer);

            // The piracy and nav warnings providers add their layers in their constructors.
            this.ENCBordersLayerProvider.AddLayers();
            this.ENCBordersLayerProvider.ApplyConfig(AppConfig.Current);
            this.PastTrackLayerProvider.AddLayers();
            this.DigitalPublicationsLayerProvider.AddLayers();

            // The data files these layers show: <root>/Piracy/Piracy.XML, the newest
            // <root>/Navarea/NAVWARN_*.kml (read when the layer is made visible) and the drilling
            // rigs in <root>/Navarea/MODU.KML.
            string rootDataFolder = AppConfig.Current.RootDataFolder;
            string navAreaFolder = Path.Combine(rootDataFolder, "Navarea");
            this.PiracyLayerProvider.LoadFromFile(Path.Combine(rootDataFolder, "Piracy", "Piracy.XML"));
            if (Directory.Exists(navAreaFolder))
            {
                this.NavWarningsLayerProvider.FilePath = Directory.GetFiles(navAreaFolder, "NAVWARN_*.kml").LastOrDefault() ?? string.Empty;
            }

            this.NavWarningsKML = new KMLLayerProvider(null);
            if (File.Exists(this.NavWarningsLayerProvider.FilePath))
            {
                this.NavWarningsKML.LoadFromFile(this.NavWarningsLayerProvider.FilePath);
            }

            this.ModuLayerProvider = new KMLLayerProvider(this.GlobeController.TheGlobe);
            if (File.Exists(Path.Combine(navAreaFolder, "MODU.KML")))
            {
                this.ModuLayerProvider.LoadFromFile(Path.Combine(navAreaFolder, "MODU.KML"));
            }

            SkiaHelperExtensions skiaHelper = new SkiaHelperExtensions(this.GlobeViewer.S100_DatabaseManager, this.GlobeController.GlobePresenter);
            this.HighlightAdorner = new HighlightAdorner(this.GlobeController.GlobePresenter, skiaHelper);
            this.GlobeViewer.Canvas.Add(this.HighlightAdorner);

            // The pick report's position ring and the AIS Hub vessels it found (SearchResultsPanel).
            this.SearchAdorner = new SearchAdorner(this.GlobeController.GlobePresenter);
            this.AISAdorner = new AISAdorner(this.GlobeController.GlobePresenter);
            this.GlobeViewer.Canvas.Add(this.SearchAdorner);
            this.GlobeViewer.Canvas.Add(this.AISAdorner);

            // Weather stores and overlay images live under <root>/Weather.
            WorldWeather.WorkingFolder = Path.Combine(AppConfig.Current.RootDataFolder, "Weather");
            // The layers the settings switch on, at the first forecast time of <root>/Weather/World.Grb.
            this.WeatherAdorner = new WeatherAdorner(this.GlobeController.GlobePresenter)
            {
                WorkingFolder = WorldWeather.WorkingFolder,
                IsShowing = true,
                DisplayWindLayer = AppConfig.Current.WeatherEnableWind,
                DisplayRainLayer = AppConfig.Current.WeatherEnableRain,
                DisplayPressureLayer = AppConfig.Current.WeatherEnablePressure,
                DisplaySwellLayer = AppConfig.Current.WeatherEnableSwell,
                DisplayTemperatureLayer = AppConfig.Current.WeatherEnableTemperature,
                OnGetPixelPoint = point => this.GlobeController.GlobePresenter.GetPixelPoint(new GPoint(point.X, point.Y)),
                SelectedForecast = WorldWeather.Singleton.Store.ForecastTimes?.FirstOrDefault() as Tortedex.GribCS.Grib2.Grib2Record,
            };
            this.GlobeViewer.Canvas.Add(this.WeatherAdorner);
            // Its rain, temperature, swell and wind images (Images/<layer>_<hour>.webp) are made from World.Grb.
            if (File.Exists(Path.Combine(WorldWeather.WorkingFolder, "World.Grb")))
            {
                this.GenerateWeatherOverlays();
            }

            // The tracks of the storms of <root>/Weather/storm_warnings.json, and each storm's marker
            // and name where it stands at the weather's current time.
            StormWarningsAdorder stormWarningsAdorder = new StormWarningsAdorder(this.GlobeController.GlobePresenter) { Display = true };
            stormWarningsAdorder.HandleCurrentTimestampChange(WorldWeather.Singleton.Timestamp);
            this.GlobeViewer.Canvas.Add(stormWarningsAdorder);

            // The publication catalogues (<root>/Catalogues) that the order basket and the plan
            // validator read through TheBELRITIAProductCatalogueManager.
            this.ProductCatalogueManager = new BELRITIAProductCatalogueManager(AppConfig.Current.RootDataFolder);
        }

        /// <summary>
        /// Writes the weather overlay images of each forecast time of World.Grb, then redraws the chart.
        /// </summary>
        private async void GenerateWeatherOverlays()
        {
            try
            {
                await new WeatherImageGenerator(WorldWeather.WorkingFolder).GenerateWeatherOverlays();
                this.GlobeController.GlobePresenter.RefreshLayers();
            }
            catch (Exception exc)
            {
                new ExceptionHandler(exc);
            }
        }

        /// <summary>
        /// Each Drasavo.UI.Components panel gets the globe, database and layer objects it reads.
        /// </summary>
        private void CreatePanels()
        {
            this.SearchResultsPanel = new SearchResultsPanel()
            {
                GlobeController = this.GlobeController,
                ENCManager = this.GlobeViewer.ENCManager,
                CellDataModelLoader = this.GlobeViewer.CellDataModelLoader,
                HighlightAdorner = this.HighlightAdorner,
                PiracyLayerProvider = this.PiracyLayerProvider,
                NavWarningsLayerProvider = this.NavWarningsLayerProvider,
                ModuLayerProvider = this.ModuLayerProvider,
            };
            // A right click on the chart picks there: the pick report searches that point.
            this.mouseHelperPan.OnTryDisplayItem = position => this.SearchResultsPanel.SearchPoint = position.Point;

            this.PlanValidationPanel = new PlanValidationPanel(this.ActualHeight, AppConfig.Current.IsEcdisMode)
            {
                PlanValidator = new QuameroPlanValidator(this.GlobeViewer.CellDataModelLoader, this.GlobeViewer.ENCManager, this.SQLiteDBManager, AppConfig.Current, this.NavWarningsKML, this.ModuLayerProvider),
                ENCManager = this.GlobeViewer.ENCManager,
                ENCBordersLayerProvider = this.ENCBordersLayerProvider,
                SQLiteDBManager = this.SQLiteDBManager,
                SQLDBManager = this.SQLiteDBManager,
                MoveTo = position => this.GlobeController.GlobePresenter.RecentreGeographic(new GPoint(position.Longitude, position.Latitude), true),
            };

            this.RoutePointPanel = new RoutePointPanel() { GlobeController = this.GlobeController, ENCManager = this.GlobeViewer.ENCManager };

            this.OrderBasket = new OrderBasket()
            {
                ENCBordersLayerProvider = this.ENCBordersLayerProvider,
                SQLDBManager = this.SQLiteDBManager,
            };

            this.uiSidePanels.Items.Add(new TabItem() { Header = "Search", Content = this.SearchResultsPanel });
            this.uiSidePanels.Items.Add(new TabItem() { Header = "Validation", Content = this.PlanValidationPanel });
            this.uiSidePanels.Items.Add(new TabItem() { Header = "Route point", Content = this.RoutePointPanel });
            this.uiSidePanels.Items.Add(new TabItem() { Header = "Basket", Content = this.OrderBasket });
            this.AddChartPanels();
            this.uiSidePanels.SelectionChanged += (s, e) => this.HideTitleBarPanels?.Invoke();
        }

        /// <summary>
        /// The chart, route and settings panels of Drasavo.UI.Components (MainControl.ChartPanels.cs).
        /// </summary>
        partial void AddChartPanels();

        /// <summary>
        /// The instrument panels of Drasavo.UI.Components (MainControl.InstrumentPanels.cs), once the instruments run.
        /// </summary>
        partial void AddInstrumentPanels();

        // ------------------------------------------------------------------------
        // Instruments

        /// <summary>
        /// Builds and starts the instrument panel when the licence enables instruments; otherwise
        /// TheInstrumentPanel stays null, which every caller checks.
        /// </summary>
        public async Task StartUpInstrumentsAsync()
        {
            if (!AppConfig.Current.IsInstrumentsEnabled)
            {
                return;
            }

            string rootDataFolder = AppConfig.Current.RootDataFolder;

            // The voyage plan's hooks (log book, cross-track zone, anchor position, routes, RTZ
            // import); then the event log at <root>/Database/Eventlog.db, the track replay and
            // QuameroSync of the panel.
            BindingHelper.BindVoyagePlanToInstrumentsPanel();
            // The self-centring device recentres the chart on the own ship.
            InstrumentPanel instrumentPanel = new InstrumentPanel(this.SQLiteDBManager,
                point => this.Dispatcher.Invoke(() => this.GlobeController.GlobePresenter.RecentreGeographic(point, true)));
            instrumentPanel.Initialise(rootDataFolder, AppConfig.Current.IsEcdisMode, AppConfig.Current.IsInterMarine, AppConfig.Current.IsWecdisEnabled);
            // Head-up turns the chart to the heading; its reset turns it back north-up.
            instrumentPanel.InitialAutoRotate = instrumentPanel.AutoRotate = () => this.RotateChart(InstrumentPanel.ApplyHeadUpRotation(0d));
            instrumentPanel.AutoRotateReset = () => this.RotateChart(0d);
            // The chart database's cell search, which StartUpRouteMonitoringDevice hands to the route monitor.
            instrumentPanel.FindByBounds = bounds => this.SQLiteDBManager.FindByBounds(bounds).Select(this.SQLiteDBManager.GetENC).ToList();
            BindingHelper.BindInstrumentsPanel(instrumentPanel);

            // Routers, sensors and loggers open sockets and ports: kept off the UI thread.
            await Task.Run(() => instrumentPanel.StartUP());
            // Route monitoring looks ahead over the cells of the chart database and the ENC cache,
            // as far as the route monitor settings say.
            if (instrumentPanel.RouteMonitoring != null)
            {
                instrumentPanel.RouteMonitoring.DBM = this.SQLiteDBManager;
                instrumentPanel.RouteMonitoring.Cache = this.GlobeViewer.ENCManager?.Cache;
                instrumentPanel.RouteMonitoring.LookAheadUsingTime = AppConfig.Current.RouteMonitorLookAheadUsingTime;
                instrumentPanel.RouteMonitoring.LookAheadMinutes = AppConfig.Current.RouteMonitorLookAheadTime;
                instrumentPanel.RouteMonitoring.LookAheadDistance = AppConfig.Current.RouteMonitorLookAheadDistance;
                instrumentPanel.RouteMonitoring.ProximityLimit = AppConfig.Current.RouteMonitorProximityLimit;
            }

            // AIS/ARPA targets on the chart; the AIS and ARPA grids redraw it through TheAdorner.
            this.TargetTrackingAdorner = new TargetTrackingAdorner(this.GlobeController.GlobePresenter, instrumentPanel);
            this.GlobeViewer.Canvas.Add(this.TargetTrackingAdorner);

            if (this.CrossTrackControl == null)
            {
                this.CrossTrackControl = new CrossTrackControl();
                this.InstrumentsPanel = new Instruments()
                {
                    StartupVDR = this.StartUpVDR,
                    ShutdownVDR = this.ShutDownVDR,
                    StartupRadar = () => InstrumentPanel.TheInstrumentPanel?.StartUpRadarVideoDisplay(),
                    ShutdownRadar = () => InstrumentPanel.TheInstrumentPanel?.ShutDownRadarVideoDisplay(),
                };
                this.AISGrid = new AISGrid();
                this.ARPAGrid = new ARPAGrid();

                this.uiSidePanels.Items.Add(new TabItem() { Header = "Cross track", Content = this.CrossTrackControl });
                this.uiSidePanels.Items.Add(new TabItem() { Header = "Instruments", Content = this.InstrumentsPanel });
                this.uiSidePanels.Items.Add(new TabItem() { Header = "AIS", Content = this.AISGrid });
                this.uiSidePanels.Items.Add(new TabItem() { Header = "ARPA", Content = this.ARPAGrid });
                this.AddInstrumentPanels();
            }

            this.CrossTrackControl.Bind();
        }

        /// <summary>
        /// The head-up device calls this from its timer: the chart is turned on the UI thread.
        /// </summary>
        private void RotateChart(double worldRotation)
        {
            this.Dispatcher.Invoke(() =>
            {
                this.GlobeController.GlobePresenter.WorldRotation = worldRotation;
                this.GlobeController.GlobePresenter.RefreshLayers();
            });
        }

        public void ShutDownInstruments()
        {
            this.ShutDownVDR();

            if (this.TargetTrackingAdorner != null)
            {
                this.GlobeViewer.Canvas.Remove(this.TargetTrackingAdorner);
                this.TargetTrackingAdorner = null;
            }

            if (InstrumentPanel.TheInstrumentPanel != null)
            {
                InstrumentPanel.TheInstrumentPanel.ShutDown();
                InstrumentPanel.TheInstrumentPanel = null;
            }
        }

        /// <summary>
        /// Sends the chart image (RetreiveImage, the main window's screen grab) to the VDR on the
        /// first retransmit group the instruments panel offers.
        /// </summary>
        private void StartUpVDR()
        {
            this.ShutDownVDR();

            this.vdrImageCapture = new VDRImageCapture(VDRImageIntervalMs, AppConfig.Current.RootDataFolder)
            {
                RetreiveImage = () => this.RetreiveImage?.Invoke(),
            };
            this.vdrImageCapture.InitialiseConnection(VDRImageCapture.VDRRetransmitIPAddressRange[0], VDRImageCapture.VDRRetransmitPortRange[0]);
        }

        private void ShutDownVDR()
        {
            if (this.vdrImageCapture != null)
            {
                this.vdrImageCapture.ShutDown();
                this.vdrImageCapture.Dispose();
                this.vdrImageCapture = null;
            }
        }

        /// <summary>
        /// Lists the alarms the instrument panel holds in a window of its own.
        /// </summary>
        public void DisplayAlarmsPopup()
        {
            this.HideTitleBarPanels?.Invoke();

            ListBox alarms = new ListBox();
            if (InstrumentPanel.TheInstrumentPanel != null && InstrumentPanel.TheInstrumentPanel.AlarmPanel != null)
            {
                alarms.ItemsSource = InstrumentPanel.TheInstrumentPanel.AlarmPanel.Alarms;
            }

            Window window = new Window() { Title = "Alerts", Content = alarms, Width = 480, Height = 360, Owner = Window.GetWindow(this) };
            window.Show();
        }

        // ------------------------------------------------------------------------
        // Licence

        /// <summary>
        /// Asks the licence service for the licence of this machine and reports the answer. The
        /// stored licence is not changed here.
        /// </summary>
        public void CheckLicenceOnline()
        {
            try
            {
                string licence = this.GlobeViewer.GetLicence();
                MessageBox.Show(string.IsNullOrEmpty(licence) ? "No licence found online." : "A licence is available online.", "Licence");
            }
            catch (Exception exc)
            {
                new ExceptionHandler(exc, "Licence check failed");
            }
        }

        /// <summary>
        /// Fetches the licence of this machine from the licence service and stores it; the
        /// licence gates read it from AppConfig.
        /// </summary>
        public void GetLicenceOnline()
        {
            try
            {
                string licence = this.GlobeViewer.GetLicence();
                if (!string.IsNullOrEmpty(licence))
                {
                    AppConfig.Current.S63Licence = ByteArrayConverter.StringToByteArray(licence);
                }
            }
            catch (Exception exc)
            {
                new ExceptionHandler(exc, "Licence download failed");
            }
        }

        // ------------------------------------------------------------------------
        // Resets after a licence change

        public void ResetENCManager()
        {
            this.GlobeViewer.InitialiseS57ENCDisplay(AppConfig.Current.RootDataFolder);
            this.GlobeController.GlobePresenter.RefreshLayers();
        }

        /// <summary>
        /// The digital publication (PRIRORIO) layers are built again for the new licence.
        /// </summary>
        public void RefreshPRIRORIO()
        {
            this.DigitalPublicationsLayerProvider.ClearLayer();
            this.DigitalPublicationsLayerProvider.AddLayers();
            this.GlobeController.GlobePresenter.RefreshLayers();
        }

        public void ResetUserInterface()
        {
            this.GlobeViewer.SetTheme(AppConfig.Current.ENCTheme);
            this.CrossTrackControl?.Bind();
            this.GlobeController.GlobePresenter.RefreshLayers();
        }

        /// <summary>
        /// Event handler for GlobeViewer.MouseToolModeChanged: a new tool closes the title bar's
        /// popups.
        /// </summary>
        public void MouseModeChanged(object sender, EventArgs e)
        {
            this.HideTitleBarPanels?.Invoke();
        }
    }
}
