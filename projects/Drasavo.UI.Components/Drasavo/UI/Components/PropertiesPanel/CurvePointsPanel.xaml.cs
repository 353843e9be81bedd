/*
 * Lists the points of a Line in a grid and edits one point at a time in a popup. The Line is
 * captured from data context changes. The edit button opens a LinePointPanel for the chosen point.
 * Closing or deleting through that popup rebinds the whole panel so the grid shows the changes,
 * then reselects the edited point.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Drasavo.Data.Navigation;
using Drasavo.UI.Utils;

namespace Drasavo.UI.Components.PropertiesPanel
{
  /// <summary>
  /// Interaction logic for CurvePointsPanel.xaml
  /// </summary>
  public partial class CurvePoints : UserControl
  {

    public void Refresh()
    {
      uiCurvePointsGrid.Items.Refresh();
    }

    public CurvePoints()
    {
      InitializeComponent();
    }

    private void uiDeleteButton_Click(object sender, RoutedEventArgs e)
    {
      var item = (sender as Button).DataContext;
    }

    private void uiLinePointsGrid_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {

      // The exact type comparison means a subclass of Line is not captured. The new value is
      // checked last, so it wins. If the new value is not a Line, the field keeps the old Line.
      if (e.OldValue != null && e.OldValue.GetType() == typeof(Line))
      {
        line = e.OldValue as Line;
      }

      if (e.NewValue != null && e.NewValue.GetType() == typeof(Line))
      {
        line = e.NewValue as Line;
      }
    }

    private QuameroPopup popup;
    private LinePoint selectedPoint;
    private Line line;

    private void OnUpdate()
    {
      this.Refresh();
    }

    private void uiEditButton_Click(object sender, RoutedEventArgs e)
    {

      // Only one popup exists at a time, so any earlier one is closed before a new one opens.
      if (popup != null)
      {
        popup.IsOpen = false;
        popup = null;
      }

      LinePoint p = (sender as FrameworkElement).DataContext as LinePoint;

      // If the clicked row is not a LinePoint, the previously selected point is edited again.
      if (p != null)
      {
        selectedPoint = p;
      }

      var item = this.uiCurvePointsGrid.SelectedItem;

      // The sender must be a DropDownButton; the popup is anchored to it and opens to its left.
      Xceed.Wpf.Toolkit.DropDownButton b = (Xceed.Wpf.Toolkit.DropDownButton) sender;

      LinePointPanel content = new LinePointPanel();

      content.OnDelete += new Action(OnDelete);

      content.DataContext = this.selectedPoint;
      popup = QuameroPopup.CreateButtonPopup(b, content, "Line Point Editor", System.Windows.Controls.Primitives.PlacementMode.Left);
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
      if (this.popup != null)
      {
        this.popup.IsOpen = false;
      }
      this.popup = null;
      // The line and point are saved in locals before the DataContext reset below. Setting the
      // context to null and then back forces every binding to re-read the Line, so edits or
      // deletions appear.
      var l = this.line;
      var i = this.selectedPoint;
      this.DataContext = null;

      this.DataContext = l;
      this.uiCurvePointsGrid.SelectedItem = i;
    }

    public Line Line
    {
      get
      {
        return line;
      }
    }
  }
}
