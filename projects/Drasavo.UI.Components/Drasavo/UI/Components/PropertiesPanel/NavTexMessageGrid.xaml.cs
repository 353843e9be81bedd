using System.Windows.Controls;

namespace Drasavo.UI.Components.PropertiesPanel
{
    /// <summary>
    /// Lists NAVTEX messages: the DataContext is the list of NavTex messages to show.
    /// </summary>
    public partial class NavTexMessageGrid : UserControl
    {
        public NavTexMessageGrid()
        {
            InitializeComponent();
        }
    }
}
