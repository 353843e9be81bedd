using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using Drasavo.ADPSDK;
using Drasavo.Data.ENC;
using Drasavo.Data.ENC.SQLDB;
using Drasavo.Data.Navigation;
using Drasavo.IO.NMEA.Instruments;
using Drasavo.RoutingDB;
using Drasavo.UI.Components;
using Drasavo.UI.Components.PropertiesPanel;
using Drasavo.UI.Utils;
using Drasavo.UI.Utils.Adorners;
using Drasavo.UI.Utils.HelperClasses;
using Drasavo.UI.Utils.LayerProviders;
using Drasavo.UI.Utils.SkiaUI.MouseHandling;
using Drasavo.UI.Utils.SkiaUI.MultiTouchHandling;
using Drasavo.WPFComponents.GlobeView.Adorners;

using Quamero.SkiaUI.GlobeViewer;
using Quamero.UI.Utils.SkiaUI.MouseHandling;
using Quamero.UI.Utils.SkiaUI.MultiTouchHandling;

namespace Quamero.UI.ECDISComponents
{
    using VoyagePlan = global::Drasavo.Data.VoyagePlan.VoyagePlan;
    using LogbookItem = global::Drasavo.Data.VoyagePlan.LogbookItem;
    using DBManager = global::Drasavo.Data.VoyagePlan.DB.DBManager;
    using PassagePlan = global::Drasavo.Data.VoyagePlan.DB.PassagePlan;
    using PlanPhase = global::Drasavo.Data.VoyagePlan.PlanPhase;

    /// <summary>
    /// The chart, route, plan and settings panels of Drasavo.UI.Components, each with the objects its code reads.
    /// Panels that edit one item (a line, a log book entry, a route point …) are shown with the
    /// current item as their DataContext, looked up each time their tab is selected, and stay
    /// empty while there is no such item.
    /// </summary>
    public partial class MainControl
    {
        // ------------------------------------------------------------------------
        // Private Fields

        private LineAdorner lineAdorner;
        private PositionLineAdorner positionLineAdorner;
        private ManualFixAdorner manualFixAdorner;
        private DangerLineAdorner dangerLineAdorner;
        private MouseHelperEditLine mouseHelperEditLine;
        private MultiTouchHelperEditLine multiTouchHelperEditLine;
        private MouseHelperPositionLine mouseHelperPositionLine;
        private MuiltiTouchHelperPositionLine multiTouchHelperPositionLine;
        private MouseHelperDangerLines mouseHelperDangerLines;
        private MultiTouchHelperDangerLine multiTouchHelperDangerLine;

        // ------------------------------------------------------------------------
        // Properties

        public PortLayerProvider PortLayerProvider { get; private set; }

        // ------------------------------------------------------------------------
        // Panels

