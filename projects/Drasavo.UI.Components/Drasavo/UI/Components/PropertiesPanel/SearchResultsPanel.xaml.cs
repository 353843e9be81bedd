/*
 * When SearchPoint is assigned, this panel searches many data sources around that geographic point
 * and shows the hits in trees, grids and flow documents. For chart features, loaded S-57 models
 * come first; the S-101 cache is used only when no S-57 model covers the point, and a message is
 * shown when neither does. After that it searches AIO notices, drilling rigs, navigation warnings,
 * piracy attacks, AIS Hub vessels, AIS and ARPA targets, NAVTEX messages and weather in a fixed
 * order. The AIS Hub query runs on a BackgroundWorker and shares the vessels and range fields with
 * the UI thread. Two timers, started on Loaded and stopped on Unloaded, refresh the AIS report and
 * the ARPA grid.
 */
#region

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Threading;
using Drasavo.Data;
using Drasavo.Data.ENC;
using Drasavo.Data.General;
using Drasavo.Data.IHO;
using Drasavo.Data.Navigation;
using Drasavo.Data.Query;
using Drasavo.GFS;
using Drasavo.IO.NMEA.Instruments;
using Drasavo.IO.Spatial;
using Drasavo.OEM.DataModel;
using Drasavo.UI.Utils;
using Drasavo.UI.Utils.Adorners;
using Drasavo.UI.Utils.HelperClasses;
using Drasavo.UI.Utils.LayerProviders;
using Drasavo.UI.Utils.Reporting;
using Drasavo.UI.Utils.SkiaUI.LayerProviders;
using Drasavo.UI.Utils.ValueConverters;
using Drasavo.Web.Client;
using Quamero.Data.IHO;
using Quamero.Data.IHO.Data;
using Quamero.Data.S100;
using Quamero.Data.S101;
using Quamero.GFS.SkiaUI;
using Quamero.GlobeViewer.GlobeView;
using Quamero.Sqlite;
using Quamero.SkiaUI.GlobeViewer;
using Quamero.SkiaUI.S57ENCProvider;
using Quamero.SkiaUI.Utils;
using Quamero.SkiaUI.Utils.Adorners;
using Quamero.SkiaUI.Utils.S100;
using Timer = System.Timers.Timer;
using WeatherAdorner = Quamero.GFS.SkiaUI.WeatherAdorner;
using GeometricPrimitive = Quamero.Data.IHO.GeometricPrimitive;

#endregion

namespace Drasavo.UI.Components.PropertiesPanel
{
    /// <summary>
    ///     Control to allow creation of a search point with feature selection on screen.
    /// </summary>
    public partial class SearchResultsPanel
    {
        /// <summary>
        /// Screen distance, in pixels, used for point and line features. SearchRadius turns it into
        /// metres by measuring from the click to a point 40 pixels lower on the screen.
        /// </summary>
        private const int ptLinePixelTolerance = 40;
        /// <summary>
        /// Area features get a 1-pixel radius, so an area is picked only when it lies almost
        /// exactly under the click.
        /// </summary>
        private const int areaPixelTolerance = 1;
        /// <summary>
        /// Tolerance passed to GPoint.IsCoincident when drilling rigs, navigation warnings and
        /// piracy attacks are matched in geographic x/y. AIS, ARPA and NAVTEX matching instead
        /// compares pixel points with a tolerance of 20.0.
        /// </summary>
        private const double searchProximity = 0.25;


        /// <summary>
        /// Shared by every instance. converter gives the display name for a GeoObjectLabel in the
        /// feature tree, and gribDateTimeConverter formats the selected weather forecast time.
        /// </summary>
        private static EnumToDisplayNameConverter converter = new EnumToDisplayNameConverter();
        private static GribDateTimeConverter gribDateTimeConverter = new GribDateTimeConverter();
        /// <summary>
        /// Backing field for SearchPoint. Only the property setter starts a search.
        /// </summary>
        private GPoint searchPoint;
        /// <summary>
        /// Filled on the first SearchDrillingRigs call from the ModuLayerProvider folders. Later
        /// searches reuse it without reading the provider again.
        /// </summary>
        private List<PlaceMark> drillingRigs;
        /// <summary>
        /// Written by bw_DoWork on a worker thread, and by TabControl_SelectionChanged and
        /// UserControl_Unloaded on the UI thread. UpdateAISTargets reads it and passes it to the
        /// AIS adorner and the vessels grid.
        /// </summary>
        private IEnumerable<AisVessel> vessels;
        /// <summary>
        /// Both timers are created in UserControl_Loaded and stopped and set to null in
        /// UserControl_Unloaded.
        /// </summary>
        private Timer aisUpdateTimer;
        private Timer arpaUpdateTimer;
        /// <summary>
        /// AIS Hub search range. SearchAISHub copies it from the uiRange slider on the UI thread
        /// before the worker starts, so bw_DoWork reads this field and not the control. It stays at
        /// 3 until the first AIS Hub search.
        /// </summary>
        private int range = 3;

