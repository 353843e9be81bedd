/*
 * Edits one line point inside a pop-up. On load, the bound position is copied into the inner point
 * editor, and on unload the edited latitude and longitude are written back. The delete button
 * removes the point from its line, closes the hosting pop-up and then calls OnDelete.
 */
using Drasavo.Data.Navigation;
using System;
using System.Windows;
using System.Windows.Controls;
using Drasavo.UI.Utils;

namespace Drasavo.UI.Components.PropertiesPanel
{	
	public partial class LinePointPanel : UserControl
	{
		public LinePointPanel()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Called after the point is removed and the pop-up is closed; when left null, nothing is
		/// notified.
		/// </summary>
		public Action OnDelete { get; set; }

		private void uiDeleteButton_Click(object sender, RoutedEventArgs e)
		{
			LinePoint point = (sender as Button).DataContext as LinePoint;			
			point.Line.Remove(point);

			// Walks up StackPanel, Border, QuameroPopup to close the hosting pop-up. Each cast
			// throws if the panel sits in a different parent chain.
			var stackPanel = (StackPanel)Parent;
			if (stackPanel != null)
			{
				var paint = (Border)stackPanel.Parent;
				if (paint != null)
				{
                    var popup = (QuameroPopup)paint.Parent;
                    if (popup != null)
                    {
                        popup.IsOpen = false;
                    }
                }
			}

			if (OnDelete != null) OnDelete();
		}

		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
            GeogPosition geogPosition = (GeogPosition)DataContext;
            if (geogPosition != null)
			{
				// Edits work on a copy, so the bound position only changes when the control
				// unloads.
				uiPointPanel.GeogPosition = new GeogPosition(geogPosition.Latitude, geogPosition.Longitude, true);
			}
		}

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            GeogPosition geogPosition = (GeogPosition)DataContext;
            if (geogPosition != null)
            {
                geogPosition.Latitude = uiPointPanel.GeogPosition.Latitude;
                geogPosition.Longitude = uiPointPanel.GeogPosition.Longitude;
            }
        }
	}
}
