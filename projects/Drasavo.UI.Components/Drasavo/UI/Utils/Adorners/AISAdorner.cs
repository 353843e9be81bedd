using System.Collections.Generic;
using Drasavo.OEM.DataModel;
using Quamero.SkiaUI.GlobeViewer;
using Quamero.SkiaUI.S57ENCProvider;
using SkiaSharp;

namespace Drasavo.UI.Utils.Adorners
{
    /// <summary>
    /// Draws the vessels that the AIS Hub query of the pick report found (SearchResultsPanel sets
    /// Vessels): the AIS vessel symbol turned to the heading, or the no-data symbol when the
    /// heading is not available (511). The most recently built adorner is TheAdorner.
    /// </summary>
    public class AISAdorner : AdornerBase
    {
        private const double HeadingNotAvailable = 511;

        public AISAdorner(GlobePresenter presenter) : base(presenter)
        {
            TheAdorner = this;
        }

        // ---
        public static AISAdorner TheAdorner { get; private set; }

        public IEnumerable<AisVessel> Vessels { get; set; }

        // ---
        public override void Render(SKCanvas canvas)
        {
            if (Vessels == null || GISView == null)
            {
                return;
            }

            foreach (AisVessel vessel in Vessels)
            {
                var textPoint = new global::Quamero.GlobeViewer.GlobeView.GlobeData.TextPoint(vessel.Latitude, vessel.Longitude);
                if (vessel.HDG == HeadingNotAvailable)
                    ((SimpleSymbolPresenter)AdornerHelper.GetWayPointRotationPresenter("AISVES02_NODATA", 0)).RenderToScreen(canvas, textPoint);
                else
                    ((SimpleSymbolPresenter)AdornerHelper.GetWayPointRotationPresenter("AISVES02", vessel.HDG)).RenderToScreen(canvas, textPoint);
            }
        }
    }
}