        partial void AddChartPanels()
        {
            GlobePresenter presenter = this.GlobeController.GlobePresenter;

            // --- the voyage plan the plan panels read: the plan of AppConfig.CurrentVoyagePlan,
            // else the newest stored plan, else a new one
            if (VoyagePlan.CurrentPlan == null)
            {
                PassagePlan stored = DBManager.Manager.PassagePlans.FirstOrDefault(p => p.ID == AppConfig.Current.CurrentVoyagePlan) ?? DBManager.Manager.PassagePlans.FirstOrDefault();
                if (stored == null || VoyagePlan.LoadVoyagePlan(stored.ID, this.SQLiteDBManager) == null)
                {
                    VoyagePlan.CurrentPlan = new VoyagePlan();

                    // --- its first route, selected, as RoutePanel gives a plan whose last route is
                    // deleted: the route editor draws into the selected route
                    Route firstRoute = new Route(VoyagePlan.GetMinDepthAnnotationPoint);
                    VoyagePlan.CurrentPlan.AllRoutes.AddRoute(firstRoute);
                    firstRoute.Description = firstRoute.CreateDescription();
                    VoyagePlan.CurrentPlan.SetDefaults(firstRoute);
                    VoyagePlan.CurrentPlan.AllRoutes.SelectedRoute = firstRoute;
                }
            }

            // --- plan lines, position lines, manual fixes and danger lines, with their helpers
            this.lineAdorner = new LineAdorner(presenter, VoyagePlan.CurrentPlan.Lines);
            this.positionLineAdorner = new PositionLineAdorner(presenter);
            this.manualFixAdorner = new ManualFixAdorner(presenter);
            this.dangerLineAdorner = new DangerLineAdorner(presenter);
            this.GlobeViewer.Canvas.Add(this.lineAdorner);
            this.GlobeViewer.Canvas.Add(this.positionLineAdorner);
            this.GlobeViewer.Canvas.Add(this.manualFixAdorner);
            this.GlobeViewer.Canvas.Add(this.dangerLineAdorner);

            this.mouseHelperEditLine = new MouseHelperEditLine(presenter, this.lineAdorner);
            this.multiTouchHelperEditLine = new MultiTouchHelperEditLine(presenter, this.lineAdorner);
            this.mouseHelperPositionLine = new MouseHelperPositionLine(presenter, this.positionLineAdorner);
            this.multiTouchHelperPositionLine = new MuiltiTouchHelperPositionLine(presenter, this.positionLineAdorner);
            this.mouseHelperDangerLines = new MouseHelperDangerLines(presenter, this.dangerLineAdorner);
            this.multiTouchHelperDangerLine = new MultiTouchHelperDangerLine(presenter, this.dangerLineAdorner);

            // --- ports (PortInfoPanel and the route generator of RoutePanel read PortLayerProvider.Current)
            this.PortLayerProvider = new PortLayerProvider(this.GlobeViewer, AdornerHelper.BrushProvider);
            this.PortLayerProvider.AddLayers();

            // --- routes (RoutePanel hosts the two PortInfoPanels): the chart's routes are the
            // plan's, also of a plan loaded later (QuameroSync calls OnShowPlan)
            this.ShowCurrentPlan();
            VoyagePlan.OnShowPlan = (_, _, _, _) => this.Dispatcher.Invoke(this.ShowCurrentPlan);
            RoutePanel routePanel = new RoutePanel(this.GlobeViewer.RouteAdorner)
            {
                OnRouteChanged = () => presenter.RefreshLayers(),
            };
            this.AddChartPanel("Routes", routePanel);

            // A→B routing over the graph in <root>/RoutingDB (its ECA zone updates come from <root>/Marpol).
            string routingFolder = Path.Combine(AppConfig.Current.RootDataFolder, "RoutingDB");
            Directory.CreateDirectory(routingFolder);
            RouteGenerator.Initialise(routingFolder);
            RoutingOptionsPanel routingOptionsPanel = new RoutingOptionsPanel(VoyagePlan.CurrentPlan, RouteGenerator.RouteLookup?.GetOptionsDisplayList() ?? new List<RoutingOptionDisplay>());
            this.AddChartPanel("Routing", routingOptionsPanel);

            this.AddItemPanel("Route points", new RoutePointsEditPanel(), () => this.GlobeViewer.RouteAdorner.AllRoutes.SelectedRoute?.RoutePoints.ToList());
            this.AddItemPanel("Waypoint ETA", new WayPointETAPanel(), () => this.GlobeViewer.RouteAdorner.AllRoutes.SelectedRoute?.SelectedRoutePoint);
            this.AddItemPanel("Tide", new TidePanel(), () => this.GlobeViewer.RouteAdorner.AllRoutes.SelectedRoute?.SelectedRoutePoint);

            // Reads the cross-track route and own ship of the instrument panel: shown while it runs.
            this.AddItemPanel("Quick ETA", new QuickETAPanel(false), () => InstrumentPanel.TheInstrumentPanel);

            // --- plan checklist, lines, log book and position lines
            ChecklistGrid checklistGrid = new ChecklistGrid()
            {
                DisplayPhase = VoyagePlan.CurrentPlan.RevisionControl.CurrentPhase == PlanPhase.Review ? PhaseCheckListDisplay.Appraisal : PhaseCheckListDisplay.Planning,
            };
            this.AddChartPanel("Checklist", checklistGrid);

            this.AddItemPanel("Line", new LinePanel(this.lineAdorner), () => this.lineAdorner.LinesCollection?.SelectedLine);
            this.AddItemPanel("Log book", new LogBookItemPanel(double.PositiveInfinity) { OnUpdateComplete = () => presenter.RefreshLayers() }, () => VoyagePlan.GetLastLogBookEntry() as LogbookItem);

            this.AddChartPanel("Plot", new ManualPlotTypePanel());
            this.AddItemPanel("Position line", new PositionLinePanel(double.PositiveInfinity) { OnDelete = () => this.positionLineAdorner.InvalidateVisual() }, () => this.positionLineAdorner.Selected);

            // --- tides along the main route from TotalTide, at the time the panel asks for
            TideQueryPanel tideQueryPanel = new TideQueryPanel();
            tideQueryPanel.Requery = () => tideQueryPanel.Tides = this.QueryTides(tideQueryPanel.TimeStamp);
            this.AddChartPanel("Tides", tideQueryPanel);

            // --- ENCs, publications and imports
            ENCSearchGrid encSearchGrid = new ENCSearchGrid()
            {
                // Load shows the cell by hand: the chart leaves auto-loading, as AddCell needs.
                OnLoadENC = (enc, allowMultiple) =>
                {
                    this.GlobeViewer.ENCManager.AutoLoad = false;
                    this.GlobeViewer.ENCManager.AddCell(enc);
                },
                AutoLoadAction = () => this.GlobeViewer.ENCManager.AutoLoad = true,
                ClearENCFilters = () => this.GlobeViewer.ENCManager.ENCClientFilter = null,
                OnDeleteENC = enc => this.GlobeViewer.ENCManager.DeleteENC(enc),
                UpdateDisplay = () => presenter.RefreshLayers(),
            };
            encSearchGrid.AvailableProductTypes = this.SQLiteDBManager.ProductTypes.ToList();
            encSearchGrid.AvailableUsageBands = Enum.GetValues(typeof(UsageBand)).Cast<UsageBand>().ToList();
            encSearchGrid.EncsToDisplay = this.SQLiteDBManager.MyENCs;
            this.AddChartPanel("ENCs", encSearchGrid);

            this.AddChartPanel("e-NP", new ENPCatalogGrid() { CatalogueManager = this.ProductCatalogueManager });

            ImportHistoryPanel importHistoryPanel = new ImportHistoryPanel();
            importHistoryPanel.Delete = () =>
            {
                // The entry the panel's View button reports on: the newest import.
                IImportHistory newest = (importHistoryPanel.DataContext as IList<IImportHistory>)?.OrderByDescending(i => i.IssueDate).FirstOrDefault();
                if (newest != null)
                {
                    this.SQLiteDBManager.Delete(newest);
                }

                importHistoryPanel.DataContext = this.SQLiteDBManager.Imports.ToList();
            };
            this.AddItemPanel("Imports", importHistoryPanel, () => this.SQLiteDBManager.Imports.ToList());

            // --- the picture of the AIO notice selected in the pick report (SearchResultsPanel)
            TiffPanel tiffPanel = new TiffPanel();
            this.AddItemPanel("AIO picture", tiffPanel, () =>
            {
                AIONotice notice = (this.SearchResultsPanel.FindName("uiAIOReport") as FrameworkElement)?.DataContext as AIONotice;
                tiffPanel.TiffFilePath = notice?.TiffFilePath;
                return string.IsNullOrEmpty(tiffPanel.TiffFilePath) ? null : notice;
            });

            // --- water level adjustment time slices of the S-100 cells (opened while shown, closed when hidden)
            TimeSlicePanel timeSlicePanel = new TimeSlicePanel() { OnRefresh = () => presenter.RefreshLayers() };
            timeSlicePanel.Loaded += (s, e) => timeSlicePanel.Open(this.GlobeViewer.CellDataModelLoader);
            this.AddChartPanel("Time slice", timeSlicePanel);

            // --- search options: the warnings this view has layers for
            SearchOptionsControl searchOptionsControl = new SearchOptionsControl()
            {
                HaveNavWarnings = this.NavWarningsLayerProvider != null,
                HaveMDUWarnings = this.ModuLayerProvider != null,
                HavePiracyWarnings = this.PiracyLayerProvider != null,
            };
            this.AddChartPanel("Search options", searchOptionsControl);

            // --- saved display settings
            this.AddChartPanel("Settings", new UserSettingsPanel() { DataContext = AppConfig.Current });
            this.AddChartPanel("S-101 settings", new S101UserSettingsPanel() { DataContext = AppConfig.Current.SavedS101UserSettings, OnLoaded = () => presenter.RefreshLayers() });
        }

