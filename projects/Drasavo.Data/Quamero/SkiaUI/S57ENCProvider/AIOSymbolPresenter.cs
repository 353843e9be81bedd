/*
 * Symbol presenter for AIO features. It keeps the options as AIOOptions and takes its visibility
 * check from the factory; drawing stays with the base class.
 */
using Drasavo.Data.S52;
using static Quamero.GlobeViewer.GlobeView.PresenterBase;
using Quamero.SkiaUI.GlobeViewer;

namespace Quamero.SkiaUI.S57ENCProvider
{
    public class AIOSymbolPresenter : SymbolPresenter
    {
        private AIOOptions aioOptions;
        public AIOSymbolPresenter(S52Options options, VisibilityQuery visibilityCheck)
            : base(options)
        {
            aioOptions = (AIOOptions)options;
            VisibilityCheck = visibilityCheck;
        }
    }
}
