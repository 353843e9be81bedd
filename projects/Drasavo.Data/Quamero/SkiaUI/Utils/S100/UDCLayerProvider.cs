/*
 * Shows user-defined cells on a globe query layer. Dataset descriptions come from DataSets, filled
 * through Add, and from the manual-load cells. RefreshCells loads each existing file that is not
 * yet cached into LoadedCells, keyed by base file path, and then symbolises every cached cell.
 * Each feature becomes a point collection, line or polygon according to its geometric primitive
 * and shape type, and gets a presenter from UDCPresenterFactory, which builds a new presenter on
 * each call. Add and Remove drop a dataset's cache entry, so the next refresh either reloads it
 * from disk or, once it is no longer listed, stops drawing it.
 */
using Quamero.Data.S100;
using Quamero.Data.S111;
using Drasavo.IO.Spatial;
using System.Collections.Generic;
using Quamero.GlobeViewer.GlobeView;
using System.Collections.Concurrent;
using System.Linq;
using static Quamero.GlobeViewer.GlobeView.GlobeData;
using System.IO;
using System.Windows;
using System;
using Quamero.SkiaUI.S101ENCProvider;
using Quamero.SkiaUI.S57ENCProvider;
using SkiaSharp;
using Quamero.SkiaUI.GlobeViewer;
using Quamero.Data.S101;

namespace Quamero.SkiaUI.Utils.S100
{
    /// <summary>
    /// UDCLayerProvider.
    /// </summary>
    /// <seealso cref="S100LayerProvider" />
    public class UDCLayerProvider : S100LayerProvider
    {
        /// <summary>
        /// Holds the bounds from the most recent RefreshCells; it stays default until the first
        /// refresh.
        /// </summary>
        private GBounds currentViewBounds = default;
        private S100_DatabaseReadWriter dbReadWriter;
        private HashSet<S100_DatasetDiscovery> dataSets = new HashSet<S100_DatasetDiscovery>();
        /// <summary>
        /// Cache of loaded cells keyed by the base file path from GetBaseFilePath; entries persist
        /// across refreshes until Add, Remove or ClearS57Overlays evicts them.
        /// </summary>
        ConcurrentDictionary<string, UserDefinedCell> loadedCells = new ConcurrentDictionary<string, UserDefinedCell>();

        /// <summary>
        /// Initializes a new instance of the <see cref="UDCLayerProvider" /> class.
        /// </summary>
        /// <param name="s100CellManager"></param>
        /// <param name="dbReadWriter"></param>
        public UDCLayerProvider(S100CellManager s100CellManager, S100_DatabaseReadWriter dbReadWriter)
            : base(s100CellManager)
        {
            this.UDCPresenterFactory = new UDCPresenterFactory(this.SkiaHelper);
            this.dbReadWriter = dbReadWriter;
        }

        /// <inheritdoc/>
        public override void AddLayers()
        {
            // The layer is created only once; repeated calls keep the existing layer rather than
            // registering another one on the globe.
            if (s100Layer == null)
            {
                s100Layer = new QueryLayer("UDCLayer");
                s100Layer.ViewScaleMax = 0;
                s100Layer.ViewScaleMin = 0;
                s100Layer.CullPolygons = false;
                Layers.Add(s100Layer);
                GlobeController.TheGlobe.AddLayer(s100Layer);
            }
        }

        /// <summary>
        /// Gets the UDC layer.
        /// </summary>
        public Layer UDCLayer => s100Layer;

        private UDCPresenterFactory UDCPresenterFactory { get; set; }

        /// <summary>
        /// Determines whether the specified ds contains data set.
        /// </summary>
        /// <param name="ds"></param>
        /// <returns></returns>
        public bool Contains(S100_DatasetDiscovery ds)
        {
            return this.DataSets.Contains(ds);
        }

        /// <summary>
        /// Adds the specified ds.
        /// </summary>
        /// <param name="ds">The ds.</param>
        public void Add(S100_DatasetDiscovery ds)
        {
            // Evicting the cached cell makes the next RefreshCells load it again from disk, so
            // re-adding a dataset picks up changes to its file.
            var cellPath = this.S100CellManager.S100_DatabaseManager.GetBaseFilePath(ds);
            this.LoadedCells.TryRemove(cellPath, out UserDefinedCell cel);
            this.DataSets.Add(ds);
        }

