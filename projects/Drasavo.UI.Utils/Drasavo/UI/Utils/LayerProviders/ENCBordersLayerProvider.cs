/*
 * Draws chart cell outlines on a globe viewer. There is one layer per usage band, filled from
 * database views, and further layers for three vessel product sets, search or route-validation
 * results, a highlight selection, a filtered set and dataset-discovery coverage. Each visibility
 * property comes as a pair: the NoRefresh setter changes the layer, refills vessel layers when
 * switched on, writes the value back to the stored AppConfig and raises a change notification,
 * while the public wrapper adds a viewer refresh. Search results are coloured by traffic-light
 * status, and each cell subscribes to its checklist item so that later changes redraw it. Drawing
 * loops swallow per-cell failures, so one bad cell does not stop the rest.
 */
using Drasavo.UI.Utils;
using Drasavo.Data.VoyagePlan;
using Drasavo.Data.ENC;
using Drasavo.Data.ENC.SQLDB;
using Drasavo.IO.SHP;
using Drasavo.IO.Spatial;
using Quamero.GlobeViewer.GlobeView;
using static Quamero.GlobeViewer.GlobeView.GlobeData;
using Quamero.SkiaUI.WPF;
using System;
using System.Collections.Generic;
using System.Linq;

using Drasavo.Data.General;
using GlobeViewer = Quamero.SkiaUI.Utils.GlobeViewer;
using Shape = Drasavo.IO.SHP.Shape;
using Quamero.SkiaUI.S57ENCProvider;
using Quamero.SkiaUI.GlobeViewer;
using Quamero.Data.IHO.Model;
using Quamero.Data.S100;
using System.Linq.Expressions;

namespace Drasavo.UI.Utils.LayerProviders
{
    /// <summary>
    /// Layer lookup, presenters, config and the drawing helpers come from AbstractLayerProvider.
    /// This class decides which cells go into which named layer and which presenter draws them.
    /// </summary>
    public class ENCBordersLayerProvider : AbstractLayerProvider
    {
        /// <summary>
        /// Cells gathered for route validation. ShowRouteValidationResults appends to this list and
        /// only ClearSearchResults empties it, so repeated shows add to what is already here.
        /// </summary>
        private List<IS57ENC> filteredCellList = new List<IS57ENC>();
        private List<IS57ENC> permittedCellList = new List<IS57ENC>();
        private List<IS57ENC> unPermittedCellList = new List<IS57ENC>();
        private List<Layer> layersOn = new List<Layer>();

        /// <summary>
        /// Names of the layers that are not usage bands. AddLayers registers each layer under this
        /// string and every later GetCatalogueLayer call looks it up by the same string, so both
        /// ends depend on the one constant.
        /// </summary>
        private const string csSearchResults = "SearchResults";
        private const string csVesselAVCS = "VesselAVCS";
        private const string csVesselPRIMAR = "VesselPRIMAR";
        private const string csVesselNOAA = "VesselNOAA";

        /// <summary>
        /// FilteredENC backs ShowFilteredView, SelectedENC holds the cyan highlight, and
        /// DataDiscoveryFiltered holds the coverage drawn by DisplayBounds.
        /// </summary>
        private const string csFiltered = "FilteredENC";
        private const string csSelected = "SelectedENC";
        private const string csDataDiscoveryFiltered = "DataDiscoveryFiltered";

