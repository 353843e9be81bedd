/*
 * Draws the S-101 cells of one usage band onto the globe through three layers. Index 0 takes
 * surfaces by default, index 1 takes land-like and drying surfaces, and index 2 takes points,
 * curves, symbols and text. RefreshCells records the view bounds that AcceptFeature tests against,
 * and then optionally calls LoadData. The layers also call LoadData directly, and in that case it
 * uses whatever bounds were recorded last. LoadData gets each cell's model from the S101Cache and
 * symbolises the features that pass the scale and bounds checks. Shapes are built on a feature's
 * first pass and stored in feature.Shapes; later passes re-add those stored shapes to their layers
 * instead of building new ones.
 */
using SkiaSharp;
using Drasavo.IO.Spatial;
using Quamero.Data.S101;
using Quamero.GlobeViewer.GlobeView;
using static Quamero.GlobeViewer.GlobeView.GlobeData;
using Quamero.Lua;
using Quamero.Data;
using Quamero.SkiaUI.GlobeViewer;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Quamero.GlobeViewer;
using Drasavo.Data.ENC;
using Quamero.Data.S100;

namespace Quamero.SkiaUI.S101ENCProvider
{
    public class S101ENCLayerProvider : IS101GlobeLayerProvider, ICachingLayer
    {
        /// <summary>
        /// Cells assigned to this provider for loading. RenderedCells collects those symbolised
        /// since the last PrepareRefresh.
        /// </summary>
        HashSet<S101CellInfo> cells = new HashSet<S101CellInfo>();
        HashSet<S101CellInfo> renderedCells = new HashSet<S101CellInfo>();
        
        GBounds currentViewBounds;
        /// <summary>
        /// Running total in milliseconds across all LoadData calls. It is never reset here.
        /// </summary>
        public double CellsLoadTimeTotal = 0;
        protected IRenderCache renderCache;
        UsageBand usageBand;
        GlobeController controller;
        S101Cache s101Cache;
        S101ENCPresenterFactory s101ENCPresenterFactory;
        List<S101ENCLayer> layers;
        IS57ENCManager s57ENCManager;


        public S101ENCLayerProvider(UsageBand usageBand, GlobeController controller, S101Cache s101Cache, SkiaHelperExtensions skiaHelperExtensions, IS57ENCManager s57ENCManager = null)
        {
            this.usageBand = usageBand;
            this.controller = controller;
            this.s101Cache = s101Cache;
            this.s57ENCManager = s57ENCManager;
            AddLayers();
            s101ENCPresenterFactory = new S101ENCPresenterFactory(skiaHelperExtensions);
        }

        public OnWaterLevelAdjustment OnWaterLevelAdjustment { get; set; }
        public UsageBand S101ENCUsageBand => usageBand;

        public GlobeController GlobeController => controller;

        public S101Cache S101Cache => s101Cache;

        public S101ENCPresenterFactory S101ENCPresenterFactory => s101ENCPresenterFactory;

        /// <summary>
        /// The three layers are created only once. Without an S-57 manager they are appended to the
        /// globe. With one, they are inserted in order starting at that band's S-57 provider
        /// EndIndex, so they sit directly after the S-57 layers.
        /// </summary>
        public void AddLayers()
        {
            if (layers == null)
            {
                layers = new List<S101ENCLayer>();
                for (int i = 0; i < 3; i++)
                {
                    var layer = new S101ENCLayer($"S101Layer_{usageBand}_{i}", this)
                    {
                        OnLoadData = LoadData,
                        ViewScaleMax = 0,
                        ViewScaleMin = 0,
                        CullPolygons = false
                    };
                    layers.Add(layer);
                }
            }

            if (s57ENCManager == null)
            {
                foreach (var layer in layers)
                {
                    GlobeController.TheGlobe.AddLayer(layer);
                }
            }
            else
            {
                var startIndex = s57ENCManager.GetLayerProviderByUsageBand((int)usageBand).EndIndex;
                foreach (var layer in layers)
                {
                    GlobeController.TheGlobe.InsertLayer(startIndex, layer);
                    startIndex++;
                }
            }
        }

