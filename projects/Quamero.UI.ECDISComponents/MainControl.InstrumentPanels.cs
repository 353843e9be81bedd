using System.Linq;
using System.Windows.Controls;

using Drasavo.Data.VoyagePlan;
using Drasavo.IO.NMEA.AIS;
using Drasavo.IO.NMEA.Instruments;
using Drasavo.UI.Components;
using Drasavo.UI.Components.Instrumentation.PropertiesPanels;
using Drasavo.UI.Components.PropertiesPanel;

using Quamero.SkiaUI.Utils.Adorners.Instrumentation;

namespace Quamero.UI.ECDISComponents
{
    public partial class MainControl
    {
        // ------------------------------------------------------------------------
        // Instrument panels

        /// <summary>
        /// The instrument panels of Drasavo.UI.Components that read InstrumentPanel.TheInstrumentPanel. A panel
        /// whose code calls a router or receiver of the instrument panel is made usable only while
        /// that object exists. AutoCentreConfigPanel is opened by ExecDevices; DebugWindow is a
        /// window that nothing opens.
        /// </summary>
        partial void AddInstrumentPanels()
        {
            InstrumentPanel instrumentPanel = InstrumentPanel.TheInstrumentPanel;

            // --- AIS filters (RouterConfig) and clearing the tracker's retained messages
            AISFilterControl aisFilterControl = new AISFilterControl();
            aisFilterControl.Loaded += (s, e) => aisFilterControl.IsEnabled = InstrumentPanel.TheInstrumentPanel?.AISReceiver != null;
            this.uiSidePanels.Items.Add(new TabItem() { Header = "AIS filter", Content = aisFilterControl });

            // --- own ship AIS voyage data: the tracker's own ship target (set by an AIVDO report)
            AISOwnshipPanel aisOwnshipPanel = new AISOwnshipPanel() { IsEnabled = false };
            aisOwnshipPanel.Loaded += (s, e) =>
            {
                AISTarget ownShip = InstrumentPanel.TheInstrumentPanel?.AISReceiver?.AISTracker.OwnShip;
                if (ownShip?.Data is AISMsg)
                {
                    aisOwnshipPanel.DataContext = ownShip;
                }

                aisOwnshipPanel.IsEnabled = aisOwnshipPanel.DataContext != null && InstrumentPanel.TheInstrumentPanel?.AISReceiver != null;
            };
            this.uiSidePanels.Items.Add(new TabItem() { Header = "AIS own ship", Content = aisOwnshipPanel });

            // --- anchor watch: the panel edits RouterConfig, the adorner draws the ring
            if (instrumentPanel.AnchorWatch != null)
            {
                this.uiSidePanels.Items.Add(new TabItem() { Header = "Anchor", Content = new AnchorWatchControl() });
            }

            this.GlobeViewer.Canvas.Add(new AnchorWatchAdorner(this.GlobeController.GlobePresenter));

            // --- routers (StartUpRouters)
            if (instrumentPanel.NmeaIPRouter != null)
            {
                this.uiSidePanels.Items.Add(new TabItem() { Header = "IP router", Content = new IPRouter() });
            }

            if (instrumentPanel.NmeaSerialRouter != null)
            {
                this.uiSidePanels.Items.Add(new TabItem() { Header = "Serial router", Content = new SerialRouter() });
            }

            // --- parallel index line: the first one of the current plan
            PILConfig pilConfig = new PILConfig() { IsEnabled = false };
            pilConfig.Loaded += (s, e) =>
            {
                ParallelIndexLine parallelIndexLine = VoyagePlan.CurrentPlan?.ParallelIndexLines?.FirstOrDefault();
                if (parallelIndexLine != null)
                {
                    pilConfig.DataContext = parallelIndexLine;
                }

                pilConfig.IsEnabled = pilConfig.DataContext != null;
            };
            this.uiSidePanels.Items.Add(new TabItem() { Header = "PI line", Content = pilConfig });

            // --- auto-centre, head-up, vectors (RouterConfig; its drop-down opens AutoCentreConfigPanel)
            this.uiSidePanels.Items.Add(new TabItem() { Header = "Display", Content = new ExecDevices() { DataContext = instrumentPanel.RouterConfig } });

            // --- track logging (RouterConfig, VesselTrackLogger, PastTrackLayerProvider)
            this.uiSidePanels.Items.Add(new TabItem() { Header = "Loggers", Content = new Loggers() { SQLiteDBManager = this.SQLiteDBManager } });
        }
    }
}
