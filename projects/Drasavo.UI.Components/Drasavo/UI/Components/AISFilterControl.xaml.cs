/*
 * Binds the control to the instrument panel's router configuration once it loads, and clears all
 * of the AIS tracker's retained messages when the clear button is clicked.
 */
using System.Windows;
using System.Windows.Controls;
using Drasavo.IO.NMEA.Instruments;

namespace Drasavo.UI.Components
{
    /// <summary>
    /// Interaction logic for AISFilterControl.xaml
    /// </summary>
    public partial class AISFilterControl : UserControl
    {
        public AISFilterControl()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Child bindings without their own source resolve against this shared configuration.
            this.DataContext = InstrumentPanel.TheInstrumentPanel.RouterConfig;
        }

        private void uiClearRetainedMessage_Click(object sender, RoutedEventArgs e)
        {
            // This acts on the tracker reached through the static panel instance, not on state
            // held by this control.
            InstrumentPanel.TheInstrumentPanel.AISReceiver.AISTracker.ClearAllRetainedMessages();
        }
    }
}
