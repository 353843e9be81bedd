using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Drasavo.Data;
using Drasavo.Data.IHO;
using Drasavo.UI.Utils.ValueConverters;
using Drasavo.UI.Utils.Popups;

namespace Drasavo.UI.Components.PropertiesPanel
{
  /// <summary>
  /// One grid row, pairing a feature with its display text.
  /// </summary>
  public class FeatureSearchPanelModel
  {
    public Feature Feature
    {
      get;
      set;
    }

    public string Description
    {
      get;
      set;
    }
  }

  /// <summary>
  /// Interaction logic for FeatureSearchPanel.xaml
  /// </summary>
  public partial class FeatureSearchPanel : UserControl
  {

    public FeatureSearchPanel()
    {
      InitializeComponent();
    }


    /// <summary>
    /// Builds one row per feature, sorted by geometric primitive. OrderBy is stable, so features
    /// with the same primitive keep their input order. The description is the converter's display
    /// name for the feature's GeoObjectLabel.
    /// </summary>
    public void Refresh(IEnumerable<Feature> features)
    {
      EnumToDisplayNameConverter converter = new EnumToDisplayNameConverter();

      List<FeatureSearchPanelModel> l = (from f in features
                                 orderby f.GeometricPrimitive
                                 select new FeatureSearchPanelModel() { Feature = f, Description=converter.Convert(f.GeoObjectLabel,typeof(string),null,null).ToString()} ).ToList();

      // The new list replaces the grid's data context, and Items.Refresh redraws rows already
      // shown.
      this.uiENCFeaturesGrid.DataContext = l;

      this.uiENCFeaturesGrid.Items.Refresh();
    }

    public event EventHandler<Feature> FeatureSelected;

    public event EventHandler<Feature> FeatureDeleted;

    private void uiENCFeaturesGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {

      // The handler is copied to a local so the null check and the call use the same delegate.
      EventHandler<Feature> selected = FeatureSelected;
      FeatureSearchPanelModel item = this.uiENCFeaturesGrid.SelectedItem as FeatureSearchPanelModel;

      if (item != null && selected!=null)
      {
        selected(this, item.Feature);
      }

    }

    private void uiFeatureDeleteButton_Click(object sender, RoutedEventArgs e)
    {

      EventHandler<Feature> deleted = FeatureDeleted;
      FeatureSearchPanelModel item = this.uiENCFeaturesGrid.SelectedItem as FeatureSearchPanelModel;

      // With no row selected or no FeatureDeleted subscriber, no confirmation is shown.
      if (item != null && deleted != null)
      {
        MessageBoxResult result = Drasavo.UI.Utils.Popups.MessageBox.Show("Are you sure you wish to delete this feature?", "Delete Feature Confirmation", MessageBoxButton.YesNoCancel, MessageBoxImage.None, MessageBoxResult.None);
        // Only Yes raises the event; No and Cancel do nothing. The list is not changed here, so
        // the row stays until Refresh is called again.
        if (result == MessageBoxResult.Yes)
        {
          deleted(this, item.Feature);
        }
      }
    }
  }
}