        public ENCBordersLayerProvider(GlobeViewer globeViewer)
            :base (globeViewer)
        {
        }
        /// <summary>
        /// Presenters are initialised before any layer is registered. The band layers are named by
        /// the UsageBand enum text, which is also the key that LookUpPresenterKey returns and that
        /// AddView uses on PresenterDictionary, so layer names and presenter keys line up.
        /// </summary>
        public override void AddLayers()
        {
            this.InitialisePresenters();

            this.AddBorderLayer(UsageBand.Overview.ToString(), 25000000, 100000000);
            this.AddBorderLayer(UsageBand.General.ToString(), 25000000, 100000000);
            this.AddBorderLayer(UsageBand.Coastal.ToString(), 500000, 250000000);
            this.AddBorderLayer(UsageBand.Approach.ToString(), 0, 250000000);
            this.AddBorderLayer(UsageBand.Harbour.ToString(), 0, 250000000);
            this.AddBorderLayer(UsageBand.Berthing.ToString(), 0, 100000000);

            // The seven result and vessel layers all receive the same pair of numeric limits.
            this.AddBorderLayer(csSearchResults, 0, 1000000000);
            this.AddBorderLayer(csVesselAVCS, 0, 1000000000);
            this.AddBorderLayer(csVesselPRIMAR, 0, 1000000000);
            this.AddBorderLayer(csVesselNOAA, 0, 1000000000);

            this.AddBorderLayer(csFiltered, 0, 1000000000);
            this.AddBorderLayer(csSelected, 0, 1000000000);
            this.AddBorderLayer(csDataDiscoveryFiltered, 0, 1000000000);
        }
        /// <summary>
        /// Each NoRefresh setter compares against this.config, which still holds the previous
        /// config at this point. On first use it is null, and the write-back is skipped. The new
        /// config is stored only at the end, so applying it does not write its own values back into
        /// itself. Switching a vessel toggle on here runs an AddVessel query, so SQLiteDBManager
        /// has to be set before this call.
        /// </summary>
        public override void ApplyConfig(AppConfig config)
        {
            this.ToggleOverviewNoRefresh = config.ENCBordersOverview;
            this.ToggleGeneralNoRefresh = config.ENCBordersGeneral;
            this.ToggleCoastalNoRefresh = config.ENCBordersCoastal;
            this.ToggleApproachNoRefresh = config.ENCBordersApproach;
            this.ToggleHarbourNoRefresh = config.ENCBordersHarbour;
            this.ToggleBerthingNoRefresh = config.ENCBordersBerthing;
            this.ToggleVesselAVCSNoRefresh = config.ENCBordersPermittedAVCS;
            this.ToggleVesselPRIMARNoRefresh = config.ENCBordersPermittedPRIMAR;
            this.ToggleVesselNOAANoRefresh = config.ENCBordersVesselNOAA;
            this.config = config;
        }
        /// <summary>
        /// Re-applies every layer that is currently on by switching it off and then on again
        /// without refreshing. For vessel layers, the true assignment reruns the matching AddVessel
        /// query and rebuilds the layer from the database. Layers that are off are not touched. The
        /// off-then-on sequence writes false and then true to the config, so the stored setting
        /// ends unchanged, and change notification fires twice for each such layer.
        /// </summary>
        public void Refresh()
        {
            if (ToggleVesselAVCS)
            {
                ToggleVesselAVCSNoRefresh = false;
                ToggleVesselAVCSNoRefresh = true;
            }

            if (ToggleVesselPRIMAR)
            {
                ToggleVesselPRIMARNoRefresh = false;
                ToggleVesselPRIMARNoRefresh = true;
            }

            if (ToggleVesselNOAA)
            {
                ToggleVesselNOAANoRefresh = false;
                ToggleVesselNOAANoRefresh = true;
            }

            if (ToggleOverview)
            {
                ToggleOverviewNoRefresh = false;
                ToggleOverviewNoRefresh = true;

            }
            if (ToggleGeneral)
            {
                ToggleGeneralNoRefresh = false;
                ToggleGeneralNoRefresh = true;
            }

            if (ToggleCoastal)
            {
                ToggleCoastalNoRefresh = false;
                ToggleCoastalNoRefresh = true;
            }
            if (ToggleApproach)
            {
                ToggleApproachNoRefresh = false;
                ToggleApproachNoRefresh = true;
            }
            if (ToggleHarbour)
            {
                ToggleHarbourNoRefresh = false;
                ToggleHarbourNoRefresh = true;
            }
            if (ToggleBerthing)
            {
                ToggleBerthingNoRefresh = false;
                ToggleBerthingNoRefresh = true;
            }
            // One globe refresh after all layers are re-applied, rather than one refresh per
            // layer.
            GlobeViewer.Canvas.GlobePresenter.RefreshLayers();
        }     
        /// <summary>
        /// Visibility is read from the layer itself, so there is no separate backing field to keep
        /// in sync. Turning the toggle on repopulates the layer before it is shown. Turning it off
        /// only hides the layer and leaves its old content in place. The notification names the
        /// public wrapper, so bindings on ToggleVesselAVCS update.
        /// </summary>
        public bool ToggleVesselAVCSNoRefresh
        {
            get
            {
                return this.GetCatalogueLayer(csVesselAVCS).Visible;
            }
            set
            {
                Layer layer = GetCatalogueLayer(csVesselAVCS);
                if (value) AddVesselAVCS(layer);
                layer.Visible = value;
                // Config is written only when the value differs, and only once a config has been
                // applied.
                if((config!=null)&&(config.ENCBordersPermittedAVCS != value))
                {
                    config.ENCBordersPermittedAVCS = value;
                }
                this.NotifyPropertyChanged("ToggleVesselAVCS");
            }
        }
        /// <summary>
        /// Follows the same pattern as the AVCS toggle, backed by the PRIMAR layer and the
        /// ENCBordersPermittedPRIMAR flag.
        /// </summary>
        private bool ToggleVesselPRIMARNoRefresh
        {
            get
            {
                return this.GetCatalogueLayer(csVesselPRIMAR).Visible;
            }
            set
            {
                Layer layer = GetCatalogueLayer(csVesselPRIMAR);
                if (value) AddVesselPRIMAR(layer);
                layer.Visible = value;
                if((config!=null)&&(config.ENCBordersPermittedPRIMAR != value))
                {
                    config.ENCBordersPermittedPRIMAR = value;
                }
                this.NotifyPropertyChanged("ToggleVesselPRIMAR");
            }
        }
        /// <summary>
        /// Follows the same pattern as the AVCS toggle, backed by the NOAA layer and the
        /// ENCBordersVesselNOAA flag.
        /// </summary>
        private bool ToggleVesselNOAANoRefresh
        {
            get
            {
                return this.GetCatalogueLayer(csVesselNOAA).Visible;
            }
            set
            {
                Layer layer = GetCatalogueLayer(csVesselNOAA);
                if (value) AddVesselNOAA(layer);
                layer.Visible = value;
                if((config!=null)&&(config.ENCBordersVesselNOAA != value))
                {
                    config.ENCBordersVesselNOAA = value;
                }
                this.NotifyPropertyChanged("ToggleVesselNOAA");
            }
        }
         /// <summary>
        /// Property bound to UI
        /// Toggles all bordes on and off.
        /// </summary>
        public bool ToggleAll
        {
            get
            {
                // True only when all six band layers are visible. One hidden band makes it false,
                // and && stops reading layers at the first hidden one.
                return (ToggleOverviewNoRefresh && ToggleGeneralNoRefresh && ToggleCoastalNoRefresh && ToggleApproachNoRefresh && ToggleHarbourNoRefresh && ToggleBerthingNoRefresh);
            }
            // Sets each band through its NoRefresh setter, so the globe is refreshed once at the
            // end instead of six times.
            set
            {
                ToggleOverviewNoRefresh = value;
                ToggleGeneralNoRefresh = value;
                ToggleCoastalNoRefresh = value;
                ToggleApproachNoRefresh = value;
                ToggleHarbourNoRefresh = value;
                ToggleBerthingNoRefresh = value;
                GlobeViewer.Canvas.GlobePresenter.RefreshLayers();                
            }
        }
        /// <summary>
        /// Band wrappers add a GlobePresenter refresh to the NoRefresh setter. The vessel wrappers
        /// further down refresh through GlobeController.LayerManager instead.
        /// </summary>
        public bool ToggleOverview
        {
            get { return ToggleOverviewNoRefresh; }
            set
            {
                ToggleOverviewNoRefresh = value;
                GlobeViewer.Canvas.GlobePresenter.RefreshLayers();                
            }
        }
        public bool ToggleGeneral
        {
            get { return ToggleGeneralNoRefresh; }
            set 
            {
                ToggleGeneralNoRefresh = value;
                GlobeViewer.Canvas.GlobePresenter.RefreshLayers();                
            }
        }
        public bool ToggleCoastal
        {
            get { return ToggleCoastalNoRefresh; }
            set
            {
                ToggleCoastalNoRefresh = value;
                GlobeViewer.Canvas.GlobePresenter.RefreshLayers();                
            }
        }
        public bool ToggleApproach
        {
            get { return ToggleApproachNoRefresh; }
            set
            {
                ToggleApproachNoRefresh = value;
                GlobeViewer.Canvas.GlobePresenter.RefreshLayers();                
            }
        }
        public bool ToggleHarbour
        {
            get { return ToggleHarbourNoRefresh; }
            set 
            {
                ToggleHarbourNoRefresh = value;
                GlobeViewer.Canvas.GlobePresenter.RefreshLayers();                
            }
        }
        public bool ToggleBerthing
        {
            get { return ToggleBerthingNoRefresh; }
            set
            {
                ToggleBerthingNoRefresh = value;
                GlobeViewer.Canvas.GlobePresenter.RefreshLayers();                
            }
        }
        /// <summary>
        /// Returns the live list, not a copy, so callers that add to it or clear it change what
        /// this provider holds.
        /// </summary>
        public List<IS57ENC> FilteredCellList
        {
            get { return filteredCellList; }
        }
        /// <summary>
        /// Source for the band views and the vessel layers. AddView and the AddVessel methods read
        /// it without a null check.
        /// </summary>
        public AbstractSQLDBManager SQLiteDBManager { get; set; }

