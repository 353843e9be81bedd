using System.ComponentModel;

using Quamero.SkiaUI.Widgets;

namespace Quamero.ECDIS {
    public partial class MainWindow {

        // ------------------------------------------------------------------------
        // Widgets

        /// <summary>
        /// The cross-track control toggles the rolling road and perspective widgets through
        /// WidgetsConfig.TheWidgets. Both toggles show or hide the full-screen widgets panel.
        /// </summary>
        private void BindWidgets() {
            WidgetsConfig widgetsConfig = new WidgetsConfig((int)this.uiWidgetsPanel.ActualWidth, (int)this.uiWidgetsPanel.ActualHeight);
            widgetsConfig.OnRollingRoadWidgetFSToggled = this.ToolsButton_Clicked;
            widgetsConfig.OnPerspectiveWidgetFSToggled = this.VesselButton_Clicked;
        }

        /// <summary>
        /// Event handler for Window_Closing: the instruments release their ports and sockets, and the
        /// daily online update and the status reports stop.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e) {
            this.uiMainControl.ShutDownInstruments();
            Drasavo.UI.Utils.HelperClasses.AutomaticDataUpdater.automaticDataUpdater?.ShutDown();
            Drasavo.Quamero.WebApi.StatusReporter.statusReporter?.ShutDown();
        }
    }
}
