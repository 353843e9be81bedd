/*
 * Edits the IP routing list of the shared instrument panel's router. It shows the router's list in
 * a grid, adds a route from the address, port, sensor and protocol fields, and deletes a route
 * from a row button. Handlers on the router's update and add-complete events are attached on load
 * and detached on unload, and both re-enter the UI thread before touching controls. The add panel
 * stays disabled from an add request until the router signals completion.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Drasavo.UI.Components.Instrumentation.PropertiesPanels
{
    /// <summary>
    /// Interaction logic for IPRouter.xaml
    /// </summary>
    public partial class IPRouter : UserControl
    {
        public IPRouter()
        {
            InitializeComponent();
        }

        #region Event Handlers

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Skips hooking up in a designer or when the panel or its router is missing, leaving
            // the grid empty.
            if (!DesignerProperties.GetIsInDesignMode(this) && Drasavo.IO.NMEA.Instruments.InstrumentPanel.TheInstrumentPanel != null 
                && Drasavo.IO.NMEA.Instruments.InstrumentPanel.TheInstrumentPanel.NmeaIPRouter != null)
            {
                uiIPConfigGrid.ItemsSource = Drasavo.IO.NMEA.Instruments.InstrumentPanel.TheInstrumentPanel.NmeaIPRouter.IPRouterList;
                Drasavo.IO.NMEA.Instruments.InstrumentPanel.TheInstrumentPanel.NmeaIPRouter.OnUpdate += UpdatePanel;
                Drasavo.IO.NMEA.Instruments.InstrumentPanel.TheInstrumentPanel.NmeaIPRouter.OnAddComplete += DoAddComplete;
                uiNmeaSensor.DataContext = Drasavo.IO.NMEA.Instruments.InstrumentPanel.TheInstrumentPanel.RouterConfig;
            }
        }

        private void DoAddComplete()
        {
            // Invoke runs the change on the UI thread and blocks the caller until it is done, so
            // this handler can be raised from any thread.
            Dispatcher.Invoke(new Action(() => 
            {
                try
                {
                    uiAddPanel.IsEnabled = true;
                }
                catch { }
            }));
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (Drasavo.IO.NMEA.Instruments.InstrumentPanel.TheInstrumentPanel != null
                && Drasavo.IO.NMEA.Instruments.InstrumentPanel.TheInstrumentPanel.NmeaIPRouter != null)
            {
                Drasavo.IO.NMEA.Instruments.InstrumentPanel.TheInstrumentPanel.NmeaIPRouter.OnUpdate -= UpdatePanel;
                Drasavo.IO.NMEA.Instruments.InstrumentPanel.TheInstrumentPanel.NmeaIPRouter.OnAddComplete -= DoAddComplete;
            }
        }

        private void uiAddButton_Click(object sender, RoutedEventArgs e)
        {
            if (Drasavo.IO.NMEA.Instruments.InstrumentPanel.TheInstrumentPanel != null
                && Drasavo.IO.NMEA.Instruments.InstrumentPanel.TheInstrumentPanel.NmeaIPRouter != null)
            {
                uiAddPanel.IsEnabled = false;
                Drasavo.IO.NMEA.NmeaIPRoutingConfigItem rcItem = new Drasavo.IO.NMEA.NmeaIPRoutingConfigItem();
                rcItem.Address = uiAddress.Text;
                int port;
                // A port that is not an integer, such as "abc", leaves Port at the item's default
                // value.
                if (int.TryParse(uiPort.Text, out port))
                    rcItem.Port = port;
                rcItem.SensorMapping = uiNmeaSensor.SelectedSensor;

                // Checked selects UDP; unchecked or indeterminate (null, which GetValueOrDefault
                // turns into false) selects TCP.
                if (uiIPType.IsChecked.GetValueOrDefault())
                    rcItem.IPProtocol = Drasavo.IO.NMEA.IPProtocol.UDP;
                else
                    rcItem.IPProtocol = Drasavo.IO.NMEA.IPProtocol.TCP;

                Drasavo.IO.NMEA.Instruments.InstrumentPanel.TheInstrumentPanel.NmeaIPRouter.AddRouting(rcItem);
            }
        }

        private void UpdatePanel()
        {
            Dispatcher.Invoke(new Action(() =>
            {
                try
                {
                    uiIPConfigGrid.ItemsSource = Drasavo.IO.NMEA.Instruments.InstrumentPanel.TheInstrumentPanel.NmeaIPRouter.IPRouterList;
                    // Refresh re-reads the list, so additions and removals show even when the
                    // ItemsSource assignment reuses the same list instance.
                    uiIPConfigGrid.Items.Refresh();
                }
                catch { }
            }));
        }

        private void DeleteButton_Click(object sender, RoutedEventArgs e)
        {
            // The button's DataContext is the grid row's item; the route is closed, removed from
            // the list and the list saved before the grid is refreshed.
            Drasavo.IO.NMEA.AbstractIPRouter routerToDelete = (sender as Button).DataContext as Drasavo.IO.NMEA.AbstractIPRouter;
            if (routerToDelete != null)
            {
                routerToDelete.Close();
                Drasavo.IO.NMEA.Instruments.InstrumentPanel.TheInstrumentPanel.NmeaIPRouter.IPRouterList.Remove(routerToDelete);
                Drasavo.IO.NMEA.Instruments.InstrumentPanel.TheInstrumentPanel.NmeaIPRouter.SaveConfig();
                UpdatePanel();
            }
        }
        #endregion
    }
}