        /// <summary>
        /// Replaces the discovery layer's content with one outline and one name label per dataset.
        /// Items whose coverage line string yields null or no points are skipped entirely.
        /// </summary>
        public void DisplayBounds(List<S100_DatasetDiscovery> items)
        {
            var layer = GetCatalogueLayer(csDataDiscoveryFiltered);
            layer.Reset();
            layer.Visible = true;

            foreach (var item in items)
            {
                var polygonPoints = GPoint.CreatePointsFromLineString(item.DataCoverage.LineString);
                if (polygonPoints != null && polygonPoints.Count > 0)
                {
                    // The band colour comes from the midpoint of the dataset's display-scale
                    // range. For example, a minimum of 10000 and a maximum of 50000 give 30000.
                    // UsageBandInfo.FromScale turns that into a band number, whose presenter key
                    // then picks the bold presenter.
                    var s = (item.DataCoverage.MinimumDisplayScale + item.DataCoverage.MaximumDisplayScale) / 2;
                    var presenterKey = LookUpPresenterKey((int)UsageBandInfo.FromScale((double)s));
                    var polygonAreaEnc = ENCShapeBuilder.BuildAreaPolygon(new Shape(ShapeType.Polygon, new[] { polygonPoints.ToArray() }));
                    GlobeObjectPresenter presenter = LookupBoldPresenter(presenterKey);
                    layer.AddPolygon(polygonAreaEnc, presenter, item);
                    // The label is placed at the north-west corner of the coverage bounds.
                    var textPoint = new TextPoint(item.DataCoverage.Bounds.northBoundLatitude, item.DataCoverage.Bounds.westBoundLongitude) { Text = item.CellName };
                    PointCollection pc = new PointCollection("", new[] { textPoint });


                    // Labels are drawn only for Skia presenters, because the text presenter takes
                    // its colour from the polygon brush, made fully opaque. Other presenters get
                    // an outline but no label.
                    if (presenter is SkiaGlobeObjectPresenter skiaPresenter)
                    {

                        int plateWidthPixels = 20;
                        int plateHeightPixels = 10;
                        int fixedColorAlpha = 20;
                        SkiaGlobeTextPointPresenter skiaTP = new SkiaGlobeTextPointPresenter(skiaPresenter.Brush.Color.WithAlpha(255), plateWidthPixels, plateHeightPixels, fixedColorAlpha);
                        skiaTP.RenderTextSize = 20;
                        layer.AddPoints(pc, skiaTP);
                    }
                }
            }
        }
        /// <summary>
        /// Empties the discovery layer but leaves its visibility as it was.
        /// </summary>
        public void ClearDisplayBounds()
        {
            var layer = GetCatalogueLayer(csDataDiscoveryFiltered);
            layer.Reset();
        }

