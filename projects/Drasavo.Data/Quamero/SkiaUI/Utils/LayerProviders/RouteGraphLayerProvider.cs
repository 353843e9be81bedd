/*
 * Draws the route graph from RouteLookup.Graph as lines or small markers on one globe layer,
 * hidden by default. The constructor builds the presenters keyed by name, then creates the layer
 * and registers it with the globe. InitilaiseLayers empties and redraws the whole layer on every
 * change, skipping the reverse of an edge already drawn and splitting geometry that crosses the
 * date line. When DrawSelectedGraph is on, positions passed to AddGraphVisuals have their outgoing
 * legs drawn again on top with the second pen.
 */
using System;
using System.Collections.Generic;

using System.ComponentModel;
using SkiaSharp;
using System.Linq;
using System.Collections.Concurrent;
using System.Xml.Serialization;
using Drasavo.Data;
using Drasavo.Data.Navigation;
using Drasavo.Data.Query;
using Drasavo.IO.Spatial;
using Quamero.GlobeViewer.GlobeView;
using Quamero.SkiaUI.GlobeViewer;
using Quamero.SkiaUI.Utils.S100;
using static Drasavo.RoutingDB.RouteGenerator;

namespace Quamero.SkiaUI.Utils.LayerProviders
{
    public class RouteGraphLayerProvider : LayerProviderBase
    {
        #region fields
        /// <summary>
        /// Left at 0, so the layer's minimum view scale is 0; the maximum below is 15000000.
        /// </summary>
        protected int minViewScale;
        protected int maxViewScale = 15000000;
        /// <summary>
        /// Keys are the route graph key followed by a pen index ("0", "1"), plus the ECA zone key.
        /// </summary>
        protected Dictionary<string, GlobeObjectPresenter> PresenterDictionary = new Dictionary<string, GlobeObjectPresenter>();
        /// <summary>
        /// The pen index is the number suffixed to a presenter key: 0 is the 1.5-wide dark red
        /// stroke, 1 is the 2-wide red paint.
        /// </summary>
        private SKPaint[] pens = new SKPaint[] { new SKPaint { Color = SKColors.DarkRed, IsStroke=true, StrokeWidth=1.5f }, new SKPaint { Color = SKColors.Red,  StrokeWidth=2} };