        /// <summary>
        /// The chart draws and edits the routes of the current plan, and the next start loads
        /// that plan.
        /// </summary>
        private void ShowCurrentPlan()
        {
            this.GlobeViewer.RouteAdorner.AllRoutes = VoyagePlan.CurrentPlan.AllRoutes;
            AppConfig.Current.CurrentVoyagePlan = VoyagePlan.CurrentPlan.ID;
            this.GlobeController.GlobePresenter.RefreshLayers();
        }

        private void AddChartPanel(string header, FrameworkElement panel)
        {
            this.uiSidePanels.Items.Add(new TabItem() { Header = header, Content = panel });
        }

        /// <summary>
        /// A panel that edits one item: each time its tab is selected the item is looked up and
        /// becomes the panel's DataContext; without an item the tab shows nothing.
        /// </summary>
        private void AddItemPanel(string header, FrameworkElement panel, Func<object> currentItem)
        {
            TabItem tab = new TabItem() { Header = header };
            this.uiSidePanels.Items.Add(tab);
            this.uiSidePanels.SelectionChanged += (s, e) =>
            {
                // SelectionChanged also bubbles up from the grids and combo boxes of the panels.
                if (e.OriginalSource == this.uiSidePanels && tab.IsSelected)
                {
                    object item = currentItem();
                    panel.DataContext = item;
                    tab.Content = item != null ? panel : null;
                }
            };
        }

        /// <summary>
        /// Tidal heights and streams of the TotalTide stations within 50 NM of the main route,
        /// for the hour from the given time; empty when TotalTide is not installed.
        /// </summary>
        private List<Tide> QueryTides(DateTime from)
        {
            Route mainRoute = VoyagePlan.GetMainRoute();
            if (!SDKHelper.TidesEnabled || mainRoute == null)
            {
                return new List<Tide>();
            }

            StationQueryResults results = new TotalTideQuery().PredictForRoute(mainRoute, from, from.AddHours(1), 50d);
            return SDKHelper.GetTidesHeights(results.Predictions, results.Details).Values
                .Concat(SDKHelper.GetTidesRates(results.Predictions, results.Details).Values)
                .ToList();
        }
    }
}
