/*
 * Edits route points held in the DataContext, writing the cross-track limit and expected speed
 * from two input controls onto every point when the panel unloads.
 */
using Drasavo.Data.Navigation;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Drasavo.UI.Components.PropertiesPanel
{
    /// <summary>
    /// Interaction logic for RoutePointsEditPanel.xaml
    /// </summary>
    public partial class RoutePointsEditPanel : UserControl
    {
        public RoutePointsEditPanel()
        {
            InitializeComponent();
        }

        public List<RoutePoint> RoutePoints
        {
            get
            {
                // The DataContext must be a List<RoutePoint>; any other object makes this cast
                // throw, and a null context returns null.
                return (List<RoutePoint>)DataContext;
            }
        }
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Values reach the points only at unload, so all points end up with the same two
            // values.
            foreach (RoutePoint rp in RoutePoints)
            {
                rp.CrossTrackLimit = (double)uiCrossTrack.Value;
                rp.ExpectedSpeed = (double)uiExpectedSpeed.Value;
            }
        }
    }
}