        /// <summary>
        /// Empties the cell set and resets each layer. RenderedCells is cleared separately, in
        /// PrepareRefresh.
        /// </summary>
        public virtual void ClearAll()
        {
            cells.Clear();
            if (layers != null)
            {
                foreach (var l in layers)
                {
                    l.Reset();
                }
            }
        }

        public void PrepareRefresh(bool higherScaleLoaded, bool lowestScaleDisplayed)
        {
            RenderedCells.Clear();
        }

        public GBounds CurrentViewBounds => currentViewBounds;

        public virtual void RefreshCells(RenderingContext renderingContext, bool doDataLoad, bool autoLoading = true)
        {
            currentViewBounds = new GBounds(renderingContext.viewBounds.LeftLongitude, renderingContext.viewBounds.BottomLatitude,
                renderingContext.viewBounds.RightLongitude, renderingContext.viewBounds.TopLatitude);
            if (doDataLoad)
            {
                LoadData(renderingContext);
            }
        }

        public void LoadData(RenderingContext renderingContext)
        {
            var sw = Stopwatch.StartNew();
            var viewBounds = (GBounds)renderingContext.viewBounds;
            // ToList takes a snapshot, so changes to Cells during loading do not break the
            // enumeration.
            foreach (var cell in Cells.ToList())
            {
                var s101ENC = s101Cache.GetModel(cell);

                // The handler is invoked even when the cache returned null, so it receives a null
                // model in that case.
                OnWaterLevelAdjustment?.Invoke(s101ENC, viewBounds);

                if (s101ENC != null)
                {
                    Stopwatch swatch = new Stopwatch();
                    swatch.Start();
                    // SymboliseModel always returns true, so every cell that yields a model is
                    // recorded as rendered.
                    if (SymboliseModel(s101ENC, renderingContext))
                        RenderedCells.Add(cell);
                    swatch.Stop();
                }
            }
            sw.Stop();
            CellsLoadTimeTotal += sw.Elapsed.TotalMilliseconds;
        }

        public HashSet<S101CellInfo> Cells => cells;
        public HashSet<S101CellInfo> RenderedCells => renderedCells;
        public List<S101ENCLayer> Layer => layers;

        public IRenderCache Cache
        {
            get
            {
                return renderCache;
            }
            set
            {
                // Only the first assignment takes effect; later assignments are ignored.
                if (renderCache == null)
                    renderCache = value;
            }
        }

        private bool SymboliseModel(S101ENCDataModel s101ENC, RenderingContext renderingContext)
        {
            // Locking on the first layer serialises symbolisation across threads that share this
            // provider. An exception ends the pass for this cell without propagating.
            lock (layers[0])
            {
                try
                {
                    // Only features that have drawing instructions are considered.
                    var features = s101ENC.Features.Values.Where(f => f.FeatureDrawingInstruction != null).ToList();
                    SymboliseFeatures(renderingContext, features);
                }
                catch { }
            }
            return true;
        }

