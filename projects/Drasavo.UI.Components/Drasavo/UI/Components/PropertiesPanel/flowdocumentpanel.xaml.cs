/*
 * Shows the FlowDocument given as DataContext in uiFlowDocument, and replaces it on every
 * DataContext change.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Drasavo.UI.Components.PropertiesPanel
{
	/// <summary>
	/// Interaction logic for FlowDocumentPanel.xaml
	/// </summary>
	public partial class FlowDocumentPanel : UserControl
	{
		public FlowDocumentPanel()
		{
			this.InitializeComponent();
		}

		private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// A null DataContext clears the viewer; any other type throws InvalidCastException.
			FlowDocument flowDoc = ( FlowDocument ) this.DataContext;
			this.uiFlowDocument.Document = flowDoc;
		}
	}
}
