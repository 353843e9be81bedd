/*
 * Supplies a renderer with a layer's points, lines and polygons, each sorted by ascending display
 * priority and filtered against the view scale. Lines and polygons are also filtered against the
 * view bounds. Images pass through unfiltered. The render cache is not kept on the layer: it is
 * read and written straight through to the provider given at construction.
 */
using Quamero.Data.S100;
using Quamero.GlobeViewer;
using Quamero.GlobeViewer.GlobeView;
using static Quamero.GlobeViewer.GlobeView.GlobeData;
using Quamero.SkiaUI.GlobeViewer;
using System.Collections.Generic;
using System.Linq;

namespace Quamero.SkiaUI.S101ENCProvider
{
    public class S101ENCLayer : Layer, ILayerQuery, ICachingLayer
    {
        private S101ENCLayerProvider layerProvider;

        public S101ENCLayer(string name,
                            S101ENCLayerProvider layerProvider) : base(name)
        {
            this.layerProvider = layerProvider;
        }

        public S101ENCLayerProvider S101ENCLayerProvider { get { return layerProvider; } }

        #region ILayerQuery Implementation

        public IEnumerable<PointCollection> PointsInContext(RenderingContext context)
        {
            // Sorting and filtering happen lazily, when the caller starts enumerating. A negative
            // MinScale or MaxScale means that limit does not apply. Otherwise a feature is dropped
            // when MinScale is below the view scale or MaxScale is above it. For example, MinScale
            // 50000 at ViewScale 100000 is skipped. Points are not checked against the view
            // bounds.
            foreach (ENCPoints point in Points.OrderBy(p => p.DisplayPriority))
            {
                if ((point.MinScale >= 0d && point.MinScale < context.ViewScale) ||
                    (point.MaxScale >= 0d && point.MaxScale > context.ViewScale))
                    continue;

                yield return point;
            }
        }

        public IEnumerable<Line> LinesInContext(RenderingContext context)
        {
            foreach (ENCLine line in Lines.OrderBy(p => p.DisplayPriority))
            {
                // The scale rules are the same as for points. In addition, a line is skipped when
                // its Bounds fail Coincides against the view bounds.
                if ((line.MinScale >= 0d && line.MinScale < context.ViewScale) ||
                    (line.MaxScale >= 0d && line.MaxScale > context.ViewScale) ||
                    !context.viewBounds.Coincides(line.Bounds, true))
                    continue;

                yield return line;
            }
        }

        public IEnumerable<Polygon> PolygonsInContext(RenderingContext context)
        {
            foreach (ENCPolygon polygon in Polygons.OrderBy(p => p.DisplayPriority))
            {
                if ((polygon.MinScale >= 0d && polygon.MinScale < context.ViewScale) ||
                        (polygon.MaxScale >= 0d && polygon.MaxScale > context.ViewScale) ||
                        !context.viewBounds.Coincides(polygon.Bounds, true))
                    continue;

                yield return polygon;
            }
        }

        public IEnumerable<Image> ImagesInContext(RenderingContext context)
        {
            return base.Images;
        }

        #endregion

        #region ICachingLayer Implementation

        /// <summary>
        /// The layer holds no cache of its own, so a cache assigned to the provider elsewhere is
        /// the one seen here.
        /// </summary>
        public IRenderCache Cache
        {
            get
            {
                return this.layerProvider.Cache;
            }
            set
            {
                this.layerProvider.Cache = value;
            }
        }
        #endregion
    }
}
