/*
 * Presents user-defined cell features. Each one found in a text point's or point collection's
 * DataContext is wrapped as a UDCFeatureRendering and added to the rendering result, and other
 * data contexts are ignored. Visibility is the conjunction of the checks registered through
 * AddVisibility.
 */
using Quamero.SkiaUI.S57ENCProvider;
using Quamero.Data.S100;
using Quamero.GlobeViewer.GlobeView;
using Quamero.SkiaUI.GlobeViewer;
using Quamero.SkiaUI.S101ENCProvider;
using System.Collections.Generic;
using System.Linq.Expressions;


namespace Quamero.SkiaUI.Utils.S100
{
    public class UDCSymbolPresenter : PresenterBase, IAggregatedVisibility, IGlobeTextPointPresenter
    {
        private SkiaHelperExtensions skiaHelper;

        protected List<VisibilityQuery> visibilityChecks = new List<VisibilityQuery>();

        /// <summary>
        /// The base receives an always-visible check, which is replaced at once, so visibility then
        /// depends solely on the registered checks.
        /// </summary>
        public UDCSymbolPresenter(SkiaHelperExtensions skiaHelper) : base(new VisibilityQuery(PresenterBase.AlwaysVisible))
        {
            this.skiaHelper = skiaHelper;
            this.GISView = this.skiaHelper.Gisview;
            this.VisibilityCheck = new VisibilityQuery(this.AggregateVisibility);
        }

        public void AddVisibility(VisibilityQuery check)
        {
            visibilityChecks.Add(check);
        }

        public SkiaHelperExtensions SkiaHelper => skiaHelper;

        public void RenderToLayer(GlobeData.TextPoint point, RenderingResult result)
        {
            if (point.DataContext is UserDefinedCellFeature udcFeature)
            {

                var udcFeatureRendering = new UDCFeatureRendering(udcFeature, base.GISView, SkiaHelper);

                result.AddRendering(udcFeatureRendering);
            }
        }

        public void RenderToLayer(GlobeData.PointCollection points, RenderingResult result)
        {
            if (points.DataContext is UserDefinedCellFeature udcFeature)
            {

                var udcFeatureRendering = new UDCFeatureRendering(udcFeature, base.GISView, SkiaHelper);

                result.AddRendering(udcFeatureRendering);
            }
        }

        public void RenderTextToLayer(GlobeData.TextPoint point, RenderingResult result)
        {
            if (point.DataContext is UserDefinedCellFeature udcFeature)
            {
            }
        }

        /// <summary>
        /// Stops at the first check that returns false; with no checks registered the presenter is
        /// visible.
        /// </summary>
        protected bool AggregateVisibility()
        {
            foreach (VisibilityQuery visibilityCheck in this.visibilityChecks)
            {
                if (!visibilityCheck())
                {
                    return false;
                }
            }

            return true;
        }
    }
}
