/*
 * Binds the spinners of this panel to the auto-centre offsets and refresh interval of the
 * instrument panel's RouterConfig. The bindings are two-way, so an edit in a spinner is written
 * straight into the config object. Nothing is bound until the control has loaded.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Drasavo.UI.Controls;
using static Drasavo.IO.NMEA.Instruments.InstrumentPanel;

namespace Drasavo.UI.Components.Instrumentation.PropertiesPanels
{
    /// <summary>
    /// The auto-centre settings that ExecDevices opens from its "Configure" drop-down: the
    /// RouterConfig auto-centre offsets and refresh interval, edited in place (two-way).
    /// </summary>
    public partial class AutoCentreConfigPanel : UserControl
    {
        // ---------------------------------------------------------------------------------------
        public AutoCentreConfigPanel()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // In the designer, or while no instrument panel exists, the spinners stay unbound and
            // show their own defaults. SetBinding replaces any earlier binding, so loading the
            // control again does not stack bindings.
            if (!DesignerProperties.GetIsInDesignMode(this) && TheInstrumentPanel != null)
            {
                // Each binding names its RouterConfig property by path, so a renamed property
                // breaks that binding without a compile error.
                uiAutoCentreX.SetBinding(SpinnerControl.ValueProperty, new Binding("AutoCentreX") { Source = TheInstrumentPanel.RouterConfig, Mode = BindingMode.TwoWay });
                uiAutoCentreY.SetBinding(SpinnerControl.ValueProperty, new Binding("AutoCentreY") { Source = TheInstrumentPanel.RouterConfig, Mode = BindingMode.TwoWay });
                uiAutoCentreRefreshInterval.SetBinding(SpinnerControl.ValueProperty, new Binding("AutoCentreRefreshInterval") { Source = TheInstrumentPanel.RouterConfig, Mode = BindingMode.TwoWay });
            }
        }
    }
}