        /// <summary>
        /// Removes the specified ds.
        /// </summary>
        /// <param name="ds">The ds.</param>
        public void Remove(S100_DatasetDiscovery ds)
        {
            var baseFilePath = this.S100CellManager.S100_DatabaseManager.GetBaseFilePath(ds);
            // Removing the dataset from DataSets alone would leave its cached cell drawn, because
            // RefreshCells symbolises everything in LoadedCells; a dataset still among the
            // manual-load cells is loaded again on the next refresh.
            this.DataSets.Remove(ds);

            var cellPath = baseFilePath;
            this.LoadedCells.TryRemove(cellPath, out UserDefinedCell cel);
        }

        /// <summary>
        /// Clears the overlays.
        /// </summary>
        public void ClearS57Overlays()
        {
            // Selects cells whose dataset product type string equals "UPDC"; ToList materialises
            // them before Remove changes LoadedCells inside the loop.
            this.LoadedCells.Where(cell => cell.Value.S100_DatasetDiscovery.ProductTypeString == "UPDC")
                .Select(cell => cell.Value.S100_DatasetDiscovery).ToList().ForEach(ds => this.Remove(ds));
        }

        /// <summary>
        /// Gets the data sets.
        /// </summary>
        /// <value>The data sets.</value>
        public HashSet<S100_DatasetDiscovery> DataSets => this.dataSets;

        /// <summary>
        /// Gets the loaded cells.
        /// </summary>
        /// <value>The loaded cells.</value>
        public ConcurrentDictionary<string, UserDefinedCell> LoadedCells => this.loadedCells;

        /// <summary>
        /// Gets the current view bounds.
        /// </summary>
        /// <value>The current view bounds.</value>
        public GBounds CurrentViewBounds => this.currentViewBounds;

        /// <summary>
        /// Refreshes the cells displayed.
        /// </summary>
        public virtual void RefreshCells(GBounds bounds, bool autoLoading = true)
        {
            currentViewBounds = bounds;
            this.s100Layer.Reset();
            // Copies DataSets to a list so the manual-load discoveries can be appended without
            // changing the set; the combined list may repeat a dataset, and the cache check below
            // then skips the repeat.
            var s100S100_DatasetDiscoverys = this.DataSets.ToList();

            foreach (var cell in this.ManualLoadCells)
            {
                s100S100_DatasetDiscoverys.Add(cell.S100_DatasetDiscovery);
            }

            foreach (var ds in s100S100_DatasetDiscoverys)
            {
                var dataSetBaseFilePath = this.S100CellManager.S100_DatabaseManager.GetBaseFilePath(ds);
                // Missing files and already cached paths are skipped, so each file is read at most
                // once until its entry is evicted.
                if (File.Exists(dataSetBaseFilePath) && !this.LoadedCells.ContainsKey(dataSetBaseFilePath))
                {
                    UserDefinedCell cell = new UserDefinedCell();
                    // A failed load leaves nothing cached, so the path is tried again on the next
                    // refresh.
                    if (S100_DatabaseReadWriter.TryLoad(dataSetBaseFilePath, cell))
                    {
                        cell.S100_DatasetDiscovery = ds;
                        this.LoadedCells[dataSetBaseFilePath] = cell;
                    }
                }
            }

            // Every cached cell is drawn, including cells loaded during earlier refreshes.
            foreach (var cell in this.LoadedCells.Values)
            {
                this.SymboliseModel(cell, bounds);
            }
        }

        private void SymboliseModel(UserDefinedCell userDefinedCell, GBounds bounds)
        {
            foreach (var feature in userDefinedCell.UserDefinedCellFeatures.Values)
            {
                // Features are dispatched by geometric primitive; Point and PointSet share the
                // point path, and other primitives are not drawn.
                switch (feature.GeometricPrimitive)
                {
                    case GeometricPrimitive.PointSet:
                    case GeometricPrimitive.Point:
                        this.OutputPoints(feature);
                        break;
                    case GeometricPrimitive.Curve:
                        this.OutPutCurve(feature);
                        break;
                    case GeometricPrimitive.Surface:
                        this.OutPutSurface(feature);
                        break;
                    default:
                        break;
                }
            }
        }

