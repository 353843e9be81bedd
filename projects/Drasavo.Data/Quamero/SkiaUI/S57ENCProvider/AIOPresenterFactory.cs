/*
 * Builds presenters for AIO features and pairs each one with a visibility check chosen by feature
 * type. Areas and lines get AIOThemedPresenter, lines with ENCTheme.NullBrush in place of a fill
 * brush. Area centres and line midpoints get AIOSymbolPresenter. Points and text are not supported
 * and throw NotImplementedException. The presenters cast options to AIOOptions, so other option
 * types throw InvalidCastException.
 */
using Drasavo.Data.IHO;
using Drasavo.Data.S52;
using Quamero.Data.IHO;
using Quamero.Data.IHO.Data;
using Quamero.GlobeViewer.GlobeView;
using static Quamero.GlobeViewer.GlobeView.PresenterBase;

namespace Quamero.SkiaUI.S57ENCProvider
{
    public class AIOPresenterFactory : IPresenterFactory
    {
        public AIOPresenterFactory()
        {

        }

        public SymbolPresenter Point(Feature feature, S52Options options)
        {
            throw new System.NotImplementedException("AIO presentation shouldn't output points");
        }
        public SymbolPresenter Text(Feature feature, S52Options options)
        {
            throw new System.NotImplementedException("AIO presentation shouldn't output text");
        }
        public ThemedPresenter Area(global::Drasavo.Data.IHO.Feature feature, global::Drasavo.Data.S52.S52Options options, ENCTheme.BrushProvider brush, ENCTheme.PenProvider pen)
        {
            return new AIOThemedPresenter(options, brush, pen, GetVisibilityChecker(feature, options));
        }
        public ThemedPresenter Line(Feature feature, S52Options options, ENCTheme.PenProvider pen)
        {
            return new AIOThemedPresenter(options, new ENCTheme.BrushProvider(ENCTheme.NullBrush), pen, GetVisibilityChecker(feature, options));
        }
        public SymbolPresenter AreaCentre(Feature feature, S52Options options)
        {
            return new AIOSymbolPresenter(options, GetVisibilityChecker(feature, options));
        }
        public SymbolPresenter LineMidpoint(Feature feature, S52Options options)
        {
            return new AIOSymbolPresenter(options, GetVisibilityChecker(feature, options));
        }

        /// <summary>
        /// Each of the four AIO area types is tied to its own option. The query calls that option's
        /// Visible when it runs, not when it is built, so later changes to the option apply. Any
        /// other feature type is never visible.
        /// </summary>
        private VisibilityQuery GetVisibilityChecker(Feature feature, S52Options options)
        {
            switch (feature.GeoObjectLabel)
            {
                case DataElement.FeatureTypeCode.AIO_AREA:
                    return new VisibilityQuery(((AIOOptions)options).NoInformationNotices.Visible);
                case DataElement.FeatureTypeCode.AIO_ENC_PRELIM_AREA://AIO-ENCPre
                    return new VisibilityQuery(((AIOOptions)options).ENCPreliminaryNotices.Visible);
                case DataElement.FeatureTypeCode.AIO_PRELIM_AREA://AIO-Prelim
                    return new VisibilityQuery(((AIOOptions)options).PreliminaryNotices.Visible);
                case DataElement.FeatureTypeCode.AIO_TEMP_AREA://AIO-Temp
                    return new VisibilityQuery(((AIOOptions)options).TemporaryNotices.Visible);
            }
            return new VisibilityQuery(NeverVisible);
        }
    }
}
