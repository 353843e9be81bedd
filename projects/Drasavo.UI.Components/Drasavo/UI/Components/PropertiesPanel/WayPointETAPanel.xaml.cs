/*
 * Edits the tide phase and calculation type of the RoutePoint given as DataContext. Loaded
 * captures the point and sets both combo boxes from it, and the selection handlers write any
 * change back. Each SelectedIndex is cast directly to or from the enum's integer value, so the
 * item order must match the enum values.
 */
using Drasavo.Data.Navigation;
using Drasavo.Data.VoyagePlan;
using System.Windows;
using System.Windows.Controls;

namespace Drasavo.UI.Components.PropertiesPanel
{
    /// <summary>
    /// Interaction logic for WayPointETAPanel.xaml
    /// </summary>
    public partial class WayPointETAPanel : UserControl
    {
        /// <summary>
        /// Captured once in Loaded, so later DataContext changes are not picked up.
        /// </summary>
        RoutePoint current;

        public WayPointETAPanel()
        {
            InitializeComponent();
        }

        public RoutePoint CurrentPoint
        {
            get { return current; }
        }

        private void WayPointETAPanel_Loaded(object sender, RoutedEventArgs e)
        {

            this.current = (RoutePoint)this.DataContext;

            if (this.CurrentPoint != null)
            {
                // For example, a phase with value 2 selects the third item.
                this.uiTidePhase.SelectedIndex = (int)this.CurrentPoint.Tide.Phase;
                this.uiCalculationType.SelectedIndex = (int)this.CurrentPoint.CalculationType;
            }

        }

        private void uiTidePhase_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            this.CurrentPoint.Tide.Phase = (TidePhase)this.uiTidePhase.SelectedIndex;
        }

        private void uiCalculationType_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // The equality check skips the write when Loaded sets an index the point already has.
            if (this.uiCalculationType.SelectedIndex != (int)this.CurrentPoint.CalculationType)
            {
                this.CurrentPoint.CalculationType = (CalculationType)this.uiCalculationType.SelectedIndex;
            }
        }
    }
}