        /// <summary>
        /// Fills a band layer from the database view for that band and draws it with the presenter
        /// stored under the band's enum name.
        /// </summary>
        protected override void AddView(UsageBand view, Layer layer)
        {
            string presenterKey = view.ToString();
            var presenter = PresenterDictionary[presenterKey];
            var encCollection = this.SQLiteDBManager.GetDBView(view);
            this.AddView(encCollection, layer, presenter);
        }
        /// <summary>
        /// Clears both the accumulated cell list and the drawn results.
        /// </summary>
        public void ClearSearchResults()
        {
            this.FilteredCellList.Clear();
            this.ClearSearchResultsDisplay();
        }
        /// <summary>
        /// Resets and hides both the results layer and the highlight layer. FilteredCellList is
        /// kept.
        /// </summary>
        public void ClearSearchResultsDisplay()
        {
            var resultsLayer = GetCatalogueLayer(csSearchResults);
            resultsLayer.Reset();
            resultsLayer.Visible = false;
            var selectedLayer = GetCatalogueLayer(csSelected);
            selectedLayer.Reset();
            selectedLayer.Visible = false;
        }
        /// <summary>
        /// True only when the results layer both holds polygons and is shown, so it becomes false
        /// after ClearSearchResultsDisplay resets and hides that layer.
        /// </summary>
        public bool IsShowingRouteValidationResults
        {
            get
            {
                var layer = GetCatalogueLayer(csSearchResults);
                return layer.PolygonCount > 0 && layer.Visible;
            }
        }
        /// <summary>
        /// Takes the checklist cells of the current voyage plan, appends them to FilteredCellList
        /// and draws them as search results with no highlight.
        /// </summary>
        public void ShowRouteValidationResults()
        {
            var encs = Drasavo.Data.VoyagePlan.VoyagePlan.CurrentPlan.ProductChecklistENCCells;
            FilteredCellList.AddRange(encs);
            ShowSearchResults(encs);
        }

