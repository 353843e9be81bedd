/*
 * Wraps a combo box of NMEA sensor values, exposing the selection as an index and as a sensor.
 */
using Drasavo.IO.NMEA;
using System.Windows.Controls;

namespace Drasavo.UI.Components.Instrumentation.Controls
{
    /// <summary>
    /// Interaction logic for NmeaSensorCombo.xaml
    /// </summary>
    public partial class NmeaSensorCombo : UserControl
    {
        public NmeaSensorCombo()
        {
            InitializeComponent();
        }

        public int SelectedIndex
        {
            get
            {
                return uiNmeaSensor.SelectedIndex;
            }
            set
            {
                uiNmeaSensor.SelectedIndex = value;
            }
        }

        /// <summary>
        /// Unboxes the selected item, so items must be NmeaSensor values; with nothing selected,
        /// including after SelectedIndex is set to -1, it returns unKnown.
        /// </summary>
        public NmeaSensor SelectedSensor
        {
            get
            {
                if (uiNmeaSensor.SelectedItem != null)
                    return (NmeaSensor)uiNmeaSensor.SelectedItem;
                
                return NmeaSensor.unKnown;
            }
        }
    }
}
