using System.Windows.Controls;

namespace Drasavo.UI.Components.Instrumentation.PropertiesPanels
{
    /// <summary>
    /// The vessels that the AIS Hub web service reports near a picked point (SearchResultsPanel
    /// fills DataGrid.ItemsSource).
    /// </summary>
    public partial class AISHubGrid : UserControl
    {
        public AISHubGrid()
        {
            InitializeComponent();
        }

        public DataGrid DataGrid => uiVesselsGrid;
    }
}