        private Shape GetShape(UserDefinedCellFeature feature)
        {
            Shape myShape = null;
            // The shape type decides the display object and unsupported types give null. The
            // callers' as-casts also give null when the shape type does not match the primitive,
            // and callers skip a null result.
            switch (feature.Shape.Type)
            {
                case Drasavo.IO.SHP.ShapeType.Point: // One Point
                case Drasavo.IO.SHP.ShapeType.MultiPoint:
                    {
                        var points = new TextPoint[feature.Shape.Points.Length];
                        for (int i = 0; i < feature.Shape.Points.Length; i++)
                        {
                            // Each TextPoint takes the shape point's y before its x.
                            points[i] = new TextPoint(
                                (float)feature.Shape.Points[i].y,
                                (float)feature.Shape.Points[i].x);
                        }

                        myShape = new PointCollection("udcPoints", points);
                    }
                    break;
                case Drasavo.IO.SHP.ShapeType.Polyline:
                    myShape = ENCShapeBuilder.BuildLine(feature.Shape);
                    break;

                case Drasavo.IO.SHP.ShapeType.Polygon:
                    myShape = ENCShapeBuilder.BuildAreaPolygon(feature.Shape);
                    break;
                default:
                    break;
            }

            if (myShape != null)
            {
                // The feature is attached as DataContext so presenters such as
                // UDCSurfaceCurvePresenter can read it back while rendering.
                myShape.DataContext = feature;
            }

            return myShape;
        }

        /// <summary>
        /// Creates and renders the symbols to the UDC layer.
        /// </summary>
        private void OutputPoints(UserDefinedCellFeature feature)
        {
            PointCollection points = this.GetShape(feature) as PointCollection;
            if (points != null)
            {
                // Each point feature gets its own presenter instance from the factory.
                this.s100Layer.AddPoints(points);
                var p = this.UDCPresenterFactory.GetSymbolPresenter();
                points.Presenter = p;
                points.DataContext = feature;
            }
        }

        /// <summary>
        /// Creates and renders the curves to the UDC layer
        /// </summary>
        private void OutPutCurve(UserDefinedCellFeature feature)
        {
            Line line = this.GetShape(feature) as Line;
            if (line != null)
            {
                this.s100Layer.AddLine(line);
                // Each line feature gets its own curve presenter.
                line.Presenter = this.UDCPresenterFactory.GetSurfaceCurvePresenter();
            }
        }

        private void OutPutSurface(UserDefinedCellFeature feature)
        {
            Polygon polygon = this.GetShape(feature) as Polygon;
            if (polygon != null)
            {
                this.s100Layer.AddPolygon(polygon);
                // Polygons get the same presenter type as curves, again one instance per feature.
                polygon.Presenter = this.UDCPresenterFactory.GetSurfaceCurvePresenter();
            }
        }
    }
    /// <summary>
    /// UDCPresenterFactory.
    /// </summary>
    public class UDCPresenterFactory
    {
        private SkiaHelperExtensions skiaHelper;

        /// <summary>
        /// Initializes a new instance of the <see cref="UDCPresenterFactory"/> class.
        /// </summary>
        /// <param name="skiaHelper">The skia helper.</param>
        public UDCPresenterFactory(SkiaHelperExtensions skiaHelper)
        {
            // The helper is kept so every presenter this factory builds receives the same
            // SkiaHelper.
            this.skiaHelper = skiaHelper;
        }

        /// <summary>
        /// Gets the symbol presenter.
        /// </summary>
        /// <returns></returns>
        public UDCSymbolPresenter GetSymbolPresenter()
        {
            // Returns a new instance on each call rather than a shared one.
            return new UDCSymbolPresenter(this.SkiaHelper);
        }

        /// <summary>
        /// Gets the surface curve presenter.
        /// </summary>
        /// <returns></returns>
        public UDCSurfaceCurvePresenter GetSurfaceCurvePresenter()
        {
            return new UDCSurfaceCurvePresenter(this.SkiaHelper);
        }

        /// <summary>
        /// Gets the skia helper.
        /// </summary>
        /// <value>The skia helper.</value>
        public SkiaHelperExtensions SkiaHelper
        {
            get
            {
                return skiaHelper;
            }
        }
    }
}
