/*
 * Settings panel for the vessel track log and the event log. On load, four toggle buttons are
 * bound two-way to properties of the shared RouterConfig, which is held by the InstrumentPanel
 * singleton. The click and value handlers pass the same choices on to the vessel track logger and
 * the past-track layer provider, then redraw the tracks. Some handlers also write the config to
 * file. Most handlers first check that the singleton exists. The archive button asks for
 * confirmation before it archives the event log.
 */
using Drasavo.Data.ENC.SQLDB;
using Drasavo.IO.NMEA;
using Drasavo.IO.NMEA.Instruments;
using Drasavo.UI.Utils.LayerProviders;
using Drasavo.UI.Utils.Popups;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Shapes;

namespace Drasavo.UI.Components.Instrumentation.PropertiesPanels
{
    public partial class Loggers : UserControl
    {
        public AbstractSQLDBManager? SQLiteDBManager
        { get; set; }


        /// <summary>
        /// Both null-forgiving operators skip any check, so reading this before the instrument
        /// panel or its RouterConfig exists throws a NullReferenceException.
        /// </summary>
        public RouterConfig RouterConfig
        {
            get
            {
                return InstrumentPanel.TheInstrumentPanel!.RouterConfig!;
            }
        }

        public Loggers()
        {
            InitializeComponent();

        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The bindings use RouterConfig as their source, and that getter dereferences the
            // singleton, so they are skipped in the designer.
            if (!DesignerProperties.GetIsInDesignMode(this))
            {

                // Because the binding is two-way, toggling the button writes
                // OwnVesselTrackingEnabled straight back into RouterConfig. The Click handler
                // below then runs with IsChecked already holding the new state.
                uiOwnVesselTrackingEnabled.SetBinding(ToggleButton.IsCheckedProperty, new Binding()
                {
                    Mode = BindingMode.TwoWay,
                    Source = RouterConfig,
                    Path = new PropertyPath("OwnVesselTrackingEnabled")
                });


                uiTrackingAISTargetsEnabled.SetBinding(ToggleButton.IsCheckedProperty, new Binding()
                {
                    Mode = BindingMode.TwoWay,
                    Source = RouterConfig,
                    Path = new PropertyPath("IsTrackingAISTargets")
                });

                uiTrackingTimeStampEnabled.SetBinding(ToggleButton.IsCheckedProperty, new Binding()
                {
                    Mode = BindingMode.TwoWay,
                    Source = RouterConfig,
                    Path = new PropertyPath("IsTrackingTimeStampEnabled")
                });

                uiOwnVesselTracking2Enabled.SetBinding(ToggleButton.IsCheckedProperty, new Binding()
                {
                    Mode = BindingMode.TwoWay,
                    Source = RouterConfig,
                    Path = new PropertyPath("OwnVesselTracking2Enabled")
                });

            }
        }

        /// <summary>
        /// The interval is taken from RouterConfig.TrackLogMinutes, not from the event arguments.
        /// VesselTrackLogger is dereferenced without a check, unlike the handler for the minutes
        /// control.
        /// </summary>
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (InstrumentPanel.TheInstrumentPanel != null)
            {
                InstrumentPanel.TheInstrumentPanel.VesselTrackLogger!.ResetTrackingInterval(RouterConfig.TrackLogMinutes);
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {

        }

        private void uiOwnVesselTrackingEnabled_Click(object sender, RoutedEventArgs e)
        {
            if (InstrumentPanel.TheInstrumentPanel != null)
            {
                // The layer provider is a static singleton, so it is not covered by the null check
                // on the instrument panel. ShowTracks(true) redraws so the new visibility takes
                // effect.
                PastTrackLayerProvider.TheLayerProvider.IsVisible = uiOwnVesselTrackingEnabled.IsChecked!.Value;
                PastTrackLayerProvider.TheLayerProvider.ShowTracks(true);

            }

        }

        /// <summary>
        /// The minutes control reports a decimal, which is cast to double for the logger. For
        /// example, 2.5m becomes 2.5 and the tracking interval is restarted at that value.
        /// </summary>
        private void uiTrackingMinutes_ValueChanged(object sender, RoutedPropertyChangedEventArgs<decimal> e)
        {
            if (InstrumentPanel.TheInstrumentPanel != null && InstrumentPanel.TheInstrumentPanel.VesselTrackLogger != null)
            {
                InstrumentPanel.TheInstrumentPanel.VesselTrackLogger!.ResetTrackingInterval((double)e.NewValue);
            }
        }

        private void uiTrackingAISTargetsEnabled_Click(object sender, RoutedEventArgs e)
        {
            if (InstrumentPanel.TheInstrumentPanel != null && InstrumentPanel.TheInstrumentPanel.VesselTrackLogger != null)
            {
                // The flag is set on the logger directly. The RouterConfig property is updated
                // separately through the two-way binding set up on load.
                InstrumentPanel.TheInstrumentPanel.VesselTrackLogger.IsTrackingAISTargets = uiTrackingAISTargetsEnabled.IsChecked!.Value;
                PastTrackLayerProvider.TheLayerProvider.ShowTracks(true);
            }
        }

        private void uiArchiveButton_Click(object sender, RoutedEventArgs e)
        {
            // A three-button dialog is shown, but only a Yes answer archives. No, Cancel or
            // closing the dialog leaves the log untouched.
            if (InstrumentPanel.TheInstrumentPanel != null && Drasavo.UI.Utils.Popups.MessageBox.Show("This action will archive the log and should be carried out at the end of a voyage.  Proceed? ", "", MessageBoxButton.YesNoCancel, MessageBoxImage.None, MessageBoxResult.None) == MessageBoxResult.Yes)
            {
                InstrumentPanel.TheInstrumentPanel.ArchiveEventLog();
            }
        }

        private void uiTrackingTimeStampEnabled_Click(object sender, RoutedEventArgs e)
        {
            if (InstrumentPanel.TheInstrumentPanel != null)
            {
                PastTrackLayerProvider.TheLayerProvider.IsTimeStampVisible = uiTrackingTimeStampEnabled.IsChecked!.Value;
                PastTrackLayerProvider.TheLayerProvider.ShowTracks(true);
                // Writes the updated RouterConfig out to file after the track display has been
                // refreshed.
                InstrumentPanel.TheInstrumentPanel.RouterConfig!.SaveToFile();

            }

        }

        private void uiOwnVesselTracking2Enabled_Click(object sender, RoutedEventArgs e)
        {
            if (InstrumentPanel.TheInstrumentPanel != null)
            {
                PastTrackLayerProvider.TheLayerProvider.IsTimeStampVisible = uiTrackingTimeStampEnabled.IsChecked!.Value;
                PastTrackLayerProvider.TheLayerProvider.ShowTracks(true);
                InstrumentPanel.TheInstrumentPanel.RouterConfig!.SaveToFile();

            }
        }

        private void uiReplayButton_Click(object sender, RoutedEventArgs e)
        {
            // This handler has no null check on the panel, so it throws if the panel is missing.
            // The replay callback is invoked only when a handler is attached.
            InstrumentPanel.TheInstrumentPanel!.OnDisplayTrackLogReplay?.Invoke();
        }
    }
}
