/*
 * Shows and edits the tide phase, set and rate of the RoutePoint passed in as DataContext. On
 * Loaded the point is captured and its tide values are copied into the controls. The change
 * handlers then write each control's value back into that point's Tide, and do nothing while no
 * point has been captured. On Unloaded the current voyage plan is saved to the database.
 */
using System.Windows;
using System.Windows.Controls;

using Drasavo.Data.Navigation;
using Drasavo.Data.VoyagePlan;

namespace Drasavo.UI.Components.PropertiesPanel
{
    /// <summary>
    /// Interaction logic for TidePanel.xaml
    /// </summary>
    public partial class TidePanel : UserControl
    {
        /// <summary>
        /// Set only in UserControl_Loaded; stays null when DataContext is not a RoutePoint.
        /// </summary>
        private RoutePoint current;

        public TidePanel()
        {
            InitializeComponent();
        }

        public RoutePoint CurrentPoint { get { return this.current; } }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            this.current = this.DataContext as RoutePoint;

            if (this.CurrentPoint != null)
            {
                // The phase's enum value is used as the list index, so the items must follow the
                // enum order; a phase with value 2 selects the third item.
                uiTidePhase.SelectedIndex = (int)this.CurrentPoint.Tide.Phase;
                // Direction and rate become decimal for the numeric controls; the change handlers
                // convert them back.
                uiSet.Value = (decimal)this.CurrentPoint.Tide.Direction;
                uiRate.Value = (decimal)this.CurrentPoint.Tide.Rate;
            }
        }

        /// <summary>
        /// These handlers write straight into the point's tide, and only once Loaded has found a
        /// RoutePoint.
        /// </summary>
        private void uiTidePhase_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.CurrentPoint == null || uiTidePhase.SelectedItem == null)
                return;
            this.CurrentPoint.Tide.Phase = (TidePhase)uiTidePhase.SelectedItem;
        }

        private void uiSet_ValueChanged(object sender, RoutedPropertyChangedEventArgs<decimal> e)
        {
            if (this.CurrentPoint == null)
                return;
            // The int cast drops any fraction, so a value of 45.7 is stored as 45.
            this.CurrentPoint.Tide.Direction = (int)e.NewValue;
        }

        private void uiRate_ValueChanged(object sender, RoutedPropertyChangedEventArgs<decimal> e)
        {
            if (this.CurrentPoint == null)
                return;
            this.CurrentPoint.Tide.Rate = (double)e.NewValue;
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Saves the whole current plan on every unload, whether or not a tide value changed.
            VoyagePlan.CurrentPlan.SaveToDB();
        }
    }
}
