/*
 * A panel bound to a RoutePoint that shows engine state and engine speed in two combo boxes. On
 * load it caches the DataContext and selects the index equal to each enum's integer value, so the
 * combo items must follow the enum order. Each selection change writes the selected item back,
 * cast to its enum.
 */
using System.Windows;
using System.Windows.Controls;
using Drasavo.Data.Navigation;
using Drasavo.Data.VoyagePlan;

namespace Drasavo.UI.Components.PropertiesPanel
{
    /// <summary>
    /// Interaction logic for EnginePanel.xaml
    /// </summary>
    public partial class EnginePanel : UserControl
    {
        RoutePoint current;

        public EnginePanel()
        {
            this.InitializeComponent();
        }

        public RoutePoint CurrentPoint
        {
            get { return current; }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // A DataContext of another type throws here; a null one leaves both combo boxes
            // untouched.
            current = ( RoutePoint ) this.DataContext;

            if ( CurrentPoint != null )
            {
                uiEngineSate.SelectedIndex = ( int ) CurrentPoint.EngineState;
                uiEngineSpeed.SelectedIndex = ( int ) CurrentPoint.EngineSpeed;

            }

        }

        private void uiEngineState_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Relies on Loaded having already set current to a non-null point.
            this.CurrentPoint.EngineState = ( EngineState ) this.uiEngineSate.SelectedItem;
        }

        private void uiEngineSpeed_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.CurrentPoint.EngineSpeed = ( EngineSpeed ) this.uiEngineSpeed.SelectedItem;
        }
    }
}