        /// <summary>
        /// Redraws the results layer from scratch. Each cell is drawn and labelled with its
        /// traffic-light presenter. The optional selection is then drawn in the separate highlight
        /// layer.
        /// </summary>
        public void ShowSearchResults(IEnumerable<IS57ENC> filteredCollection, IEnumerable<IS57ENC> selectedCollection = null)
        {
            var layer = GetCatalogueLayer(csSearchResults);
            layer.Reset();
            layer.Visible = true;

            // The suppressor scope wraps the bulk additions, and the viewer is refreshed once
            // after the loop.
            using (layer.ModifiedSuppressor())
            {
                foreach (var enc in filteredCollection)
                {
                    try
                    {
                        var presenter = GetStatusPresenter(enc);
                        if (presenter != null)
                        {
                            DisplayENC(enc, presenter, layer);
                            // display the cell name at some point in cell 
                            var textPoint = GetNameTextPoint(enc);
                            PresentTextPoint(layer, presenter, textPoint);
                        }
                        // Subscribing lets a later change to the checklist item redraw just this
                        // cell with its new status colour. The lambda captures this iteration's
                        // enc.
                        if(enc.CheckListItem is ProductCheckListItem checklistItem)
                        {
                            checklistItem.UpdateObservers += (object _ ) =>
                            {
                                UpdateENCDisplay(enc);
                            };
                        }
                    }
                    catch { }
                }
            }
            // The highlight goes into its own layer after the results are drawn, so the reset
            // above does not affect it.
            if (selectedCollection != null)
            {
                Highlight(selectedCollection);
            }
            GlobeViewer.GlobeController.LayerManager.RefreshLayers();
        }
        /// <summary>
        /// Replaces the highlight layer's content. An empty sequence leaves the layer visible but
        /// empty.
        /// </summary>
        public void Highlight(IEnumerable<IS57ENC> filteredCollection)
        {
            var layer = GetCatalogueLayer(csSelected);
            layer.Reset();
            layer.Visible = true;

            ShowHighlighted(layer, filteredCollection);
        }
        /// <summary>
        /// Called from checklist item events. It draws the cell into the results layer again
        /// without resetting the layer first. An argument that is not a cell only triggers a
        /// refresh.
        /// </summary>
        private void UpdateENCDisplay(object o)
        {
            var layer = GetCatalogueLayer(csSearchResults);
            if (o is IS57ENC ientry)
            {
                var presenter = GetStatusPresenter(ientry);
                if (presenter != null)
                {
                    DisplayENC(ientry, presenter, layer);
                    // display the cell name at some point in cell 
                    var textPoint = GetNameTextPoint(ientry);
                    PresentTextPoint(layer, presenter, textPoint);
                }
            }
            GlobeViewer.GlobeController.LayerManager.RefreshLayers();
        }
        /// <summary>
        /// Maps status to colour: Green gives green, Yellow gives yellow, and Red or any other
        /// value gives orange, so every status gets one of three presenters.
        /// </summary>
        private GlobeObjectPresenter GetStatusPresenter(IS57ENC enc)
        {
            TrafficLight trafficLight = TrafficLightConverter.GetTrafficLight(enc);
            GlobeObjectPresenter presenter = null;
            switch (trafficLight)
            {
                case TrafficLight.Green:
                    presenter = green;
                    break;
                case TrafficLight.Yellow:
                    presenter = yellow;
                    break;
                case TrafficLight.Red:
                    presenter = orange;
                    break;
                default:
                    presenter = orange;
                    break;
            }

            return presenter;
        }
        private void ShowSearchResults(Layer layer, IEnumerable<IS57ENC> filteredCollection, GlobeObjectPresenter presenter)
        {
            GlobeObjectPresenter positionedPresenter = null;
            using (layer.ModifiedSuppressor())
            {
                foreach (var enc in filteredCollection)
                {
                    try
                    {
                        positionedPresenter = GetStatusPresenter(enc);
                        DisplayENC(enc, positionedPresenter, layer);
                       // display the cell name at some point in cell 
                       var textPoint = GetNameTextPoint(enc);
                       PresentTextPoint(layer, positionedPresenter, textPoint);
                        if (enc.CheckListItem is ProductCheckListItem checklistItem)
                        {
                            checklistItem.UpdateObservers += (object _) =>
                            {
                                UpdateENCDisplay(enc);
                            };
                        }
                    }
                    catch { }
                }
            }
        }
        /// <summary>
        /// Draws every cell with the cyan presenter regardless of status. A failing cell is skipped
        /// and the rest are still drawn.
        /// </summary>
        private void ShowHighlighted(Layer layer, IEnumerable<IS57ENC> filteredCollection)
        {
            using (layer.ModifiedSuppressor())
            {
                foreach (var enc in filteredCollection)
                {
                    try
                    {
                        DisplayENC(enc, cyan, layer);
                        // display the cell name at some point in cell 
                        var textPoint = GetNameTextPoint(enc);
                        PresentTextPoint(layer, cyan, textPoint);
                    }
                    catch { }
                }
            }
        }
        /// <summary>
        /// Draws a filtered list coloured by usage band, showing each cell name only once.
        /// </summary>
        public void ShowFilteredView(IList<IS57ENC> filteredCollection)
        {
            var layer = GetCatalogueLayer(csFiltered);
            layer.Reset();
            layer.Visible = true;

            // Keeps the first entry for each CellName. For example, entries A, B, A draw two
            // cells, with A taken from its first occurrence.
            var distinctCells = (from cust in filteredCollection
                                 group cust by cust.CellName into grp
                                 select grp.First()).ToList();


            using (layer.ModifiedSuppressor())
            {
                // foreach over a ParallelQuery runs the loop body on the calling thread, so the
                // layer is not written from several threads at once.
                foreach (var enc in distinctCells.AsParallel())
                {
                    try
                    {
                        // Cells with no usage band, or a band outside 1 to 6, get an empty key and
                        // are skipped rather than drawn.
                        var presenterKey = LookUpPresenterKey(enc.UsageBand);
                        if (!string.IsNullOrEmpty(presenterKey))
                        {
                            var presenter = PresenterDictionary[presenterKey];
                            if (presenter != null)
                            {
                                DisplayENC(enc, presenter, layer);
                                // display the cell name at some point in cell 
                                var textPoint = GetNameTextPoint(enc);
                                PresentTextPoint(layer, presenter, textPoint);
                            }
                        }
                    }
                    catch { }
                }
            }

            GlobeViewer.GlobeController.LayerManager.RefreshLayers();
        }
        /// <summary>
        /// Empties the filtered layer but leaves it visible.
        /// </summary>
        public void ClearFilterView()
        {
            var layer = GetCatalogueLayer(csFiltered);
            layer.Reset();
        }

