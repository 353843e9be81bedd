using Drasavo.ADPSDK;
using Drasavo.Data.Navigation;
using Drasavo.UI.Utils;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

namespace Drasavo.UI.Components.PropertiesPanel
{
    /// <summary>
    /// Interaction logic for TideQueryPanel.xaml
    /// </summary>
    public partial class TideQueryPanel : UserControl
    {
        DateTime selected;
        public TideQueryPanel()
        {
            InitializeComponent();

            uiTimeStamp.DataContext = this;

            // The details column holds the per-row Details button. It is shown only when the SDK
            // properties view is enabled in configuration.
            if (AppConfig.Current.IsADPSDKShowPropertiesEnabled)
            {
                uiDetailsColumn.Visibility = Visibility.Visible;
            }
            else
            {
                uiDetailsColumn.Visibility = Visibility.Collapsed;
            }
        }

        public Action Requery { get; set; }

        public List<Tide> Tides
        {
            get
            {
                // The cast assumes ItemsSource was assigned through this setter. It returns null
                // before any assignment.
                return (List<Tide>)uiTidesGrid.ItemsSource;
            }

            set
            {
                uiTidesGrid.DataContext = value;
                uiTidesGrid.ItemsSource = value;
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Detach the handler while seeding the picker, so setting the initial value on load
            // does not fire Requery. selected is seeded with the same value, so TimeStamp matches
            // the time shown in the picker.
            uiTimeStamp.ValueChanged -= uiTimeStamp_ValueChanged;
            selected = DateTime.UtcNow;
            uiTimeStamp.Value = selected;
            uiTimeStamp.ValueChanged += uiTimeStamp_ValueChanged;
        }

        public DateTime TimeStamp
        {
            get
            {
                return selected;
            }
            set
            {
                selected = value;
            }
        }

        private void uiShowButton_Click(object sender, RoutedEventArgs e)
        {
            var parent = new WindowInteropHelper(Application.Current.MainWindow).Handle;
            // The clicked button's DataContext is its own row's Tide. It may be null if the
            // button has no Tide bound.
            var tide = (sender as FrameworkElement)?.DataContext as Tide;
            if (tide == null)
            {
                return;
            }
            SDKHelper.ShowTideStations(parent, tide.StationNumber);
        }

        private void uiTimeStamp_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // The picker can be cleared, which leaves Value null. In that case keep the last
            // selected time and skip the requery.
            if (!uiTimeStamp.Value.HasValue)
            {
                return;
            }
            selected = uiTimeStamp.Value.Value;
            if (Requery != null)
            {
                Requery();
            }
        }
    }
}
