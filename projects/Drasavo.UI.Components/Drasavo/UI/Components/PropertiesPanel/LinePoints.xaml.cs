/*
 * Lists the points of the bound line in a grid and opens a pop-up editor for a point. While the
 * data context is a line, the grid refreshes on each update of that line's collection. Closing or
 * deleting through the editor drops the pop-up, rebinds the control to the same line and then
 * reselects the point that was edited.
 */
using Drasavo.Data.Navigation;
using System;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows;
using Drasavo.UI.Utils;

namespace Drasavo.UI.Components.PropertiesPanel
{
	/// <summary>
	/// Interaction logic for LinePointsPanel.xaml
	/// </summary>
	public partial class LinePoints : UserControl
	{
		private QuameroPopup popup;
		/// <summary>
		/// The line whose collection's OnUpdate is subscribed; it keeps its old value when the
		/// context changes to something that is not a Line.
		/// </summary>
		private Line line;
		private LinePoint selectedPoint;

		public LinePoints()
		{
			InitializeComponent();
		}

		public void Refresh()
		{
			uiLinePointsGrid.Items.Refresh();
		}

		private void uiDeleteButton_Click(object sender, RoutedEventArgs e)
		{
			LinePoint point = (sender as Button).DataContext as LinePoint;
			point.Line.Remove(point);
		}

		private void uiLinePointsGrid_LoadingRowDetails(object sender, DataGridRowDetailsEventArgs e)
		{
		}

        private void uiLinePointsGrid_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
			// Exact type match, so a subclass of Line is neither unsubscribed nor subscribed.
			if (e.OldValue != null && e.OldValue.GetType() == typeof(Line))
            {
                line = (Line)e.OldValue;
				if (line != null)
				{
					LineCollection lineCollection = line.LineCollection;
					lineCollection.OnUpdate -= OnUpdate;
                }
            }
            if (e.NewValue != null && e.NewValue.GetType() == typeof(Line))
            {
                line = (Line)e.NewValue;
                if (line != null)
                {
                    LineCollection lineCollection = line.LineCollection;
                    lineCollection.OnUpdate += OnUpdate;
                }
            }
		}

		private void OnUpdate()
		{
			Refresh();
		}

        private void uiEditButton_Click(object sender, RoutedEventArgs e)
        {
			// Only one editor pop-up is kept, so any previous one is closed first.
			if (popup != null)
            {
				popup.IsOpen = false;
				popup = null;
            }
			var point = (sender as FrameworkElement).DataContext as LinePoint;
			// When the clicked row has no LinePoint, the previously selected point is edited
			// again.
			if (point != null)
				selectedPoint = point;
            var button = (Xceed.Wpf.Toolkit.DropDownButton)sender;
			var panel = new LinePointPanel();
			panel.OnDelete += OnDelete;
			panel.DataContext = selectedPoint;
            popup = QuameroPopup.CreateButtonPopup(button, panel, "Line Point Editor", PlacementMode.Left);
            popup.Closed += popup_Closed;
			popup.IsOpen = true;
        }

        private void popup_Closed(object sender, EventArgs e)
		{
			ClosePopup();
		}

        private void OnDelete()
		{
			ClosePopup();
		}

		private void ClosePopup()
		{
			if (popup != null)
			{
                popup.IsOpen = false;
            }
			popup = null;

            // This is a bit of a hack to get the UI to update as the point and itinerary is being deleted.
            var l = line;
            // Both are captured before DataContext is cleared; swapping it to null and back to the
            // line unsubscribes and then resubscribes OnUpdate, so the handler count stays the
            // same.
            var s = selectedPoint;
            DataContext = null;
            DataContext = l;
            uiLinePointsGrid.SelectedItem = s;
        }
    }
}