        /// <summary>
        /// Public wrapper for binding. It refreshes through LayerManager after the NoRefresh setter
        /// has rebuilt or hidden the layer.
        /// </summary>
        public bool ToggleVesselAVCS
        {
            get { return ToggleVesselAVCSNoRefresh; }
            set
            {
                ToggleVesselAVCSNoRefresh = value;
                GlobeViewer.GlobeController.LayerManager.RefreshLayers();
            }
        }

        public bool ToggleVesselPRIMAR
        {
            get { return ToggleVesselPRIMARNoRefresh; }
            set
            {
                ToggleVesselPRIMARNoRefresh = value;
                GlobeViewer.GlobeController.LayerManager.RefreshLayers();
            }
        }

        public bool ToggleVesselNOAA
        {
            get { return ToggleVesselNOAANoRefresh; }
            set
            {
                ToggleVesselNOAANoRefresh = value;
                GlobeViewer.GlobeController.LayerManager.RefreshLayers();
            }
        }

        /// <summary>
        /// Band toggles read the band layer's visibility and set it through SetLayerVisible. Unlike
        /// the vessel toggles, they do not query cells themselves.
        /// </summary>
        public bool ToggleOverviewNoRefresh
        {
            get { return this.GetCatalogueLayer(UsageBand.Overview).Visible; }
            set
            {
                this.SetLayerVisible(UsageBand.Overview, value);
                if((config!=null)&& (config.ENCBordersOverview != value))
                {
                    config.ENCBordersOverview = value;
                }
                this.NotifyPropertyChanged("ToggleOverview");
            }
        }
        private bool ToggleGeneralNoRefresh
        {
            get { return GetCatalogueLayer(UsageBand.General).Visible; }
            set
            {
                SetLayerVisible(UsageBand.General, value);
                if((config!=null)&&(config.ENCBordersGeneral != value))
                {
                    config.ENCBordersGeneral = value;
                }
                this.NotifyPropertyChanged("ToggleGeneral");
            }
        }
        private bool ToggleCoastalNoRefresh
        {
            get { return GetCatalogueLayer(UsageBand.Coastal).Visible; }
            set
            {
                SetLayerVisible(UsageBand.Coastal, value);
                if((config!=null)&&(config.ENCBordersCoastal != value))
                {
                    config.ENCBordersCoastal = value;
                }
                this.NotifyPropertyChanged("ToggleCoastal");
            }
        }
        private bool ToggleApproachNoRefresh
        {
            get { return GetCatalogueLayer(UsageBand.Approach).Visible; }
            set
            {
                SetLayerVisible(UsageBand.Approach, value);
                if((config!=null)&&(config.ENCBordersApproach != value))
                {
                    config.ENCBordersApproach = value;
                }
                this.NotifyPropertyChanged("ToggleApproach");
            }
        }
        private bool ToggleHarbourNoRefresh
        {
            get { return GetCatalogueLayer(UsageBand.Harbour).Visible; }
            set
            {
                SetLayerVisible(UsageBand.Harbour, value);
                if((config!=null)&&(config.ENCBordersHarbour != value))
                {
                    config.ENCBordersHarbour = value;
                }
                this.NotifyPropertyChanged("ToggleHarbour");
            }
        }
        private bool ToggleBerthingNoRefresh
        {
            get { return GetCatalogueLayer(UsageBand.Berthing).Visible; }
            set
            {
                SetLayerVisible(UsageBand.Berthing, value);
                if((config!=null)&&(config.ENCBordersBerthing != value))
                {
                    config.ENCBordersBerthing = value;
                }
                this.NotifyPropertyChanged("ToggleBerthing");
            }
        }
        /// <summary>
        /// Draws all cells with one presenter. The name labels are collected and presented as a
        /// single collection after the loop, instead of one collection per cell as the other
        /// drawing methods do.
        /// </summary>
        private void AddView(IQueryable<IS57ENC> encCollection, Layer layer, GlobeObjectPresenter presenter)
        {
            List<TextPoint> pointList = new List<TextPoint>();
            using (layer.ModifiedSuppressor())
            {
                // The loop body runs on the calling thread, so adding to the plain List here is
                // not concurrent.
                foreach (var enc in encCollection.AsParallel())
                {
                    try
                    {
                        DisplayENC(enc, presenter, layer);
                        // display the cell name at some point in cell 
                        var textPoint = GetNameTextPoint(enc);
                        pointList.Add(textPoint);
                    }
                    catch { }
                }
            }
            PresentCellNames(layer, presenter, pointList);
        }

