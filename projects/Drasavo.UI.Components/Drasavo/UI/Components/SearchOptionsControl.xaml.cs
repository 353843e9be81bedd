/*
 * Shows a SearchOptions instance as the control's data context and, on load, applies the host's
 * Have flags to it. Each flag sets the matching Show option and, when true, makes that option's
 * label and input visible. A false flag leaves the option false and the pair at whatever
 * visibility the markup gives.
 */
using System.Windows;
using System.Windows.Controls;

namespace Drasavo.UI.Components
{
    /// <summary>
    /// Interaction logic for SearchOptionsControl.xaml
    /// </summary>
    public partial class SearchOptionsControl : UserControl
    {
        /// <summary>
        /// These flags are read only in the Loaded handler, so set them before the control loads;
        /// later changes apply only if Loaded runs again.
        /// </summary>
        public bool HaveAIONotices { get; set; } = false;
        public bool HaveNavWarnings { get; set; } = false;
        public bool HaveMDUWarnings { get; set; } = false;
        public bool HavePiracyWarnings { get; set; } = false;

        public SearchOptionsControl()
        {
            this.InitializeComponent();
            this.SearchOptions = new SearchOptions();
        }

        public SearchOptions SearchOptions { get; private set; }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            this.DataContext = SearchOptions;

            SearchOptions.ShowAIONotices = HaveAIONotices;
            if (HaveAIONotices)
            {
                this.uiAioNoticesLabel.Visibility = Visibility.Visible;
                this.uiAioNotices.Visibility = Visibility.Visible;
            }

            // The MDU flag drives the drilling-rig option and its controls.
            SearchOptions.ShowDrillingRigs = HaveMDUWarnings;
            if (HaveMDUWarnings)
            {
                this.uiDrillingRigsLabel.Visibility = Visibility.Visible;
                this.uiDrillingRigs.Visibility = Visibility.Visible;
            }

            SearchOptions.ShowNavWarnings = HaveNavWarnings;
            if (HaveNavWarnings)
            {
                this.uiNavWarningsLabel.Visibility = Visibility.Visible;
                this.uiNavWarnings.Visibility = Visibility.Visible;
            }

            SearchOptions.ShowPiracy = HavePiracyWarnings;
            if (HavePiracyWarnings)
            {
                this.uiPiracyLabel.Visibility = Visibility.Visible;
                this.uiPiracy.Visibility = Visibility.Visible;
            }
        }
    }
}
