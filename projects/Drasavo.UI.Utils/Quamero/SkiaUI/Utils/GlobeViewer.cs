/*
 * Hosts a globe view and attaches chart data sources to it. The constructor builds the canvas and
 * the GlobeController, and the Initialise methods then add a world base map with a no-data
 * overlay, an S-57 database with its ENCManager, CM-93 cells, and S-100/S-101 support. The S-57
 * setup must come first, because InitialiseSupportS101, ENDSClient and ENCVolumeLoader read
 * DBManager. Several managers are created lazily on first property access and keep the
 * collaborators that existed at that moment. SetTheme clears the ENC cache, switches ENCTheme and
 * refreshes the layers, while the no-data layer updates its own brush from ENCTheme.ThemeChanged.
 */
using System;
using System.IO;
using System.Threading.Tasks;

using Drasavo.Data;
using Drasavo.Data.DownLoad;
using Drasavo.Data.ENC;
using Drasavo.Data.ENC.OEMProcesses;
using Drasavo.Data.ENC.SQLDB;
using Drasavo.Data.General;
using Drasavo.Data.S52;
using Drasavo.Data.Utils;

using Quamero.Data.CM93.Encryption;
using Quamero.Data.CM93.OEMProcesses;
using Quamero.Data.ENC.Sqlite;
using Quamero.Data.IHO.Model;
using Quamero.Data.S100;
using Quamero.Data.S100.Common;
using Quamero.Ends.WebClient;

using Quamero.GlobeViewer.GlobeView;
using static Quamero.GlobeViewer.GlobeView.GlobeData;


using Quamero.Media;

using Quamero.SkiaUI.CM93CellProvider;
using Quamero.SkiaUI.GlobeViewer;
using Quamero.SkiaUI.S57ENCProvider;
using Quamero.SkiaUI.S101ENCProvider;
using Quamero.SkiaUI.Utils.S100;

using SkiaSharp;

