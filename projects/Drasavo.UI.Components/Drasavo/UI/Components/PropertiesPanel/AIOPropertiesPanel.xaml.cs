using System.Windows.Controls;

namespace Drasavo.UI.Components.PropertiesPanel
{
    /// <summary>
    /// Shows an Admiralty Information Overlay notice: the DataContext is the AIONotice picked in
    /// the search results.
    /// </summary>
    public partial class AIOPropertiesPanel : UserControl
    {
        public AIOPropertiesPanel()
        {
            InitializeComponent();
        }
    }
}
