using System;
using System.Linq;
using Drasavo.Data.Navigation;
using Drasavo.Data.VoyagePlan;
using Drasavo.IO.NMEA.Instruments;
using Drasavo.IO.Spatial;
using Quamero.SkiaUI.GlobeViewer;
using Quamero.SkiaUI.S57ENCProvider;
using SkiaSharp;

namespace Drasavo.WPFComponents.GlobeView.Adorners
{
    /// <summary>
    /// Plots the fix accepted from crossing position lines: the fix becomes the newest entry of
    /// the plan's log book, the manual fixing device takes its dead reckoning from it, and the fix
    /// is drawn with the position-fix symbol. The most recently built adorner is TheAdorner.
    /// </summary>
    public class ManualFixAdorner : AdornerBase
    {
        private FixCandidate plottedFix;

        public ManualFixAdorner(GlobePresenter presenter) : base(presenter)
        {
            TheAdorner = this;
        }

        // ---
        public static ManualFixAdorner TheAdorner { get; private set; }

        /// <summary>
        /// The fix is timed at its latest position line (a running fix is advanced to it); the
        /// caller saves the plan.
        /// </summary>
        public void PlotFix(FixCandidate fix)
        {
            var item = new LogbookItem(fix.Description)
            {
                DateTime = fix.Lines != null && fix.Lines.Count > 0 ? fix.Lines.Max(l => l.TimeStamp) : DateTime.Now,
                Position = new GeogPosition(fix.Point),
                FixQuality = fix.Quaility,
                CoG = fix.COG,
                SoG = fix.SOG
            };
            VoyagePlan.CurrentPlan.LogBook.Add(item);

            if (InstrumentPanel.TheInstrumentPanel != null)
                InstrumentPanel.TheInstrumentPanel.ManualFixingDevice.InitialiseFromManualFix();

            plottedFix = fix;
            InvalidateVisual();
        }

        // ---
        public override void Render(SKCanvas canvas)
        {
            if (plottedFix == null || GISView == null)
            {
                return;
            }

            var textPoint = new global::Quamero.GlobeViewer.GlobeView.GlobeData.TextPoint(plottedFix.Point.y, plottedFix.Point.x);
            ((SimpleSymbolPresenter)AdornerHelper.OnGetWayPointPresenter("POSITN02")).RenderToScreen(canvas, textPoint);
        }
    }
}