        /// <summary>
        /// Converts a numeric usage band into the enum name used as the presenter key. For example,
        /// 4 gives "Approach". Null, 0, 7 or any other number outside 1 to 6 gives an empty string.
        /// </summary>
        private string LookUpPresenterKey(int? usageBand)
        {
            var resultString = string.Empty;
            if (usageBand != null)
            {
                switch (usageBand)
                {
                    case 1:
                        resultString = UsageBand.Overview.ToString();
                        break;
                    case 2:
                        resultString = UsageBand.General.ToString();
                        break;
                    case 3:
                        resultString = UsageBand.Coastal.ToString();
                        break;
                    case 4:
                        resultString = UsageBand.Approach.ToString();
                        break;
                    case 5:
                        resultString = UsageBand.Harbour.ToString();
                        break;
                    case 6:
                        resultString = UsageBand.Berthing.ToString();
                        break;
                }
            }
            return resultString;
        }

        /// <summary>
        /// Places the label at the top-left corner of the cell bounds, narrowed to float for
        /// TextPoint.
        /// </summary>
        private TextPoint GetNameTextPoint(IS57ENC enc)
        {
            float lat = (float)(enc.Bounds.top);
            float lon = (float)(enc.Bounds.left);

            return new TextPoint(lat, lon) { Text = enc.CellName };
        }
        /// <summary>
        /// All labels of a layer go into one collection named after the layer with "_CellNames"
        /// appended, for example Harbour_CellNames for a layer named Harbour.
        /// </summary>
        private void PresentCellNames(Layer layer, GlobeObjectPresenter presenter, List<TextPoint> pointList)
        {
            var pc = new PointCollection(string.Format("{0}_{1}", layer.Name, "CellNames"), pointList);
            PresentPoints(layer, presenter, pc);
        }

