/*
 * Accepts visibility queries, one VisibilityQuery per AddVisibility call.
 */
using Quamero.GlobeViewer.GlobeView.PresenterBase;

namespace Quamero.SkiaUI.S101ENCProvider
{
    public interface IAggregatedVisibility
    {
        void AddVisibility(VisibilityQuery check);
    }
}