        private void SymboliseFeatures(RenderingContext renderingContext, List<S101Feature> features)
        {
            foreach (var feature in features)
            {
                if (AcceptFeature(feature, renderingContext))
                {
                    var shape = feature.Shapes;
                    // A feature that already has shapes from an earlier pass has each of them
                    // re-added to the layer stored on the shape, with the feature's current
                    // display priority.
                    if (shape.Count() > 0)
                    {
                        foreach (var item in shape)
                        {
                            if (item != null)
                            {
                                if (item is ENCPolygon s)
                                {
                                    ((Shape)s).DisplayPriority = feature.DisplayPriority;
                                    layers[s.LayerIndex].AddPolygon(s);
                                }
                                else if (item is ENCLine l)
                                {
                                    ((Shape)l).DisplayPriority = feature.DisplayPriority;
                                    layers[l.LayerIndex].AddLine(l);
                                }
                                else if (item is ENCPoints p)
                                {
                                    ((Shape)p).DisplayPriority = feature.DisplayPriority;
                                    layers[p.LayerIndex].AddPoints(p);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Curves and surfaces may also get extra point shapes on layer 2 for
                        // symbol and text instructions.
                        switch (feature.GeometricPrimitive)
                        {
                            case GeometricPrimitive.Point:
                                OutputPoints(feature);
                                break;
                            case GeometricPrimitive.PointSet:
                                OutputPoints(feature);
                                break;
                            case GeometricPrimitive.Curve:
                                OutputLines(feature);
                                OutputSymbolPoints(feature);
                                OutputTextPoints(feature);
                                break;
                            case GeometricPrimitive.Surface:
                                OutPutSurface(feature);
                                OutputSymbolPoints(feature);
                                OutputTextPoints(feature);
                                break;
                        }
                    }
                }
            }
        }

        protected virtual bool AcceptFeature(S101Feature feature, RenderingContext renderingContext)
        {
            // A ScamMin of -1 skips the scale test. Otherwise, ScamMin 50000 with ViewScale 90000
            // gives 50000 < 90000, so the feature is rejected.
            if (feature.ScamMin != -1 && feature.ScamMin < renderingContext.ViewScale) return false;

            // The bounds test uses the single Shape property and the bounds last set by
            // RefreshCells.
            if (feature.Shape == null) return false;
            if (CurrentViewBounds.Intersects(feature.Shape.Bounds))
                return true;
            return false;
        }

        /// <summary>
        /// Writes the feature type name, geometric primitive and display priority to the trace
        /// output.
        /// </summary>
        static void Print(S101Feature feature)
        {
            foreach (var attribute in feature.Attributes)
            {
            }
            Trace.WriteLine($" {feature.FeatureTypeInfo.Name}  {feature.GeometricPrimitive.ToString()} priority = {feature.DisplayPriority}");
        }

        /// <summary>
        /// Builds the point shape, then assigns a sounding presenter to Sounding features and a
        /// symbol presenter to all others. The shape is stored on the feature so later passes reuse
        /// it.
        /// </summary>
        private void OutputPoints(S101Feature feature)
        {
            var layerIndex = GetLayerIndex(feature);
            if (S101ENCShapeBuilder.GetENCShape(feature, false) is ENCPoints points)
            {
                points.LayerIndex = layerIndex;
                points.DisplayPriority = feature.DisplayPriority;

                layers[layerIndex].AddPoints(points);

                if (((S101Object)feature).FeatureCatalogueCode == "Sounding")
                    points.Presenter = this.s101ENCPresenterFactory.S101ENCSoundingPresenter(feature);
                else
                    points.Presenter = this.s101ENCPresenterFactory.S101ENCSymbolPresenter(feature);

                points.DataContext = feature;

                feature.Shapes.Add(points);
            }
        }

        /// <summary>
        /// Builds a line shape with an object presenter, adds it to the layer chosen by
        /// GetLayerIndex and stores it on the feature.
        /// </summary>
        private void OutputLines(S101Feature feature)
        {
            if (S101ENCShapeBuilder.GetENCShape(feature, false) is ENCLine shape)
            {
                var layerIndex = GetLayerIndex(feature);
                shape.LayerIndex = layerIndex;
                shape.Presenter = this.s101ENCPresenterFactory.S101ENCObjectPresenter(feature);
                shape.DataContext = feature;
                shape.DisplayPriority = feature.DisplayPriority;

                layers[layerIndex].AddLine(shape);

                feature.Shapes.Add(shape);
            }
        }

        /// <summary>
        /// Builds a polygon shape the same way as OutputLines, so its layer can be 0 or 1 depending
        /// on GetLayerIndex.
        /// </summary>
        private void OutPutSurface(S101Feature feature)
        {
            if (S101ENCShapeBuilder.GetENCShape(feature, false) is ENCPolygon shape)
            {
                var layerIndex = GetLayerIndex(feature);
                shape.LayerIndex = layerIndex;
                shape.Presenter = this.s101ENCPresenterFactory.S101ENCObjectPresenter(feature);
                shape.DataContext = feature;
                shape.DisplayPriority = feature.DisplayPriority;

                layers[layerIndex].AddPolygon(shape);

                feature.Shapes.Add(shape);
            }
        }


        /// <summary>
        /// A symbol point shape is added only when some drawing instruction string contains
        /// "PointInstruction", and it always goes on layer 2.
        /// </summary>
        private void OutputSymbolPoints(S101Feature feature)
        {
            int layerIndex = 2;
            if (feature.DrawingInstructions.Any(i => i.Contains("PointInstruction")))
            {
                ENCPoints points = S101ENCShapeBuilder.GetENCShape(feature, true) as ENCPoints;

                points.LayerIndex = layerIndex;
                points.DisplayPriority = feature.DisplayPriority;
                points.Presenter = this.s101ENCPresenterFactory.S101ENCSymbolPresenter(feature);
                points.DataContext = feature;

                layers[layerIndex].AddPoints(points);
                feature.Shapes.Add(points);
            }
        }

        /// <summary>
        /// Works like OutputSymbolPoints, but triggers on "TextInstruction" and uses the text
        /// presenter.
        /// </summary>
        private void OutputTextPoints(S101Feature feature)
        {
            int layerIndex = 2;
            if (feature.DrawingInstructions.Any(i => i.Contains("TextInstruction")))
            {
                ENCPoints points = S101ENCShapeBuilder.GetENCShape(feature, true) as ENCPoints;
                points.LayerIndex = layerIndex;
                points.DisplayPriority = feature.DisplayPriority;
                points.Presenter = this.s101ENCPresenterFactory.S101ENCTextPresenter(feature);
                points.DataContext = feature;
                layers[layerIndex].AddPoints(points);

                feature.Shapes.Add(points);
            }
        }

        /// <summary>
        /// Points, point sets and curves return 2, and any other primitive returns 0. Surfaces
        /// return 1 when their code contains Land, SeabedArea, QualityOfBathymetricData or
        /// BuiltUpArea, and 0 otherwise, except for DepthArea. A DepthArea with
        /// depthRangeMinimumValue -2.0 returns 1, one with 5.0 returns 0, and one without the
        /// attribute returns 0. Land is tested first, so any code containing it returns 1.
        /// </summary>
        private int GetLayerIndex(S101Feature feature)
        {
            var layerIndex = 0;
            switch (feature.GeometricPrimitive)
            {
                case GeometricPrimitive.Point:
                    layerIndex = 2; break;
                case GeometricPrimitive.PointSet:
                    layerIndex = 2; break;
                case GeometricPrimitive.Curve:
                    layerIndex = 2; break;
                case GeometricPrimitive.Surface:
                    {
                        if (((S101Object)feature).FeatureCatalogueCode.Contains("Land"))
                            layerIndex = 1;
                        else
                            if (((S101Object)feature).FeatureCatalogueCode.Contains("DepthArea"))
                        {
                            var d = 0.0;
                            if (feature.TryGetDoubleAttribute("depthRangeMinimumValue", ref d))
                            {
                                if (d < 0)
                                    layerIndex = 1;
                            }
                        }
                        else
                            if (((S101Object)feature).FeatureCatalogueCode.Contains("SeabedArea"))
                            layerIndex = 1;
                        else
                            if (((S101Object)feature).FeatureCatalogueCode.Contains("QualityOfBathymetricData"))
                            layerIndex = 1;
                        else
                          if (((S101Object)feature).FeatureCatalogueCode.Contains("BuiltUpArea"))
                            layerIndex = 1;
                    }

                    break;
            }
            return layerIndex;
        }
    }
}