        public SearchResultsPanel()
        {
            // Must run first: the named ui elements used below only exist after the XAML is
            // loaded.
            this.InitializeComponent();

            // Subscribe to file activation events.
            if (ActivateFlowDocumentHyperlinks.ShowFile == null)
            {
                // ShowFile is a static delegate, so only the first panel created while it is null
                // attaches its handler. Later instances find it already set and do not attach
                // theirs.
                ActivateFlowDocumentHyperlinks.ShowFile += this.ShowFile;
            }

            // The AIS Hub tab is shown only when AIS queries are enabled. SearchAISHub checks the
            // same flag again before querying.
            if (AppConfig.Current.IsAISQueryEnabled)
            {
                this.uiAisHub.Visibility = Visibility.Visible;
            }

            // The AIS, ARPA and NAVTEX tabs each need an instrument panel and the matching router
            // flag. Visibility is set once here, and the search methods check the flags again on
            // every search.
            if ((InstrumentPanel.TheInstrumentPanel != null)
                && InstrumentPanel.TheInstrumentPanel.RouterConfig.IsAISVisible)
            {
                this.uiAisInfo.Visibility = Visibility.Visible;
            }

            if ((InstrumentPanel.TheInstrumentPanel != null)
                && InstrumentPanel.TheInstrumentPanel.RouterConfig.IsARPAVisible)
            {
                this.uiARPAInfo.Visibility = Visibility.Visible;
            }

            if ((InstrumentPanel.TheInstrumentPanel != null)
                && InstrumentPanel.TheInstrumentPanel.RouterConfig.IsNavTexVisible)
            {
                this.uiNavTexInfo.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        ///     Gets or sets highlight adorner.
        /// </summary>
        public HighlightAdorner HighlightAdorner { get; set; }

        /// <summary>
        ///     Gets or sets Cell DataModel Loader.
        /// </summary>
        public ICellModelLoader CellDataModelLoader { get; set; }

        /// <summary>
        ///     Gets or sets ENC manager.
        /// </summary>
        public ENCManager ENCManager { get; set; }

        /// <summary>
        ///     Gets or sets globe controller.
        /// </summary>
        public GlobeController GlobeController { get; set; }

        /// <summary>
        ///     Gets or sets the search point.
        /// </summary>
        public GPoint SearchPoint
        {
            get
            {
                return this.searchPoint;
            }
            
            set
            {
                // The field is stored before ConductSearch runs, because every search step reads
                // the point back through this.SearchPoint or this.searchPoint.
                this.searchPoint = value;
                // Every assignment reruns the full search, even when the point is the same as
                // before.
                this.ConductSearch();
            }
        }

        /// <summary>
        ///     Gets or sets moduLayerProvider.
        /// </summary>
        public KMLLayerProvider ModuLayerProvider { get; set; }

        /// <summary>
        ///     Gets or sets NavWarningsLayerProvider.
        /// </summary>
        public MSILayerProvider NavWarningsLayerProvider { get; set; }

        /// <summary>
        ///     Gets or sets piracyLayerProvider.
        /// </summary>
        public PiracyLayerProvider PiracyLayerProvider { get; set; }

        /// <summary>
        ///     Conduct the search for features
        /// </summary>
        private void ConductSearch()
        {
            // Most search steps handle their own exceptions. Anything that escapes, such as a
            // failure in the S-101 legend, skips the remaining steps and goes to ExceptionHandler
            // at the bottom.
            try
            {
                GeogPosition gp = new GeogPosition(this.SearchPoint);
                // Moves the search marker on the map to the clicked position and shows it.
                SearchAdorner.TheAdorner.IsVisible = true;
                SearchAdorner.TheAdorner.SearchPosition = gp;

                string strLat = GeogPosition.FormatAsLatToString(this.SearchPoint);
                string strLong = GeogPosition.FormatAsLongToString(this.SearchPoint);

                this.uiSearchPoint.Text = string.Format("Search Point: {0} {1}", strLat, strLong);
                // The two radii come from the current zoom. For example, if 40 pixels down the
                // screen is 0.6 km away, point and line features are searched within 600 m, while
                // the 1-pixel area radius is only a few metres.
                double ptLineSearchRadiusMetres = this.SearchRadius(this.SearchPoint, ptLinePixelTolerance);
                double areaSearchRadiusMetres = this.SearchRadius(this.SearchPoint, areaPixelTolerance);

                // One projection object is shared by the S-57 queries or the S-101 query,
                // whichever branch runs.
                MercatorProjection projection = new MercatorProjection();
                // Only the highest-band loaded S-57 models covering the point are searched for
                // chart features. SearchAioNotices instead queries every loaded model.
                List<IHOENCDataModel> modelsToSearch = this.ENCManager.GetHighestBandLoadedModelForPoint(this.SearchPoint);
                
                var s100Keys = this.CellDataModelLoader.ENCKeys;
                
                // Asks the S-101 database manager for S-100 databases covering the point, given
                // the loader's ENC keys.
                var S101_databaseNames = this.CellDataModelLoader.S101Cache.S100_DatabaseManager.FindByPoint(s100Keys, this.SearchPoint);

                S101ENCDataModel s101ENCDataModel = null;
                
                // Cache entries are sorted by UsageBand, highest first, so the first entry whose
                // coverage bounding box contains the point is the most detailed one. The break
                // keeps only that one.
                foreach (var cacheEntry in this.CellDataModelLoader.S101Cache.CacheEntries.Values.OrderByDescending(c => (c.CellInfo as S101CellInfo).UsageBand))
                {
                    if (cacheEntry.CellInfo.S100_DatasetDiscovery.DataCoverage.Bounds.GBounds.Contains(gp.Point))
                    {
                        s101ENCDataModel = (S101ENCDataModel)cacheEntry.S100Cell;
                        break;
                    }
                }



                // S-57 takes precedence: if any S-57 model covers the point, a matching S-101
                // model is ignored.
                if (modelsToSearch.Count > 0)
                {
                    // SearchENCFeatures fills the tree and grid itself. The legend is built from
                    // the returned list, which may be empty.
                    List<Feature> pickList = this.SearchENCFeatures(this.SearchPoint, ptLineSearchRadiusMetres, areaSearchRadiusMetres, projection, modelsToSearch);
                    this.CreateChartLegend(pickList);
                }
                else if (s101ENCDataModel != null)
                {
                    // The S-101 branch fills only the grid, not the grouped tree. Its legend is
                    // built even when nothing is picked.
                    List<IFeature> pickList = this.SearchS101Features(this.SearchPoint, ptLineSearchRadiusMetres, areaSearchRadiusMetres, projection, s101ENCDataModel);

                    if (pickList.Count > 0)
                    {
                        this.PopulateENCFeaturesGrid(pickList);
                    }

                    CreateChartLegend(s101ENCDataModel, pickList);
                }
                else
                {
                    // With no chart at all, the feature tree is hidden and explanatory paragraphs
                    // are added to the report and legend documents currently shown.
                    uiENCFeaturesTree.Visibility = Visibility.Collapsed;
                    uiENCFeaturesReport.Document.Blocks.Add(new Paragraph(new Run("No ENCs loaded; please load ENCs to search.")));
                    uiChartLegend.Document.Blocks.Add(new Paragraph(new Run("No ENCs loaded; please load ENCs to view the chart legend.")));
                }
                
                // These searches run one after another on the UI thread. Each one catches its own
                // failures or returns early, so one empty source does not stop the others.
                this.SearchAioNotices(this.SearchPoint);
                this.SearchDrillingRigs(this.SearchPoint);
                this.SearchNavWarnings(this.SearchPoint);
                this.SearchPiracy(this.SearchPoint);

                // The AIS Hub web query runs here only while its tab is selected. Otherwise
                // TabControl_SelectionChanged starts it when that tab is opened.
                if (this.uiAisHub.IsSelected)
                {
                    this.SearchAISHub(this.searchPoint);
                }

                // These four check their own enabling flags (instrument router or data services)
                // internally.
                this.SearchAISInfo(this.searchPoint);
                this.SearchARPAInfo(this.searchPoint);
                this.SearchNavTex(this.searchPoint);
                this.SearchWeather(this.searchPoint);
            }
            catch (Exception x)
            {
                // The exception is handed to ExceptionHandler by constructing it. The searches not
                // yet reached are skipped.
                new ExceptionHandler(x);
            }
        }

        /// <summary>
        ///     Find the search radius that corresponds to a given pixel tolerance at a given point
        /// </summary>
        /// <param name="pixelTolerance">pixel tolerance</param>
        /// <returns>radius in metres</returns>
        private double SearchRadius(GPoint testPoint, int pixelTolerance)
        {
            // The radius is a great-circle distance between the click and a point a fixed number
            // of pixels below it. For example, a click at pixel (500, 300) with tolerance 40 gives
            // (500, 340); if those points are 0.75 km apart, the result is 750 m.
            GPoint pt = this.CalculateSearchEndPoint(testPoint, pixelTolerance);
            GeogPosition g1 = new GeogPosition(testPoint);
            GeogPosition g2 = new GeogPosition(pt);
            // GCDistToKM returns kilometres, so multiplying by 1000 gives the metres that the
            // Query radii expect.
            return (g1.GCDistToKM(g2)) * 1000.0;
        }

        /// <summary>
        ///     calculate the end point of the radial search line.
        /// </summary>
        /// <param name="pt">The start point (at the search position).</param>
        /// <param name="pixelTolerance">pixel tolerance.</param>
        /// <returns>return value.</returns>
        private GPoint CalculateSearchEndPoint(GPoint pt, int pixelTolerance)
        {
            // The point is moved straight down the screen, with only Y changing, and converted
            // back to geographic coordinates with the same presenter. The radius therefore follows
            // the current zoom and the latitude of the click.
            System.Numerics.Vector2 startPx = this.GlobeController.GlobePresenter.GetPixelPoint(pt);
            System.Numerics.Vector2 endPx = new System.Numerics.Vector2(startPx.X, startPx.Y + pixelTolerance);
            return this.GlobeController.GlobePresenter.GetGeographicPoint(endPx);
        }

        /// <summary>
        /// Filter for the area query in SearchENCFeatures, paired with the small area radius.
        /// </summary>
        private bool AreasOnly(Feature f)
        {
            return f.GeometricPrimitive == GeometricPrimitive.Area;
        }

        /// <summary>
        ///     no areas are included in this search result
        /// </summary>
        /// <param name="f">the feature in question</param>
        /// <returns>flag to show if feature is not an area</returns>
        private bool NoAreas(Feature f)
        {
            // Filter for the point and line query, the exact complement of AreasOnly, so no
            // feature is returned by both queries.
            return f.GeometricPrimitive != GeometricPrimitive.Area;
        }
        /// <summary>
        ///     Check if feature is AIO notice
        /// </summary>
        /// <param name="feature">S57 feature</param>
        /// <returns>flag for feature label</returns>
        private bool FeatureIsAioNotice(Feature feature)
        {
            // The feature's label is cast to int and compared with four fixed codes. C# has no
            // octal literals, so the leading zeros do not change the values.
            return ((int)feature.GeoObjectLabel == 121386) || ((int)feature.GeoObjectLabel == 021384) || ((int)feature.GeoObjectLabel == 021386) || ((int)feature.GeoObjectLabel == 021385);
        }

        /// <summary>
        ///     Search the S-101 ENC features near the given point using a given MercatorProjection
        /// </summary>
        /// <param name="pt">search pt</param>
        /// <param name="pointLineRadius">search point and line tolerance in metres</param>
        /// <param name="areaRadius">search area tolerance in metes</param>
        /// <param name="projection">the projection being used</param>
        /// <returns>list of found features</returns>
        private List<IFeature> SearchS101Features(GPoint pt, double pointLineRadius, double areaRadius, MercatorProjection projection, S101ENCDataModel s101ENCDataModel)
        {
            // Any exception in the query is swallowed, and the caller gets whatever the list holds
            // at that point, usually an empty list.
            List<IFeature> pickList = new List<IFeature>();

            try
            {
                // PreAcceptFeature lets every feature through. Only pointLineRadius is passed to
                // the query, so areas and points share one radius here.
                S101Query query = new S101Query(PreAcceptFeature)
                {
                    Projection = projection
                };

                query.AddModel(s101ENCDataModel);

                // The point's x and y are passed as separate coordinates.
                var features = query.FeaturesNearPoint(pt.x, pt.y, pointLineRadius);

                pickList.AddRange(features);
            }
            catch
            {
            }

            return pickList;
        }

        /// <summary>
        /// Filter for S101Query that accepts every feature, so the S-101 search does not split
        /// features by primitive.
        /// </summary>
        private bool PreAcceptFeature(IFeature s101Feature)
        {
            return true;
        }

        /// <summary>
        ///     Search all ENC features (both SENC and S57ENC) near the given point using a given MercatorProjection
        /// </summary>
        /// <param name="pt">search pt</param>
        /// <param name="pointLineRadius">search point and line tolerance in metres</param>
        /// <param name="areaRadius">search area tolerance in metes</param>
        /// <param name="projection">the projection being used</param>
        /// <returns>list of found features</returns>
        private List<Feature> SearchENCFeatures(GPoint pt, double pointLineRadius, double areaRadius, MercatorProjection projection, List<IHOENCDataModel> modelsToSearch)
        {
            // Two queries are run over the same models: one for non-areas with the wide radius and
            // one for areas with the narrow radius.
            var pickList = new List<Feature>();

            // ******** search all non-area features within search point or line tolerance *******
            Query q = new Query(this.NoAreas)
            {
                Projection = projection
            };

            q.AddModels(modelsToSearch);

            // Points and lines within the pixel-derived radius of 40 screen pixels.
            List<Feature> pointLinePickList = q.FeaturesNearPoint(pt, pointLineRadius);

            // ******** search all area features within search area tolerance *******
            Query q1 = new Query(this.AreasOnly)
            {
                Projection = projection
            };
            q1.AddModels(modelsToSearch);
            // Areas within the 1-pixel radius, which in practice means areas under the click.
            List<Feature> areaPickList = q1.FeaturesNearPoint(pt, areaRadius);

            // Area hits are appended after the point and line hits, so later ordering starts with
            // points and lines.
            pointLinePickList.AddRange(areaPickList);

            // remove AIO notices because shown in separate list
            foreach (Feature feature in pointLinePickList)
            {
                if (!this.FeatureIsAioNotice(feature))
                {
                    // Each kept feature is tagged with the ENC manager's drawing priority under
                    // the key "Priority" before it goes to the tree, the grid and the returned
                    // list.
                    int drawingPriority = this.ENCManager.GetDrawingPriorityForFeature(feature);
                    feature.SetTag("Priority", drawingPriority);

                    pickList.Add(feature);
                }
            }

            // The tree and grid are filled only when something was found. The list is returned
            // either way so the caller can still build the legend.
            if (pickList.Count > 0)
            {
                this.PopulateENCFeaturesTree(pickList);
                this.PopulateENCFeaturesGrid(pickList);
            }

            return pickList;
        }

        private void PopulateENCFeaturesGrid(IEnumerable<IFeature> pickList)
        {
            // Each feature is wrapped in a FeatureResult for the grid. Assigning a new list
            // replaces any earlier results.
            var featureResults = pickList.Select(f => new FeatureResult(f)).ToList();
            this.uiENCFeaturesGrid.ItemsSource = featureResults;
        }

        private void uiENCFeaturesGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedItem is null when the selection is cleared. Nothing is done then, and the
            // report keeps its last document.
            if (this.uiENCFeaturesGrid.SelectedItem != null)
            {
                try
                {
                    // Earlier S-57 user marks and S-101 highlights are removed first, so only the
                    // newly selected feature stays marked.
                    this.ENCManager.ClearUserMarks();
                    this.CellDataModelLoader.S101Cache.ClearHighlightedFeatures();

                    var feature = (FeatureResult)this.uiENCFeaturesGrid.SelectedItem;

                    // The report generator takes a list, so the single selected feature is wrapped
                    // in one.
                    List<IFeature> fl = new List<IFeature>();
                    fl.Add(feature.Feature);

                    var flowDoc = ReportGenerator.GenerateFeaturesReport(fl, this.CellDataModelLoader);

                    // Routes the document's hyperlinks through ActivateFlowDocumentHyperlinks,
                    // whose ShowFile delegate the constructor may have set to this panel's
                    // ShowFile.
                    ActivateFlowDocumentHyperlinks.SubscribeToAllHyperlinks(flowDoc);

                    this.uiENCFeaturesReport.Document = flowDoc;

                    foreach (IFeature fInFL in fl)
                    {
                        // With a one-item list, the adorner ends up highlighting the selected
                        // feature. If the list held more items, the last one would win.
                        this.HighlightAdorner.Item = fInFL;
                    }

                    // Applied after ClearUserMarks so the manager redraws with the new marking
                    // state.
                    this.ENCManager.UpdateMarkedFeatures();
                }
                catch (Exception ex)
                {
                    new ExceptionHandler(ex);
                }
            }
        }

        /// <summary>
        ///     Populates the ENC tree.
        /// </summary>
        /// <param name="pickList">List of selected ENC features</param>
        private void PopulateENCFeaturesTree(List<Feature> pickList)
        {
            // Group the features by geometric primitive e.g. Point, Line, Area
            var groupedPickList = from f
                                  in pickList
                                  orderby f.GeometricPrimitive
                                  group f by f.GeometricPrimitive into grp
                                  select new
                                  {
                                      key = grp.Key,
                                      features = grp,
                                      cnt = grp.Count()
                                  };

            // One top-level node per primitive, with a header such as "Point (3)". Its DataContext
            // is a List<Feature>, which PopulateFeatureTreeviewGroupedItem casts back.
            foreach (var geometricPrimitiveGroup in groupedPickList)
            {
                // create a child node for each geometric primitive - add the datacontext as the group of features
                TreeViewItem tviPrimitive =
                    new TreeViewItem
                    {
                        Header =
                            string.Format(
                                "{0} ({1})",
                                geometricPrimitiveGroup.key,
                                geometricPrimitiveGroup.cnt),
                        DataContext =
                            geometricPrimitiveGroup.features.ToList(),
                        HorizontalContentAlignment = HorizontalAlignment.Left
                    };

                this.uiENCFeaturesTree.Items.Add(tviPrimitive);

                // The child nodes are built right away, not when the node is expanded.
                this.PopulateFeatureTreeviewGroupedItem(tviPrimitive);
            }
        }

        private void PopulateFeatureTreeviewGroupedItem(TreeViewItem tvi)
        {
            // Grouping by object label only orders the children and shares one display name per
            // label. A child node is still made for each feature, so three buoys of one class
            // appear as three nodes with the same header.
            var groupedFeatures = from f
                                  in (List<Feature>)tvi.DataContext
                                  orderby f.GeoObjectLabel
                                  group f by f.GeoObjectLabel into grp
                                  select new
                                  {
                                      key = grp.Key,
                                      features = grp,
                                      cnt = grp.Count()
                                  };

            foreach (var feature in groupedFeatures)
            {
                foreach (var f in feature.features)
                {
                    // The name is taken from the group's first feature. Every feature in a group
                    // has the same label, so all children of the group share it.
                    string strName =
                        string.Format(
                            "{0}",
                            converter.Convert(
                                feature.features.FirstOrDefault().GeoObjectLabel,
                                typeof(string),
                                null,
                                null)
                                .ToString());

                    // If the converter gives only whitespace, the header shows the numeric code
                    // instead, for example "Unknown object: type '42'".
                    if (string.IsNullOrWhiteSpace(strName))
                    {
                        strName = string.Format(
                            "Unknown object: type '{0}'",
                            (int)f.GeoObjectLabel);
                    }

                    TreeViewItem tviFeature =
                        new TreeViewItem
                        {
                            Header = strName,
                            DataContext = new List<Feature>(new[] { f }),
                            HorizontalContentAlignment = HorizontalAlignment.Left
                        };
                    tvi.Items.Add(tviFeature);
                    // Both selecting and expanding a node open its report, and the handler finds
                    // the node through e.OriginalSource.
                    tviFeature.Selected += this.feature_Selected;
                    tviFeature.Expanded += this.feature_Selected;
                }
            }
        }

        private void feature_Selected(object sender, RoutedEventArgs e)
        {
            // OriginalSource is the TreeViewItem that raised Selected or Expanded.
            TreeViewItem tvi = (TreeViewItem)e.OriginalSource;
            // The DataContext is a List<Feature>; its items are copied into a new List<IFeature>,
            // as a direct list cast is not covariant.
            List<IFeature> featureList = ((List<Feature>)tvi.DataContext).Cast<IFeature>().ToList();
            this.ShowFeatureList(featureList, tvi);
        }

        /// <summary>
        /// Clears the old highlights, highlights the given features on both the S-101 cache and the
        /// ENC manager, shows their report, and then refreshes the map so the new marks are drawn.
        /// </summary>
        private void ShowFeatureList(List<IFeature> featureList, TreeViewItem tvi)
        {
            // remove previous s101 highlights
            CellDataModelLoader.S101Cache.ClearHighlightedFeatures();

            foreach (IFeature f in featureList)
            {
                // Only S101Feature items get S-101 highlighting; S-57 features are given the ENC
                // highlight below.
                if (f is S101Feature f1)
                {
                    this.CellDataModelLoader.S101Cache.Highlight(f1);
                }
            }

            this.ENCManager.ClearUserMarks();
            // Any child nodes under the chosen item are removed before its report is shown.
            if (tvi.Items.Count > 0)
            {
                tvi.Items.Clear();
            }

            FlowDocument flowDoc = ReportGenerator.GenerateFeaturesReport(featureList, this.CellDataModelLoader);

            ActivateFlowDocumentHyperlinks.SubscribeToAllHyperlinks(flowDoc);

            this.uiENCFeaturesReport.Document = flowDoc;

            foreach (IFeature fInFL in featureList)
            {
                // The cast holds for lists built by feature_Selected, whose items all come from a
                // List<Feature>.
                Feature f = (Feature)fInFL;
                // S-57 features are highlighted by identifier through the ENC manager.
                // UpdateMarkedFeatures below applies the marks.
                this.ENCManager.HighlightFeature(f.Identifier);
            }

            this.ENCManager.UpdateMarkedFeatures();
            // Redraws the globe layers so the new highlights become visible.
            this.GlobeController.GlobePresenter.RefreshLayers();
        }

        private void ShowFile(string fileName)
        {
            // Opens the linked file in a viewer window titled "File Viewer".
            FileViewerWindow.DisplayFile(fileName, "File Viewer");
        }

        private void SearchDrillingRigs(GPoint pt)
        {
            try
            {
                List<PlaceMark> pickList = new List<PlaceMark>();

                // initialize drilling rigs on first use
                if (this.drillingRigs == null)
                {
                    List<Folder> folders = new List<Folder>();
                    // Takes a snapshot of the provider's folders when the cache is first built.
                    folders.AddRange(this.ModuLayerProvider.FoldersDictionary.Values);

                    this.drillingRigs = new List<PlaceMark>();
                    foreach (Folder folder in folders)
                    {
                        // Add the unmovable Marks
                        this.drillingRigs.AddRange(folder.PlaceMarkDictionary.Values);
                    }
                }

                foreach (PlaceMark pm in this.drillingRigs)
                {
                    // Only a placemark's first point is tested. A placemark with no points throws
                    // here, and the catch below ends the whole rig search.
                    Drasavo.Data.Point p = pm.Points[0];
                    GPoint g = new GPoint(p.X, p.Y);

                    // Compared in the geographic x/y space of GPoint, with searchProximity as the
                    // tolerance.
                    if (g.IsCoincident(pt, searchProximity))
                    {
                        pickList.Add(pm);
                    }
                }

                // Always called, so the Other tree gets a rigs node even when no rig matched.
                this.PopulateDrillingRigItems(pickList);
            }
            catch (Exception x)
            {
                new ExceptionHandler(x);
            }
        }

        private void PopulateDrillingRigItems(List<PlaceMark> pickList)
        {
            // The header shows the count, for example "Drilling Rigs(0)" when nothing is near the
            // point.
            TreeViewItem tviOtherObject =
                new TreeViewItem
                {
                    Header = string.Format("Drilling Rigs({0})", pickList.Count),
                    HorizontalContentAlignment = HorizontalAlignment.Left
                };

            this.uiOtherTree.Items.Add(tviOtherObject);

            foreach (PlaceMark pm in pickList)
            {
                TreeViewItem tviFeature =
                    new TreeViewItem { Header = pm.Name, DataContext = pm };
                tviOtherObject.Items.Add(tviFeature);
                // Selecting or expanding a rig node both show its description.
                tviFeature.Selected += this.DrillingRigSelected;
                tviFeature.Expanded += this.DrillingRigSelected;
            }
        }

        private void DrillingRigSelected(object sender, RoutedEventArgs e)
        {
            TreeViewItem tvi = (TreeViewItem)e.OriginalSource;
            PlaceMark placemark = (PlaceMark)tvi.DataContext;

            // Wrap the place mark description in the style rules for an HTML table
            string formattedDesc = string.Format("<table>{0}</table>", placemark.Description);
            // ReportGenerator turns the HTML string into the FlowDocument shown in the Other
            // report pane.
            FlowDocument flowDoc = ReportGenerator.GenerateStyledHTMLFlowDoc(formattedDesc);
            this.uiOtherReport.Document = flowDoc;
        }

        private void SearchNavWarnings(GPoint pt)
        {
            try
            {
                // Without a loaded MSI file there is nothing to search, so no navigation warnings
                // node is added.
                if (this.NavWarningsLayerProvider.MSIFile == null)
                {
                    return;
                }

                List<IMsi> pickList = new List<IMsi>();

                foreach (string s in this.NavWarningsLayerProvider.MSIFile.Points.Keys)
                {
                    // Each key is looked up again in the Points dictionary. Null entries are
                    // skipped before their position is read.
                    IMsiPoint p = this.NavWarningsLayerProvider.MSIFile.Points[s];

                    if (p != null)
                    {
                        if (p.Position.Point.IsCoincident(pt, searchProximity))
                        {
                            pickList.Add(p);
                        }
                    }
                }

                // Unlike drilling rigs and piracy, the navigation warnings node is added only when
                // at least one warning matched.
                if (pickList.Count > 0)
                {
                    this.PopulateNavWarningTree(pickList);
                }
            }
            catch (Exception x)
            {
                new ExceptionHandler(x);
            }
        }

        /// <summary>
        ///     Populates the navigation warnings tree.
        /// </summary>
        /// <param name="pickList">List of selected navigation warnings</param>
        private void PopulateNavWarningTree(List<IMsi> pickList)
        {
            // Header with count, for example "Navigation Warnings(2)".
            TreeViewItem tviNavWarning =
                new TreeViewItem
                {
                    Header = string.Format("Navigation Warnings({0})", pickList.Count),
                    HorizontalContentAlignment = HorizontalAlignment.Left
                };

            this.uiOtherTree.Items.Add(tviNavWarning);

            foreach (IMsi navWarning in pickList)
            {
                string name = navWarning.Name;

                TreeViewItem tviFeature =
                    new TreeViewItem { Header = name, DataContext = navWarning };
                tviFeature.Selected += this.NavWarningSelected;
                tviFeature.Expanded += this.NavWarningSelected;
                tviNavWarning.Items.Add(tviFeature);
            }
        }

        private void NavWarningSelected(object sender, RoutedEventArgs e)
        {
            TreeViewItem tvi = (TreeViewItem)e.OriginalSource;
            IMsi navWarning = (IMsi)tvi.DataContext;

            // The warning's Msg text is rendered as HTML in the Other report pane.
            string navWarningText = navWarning.Msg;

            FlowDocument flowDoc = ReportGenerator.GenerateStyledHTMLFlowDoc(navWarningText);
            this.uiOtherReport.Document = flowDoc;
        }

        private void SearchPiracy(GPoint pt)
        {
            try
            {
                List<PiracyAttack> pickList = new List<PiracyAttack>();

                // When the provider has no attack list, no piracy node is added. When it has one,
                // a node is added even with zero matches.
                if (this.PiracyLayerProvider.PiracyAttacks != null)
                {
                    foreach (PiracyAttack pa in this.PiracyLayerProvider.PiracyAttacks)
                    {
                        // GPoint x is longitude and y is latitude, the same order used for the
                        // search point.
                        GPoint g = new GPoint(pa.Longitude, pa.Latitude);

                        if (g.IsCoincident(pt, searchProximity))
                        {
                            pickList.Add(pa);
                        }
                    }

                    this.PopulatePiracyTree(pickList);
                }
            }
            catch (Exception x)
            {
                new ExceptionHandler(x);
            }
        }

        /// <summary>
        ///     Populates the piracy attacks tree.
        /// </summary>
        /// <param name="pickList">List of selected piracy attacks</param>
        private void PopulatePiracyTree(List<PiracyAttack> pickList)
        {
            TreeViewItem tviPiracy =
                new TreeViewItem
                {
                    Header = string.Format("Piracy Attacks({0})", pickList.Count),
                    HorizontalContentAlignment = HorizontalAlignment.Left
                };

            this.uiOtherTree.Items.Add(tviPiracy);

            foreach (PiracyAttack pa in pickList)
            {
                // Each entry shows attack number, type, vessel type and date. The date uses
                // "dd-MMM-yyyy", so the month is an abbreviated name in the current culture.
                TreeViewItem tviFeature =
                    new TreeViewItem
                    {
                        Header =
                            string.Format(
                                "Attack {0}-{1}, Vessel {2} on {3}",
                                pa.AttackNumber,
                                pa.AttackType,
                                pa.VesselType,
                                pa.AttackDate.ToString("dd-MMM-yyyy")),
                        DataContext = pa
                    };
                tviFeature.Selected += this.PiracySelected;
                tviFeature.Expanded += this.PiracySelected;
                tviPiracy.Items.Add(tviFeature);
            }
        }

        private void PiracySelected(object sender, RoutedEventArgs e)
        {
            TreeViewItem tvi = (TreeViewItem)e.OriginalSource;
            PiracyAttack piracy = (PiracyAttack)tvi.DataContext;

            // The attack's narrative text is shown as HTML in the Other report pane.
            string piracyText = piracy.Narrations;

            FlowDocument flowDoc = ReportGenerator.GenerateStyledHTMLFlowDoc(piracyText);
            this.uiOtherReport.Document = flowDoc;
        }

        private void SearchAISHub(GPoint pt)
        {
            if (AppConfig.Current.IsAISQueryEnabled)
            {
                try
                {
                    // The slider is read here on the UI thread, because bw_DoWork runs on another
                    // thread and reads the range field instead.
                    this.range = (int)this.uiRange.Value;
                    BackgroundWorker bw = new BackgroundWorker();

                    // what to do when worker completes its task (notify the user)
                    bw.RunWorkerCompleted += this.bw_RunWorkerCompleted;
                    bw.DoWork += this.bw_DoWork;
                    // A new worker is created on every call. DoWork runs on a thread-pool thread,
                    // and because the worker is started from the UI thread, RunWorkerCompleted
                    // comes back on it. The worker argument is the searchPoint field, which every
                    // caller passes anyway.
                    bw.RunWorkerAsync(this.searchPoint);
                }
                catch (Exception x)
                {
                    new ExceptionHandler(x);
                }
            }
        }

        private void bw_DoWork(object sender, DoWorkEventArgs e)
        {
            // Without a network interface the query is skipped, vessels keeps its previous value,
            // and the completion handler still pushes that value to the display.
            if (NetworkInterface.GetIsNetworkAvailable())
            {
                try
                {
                    GPoint pt = (GPoint)e.Argument;
                    // The client is built from the configured web API address, the client's
                    // default credentials and the root data folder.
                    OEMClient client = new OEMClient(AppConfig.Current.OEMWebAPI, OEMClient.DefaultUserName, OEMClient.DefaultPassword, AppConfig.Current.RootDataFolder);

                    // The latitude (y), longitude (x) and range are sent. If this throws, vessels
                    // keeps its previous value, and the count below is taken from that value.
                    this.vessels = client.GetVessels(pt.y, pt.x, this.range);
                }
                catch (Exception x)
                {
                    new ExceptionHandler(x);
                }

                // A null result counts as zero, giving "0 vessels found".
                int vessCount = 0;
                if (this.vessels != null)
                {
                    vessCount = this.vessels.Count();
                }

                // ShowAisHubResultsMessage is used because this code runs on the worker thread and
                // cannot set the text block directly.
                this.ShowAisHubResultsMessage(string.Format("{0} vessels found", vessCount.ToString()));
            }
            else
            {
                this.ShowAisHubResultsMessage("Unable to connect to internet.");
            }
        }

        private void bw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Runs on the UI thread after DoWork, so the adorner and grid can safely receive the
            // new vessels.
            this.UpdateAISTargets();
        }

