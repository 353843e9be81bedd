/*
 * Shows and manages the shared instrument panel's serial port servers in a grid. The update
 * handler is attached on load, detached on unload, and refreshes the grid on the UI thread. The
 * configure button runs the router's automatic initialisation on a background worker. The grid,
 * button and port panel stay disabled until the worker finishes and detection is finalised.
 */
using Drasavo.IO.NMEA;
using Drasavo.IO.NMEA.Instruments;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Drasavo.UI.Components.Instrumentation.PropertiesPanels
{
    /// <summary>
    /// Interaction logic for SerialRouter.xaml
    /// </summary>
    public partial class SerialRouter : UserControl
    {
        public SerialRouter()
        {
            InitializeComponent();

        }
        #region Event Handlers
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (!DesignerProperties.GetIsInDesignMode(this) && InstrumentPanel.TheInstrumentPanel != null && InstrumentPanel.TheInstrumentPanel.NmeaSerialRouter !=null)
            {
                uiSerialConfigGrid.ItemsSource = InstrumentPanel.TheInstrumentPanel.NmeaSerialRouter.SerialPortServers;
                InstrumentPanel.TheInstrumentPanel.NmeaSerialRouter.OnUpdate += UpdatePanel;
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (InstrumentPanel.TheInstrumentPanel != null && InstrumentPanel.TheInstrumentPanel.NmeaSerialRouter != null)
                InstrumentPanel.TheInstrumentPanel.NmeaSerialRouter.OnUpdate -= UpdatePanel;
        }

        private void UpdatePanel()
        {
            // Invoke runs the refresh on the UI thread and blocks the caller until it ends;
            // Items.Refresh re-reads the list so additions and removals appear even when the same
            // list instance is reassigned.
            Dispatcher.Invoke(new Action(() =>
            {
                try
                {
                    uiSerialConfigGrid.ItemsSource = InstrumentPanel.TheInstrumentPanel.NmeaSerialRouter.SerialPortServers;
                    uiSerialConfigGrid.Items.Refresh();
                }
                catch { }
            }));
        }

        private void uiConfigureButton_Click(object sender, RoutedEventArgs e)
        {
            if (InstrumentPanel.TheInstrumentPanel == null || InstrumentPanel.TheInstrumentPanel.NmeaSerialRouter == null)
                return;

            BackgroundWorker bw = new BackgroundWorker();
            bw.RunWorkerCompleted += worker_RunWorkerCompleted;
            bw.DoWork += worker_DoWork;

            // The controls are disabled before starting so a second detection cannot be started
            // while one runs.
            this.uiSerialConfigGrid.IsEnabled = false;
            this.uiConfigureButton.IsEnabled = false;
            this.uiSerialPort.IsEnabled = false;

            bw.RunWorkerAsync();
        }

        void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on a thread-pool thread, so it touches no controls.
            InstrumentPanel.TheInstrumentPanel.NmeaSerialRouter.AutoInitialise(Drasavo.IO.NMEA.Instruments.InstrumentPanel.TheInstrumentPanel.RouterConfig);
        }

        void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The worker raises this on the thread that started it, here the UI thread, so
            // re-enabling controls is allowed; it runs even when DoWork throws, since the
            // exception is passed in e.Error.
            InstrumentPanel.TheInstrumentPanel.NmeaSerialRouter.FinaliseAutoDetect();

            this.uiSerialConfigGrid.IsEnabled = true;
            this.uiConfigureButton.IsEnabled = true;
            this.uiSerialPort.IsEnabled = true;
        }

        private void DeleteButton_Click(object sender, RoutedEventArgs e)
        {
            NmeaSerialPortServer spRouterToDelete = (sender as Button).DataContext as NmeaSerialPortServer;
            if (spRouterToDelete != null)
            {
                // The server is shut down before it leaves the list, then the shortened list is
                // saved and the grid refreshed.
                spRouterToDelete.ShutDown();
                InstrumentPanel.TheInstrumentPanel.NmeaSerialRouter.SerialPortServers.Remove(spRouterToDelete);
                InstrumentPanel.TheInstrumentPanel.NmeaSerialRouter.SaveConfig();
                UpdatePanel();
            }
        }
        #endregion
    }
}
