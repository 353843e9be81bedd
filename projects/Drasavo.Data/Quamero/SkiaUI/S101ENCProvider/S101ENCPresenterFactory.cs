/*
 * Builds the presenters for an S-101 feature. Each presenter uses the shared SkiaHelperExtensions
 * and has the feature's CheckVisibility registered through AddVisibility, so the presenter is tied
 * to the one feature it was made for.
 */
using Quamero.Data.S101;
using Quamero.GlobeViewer.GlobeView;
using static Quamero.GlobeViewer.GlobeView.GlobeData;

namespace Quamero.SkiaUI.S101ENCProvider
{
    public class S101ENCPresenterFactory
    {
        private readonly SkiaHelperExtensions skiaHelper;
        private S101CatalogueManager s101CatalogueManager;

        public S101ENCPresenterFactory(SkiaHelperExtensions skiaHelperExtensions)
        {
            skiaHelper = skiaHelperExtensions;
        }

        public S101ENCSymbolPresenter S101ENCSymbolPresenter(S101Feature feature)
        {
            S101ENCSymbolPresenter presenter = new S101ENCSymbolPresenter(this.SkiaHelper);
            presenter.AddVisibility(feature.CheckVisibility);
            return presenter;
        }

        public S101ENCTextPresenter S101ENCTextPresenter(S101Feature feature)
        {
            S101ENCTextPresenter presenter = new S101ENCTextPresenter(this.SkiaHelper);
            presenter.AddVisibility(feature.CheckVisibility);
            return presenter;
        }

        public S101ENCSoundingPresenter S101ENCSoundingPresenter(S101Feature feature)
        {
            S101ENCSoundingPresenter presenter = new S101ENCSoundingPresenter(this.SkiaHelper);
            presenter.AddVisibility(feature.CheckVisibility);
            return presenter;
        }

        /// <summary>
        /// Despite the method name, this returns a line presenter. It is set up in the same way as
        /// the other three factory methods.
        /// </summary>
        public S101ENCLinePresenter S101ENCObjectPresenter(S101Feature feature)
        {
            S101ENCLinePresenter presenter = new S101ENCLinePresenter(this.SkiaHelper);
            presenter.AddVisibility(feature.CheckVisibility);
            return presenter;
        }

        public SkiaHelperExtensions SkiaHelper => skiaHelper;

        public S101CatalogueManager S101CatalogueManager => s101CatalogueManager;
    }
}
