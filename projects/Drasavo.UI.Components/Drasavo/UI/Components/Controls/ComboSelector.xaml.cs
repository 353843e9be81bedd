/*
 * Wraps a single combo box, exposing it directly and filling its item list from a shared data
 * provider through a one-way binding.
 */
using System.Windows.Controls;
using System.Windows.Data;

namespace Drasavo.UI.Components.Controls
{
    /// <summary>
    /// Interaction logic for ComboSelector.xaml
    /// </summary>
    public partial class ComboSelector : UserControl
    {
        public ComboSelector()
        {
            InitializeComponent();
        }

        public System.Windows.Controls.ComboBox ComboBox
        {
            get
            {
                return this.uiComboBox;
            }
        }

        public void BindPiracySafetyDistance()
        {
            ConfigureItemsSourceBinding(CustomDataProviders.PiracySafetyDistances, BindingMode.OneWay);
        }

        public void BindTrackingMinutes()
        {
            ConfigureItemsSourceBinding(CustomDataProviders.LoggerTrackingMinutes, BindingMode.OneWay);
        }

        /// <summary>
        /// A binding with a Source and no Path binds to the source object itself, so that object
        /// becomes the item list; calling this again replaces any earlier ItemsSource binding.
        /// </summary>
        public void ConfigureItemsSourceBinding(object source, BindingMode mode)
        {
            Binding b = new Binding();
            b.Source = source;
            b.Mode = mode;
            this.uiComboBox.SetBinding(System.Windows.Controls.ComboBox.ItemsSourceProperty, b);
        }
    }
}
