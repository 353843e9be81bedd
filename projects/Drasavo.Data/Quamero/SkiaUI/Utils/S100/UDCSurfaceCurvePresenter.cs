using Quamero.SkiaUI.S57ENCProvider;
using Quamero.Data.S100;
using Quamero.Data.S101;
using Quamero.GlobeViewer;
using Quamero.GlobeViewer.GlobeView;
using static Quamero.GlobeViewer.GlobeView.GlobeData;
using Quamero.SkiaUI.S101ENCProvider;
using System.Collections.Generic;

namespace Quamero.SkiaUI.Utils.S100
{
    /// <summary>
    /// UDCSurfaceCurvePresenter.
    /// </summary>
    /// <seealso cref="PresenterBase" />
    /// <seealso cref="IAggregatedVisibility" />
    /// <seealso cref="IGlobeObjectPresenter" />
    public class UDCSurfaceCurvePresenter : PresenterBase, IAggregatedVisibility, IGlobeObjectPresenter
    {
        /// <summary>
        /// The helper is kept because it supplies both the GIS view used here and the renderer
        /// arguments.
        /// </summary>
        private SkiaHelperExtensions skiaHelper;

        /// <summary>
        /// The visibility checks.
        /// </summary>
        protected List<VisibilityQuery> visibilityChecks = new List<VisibilityQuery>();

        /// <summary>
        /// Initializes a new instance of the <see cref="UDCSurfaceCurvePresenter" /> class.
        /// </summary>
        /// <param name="skiaHelper">The skia helper.</param>
        public UDCSurfaceCurvePresenter(SkiaHelperExtensions skiaHelper)
            : base(new VisibilityQuery(PresenterBase.AlwaysVisible))
        {
            this.skiaHelper = skiaHelper;
            // GISView is taken from the helper once at construction and passed to every feature
            // rendering.
            this.GISView = this.skiaHelper.Gisview;
            // Visibility becomes the AND of all added checks, and it is true while no checks have
            // been added.
            this.VisibilityCheck = new VisibilityQuery(this.AggregateVisibility);
        }

        /// <inheritdoc/>
        public void AddVisibility(VisibilityQuery check)
        {
            this.visibilityChecks.Add(check);
        }

        /// <summary>
        /// Renders a polygon to the visual.
        /// </summary>
        /// <param name="visual">The visual.</param>
        /// <param name="polygon">The polygon.</param>
        /// <param name="result">The result.</param>
        public void RenderPolygon(IDrawingVisual visual, Polygon polygon, RenderingResult result)
        {
            // Shapes without a UserDefinedCellFeature as their data context are skipped without
            // drawing anything.
            UserDefinedCellFeature feature = polygon.DataContext as UserDefinedCellFeature;
            if (feature != null)
            {
                // Polygons and polylines both go through UDCFeatureRendering, which draws the
                // feature's own geometry.
                UDCFeatureRendering renderer = new UDCFeatureRendering(feature, this.GISView, this.SkiaHelper);
                result.AddRendering(renderer);
            }
        }

        /// <summary>
        /// Draws the polyline to the visual.
        /// </summary>
        /// <param name="visual">The visual.</param>
        /// <param name="line">The line.</param>
        /// <param name="result">The result.</param>
        public void RenderPolyline(IDrawingVisual visual, Line line, RenderingResult result)
        {
            UserDefinedCellFeature feature = line.DataContext as UserDefinedCellFeature;
            if (feature != null)
            {
                UDCFeatureRendering renderer = new UDCFeatureRendering(feature, this.GISView, this.SkiaHelper);
                result.AddRendering(renderer);
            }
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

        /// <summary>
        /// Aggregates the visibility.
        /// </summary>
        /// <returns></returns>
        protected bool AggregateVisibility()
        {
            // Returns false at the first failing check.
            foreach (VisibilityQuery check in this.visibilityChecks)
            {
                if (!check())
                {
                    return false;
                }
            }

            return true;
        }
    }
}
