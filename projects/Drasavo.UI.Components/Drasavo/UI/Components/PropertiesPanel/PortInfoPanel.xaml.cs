using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Drasavo.UI.Utils.LayerProviders;

namespace Drasavo.UI.Components.PropertiesPanel
{
    /// <summary>
    /// A port name box that completes from the port list (PortLayerProvider.Current.LookUp);
    /// RoutePanel reads the typed name from uiAutoComplete.Text.
    /// </summary>
    public partial class PortInfoPanel : UserControl
    {
        public PortInfoPanel()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (PortLayerProvider.Current != null && uiAutoComplete.ItemsSource == null)
            {
                uiAutoComplete.ItemsSource = PortLayerProvider.Current.LookUp.Select(p => p.Name).OrderBy(n => n).ToList();
            }
        }
    }
}