namespace Quamero.SkiaUI.Utils
	{
	public partial class GlobeViewer : IS100GlobeViewerRoute, IS100GlobeViewer, IGlobeViewer
		{
		/// <summary>
		/// Set only by InitialiseSupportS101; until then S100_DatabaseManager returns null.
		/// </summary>
		S100_DatabaseManager s100_DatabaseManager;
		CellDataModelLoader loader;
		EndsManager ends;
		ENCVolumeLoader encVolumeLoader;
		S57DBManager dBManager;
		SencCompiler compiler;
		ENCManager encManager;
		S100CellManager s100CellManager;
		S101ENCManager s101ENCManager;
		/// <summary>
		/// Kept so ENCTheme_ThemeChanged can swap the brush of the no-data polygon after a theme
		/// change.
		/// </summary>
		SkiaGlobeObjectPresenter NoDataPresenter;
		Layer noDataLayer;
		IGlobeCanvas globeCanvas;
		MouseToolMode mouseToolMode;

		/// <summary>
		/// Creates the canvas and a GlobeController bound to this viewer, then runs InitialiseView.
		/// The chart subsystems stay empty until the Initialise methods are called.
		/// </summary>
		public GlobeViewer()
			{
			globeCanvas = new GlobeCanvas();
			GlobeController = new GlobeController(this);
			InitialiseView();
			}

		public IGlobeCanvas Canvas => globeCanvas;
		public IResourceCache ResourceCache => Canvas.ResourceCache;
		
		public MouseToolMode MouseToolMode
			{
			get => mouseToolMode;
			// Every assignment calls OnMouseToolModeChanged, even when the value is unchanged.
			set
				{
				mouseToolMode = value;
				OnMouseToolModeChanged();
				}
			}

		public double Height { get; set; }
		public double Width { get; set; }
		public double VisibleHeight { get; set; }
		public double VisibleWidth { get; set; }
		public double UIOffsetX { get; set; }
		public bool AnimationIsRunning { get; set; }
		public GlobeController GlobeController { get; set; }
		public ENCManager ENCManager => encManager;

		public S57DBManager DBManager
			{
			get => dBManager;
			}

		public CM93CellManager CM93CellManager { get; private set; }

		public S100AppSettings S100AppSettings { get; set; }

		/// <summary>
		/// With includeBaseMap false nothing is created; otherwise the no-data layer is added
		/// before the GSHHS base map.
		/// </summary>
		public void InitialiseBackGroundLayer(bool includeBaseMap = true)
			{
			if (includeBaseMap)
				{
				CreateNoDataLayer();
				CreateBaseMap();
				}
			}

		/// <summary>
		/// Opens the S-57 database in workingFolder and runs its compiler, then creates the
		/// ENCManager with its layers and turns on auto-loading. If creating the ENCManager throws,
		/// it stays null and the last two steps are skipped.
		/// </summary>
		public void InitialiseS57ENCDisplay(string workingFolder)
			{
			dBManager = InitialiseSQLDB(workingFolder);
			// The database's compiler, which the downloaders and QuameroSync reach through it.
			compiler = new SencCompiler(dBManager);
			compiler.Run(false);
			var locEncManager = CreateENCManager(dBManager);
			locEncManager?.AddLayers();
			InitialiseENCAutoLoadSubSystem();
			}

		public async Task InitialiseCM93ENCDisplay(string workingFolder, OEMConfig config = null)
			{
			string cm93Root = Path.Combine(workingFolder, "CM93");

			// A caller-supplied config is used only when it has a SystemId. Otherwise a User.usr
			// key in the CM93 folder is preferred, and a managed ID is generated when no key file
			// exists.
			if (config == null || config.SystemId == null)
				{
				string usrKeyPath = Path.Combine(cm93Root, "User.usr");
				if (File.Exists(usrKeyPath))
					{
					DrasavoLogger.LogInformation("Using existing CM-93 user key");
					// The key file is closed when the if block ends, after the config has been
					// read from it.
					using var file = File.OpenRead(usrKeyPath);
					config = OEMConfig.InitialiseFromKey(file);
					}
				else
					{
					DrasavoLogger.LogInformation("Generating default internal managed CM-93 licence ID");
					config = OEMConfig.InitialiseManagedId("quamero", 0);
					}
				}

			LicenceManager licenceManager = CM93Licences.FindLicences(cm93Root);
			// The CM-93 catalogue lives in its own CM93/CM93.db, under a database manager separate
			// from the S-100 one held in the field.
			S100_DatabaseReadWriter db = new S100_DatabaseReadWriter(Path.Combine(cm93Root, "CM93.db"));
			var itemFactory = new CM93DataItemFactory(licenceManager);
			var segment = new DatabaseSegment(db, itemFactory, new string[] { "CM93" });
			var dbManager = new S100_DatabaseManager(workingFolder);
			dbManager.AddSegment(segment);
			// Awaited, so the segment is loaded before the cache and cell manager are created.
			await segment.Load(dbManager);

			var s52Options = ENCManager.S52Options;

			var cm93Cache = new CM93Cache(config, licenceManager, cm93Root);
			CellDataModelLoader.LoaderDictionary["CM93"] = cm93Cache;

			CM93CellManager = new CM93CellManager(GlobeController, cm93Cache, dbManager, s52Options);
			CM93CellManager.AutoLoad = true;
			}

		/// <summary>
		/// Any exception from switching the theme, notifying adorners or refreshing layers goes to
		/// ExceptionHandler and is not rethrown.
		/// </summary>
		public void SetTheme(string themeName)
			{
			if (ENCManager != null)
				{
				//clear the cache so symbols get redrawn with new colours
				ENCManager.Cache.Clear(); 
				}

			try
				{
				ENCTheme.ActiveTheme = themeName;
				AdornerHelper.OnThemeChange?.Invoke(themeName);
				GlobeController.LayerManager.RefreshLayers();
				}
			catch (Exception e)
				{
				new ExceptionHandler(e, "Error setting ENC Theme");
				}
			}

		public S100_DatabaseManager S100_DatabaseManager
			{
			get => s100_DatabaseManager;

			}

		public S101ENCManager S101ENCManager
			{
			get
				{
				if (s101ENCManager == null)
					{
					// Built on first access with the S100_DatabaseManager and ENCManager current
					// at that moment. Reading it before InitialiseSupportS101 passes a null
					// database manager in, and later initialisation does not replace it.
					s101ENCManager = new Quamero.SkiaUI.S101ENCProvider.S101ENCManager(GlobeController,S100_DatabaseManager,ENCManager);
					}

				return s101ENCManager;
				}
			}

		public S100CellManager S100CellManager
			{
			get
				{
				if (s100CellManager == null)
					{
					// Reading this also creates S101ENCManager if it does not exist yet.
					s100CellManager = new S100CellManager(GlobeController, S101ENCManager,ENCManager,true);
					}

				return s100CellManager;
				}
			}


		public S101ENCManager InitialiseSupportS101(string workingFolder)
			{
			// Requires InitialiseS57ENCDisplay first, because DBManager is dereferenced below and
			// ENCManager is passed on to the S-101 and S-100 managers.
			s100_DatabaseManager = new S100_DatabaseManager(workingFolder);
			// The S-100 datasets of earlier runs (S100/S100.db), read in the background; the
			// frames drawn before the read ends show none of them.
			s100_DatabaseManager.AddSegment(new DatabaseSegment(new S100_DatabaseReadWriter(S100Paths.DbPath(workingFolder)), null, S100Paths.S100Products));
			// Load is not awaited; if it faults, the continuation passes the exception to
			// ExceptionHandler.
			s100_DatabaseManager.Load().ContinueWith(t => new ExceptionHandler(t.Exception), TaskContinuationOptions.OnlyOnFaulted);
			// From here on, S-57 deletions, inserts and updates in the S-57 database are forwarded
			// to the S-100 database manager.
			DBManager.OnDeleteS57 = s100_DatabaseManager.DeleteS57;
			DBManager.OnUpdateInsertS57 = s100_DatabaseManager.AddOrUpdateS57;

			// Building the loader forces creation of S101ENCManager and S100CellManager, now with
			// the database manager set above.
			loader = new CellDataModelLoader(S101ENCManager, ENCManager,S100CellManager);
			// Each call adds another subscription, so calling this method twice makes the loader
			// handle each event twice.
			GlobeController.GlobePresenter.OnClearENCFindByBounds += loader.ClearENCFindByBounds;
			GlobeController.GlobePresenter.OnFindByCellsBounds += loader.FindByCellsBounds;
			return S101ENCManager;
			}

		/// <summary>
		/// Null until InitialiseSupportS101 has run.
		/// </summary>
		public CellDataModelLoader CellDataModelLoader => loader;

		/// <summary>
		/// Created on first access over DBManager, so the S57 display must be initialised first. It
		/// reads the vessel data site of the settings (AppConfig.VesselDataUri).
		/// </summary>
		public EndsManager ENDSClient
			{
			get
				{
				if (ends == null)
					ends = new EndsManager(DBManager) { VesselDataUri = Drasavo.UI.Utils.AppConfig.Current.VesselDataUri };

				return ends;
				}
			}

		/// <summary>
		/// Both go through ENDSClient, which creates the EndsManager on first use.
		/// </summary>
		public string GetLicence()
			=> ENDSClient.GetLicence();

		public string GetUPN()
			=> ENDSClient.GetUPN();

		public ENCVolumeLoader ENCVolumeLoader
			{
			get
				{
				// Built once from DBManager's volume loader; both import methods below share it.
				if (encVolumeLoader == null)
					encVolumeLoader = new ENCVolumeLoader(DBManager.VolumeLoader, DBManager, "", false);
				return encVolumeLoader;
				}
			}

		public void ImportS57PermitsFile(string fileName)
			=> ENCVolumeLoader.ImportPermits(fileName, true, true);

		public void ImportS57(string folder)
			=> ENCVolumeLoader.ImportDiskVolume(folder, 0, null);

		/// <summary>
		/// The null check makes the body run once, so the layer is added and ThemeChanged is
		/// subscribed only on the first call. The layer is visible from scale 0 to 1000000000.
		/// </summary>
		void CreateNoDataLayer()
			{
			if (noDataLayer == null)
				{
				noDataLayer = new Layer("ENC no-data layer")
					{
					ViewScaleMin = 0,
					ViewScaleMax = 1000000000,
					};

				var polygon = MakeWorldCoveragePolygon();
				var brush = ENCTheme.Pattern("NODATA03", S52Blue.PILBL1).Invoke();
				NoDataPresenter = new SkiaGlobeObjectPresenter(brush);
				// The polygon draws through NoDataPresenter, so a new brush on the presenter
				// changes its fill.
				polygon.Presenter = NoDataPresenter;
				noDataLayer.AddPolygon(polygon);

				GlobeController.TheGlobe.AddLayer(noDataLayer);
				ENCTheme.ThemeChanged += ENCTheme_ThemeChanged;
				}
			}

		void ENCTheme_ThemeChanged(string newTheme)
			{
			NoDataPresenter.Brush = ENCTheme.Pattern("NODATA03", S52Blue.PILBL1).Invoke();
			}

		/// <summary>
		/// A rectangle with corners at ±85 and ±180, closed by ToClosedPolyline, so it stops short
		/// of ±90.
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
		/// Does nothing when the controller has no GSHHS provider, leaving IsWorldMapVisible as it
		/// was.
		/// </summary>
		void CreateBaseMap()
			{
			if (GlobeController.GSHHSLayerProvider != null)
				{
				GlobeController.GSHHSLayerProvider.DefaultInitialisation();

				GlobeController.IsWorldMapVisible = true;
				}
			}

		/// <summary>
		/// The first successful call keeps its manager, and later calls return it and ignore their
		/// argument. If the constructor throws, the error goes to ExceptionHandler and null is
		/// returned, so callers must allow for null.
		/// </summary>
		ENCManager CreateENCManager(S57DBManager dBManager)
			{
			if (encManager == null)
				{
				S63Value s63Value = new S63Value(S63ProtectionScheme.HWID);

				try
					{
					encManager = new ENCManager(GlobeController, dBManager, s63Value, true);
					encManager.SetQueryPresenter(GlobeController.GlobePresenter);
					}
				catch (Exception e)
					{
					new ExceptionHandler(e, "Error creating ENCManager");
					}
				}

			return encManager;
			}

		/// <summary>
		/// Skipped entirely when no ENCManager exists. Otherwise it turns on every listed category
		/// and text group and sets the Paper point table and the Symbolised area table.
		/// Auto-loading is enabled only after all the options are set.
		/// </summary>
		void InitialiseENCAutoLoadSubSystem()
			{
			if (ENCManager != null)
				{
				ENCManager.ENCOptions.CategoryVisibility.Standard.IsVisible = true;
				ENCManager.ENCOptions.CategoryVisibility.DryingLine.IsVisible = true;
				ENCManager.ENCOptions.CategoryVisibility.BuoysBeaconsEtc.IsVisible = true;
				ENCManager.ENCOptions.CategoryVisibility.BoundariesAndLimits.IsVisible = true;
				ENCManager.ENCOptions.CategoryVisibility.ProhibitedAndRestrictedAreas.IsVisible = true;
				ENCManager.ENCOptions.CategoryVisibility.ChartScaleBoundaries.IsVisible = true;
				ENCManager.ENCOptions.CategoryVisibility.CautionaryNotes.IsVisible = true;

				ENCManager.ENCOptions.CategoryVisibility.ShipsRoutingSystemsAndFerryRoutes.IsVisible = true;
				ENCManager.ENCOptions.CategoryVisibility.ArchipelagicSeaLanes.IsVisible = true;
				ENCManager.ENCOptions.CategoryVisibility.MiscellaneousStandard.IsVisible = true;
				ENCManager.ENCOptions.CategoryVisibility.UnknownObjects.IsVisible = true;

				ENCManager.ENCOptions.CategoryVisibility.Other.IsVisible = true;
				ENCManager.ENCOptions.CategoryVisibility.SpotSoundings.IsVisible = true;
				ENCManager.ENCOptions.CategoryVisibility.SubmarineCablesAndPipelines.IsVisible = true;
				ENCManager.ENCOptions.CategoryVisibility.IsolatedDangers.IsVisible = true;
				ENCManager.ENCOptions.CategoryVisibility.MagneticVariation.IsVisible = true;
				ENCManager.ENCOptions.CategoryVisibility.DepthContour.IsVisible = true;
				ENCManager.ENCOptions.CategoryVisibility.Seabed.IsVisible = true;
				ENCManager.ENCOptions.CategoryVisibility.Tidal.IsVisible = true;
				ENCManager.ENCOptions.CategoryVisibility.MiscellaneousOther.IsVisible = true;
				ENCManager.ENCOptions.CategoryVisibility.MetaFeatures.IsVisible = true;

				ENCManager.ENCOptions.TextGroupVisibility.Important.IsVisible = true;
				ENCManager.ENCOptions.TextGroupVisibility.OtherText.IsVisible = true;

				ENCManager.ENCOptions.DisplayNationalLanguage = true;

				// defaults
				ENCManager.ActivePointTable = "Paper";
				ENCManager.ActiveAreaTable = "Symbolised";

				// This is true with the area table chosen above; it is evaluated only here and
				// does not follow later changes to ActiveAreaTable.
				ENCManager.ENCOptions.CategoryVisibility.SymbolisedAreaBoundaries.IsVisible =
					ENCManager.ActiveAreaTable == "Symbolised";

				ENCManager.ENCOptions.ScaminOverride = true;
				ENCManager.ENCOptions.FULL_SECTORS.IsVisible = true;

				ENCManager.ENCOptions.SymboliseOverScaleRegions = true; //Symbolized over scale regions
				ENCManager.ENCOptions.CategoryVisibility.InfoSymbols.IsVisible = true; //full info symbols
				ENCManager.ENCOptions.CategoryVisibility.DocumentSymbols.IsVisible = true; //Document symbols

				ENCManager.ENCOptions.HighlightDateDependent = true;
				ENCManager.ENCOptions.HighlightUpdates = true;

				ENCManager.ENCOptions.CategoryVisibility.IsolatedDangerInShallowWater.IsVisible = true;

				ENCManager.AutoLoad = true;
				}
			}

		}
	}
