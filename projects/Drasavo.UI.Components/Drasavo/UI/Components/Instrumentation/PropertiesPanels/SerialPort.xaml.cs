/*
 * Adds a serial port configuration to the shared instrument panel's serial router from the port,
 * baud rate and sensor fields, starts it and saves the router's configuration.
 */
using Drasavo.IO.NMEA;
using Drasavo.IO.NMEA.Instruments;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Drasavo.UI.Components.Instrumentation.PropertiesPanels
{
    /// <summary>
    /// Interaction logic for SerialPort.xaml
    /// </summary>
    public partial class SerialPort : UserControl
    {
        public System.IO.Ports.SerialPort ComPort { get; set;}
        public SerialPort()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (!DesignerProperties.GetIsInDesignMode(this) && InstrumentPanel.TheInstrumentPanel != null)
            {
                // The router becomes the binding source for the panel's controls.
                DataContext = InstrumentPanel.TheInstrumentPanel.NmeaSerialRouter;
            }
        }
        private void uiAddButton_Click(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(uiComPorts.Text))
            {
                Drasavo.IO.NMEA.NmeaSerialPortConfig nmeaSPCfg = new Drasavo.IO.NMEA.NmeaSerialPortConfig();
                nmeaSPCfg.Name = uiComPorts.Text;
                // With no baud rate chosen, or a selection that is not a BaudRate, the rate falls
                // back to 4800.
                nmeaSPCfg.BaudeRate = (uiBaudRate.SelectedItem is Drasavo.IO.NMEA.BaudRate) ? (int)uiBaudRate.SelectedItem : 4800;
                nmeaSPCfg.SensorMapping = uiNmeaSensor.SelectedSensor;

                InstrumentPanel.TheInstrumentPanel.NmeaSerialRouter.AddConfigItem(nmeaSPCfg).StartUp();
                InstrumentPanel.TheInstrumentPanel.NmeaSerialRouter.SaveConfig();
            }

            // The fields are cleared after every click, whether or not a port was added.
            uiComPorts.SelectedIndex = -1;
            uiBaudRate.SelectedIndex = -1;
            uiNmeaSensor.SelectedIndex = -1;
        }
    }
}
