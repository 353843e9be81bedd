/*
 * Contract through which callers hand VisibilityQuery checks to an implementer.
 */
using Quamero.GlobeViewer.GlobeView;
using static Quamero.GlobeViewer.GlobeView.PresenterBase;

namespace Quamero.SkiaUI.S57ENCProvider
{
    public interface IAggregatedVisibility
    {
        void AddVisibility(VisibilityQuery check);
    }
}