        private void uiRefreshButton_Click(object sender, RoutedEventArgs e)
        {
            this.SearchAISHub(this.SearchPoint);
        }

        public void ShowAisHubResultsMessage(string message)
        {
            // Update the UI
            Application.Current.Dispatcher.Invoke(
                () => this.uiAisHubSearchText.Text = message);
        }

        /// <summary>
        ///     Search for AIO notices.
        /// </summary>
        /// <param name="pt">position point</param>
        private void SearchAioNotices(GPoint pt)
        {
            List<AIONotice> aioNoticeList = new List<AIONotice>();

            // Search for AIO polygons in all s57 enc models
            try
            {
                // The query has no filter and covers every loaded model, not only the highest
                // band. It tests containment of the point rather than a radius.
                Query q = new Query();
                q.AddModels(this.ENCManager.GetLoadedModels());
                List<Feature> aioList = q.FeaturesContainingPoint(pt);
                foreach (Feature aioFeature in aioList)
                {
                    if (this.FeatureIsAioNotice(aioFeature))
                    {
                        // Each matching feature is wrapped with the ENC model cache and root data
                        // folder so its notice can be shown.
                        aioNoticeList.Add(new AIONotice(aioFeature, this.ENCManager.ModelCache, AppConfig.Current.RootDataFolder));
                    }
                }
            }
            catch
            {
            }

            if (aioNoticeList.Count > 0)
            {
                this.PopulateAIOTree(aioNoticeList);
            }
            else
            {
                // With no notices, the AIO tree is hidden and the "none found" indicator is shown.
                this.uiAIOTree.Visibility = Visibility.Collapsed;
                this.uiNoAIOFound.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        ///     Populates the AIO notice tree node.
        /// </summary>
        /// <param name="pickList">List of selected AIO features</param>
        private void PopulateAIOTree(List<AIONotice> pickList)
        {
            // aio notices are output top level
            foreach (AIONotice f in pickList)
            {
                // Notices are listed directly at the top level, with a header of label and object
                // name joined by a colon.
                TreeViewItem tviAioObject =
                    new TreeViewItem
                    {
                        Header =
                            string.Format(
                                "{0}:{1}",
                                f.FeatureObjectLabel,
                                f.ObjectName),
                        DataContext = f
                    };
                tviAioObject.Selected += this.AIOSelected;
                tviAioObject.Expanded += this.AIOSelected;
                this.uiAIOTree.Items.Add(tviAioObject);
            }
        }

        private void AIOSelected(object sender, RoutedEventArgs e)
        {
            TreeViewItem tvi = (TreeViewItem)e.OriginalSource;
            // The report pane takes the whole AIONotice as its DataContext rather than a generated
            // document.
            this.uiAIOReport.DataContext = tvi.DataContext;
        }
        
        private void CreateChartLegend(List<Feature> features)
        {
            // A null list skips the legend. An empty list still builds one.
            if (features != null)
            {
                try
                {
                    // The legend is built with the first entry in LoadedCells and that cell's
                    // cached model, together with the searched features.
                    var flowDoc = ReportGenerator.GenerateENCReportHTMLFlowDoc(ENCManager.ModelCache.GetModel(ENCManager.LoadedCells.FirstOrDefault(), null), ENCManager.LoadedCells.FirstOrDefault(), features);

                    uiChartLegend.Document = flowDoc;
                }
                catch (Exception exc)
                {
                    new ExceptionHandler(exc);
                }
            }
        }

        private void CreateChartLegend(S101ENCDataModel s101ENCDataModel, List<IFeature> features)
        {
             // There is no try block here, so an exception goes to ConductSearch's catch and the
             // later searches are skipped.
             var flowDoc = ReportGenerator.GenerateENCReportHTMLFlowDoc(s101ENCDataModel, features);

             uiChartLegend.Document = flowDoc;
        }
       

        private void SearchAISInfo(GPoint pt)
        {
            // Runs only when an instrument panel exists and AIS is visible in the router config.
            // Without a receiver or display list, the grid visibility stays as it was.
            if ((InstrumentPanel.TheInstrumentPanel != null)
                && InstrumentPanel.TheInstrumentPanel.RouterConfig.IsAISVisible)
            {

                try
                {
                    List<IAISTarget> pickList = new List<IAISTarget>();

                    if (InstrumentPanel.TheInstrumentPanel.AISReceiver != null)
                    {
                        List<IAISTarget> vessels = InstrumentPanel.TheInstrumentPanel.AISReceiver.AISTracker.DisplayList;
                        if (vessels != null)
                        {
                            foreach (IAISTarget vess in vessels)
                            {
                                try
                                {
                                    if ((vess.Fix != null) && (vess.Fix.GeogPosition != null))
                                    {
                                        // Both the target and the click are converted to screen
                                        // pixels, so the 20-unit IsCoincident tolerance stays the
                                        // same on screen at any zoom.
                                        System.Numerics.Vector2 vessPosPixel = this.GlobeController.GlobePresenter.GetPixelPoint(vess.Fix.GeogPosition.Point);
                                        GPoint vessPosPixelG = new GPoint(vessPosPixel.X, vessPosPixel.Y);
                                        System.Numerics.Vector2 clickPosPixel = this.GlobeController.GlobePresenter.GetPixelPoint(pt);
                                        GPoint clickPosPixelG = new GPoint(clickPosPixel.X, clickPosPixel.Y);

                                        if (vessPosPixelG.IsCoincident(clickPosPixelG, 20.0))
                                        {
                                            pickList.Add(vess);
                                        }
                                    }
                                }
                                catch
                                {
                                }
                            }

                            // A match shows the grid and report panel and hides the "no AIS" note.
                            // No match does the reverse.
                            if (pickList.Count > 0)
                            {
                                this.uiAisInfoGrid.Visibility = Visibility.Visible;
                                this.uiAisInfoPanel.Visibility = Visibility.Visible;
                                this.uiNoAisFound.Visibility = Visibility.Collapsed;
                                this.uiAisInfoGrid.ItemsSource = pickList;
                            }
                            else
                            {
                                this.uiAisInfoGrid.Visibility = Visibility.Collapsed;
                                this.uiAisInfoPanel.Visibility = Visibility.Collapsed;
                                this.uiNoAisFound.Visibility = Visibility.Visible;
                            }
                        }
                    }
                }
                catch (Exception x)
                {
                    new ExceptionHandler(x);
                }
            }
        }

        private void UpdateAISTargets()
        {
            // Must run on the UI thread. Callers are RunWorkerCompleted and the tab selection
            // handler.
            AISAdorner.TheAdorner.Vessels = this.vessels;
            AISAdorner.TheAdorner.InvalidateVisual();
            this.uiVesselsGrid.DataGrid.ItemsSource = this.vessels;
        }

        private void UpdateAISInfo()
        {
            // Called from the timer's thread-pool thread, so the report rebuild is sent to the UI
            // thread. Every 6 s the selected target's report is regenerated from its current data.
            this.Dispatcher.Invoke(() =>
            {
                try
                {
                    if (this.uiAisInfoGrid.SelectedItem != null)
                    {
                        this.uiAisInfoPanel.Document = ReportGenerator.GenerateAISReportFlowDoc((IAISTarget)this.uiAisInfoGrid.SelectedItem);
                    }
                }
                catch
                {
                }
            });
        }

        private void uiAisInfoGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Rebuilds the report as soon as the selection changes. The timer keeps it up to date
            // afterwards.
            this.uiAisInfoPanel.Document = ReportGenerator.GenerateAISReportFlowDoc((IAISTarget)this.uiAisInfoGrid.SelectedItem);
        }

        private void SearchARPAInfo(GPoint pt)
        {
            if ((InstrumentPanel.TheInstrumentPanel != null)
                && InstrumentPanel.TheInstrumentPanel.RouterConfig.IsARPAVisible)
            {
                try
                {
                    List<IARPATarget> pickList = new List<IARPATarget>();

                    if ((InstrumentPanel.TheInstrumentPanel.ARPAReceiver != null)
                        && (InstrumentPanel.TheInstrumentPanel.ARPAReceiver.ARPATracker.Targets != null))
                    {
                        // ToList iterates a copy, so changes to the tracker's collection during
                        // the loop do not affect the enumeration.
                        foreach (IARPATarget target in InstrumentPanel.TheInstrumentPanel.ARPAReceiver.ARPATracker.Targets.ToList())
                        {
                            try
                            {
                                if ((target.Fix != null) && (target.Fix.GeogPosition != null))
                                {
                                    System.Numerics.Vector2 vessPosPixel = this.GlobeController.GlobePresenter.GetPixelPoint(target.Fix.GeogPosition.Point);
                                    GPoint vessPosPixelG = new GPoint(vessPosPixel.X, vessPosPixel.Y);
                                    System.Numerics.Vector2 clickPosPixel = this.GlobeController.GlobePresenter.GetPixelPoint(pt);
                                    GPoint clickPosPixelG = new GPoint(clickPosPixel.X, clickPosPixel.Y);

                                    // Same pixel-space test as the AIS search, with a tolerance of
                                    // 20 as judged by IsCoincident.
                                    if (vessPosPixelG.IsCoincident(clickPosPixelG, 20.0))
                                    {
                                        pickList.Add(target);
                                    }
                                }
                            }
                            catch
                            {
                            }
                        }

                        if (pickList.Count > 0)
                        {
                            this.uiARPAGrid.Visibility = Visibility.Visible;
                            this.uiNoArpaFound.Visibility = Visibility.Collapsed;
                            // The ARPA grid is a wrapper control, so the rows go to its inner
                            // DataGrid.
                            this.uiARPAGrid.DataGrid.ItemsSource = pickList;
                        }
                        else
                        {
                            this.uiARPAGrid.Visibility = Visibility.Collapsed;
                            this.uiNoArpaFound.Visibility = Visibility.Visible;
                        }
                    }
                }
                catch (Exception x)
                {
                    new ExceptionHandler(x);
                }
            }
        }

        private void UpdateARPAInfo()
        {
            this.Dispatcher.Invoke(() =>
            {
                try
                {
                    // The cast gives null until SearchARPAInfo has bound a target list, so nothing
                    // is refreshed before the first ARPA hit.
                    IEnumerable<IARPATarget> vessels = this.uiARPAGrid.DataGrid.ItemsSource as IEnumerable<IARPATarget>;

                    if (vessels != null)
                    {
                        List<IARPATarget> newVessels = new List<IARPATarget>();
                        if (InstrumentPanel.TheInstrumentPanel?.ARPAReceiver != null)
                        {
                            if (InstrumentPanel.TheInstrumentPanel.ARPAReceiver.ARPATracker.Targets != null)
                            {
                                foreach (IARPATarget target in vessels)
                                {
                                    // Each listed target is replaced by the tracker's current
                                    // object with the same ID, or kept as it was if no longer
                                    // tracked. For example, with IDs 3 and 7 listed and only 3
                                    // tracked, the new list holds the tracker's 3 and the old 7.
                                    if (InstrumentPanel.TheInstrumentPanel.ARPAReceiver.ARPATracker.Targets.Where(x => x.ID == target.ID).FirstOrDefault() != null)
                                    {
                                        newVessels.Add(InstrumentPanel.TheInstrumentPanel.ARPAReceiver.ARPATracker.Targets.Where(x => x.ID == target.ID).FirstOrDefault());
                                    }
                                    else
                                    {
                                        newVessels.Add(target);
                                    }
                                }
                            }

                            // Assigned whenever the receiver exists. If the tracker's Targets is
                            // null, the loop is skipped and the grid gets an empty list.
                            this.uiARPAGrid.DataGrid.ItemsSource = newVessels;
                        }
                    }
                }
                catch
                {
                }
            });
        }

        private void SearchNavTex(GPoint pt)
        {
            if ((InstrumentPanel.TheInstrumentPanel != null)
                && InstrumentPanel.TheInstrumentPanel.RouterConfig.IsNavTexVisible && InstrumentPanel.TheInstrumentPanel.NavTexReceiver != null)
            {
                List<NavTex> pickList = new List<NavTex>();

                // get all the NAVTEX messages for the given search point
                try
                {
                    // A DB of any other type makes this cast throw, which is caught below.
                    NMEA_DBManager nmeaDb = (NMEA_DBManager)InstrumentPanel.TheInstrumentPanel.NavTexReceiver?.DB;
                    if (nmeaDb?.NavTexList != null)
                    {
                        // for messages based around a point - as created by users
                        System.Numerics.Vector2 clickPosPixel = this.GlobeController.GlobePresenter.GetPixelPoint(pt);
                        // The click pixel is computed once and compared with each message
                        // position's pixel.
                        GPoint clickPosPixelG = new GPoint(clickPosPixel.X, clickPosPixel.Y);

                        foreach (NavTex navTex in nmeaDb.NavTexList)
                        {
                            if (navTex.Positions != null)
                            {
                                foreach (GeogPosition vessPos in navTex.Positions)
                                {
                                    System.Numerics.Vector2 vessPosPixel = this.GlobeController.GlobePresenter.GetPixelPoint(vessPos.Point);
                                    GPoint vessPosPixelG = new GPoint(vessPosPixel.X, vessPosPixel.Y);

                                    if (vessPosPixelG.IsCoincident(clickPosPixelG, 20.0))
                                    {
                                        pickList.Add(navTex);
                                        // One matching position is enough, so a message is added
                                        // at most once in this pass.
                                        break;
                                    }
                                }
                            }
                        }

                        // Now search areas selected by the user os we can show NAVTEX messages 
                        // based on weather or piracy reports
                        try
                        {
                            // A second pass finds user-selected areas containing the point and
                            // maps each to the message with the same text. Its own try keeps the
                            // point matches if this pass fails.
                            foreach (IMsiPolyLine area in (InstrumentPanel.TheInstrumentPanel.NavTexReceiver.DB as NMEA_DBManager).Contains(pt))
                            {
                                NavTex navTex = nmeaDb.NavTexList.Where(x => x.Message == area.Msg).FirstOrDefault();
                                if (navTex != null)
                                {
                                    // Prevents a message found by both passes from being listed
                                    // twice.
                                    if (!pickList.Contains(navTex))
                                    {
                                        pickList.Add(navTex);
                                    }
                                }
                            }
                        }
                        catch (Exception x)
                        {
                            new ExceptionHandler(x);
                        }
                        
                        

                        if (pickList.Count > 0)
                        {
                            // Text such as "3 messages found". The list becomes the messages
                            // view's DataContext.
                            this.uiNavTexMessagesText.Text = $"{pickList.Count.ToString()} messages found";
                            this.uiNavTexMessages.Visibility = Visibility.Visible;
                            this.uiNavTexMessages.DataContext = pickList;
                        }
                        else
                        {
                            this.uiNavTexMessagesText.Text = "No messages found";
                            this.uiNavTexMessages.Visibility = Visibility.Collapsed;
                        }
                    }
                }
                catch (Exception x)
                {
                    new ExceptionHandler(x);
                }
            }
        }

        private void SearchWeather(GPoint pt)
        {
            if (AppConfig.Current.IsQuameroDataServicesEnabled)
            {
                StringBuilder sb = new StringBuilder();

                try
                {
                    if (WeatherAdorner.TheAdorner.SelectedForecast != null)
                    {
                        string timeStr = gribDateTimeConverter.Convert(WeatherAdorner.TheAdorner.SelectedForecast, typeof(string), null, null).ToString();
                        // The forecast is converted to its display string and parsed back, so
                        // DateTime.Parse must accept the format the converter produces under the
                        // current culture.
                        DateTime dt = DateTime.Parse(timeStr);

                        // Current forecast weather
                        var readings = WeatherAdorner.TheAdorner.GetWeatherReadingsAtTime(new GeogPosition(pt), dt);
                        // The forecast section is written only when the adorner has readings at
                        // that time and position.
                        if (readings.Count() > 0)
                        {
                            sb.AppendLine($"<p><b>Time of Forecast: {timeStr} </b> <br>");
                            sb.AppendLine($"<b>Weather Readings</b> <br>");
                            foreach (IWeatherReading reading in readings)
                            {
                                sb.AppendLine($"{reading.FormattedValue} <br>");
                            }
                            sb.AppendLine("</p>");
                            sb.AppendLine(string.Empty);
                        }

                        // Interpolated weather
                        var currentReadings = WeatherAdorner.TheAdorner.GetWeatherReadings(new GeogPosition(pt));
                        // Interpolated weather
                        if (currentReadings.Count() > 0)
                        {
                            sb.AppendLine($"<p><b>Current Readings</b> <br>");
                            foreach (IWeatherReading reading in currentReadings)
                            {
                                // Multi-line readings are split on Environment.NewLine, and each
                                // line is followed by <br>, so a two-line value shows as two HTML
                                // lines.
                                string[] lines = reading.FormattedValue.Split(new[] { Environment.NewLine }, StringSplitOptions.None);

                                foreach (string line in lines)
                                {
                                    sb.AppendLine($"{line} <br>");
                                }
                            }
                            sb.AppendLine("</p>");
                            sb.AppendLine(string.Empty);
                        }


                    }
                }
                catch (Exception x)
                {
                    new ExceptionHandler(x);
                }
                
                // An empty builder means no forecast was selected, no readings were found, or an
                // exception came before anything was appended. If an exception came after some
                // sections were appended, those sections are still shown.
                if (sb.ToString() == string.Empty)
                {
                    sb.AppendLine($"<p><b>No readings found</b></p>");
                }

                // When data services are enabled, the weather pane is replaced on every search.
                this.uiWeatherReport.Document = ReportGenerator.GenerateStyledHTMLFlowDoc($"{sb.ToString()}");
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Binds the CATC attributes option to the shared application config.
            this.uiShowCatCAttributes.DataContext = AppConfig.Current;
                
            // 6000 ms means a refresh every 6 seconds, repeating while AutoReset is true. With no
            // SynchronizingObject set, System.Timers.Timer raises Elapsed on a thread-pool thread,
            // which is why the update methods use Dispatcher.Invoke.
            this.aisUpdateTimer = new Timer(6000);
            this.aisUpdateTimer.Elapsed += this.AisUpdateTimer_Tick;
            this.aisUpdateTimer.AutoReset = true;
            this.aisUpdateTimer.Start();
            
            this.arpaUpdateTimer = new Timer(6000);
            this.arpaUpdateTimer.Elapsed += this.ArpaUpdateTimer_Elapsed;
            this.arpaUpdateTimer.AutoReset = true;
            this.arpaUpdateTimer.Start();
        }


        /// <summary>
        /// Declared with EventArgs but still usable as an Elapsed handler, because delegate
        /// parameter contravariance accepts ElapsedEventArgs.
        /// </summary>
        private void AisUpdateTimer_Tick(object sender, EventArgs e)
        {
            this.UpdateAISInfo();
        }

        private void ArpaUpdateTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            this.UpdateARPAInfo();
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // An empty vessel list is pushed to the AIS adorner so no AIS Hub targets remain on
            // the map after the panel leaves.
            this.vessels = new List<AisVessel>();
            AISAdorner.TheAdorner.Vessels = this.vessels;
            AISAdorner.TheAdorner.InvalidateVisual();

            // The null checks cover an Unloaded event that comes without a matching Loaded, or a
            // second Unloaded.
            if (this.aisUpdateTimer != null)
            {
                this.aisUpdateTimer.Stop();
                this.aisUpdateTimer = null;
            }

            if (this.arpaUpdateTimer != null)
            {
                this.arpaUpdateTimer.Stop();
                this.arpaUpdateTimer = null;
            }
        }

        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selecting the AIS Hub tab starts a web query. Any other selection clears vessels and
            // pushes the empty set to the adorner and grid, so AIS Hub targets are shown only
            // while that tab is selected.
            if (this.uiAisHub.IsSelected)
            {
                this.SearchAISHub(this.searchPoint);
            }
            else
            {
                this.vessels = Enumerable.Empty<AisVessel>();
                this.UpdateAISTargets();
            }
        }
    }
}