        private bool viewAsLines;
        private bool drawSelectedGraph;
        /// <summary>
        /// Positions whose outgoing legs are drawn in the second pass; cleared on any rebuild while
        /// DrawSelectedGraph is false.
        /// </summary>
        private List<GeogPosition> graphVisuals = new List<GeogPosition>();
        private const string routeGraphKey = "RouteGrpah";
        private const string EcaZoneKey = "ECAZONES";
        private List<GlobeData.Layer> layers = new List<GlobeData.Layer>();
        private GlobeData.Layer routeGraphLayer;
        #endregion fields


        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// GlobeViewer must be assigned before AddLayers, because AddLayers reaches the globe
        /// through the GlobeData property.
        /// </summary>
        public RouteGraphLayerProvider(IS100GlobeViewer globeViewer) : base(globeViewer)
        {
            GlobeViewer = globeViewer;
            AddPresenters();
            AddLayers();
        }
        #region layer providers, viewers, presenters
        protected void AddPresenters()
        {
            GlobeObjectPresenter presenter;
            SKPaint fill = new SKPaint { Color=SKColors.Gray};
            SKPaint outline = new SKPaint { Color=SKColors.Gray, IsStroke=true};
            string prefix = routeGraphKey;
            for (int i = 0; i < pens.Length; i++)
            {
                presenter = new SkiaGlobeObjectPresenter(fill, pens[i]);
                PresenterDictionary[prefix + i.ToString()] = presenter;
            }
            // Stored under the ECA zone key, outside the numbered route graph presenters.
            presenter = new SkiaGlobeObjectPresenter(fill, new SKPaint { Color=SKColors.Black, StrokeWidth=3f});
            PresenterDictionary[EcaZoneKey] = presenter;
        }
        public GlobeData GlobeData
        {
            // Null when no viewer is set; AddLayers dereferences it without a check.
            get { return GlobeViewer?.GlobeController.TheGlobe; }
        }
        public GlobePresenter GlobePresenter
        {
            get { return GlobeViewer?.GlobeController.GlobePresenter; }
        }
        public IS100GlobeViewer GlobeViewer
        {
            get;
            private set;
        }
        public Quamero.GlobeViewer.GlobeView.GlobeData.Layer RouteGraphLayer
        {
            get { return routeGraphLayer; }
        }
        public List<GlobeData.Layer> Layers
        {
            get { return layers; }
        }
        /// <summary>
        /// Guarded by the null check, so repeated calls create and register the layer only once.
        /// </summary>
        public void AddLayers()
        {
            if (routeGraphLayer == null)
            {
                routeGraphLayer = new Quamero.GlobeViewer.GlobeView.GlobeData.Layer(routeGraphKey);
                routeGraphLayer.ViewScaleMin = minViewScale;
                routeGraphLayer.ViewScaleMax = maxViewScale;
                // Starts hidden; something outside this class must set Visible to show it.
                routeGraphLayer.Visible = false;
                GlobeData.AddLayer(routeGraphLayer);
                Layers.Add(routeGraphLayer);
            }
        }
        public bool ViewAsLines
        {
            get { return viewAsLines; }
            set
            {
                // Rebuilds only on an actual change, so setting the same value twice does nothing.
                if (viewAsLines != value)
                {
                    viewAsLines = value;
                    InitilaiseLayers();
                }
            }
        }
        public bool DrawSelectedGraph
        {
            get { return drawSelectedGraph; }
            set
            {
                // Switching on does not redraw; the selection appears at the next AddGraphVisuals.
                // Switching off redraws, which also empties graphVisuals.
                drawSelectedGraph = value;
                if (!drawSelectedGraph) InitilaiseLayers();
            }
        }
        public void InitilaiseLayers()
        {
            // Everything is rebuilt from scratch, so previously added lines never accumulate.
            routeGraphLayer.Reset();
            if (!DrawSelectedGraph) ClearGraphVisuals();
            ConcurrentDictionary<GeogPosition, HashSet<IRouteGraphLeg>> graph = RouteLookup.Graph;
            int counter = 0;
            int dupeCounter = 0;
            int style = -1;
            // Maps each drawn destination to legs pointing back at its source, so a reverse edge
            // can be recognised later.
            Dictionary<GeogPosition, HashSet<IRouteGraphLeg>> world = new Dictionary<GeogPosition, HashSet<IRouteGraphLeg>>();
            foreach (GeogPosition geogFrom in graph.Keys)
            {
                counter++;
                style = 0;
                foreach (IRouteGraphLeg leg in graph[geogFrom])
                {
                    GeogPosition geogTo = leg.GeogPosition;
                    bool isNew = true;
                    // Example: drawing A→B stores a leg to A under B; when B→A comes up, world[B]
                    // already holds a leg to A, so isNew is false and the edge is counted as a
                    // duplicate instead of drawn.
                    if (world.ContainsKey(geogFrom))
                    {
                        isNew = world[geogFrom].Where(l => l.GeogPosition.Equals(geogTo)).Count() == 0;
                    }
                    // Wraps the pen index to 0 so the presenter lookup below cannot exceed the two
                    // pens.
                    if (style >= pens.Length) style = 0;
                    if (isNew)
                    {
                        // Creates the entry that the record at the end of this block adds to.
                        if (!world.ContainsKey(geogTo))
                        {
                            world.Add(geogTo, new HashSet<IRouteGraphLeg>());
                            isNew = true;
                        }
                        if (isNew)
                        {
                            LineBuilder builder = new LineBuilder();
                            if (ViewAsLines)
                            {
                                builder.AddPoint(geogFrom.Latitude, geogFrom.Longitude);
                                builder.AddPoint(geogTo.Latitude, geogTo.Longitude);
                            }
                            else
                            {
                                // Marker mode draws a square of side d centred on the source, not
                                // on the destination: half a step west and north gives the
                                // top-left corner, then east, south and west give the others.
                                double d = 1;
                                GeogPosition topLeft = geogFrom.RLDestination(270, d / 2);
                                topLeft = topLeft.RLDestination(0, d / 2);
                                builder.AddPoint(topLeft.Latitude, topLeft.Longitude);
                                GeogPosition topRight = topLeft.RLDestination(90, d);
                                GeogPosition bottomRight = topRight.RLDestination(180, d);
                                GeogPosition bottomLeft = bottomRight.RLDestination(270, d);
                                builder.AddPoint(bottomRight.Latitude, bottomRight.Longitude);
                                builder.AddPoint(topRight.Latitude, topRight.Longitude);
                                // The order top-left, bottom-right, top-right, bottom-left,
                                // top-left crosses the square diagonally, so the marker is a
                                // bow-tie shape; a node with several new legs gets the same marker
                                // repeatedly.
                                builder.AddPoint(bottomLeft.Latitude, bottomLeft.Longitude);
                                builder.AddPoint(topLeft.Latitude, topLeft.Longitude);
                            }
                            GlobeObjectPresenter presenter = PresenterDictionary[routeGraphKey + style.ToString()];
                            GlobeData.Line line = builder.ToPolyline();
                            // Each split piece is added as its own line with the same presenter.
                            if (PointsCollectionSplitter.CrossesDateLine(line.GPoints))
                            {
                                foreach (List<GPoint> children in PointsCollectionSplitter.DateLineSplit(line.GPoints.ToList()))
                                {
                                    LineBuilder lb = new LineBuilder();
                                    foreach (GPoint gPoint in children)
                                    {
                                        // GPoint y is passed as latitude and x as longitude,
                                        // matching the AddPoint(lat, lon) order used above.
                                        lb.AddPoint(gPoint.y, gPoint.x);
                                    }
                                    routeGraphLayer.AddLine(lb.ToPolyline(), presenter);
                                }
                            }
                            else
                            {
                                routeGraphLayer.AddLine(line, presenter);
                            }
                            // Records the reverse direction so the later check can skip B→A.
                            world[geogTo].Add(new RouteGraphLeg(geogFrom));
                        }
                    }
                    else dupeCounter++;

                }
            }
            // Runs after the deduplicated pass, so these lines are added last; every leg is drawn,
            // including reverse edges, and no date-line split is done.
            if (DrawSelectedGraph)
            {
                string style1 = "1";
                foreach (GeogPosition geogFrom in graphVisuals)
                {
                    if (graph.ContainsKey(geogFrom))
                    {
                        foreach (IRouteGraphLeg leg in graph[geogFrom])
                        {
                            LineBuilder builder = new LineBuilder();
                            builder.AddPoint(geogFrom.Latitude, geogFrom.Longitude);
                            builder.AddPoint(leg.GeogPosition.Latitude, leg.GeogPosition.Longitude);
                            GlobeObjectPresenter presenter = PresenterDictionary[routeGraphKey + style1];
                            routeGraphLayer.AddLine(builder.ToPolyline(), presenter);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// If DrawSelectedGraph is false, the rebuild clears graphVisuals at once, so the added
        /// positions are dropped. Duplicates in listA are kept and drawn twice.
        /// </summary>
        public void AddGraphVisuals(List<GeogPosition> listA)
        {
            graphVisuals.AddRange(listA);
            InitilaiseLayers();
        }
        private void ClearGraphVisuals()
        {
            graphVisuals.Clear();
        }
        #endregion layer providers, viewers, presenters
    }
}