        /// <summary>
        /// Wraps one label in its own collection named from the layer and the label text. For
        /// example, a cell labelled X1 in the SearchResults layer gives SearchResults_X1.
        /// </summary>
        private void PresentTextPoint(Layer layer, GlobeObjectPresenter presenter, TextPoint textPoint)
        {
            var pointList = new List<TextPoint>();
            var pcname = string.Format("{0}_{1}", layer.Name, textPoint.Text);
            pointList.Add(textPoint);
            var pc = new PointCollection(pcname, pointList);
            PresentPoints(layer, presenter, pc);
        }

        /// <summary>
        /// The work is run on the viewer's dispatcher thread through Invoke, which waits for it to
        /// finish, and errors are reported to ExceptionHandler with the collection name.
        /// </summary>
        private void PresentPoints(Layer layer, GlobeObjectPresenter presenter, PointCollection pc)
        {
            if (GlobeViewer is GlobeViewer gv)
                gv.Dispatcher.Invoke(() =>
                {
                    try 
                    { 
                        _ = presenter;
                    }
                    catch (Exception e) 
                    { 
                        new ExceptionHandler(e, string.Format("Error presenting points {0}", pc.Name)); 
                    }
                });
        }

        /// <summary>
        /// Rebuilds the layer from every database cell whose product ID is 0, colouring each cell
        /// with its band's bold presenter. The query reads SQLiteDBManager.ENCs, not the permitted
        /// list used for PRIMAR.
        /// </summary>
        private void AddVesselAVCS(Layer layer)
        {
            layer.Reset();

            var encCollection = from p in this.SQLiteDBManager.ENCs
                                where (p.Product.ID == 0 )
                                select p;
            using (layer.ModifiedSuppressor())
            {
                foreach (var enc in encCollection.AsParallel())
                {
                    try
                    {
                        // A cell with an unknown band gets an empty key. Any exception from
                        // drawing it is swallowed, and the loop moves on to the next cell.
                        var presenterKey = LookUpPresenterKey(enc.UsageBand);
                        var presenter = LookupBoldPresenter(presenterKey);
                        DisplayENC(enc, presenter, layer);
                        // display the cell name at some point in cell 
                        var textPoint = GetNameTextPoint(enc);
                        PresentTextPoint(layer, presenter, textPoint);
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Unlike the AVCS and NOAA layers, this takes cells from PermittedENCs and keeps those
        /// with product ID 2.
        /// </summary>
        private void AddVesselPRIMAR(Layer layer)
        {
            layer.Reset();

            IEnumerable<IS57ENC> encCollection = this.SQLiteDBManager.PermittedENCs.Where(p => p.Product.ID == 2);

            using (layer.ModifiedSuppressor())
            {
                foreach (var enc in encCollection.AsParallel())
                {
                    try
                    {
                        var presenterKey = LookUpPresenterKey(enc.UsageBand);
                        var presenter = LookupBoldPresenter(presenterKey);
                        DisplayENC(enc, presenter, layer);
                        // display the cell name at some point in cell 
                        var textPoint = GetNameTextPoint(enc);
                        PresentTextPoint(layer, presenter, textPoint);
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Same as the AVCS layer, but keeps the cells whose product ID is 1.
        /// </summary>
        private void AddVesselNOAA(Layer layer)
        {
            layer.Reset();

            var encCollection = from p in this.SQLiteDBManager.ENCs
                                where (p.Product.ID == 1)
                                select p;
            using (layer.ModifiedSuppressor())
            {
                foreach (var enc in encCollection.AsParallel())
                {
                    try
                    {
                        var presenterKey = LookUpPresenterKey(enc.UsageBand);
                        var presenter = LookupBoldPresenter(presenterKey);
                        DisplayENC(enc, presenter, layer);
                        // display the cell name at some point in cell 
                        var textPoint = GetNameTextPoint(enc);
                        PresentTextPoint(layer, presenter, textPoint);
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Pairs a cell with its checklist item in one object. Both properties stay settable after
        /// construction.
        /// </summary>
        internal class Mapping
        {
            public Mapping(IS57ENC enc, IProductCheckListItem checklistItem)
            {
                this.ENC = enc;
                this.ChecklistItem = checklistItem;
            }
            public IS57ENC ENC { get; set; }
            public IProductCheckListItem ChecklistItem { get; set; }
        }
    }
}
