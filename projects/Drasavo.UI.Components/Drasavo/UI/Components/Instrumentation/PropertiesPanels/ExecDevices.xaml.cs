/*
 * A WPF properties panel that, once loaded at runtime, two-way binds its toggles and vector-length
 * combo box to the shared TheInstrumentPanel.RouterConfig, so user changes write straight into
 * that configuration object. The head-up toggle also starts or shuts down the head-up device when
 * clicked. A drop-down button builds one configuration popup around an AutoCentreConfigPanel on
 * first use and reopens that same popup afterwards.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using Drasavo.UI.Utils;
using static Drasavo.IO.NMEA.Instruments.InstrumentPanel;

namespace Drasavo.UI.Components.Instrumentation.PropertiesPanels
{
    /// <summary>
    /// Display instrument properties
    /// </summary>
    public partial class ExecDevices : UserControl
    {
        /// <summary>
        /// Create me
        /// </summary>
        public ExecDevices()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // When the control is hosted in a designer, every binding is skipped, so RouterConfig
            // is only touched at runtime.
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                // bind to properties in object
                uiAutoCentreEnabled.SetBinding(ToggleButton.IsCheckedProperty, new Binding("AutoCentreEnabled") { Source = TheInstrumentPanel.RouterConfig, Mode = BindingMode.TwoWay });
                uiHeadUpEnabled.SetBinding(ToggleButton.IsCheckedProperty, new Binding("HeadUpEnabled") { Source = TheInstrumentPanel.RouterConfig, Mode = BindingMode.TwoWay });
               
                // setup own ship vector box
                uiOwnShipVectorMinutes.ConfigureItemsSourceBinding(UI.Components.Controls.CustomDataProviders.VectorTrackingMinutes, BindingMode.OneWay);
                // SelectedItem writes the chosen minutes back to VectorLengthInMinutes; a config
                // value shows as selected only if it equals an item from VectorTrackingMinutes.
                uiOwnShipVectorMinutes.ComboBox.SetBinding(Selector.SelectedItemProperty, new Binding("VectorLengthInMinutes") { Source = TheInstrumentPanel.RouterConfig, Mode = BindingMode.TwoWay });
                uiOwnShipVectorMinutes.ComboBox.SelectionChanged += VectorComboBox_SelectionChanged;

                // show position source toggles
                uiSecondaryPositionEnabled.SetBinding(ToggleButton.IsCheckedProperty, new Binding("SecondaryPostionEnabled") { Source = TheInstrumentPanel.RouterConfig, Mode = BindingMode.TwoWay });
                uiDisplayPositionSourceEnabled.SetBinding(ToggleButton.IsCheckedProperty, new Binding("DisplayPositionSourceEnabled") { Source = TheInstrumentPanel.RouterConfig, Mode = BindingMode.TwoWay });

                // scale vessel
                uiVesselScaled.SetBinding(ToggleButton.IsCheckedProperty, new Binding("OwnVesselScaled") { Source = TheInstrumentPanel.RouterConfig, Mode = BindingMode.TwoWay });

            }
        }

        private void VectorComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
     
        }

        private void uiAutoCentreEnabled_Click(object sender, RoutedEventArgs e)
        {
           
        }

        private void uiHeadUpEnabled_Click(object sender, RoutedEventArgs e)
        {
            // By the time Click is raised the toggle has already flipped, so IsChecked holds the
            // new state; a null (indeterminate) value counts as false and shuts the device down.
            if (uiHeadUpEnabled.IsChecked.GetValueOrDefault())
            {
                TheInstrumentPanel.StartUpHeadUpDevice();
            }
            else
            {
                TheInstrumentPanel.ShutDownHeadUpDevice();
            }
        }

        /// <summary>
        /// Cached after the first drop-down click and reused on every later click.
        /// </summary>
        private QuameroPopup popup;

        private void DropDownButton_Click(object sender, RoutedEventArgs e)
        {
            // Only the first click builds the panel, so it keeps the DataContext this control had
            // at that moment.
            if (popup== null)
            {
                // The cast requires this handler to be attached only to an Xceed DropDownButton;
                // any other sender throws InvalidCastException.
                var dropdown = (Xceed.Wpf.Toolkit.DropDownButton)sender;
                var item = new AutoCentreConfigPanel();
                item.DataContext = this.DataContext;
                popup = QuameroPopup.CreateButtonPopup(dropdown, item, "Configure", System.Windows.Controls.Primitives.PlacementMode.Left);
            }
            popup.IsOpen = true;
        }

    }
}
