/*
 * Shows ARPA targets in a data grid and keeps target selection in step across grid rows,
 * per-target report popups and the tracking adorner. Static state holds the most recently
 * constructed grid, the list of popups in creation order and a cap on how many stay open.
 * CreateARPAPopup either opens a report popup for a target or refreshes the one already open. Its
 * focus, close and intercept handlers find the target through the popup's Tag. UpdatePopups
 * regenerates the reports of open popups, and closing a popup removes it from the list and may
 * clear a pending interception.
 */
using Drasavo.Data.General;
using Drasavo.IO.NMEA.Instruments;
using Drasavo.UI.Components.PropertiesPanel;
using Drasavo.UI.Utils;
using Drasavo.UI.Utils.Instrumentation.Adorners;
using Drasavo.UI.Utils.Reporting;
using Xceed.Wpf.Toolkit;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Drasavo.UI.Components.Instrumentation.PropertiesPanels
{
    /// <summary>
    /// Interaction logic for ARPAGrid.xaml
    /// </summary>
    public partial class ARPAGrid : UserControl
    {
        /// <summary>
        /// Each constructor call overwrites this, so it refers to the most recently constructed
        /// grid; the static popup handlers reach the grid only through it.
        /// </summary>
        public static ARPAGrid TheARPAGrid { get; set; }
        /// <summary>
        /// Popups in creation order; entries are added when created and removed in
        /// PopupClosedEvent.
        /// </summary>
        private static List<QuameroPopup> popups = new List<QuameroPopup>();
        /// <summary>
        /// With the value 3, opening a fourth popup makes the count 4, which is more than 3, so the
        /// first popup in the list gets IsOpen set to false.
        /// </summary>
        public static int MaxARPAPopupsCount = 3;

        public ARPAGrid()
        {
            InitializeComponent();
            TheARPAGrid = this;
        }

        public DataGrid DataGrid
        {
            get { return uiArpaTargetsGrid; }
        }

        public double DataGridHeight { get; set; }

        /// <summary>
        /// The casts assume every grid row is an ARPATarget; the adorner is redrawn so the plotted
        /// highlights match the new flags.
        /// </summary>
        private void uiArpaTargetsGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            foreach (var item in e.AddedItems)
            {
                ((ARPATarget)item).IsSelected = true;
            }

            foreach (var item in e.RemovedItems)
            {
                ((ARPATarget)item).IsSelected = false;
            }

            TargetTrackingAdorner.TheAdorner.InvalidateVisual();
        }

        public void SelectARPA(IARPATarget arpa)
        {
            uiArpaTargetsGrid.SelectedItem = arpa;
        }

        /// <summary>
        /// Any exception is handed to ExceptionHandler and not rethrown, so callers never see a
        /// failure.
        /// </summary>
        public static void CreateARPAPopup(IARPATarget arpaTarget)
        {
            try
            {
                QuameroPopup existingPopup = GetExistingPopup(arpaTarget);

                if (existingPopup == null)
                {
                    // Read once so the button variant and the intercept subscription below agree.
                    bool isWecdisEnabled = AppConfig.Current.IsWecdisEnabled;

                    if (isWecdisEnabled)
                    {
                        // Set before the report is generated, so the report is built with the flag
                        // already on.
                        arpaTarget.IsInterceptTarget = true;
                    }

                    string arpaReport = ReportGenerator.GenerateARPAReport((ARPATarget)arpaTarget, false);
                    FlowDocumentPanel arpaReportPanel = new FlowDocumentPanel();
                    arpaReportPanel.DataContext = ReportGenerator.GenerateReportFlowDoc(arpaReport);
                    string popupTitle = $"ARPA target {arpaTarget.ID} {System.Environment.NewLine} Name {arpaTarget.Name}";

                    QuameroPopup popup = isWecdisEnabled ?
                        QuameroPopup.CreateButtonPopup(null, arpaReportPanel, popupTitle, "Intercept", System.Windows.Controls.Primitives.PlacementMode.Left) :
                        QuameroPopup.CreateButtonPopup(null, arpaReportPanel, popupTitle, System.Windows.Controls.Primitives.PlacementMode.Left);

                    // The Tag links the popup back to its target; GetExistingPopup and every
                    // handler read it.
                    popup.Tag = arpaTarget;
                    popup.OnClosedEvent += PopupClosedEvent;
                    popup.OnReceivedFocus += PopupFocused;

                    if (isWecdisEnabled)
                    {
                        popup.OnSecondaryAction += PopupInterceptEvent;
                    }

                    popup.IsOpen = true;
                    popups.Add(popup);

                    // Only the first popup in the list is closed per call, so the count can exceed
                    // the cap by at most one here.
                    if (popups.Count > MaxARPAPopupsCount)
                    {
                        var toClose = popups.FirstOrDefault();

                        if (toClose != null)
                            toClose.IsOpen = false;
                    }
                }
                else
                {
                    // This cast relies on the create path having set a FlowDocumentPanel as the
                    // content.
                    FlowDocumentPanel arpaReportPanel = (FlowDocumentPanel)existingPopup.PopupContent;
                    string arpaReport = ReportGenerator.GenerateARPAReport((ARPATarget)arpaTarget, false);

                    arpaReportPanel.DataContext = ReportGenerator.GenerateReportFlowDoc(arpaReport);
                }
            }
            catch (System.Exception ex)
            {
                ExceptionHandler handler = new ExceptionHandler(ex);
            }
        }

        /// <summary>
        /// Makes the focused popup's target the only selected one by clearing the flag on every
        /// tracked target first, then selecting the target, syncing the grid row and redrawing.
        /// </summary>
        private static void PopupFocused(QuameroPopup popup)
        {
            if (popup.PopupContent is FlowDocumentPanel)
            {
                foreach (var item in InstrumentPanel.TheInstrumentPanel.ARPAReceiver.ARPATracker.Targets)
                {
                    item.IsSelected = false;
                }

                ARPATarget arpaTarget = popup.Tag as ARPATarget;
                if (arpaTarget != null)
                {
                    arpaTarget.IsSelected = true;
                    TheARPAGrid?.SelectARPA(arpaTarget);
                    TargetTrackingAdorner.TheAdorner.InvalidateVisual();
                }
            }
        }

        private static void PopupClosedEvent(QuameroPopup popup)
        {
            // Mirrors the subscriptions made at creation; the intercept handler is removed only if
            // WECDIS is enabled at close time.
            popup.OnClosedEvent -= PopupClosedEvent;
            popup.OnReceivedFocus -= PopupFocused;

            if (AppConfig.Current.IsWecdisEnabled)
                popup.OnSecondaryAction -= PopupInterceptEvent;

            if (popups.IndexOf(popup) != -1)
            {
                popups.Remove(popup);
            }

            ARPATarget arpaTarget = popup.Tag as ARPATarget;
            if (arpaTarget != null)
            {
                // Interception is cleared only when the closed popup belongs to the target being
                // intercepted, so interception of another target is left untouched.
                if (arpaTarget == InstrumentPanel.TheInstrumentPanel?.InterceptionManager?.ToIntercept)
                {
                    InstrumentPanel.TheInstrumentPanel.InterceptionManager.Clear();
                }
            }
        }

        private static void PopupInterceptEvent(QuameroPopup popup)
        {
            ARPATarget arpaTarget = popup.Tag as ARPATarget;

            if (arpaTarget != null)
            {
                InstrumentPanel.TheInstrumentPanel?.InterceptionManager?.Intercept(arpaTarget);
            }
        }

        /// <summary>
        /// Does nothing when no instrument panel exists.
        /// </summary>
        public static void UpdatePopups()
        {
            var display = InstrumentPanel.TheInstrumentPanel;

            if (display != null)
            {
                UpdatePopups(display.ARPAReceiver.ARPATracker.Targets);
            }
        }

        /// <summary>
        /// Only targets with an open popup are refreshed, and each has its own try, so one failing
        /// report does not stop the rest.
        /// </summary>
        public static void UpdatePopups(IEnumerable<IARPATarget> displayList)
        {
            foreach (IARPATarget arpaTarget in displayList)
            {
                try
                {
                    QuameroPopup existingPopup = GetExistingPopup(arpaTarget);

                    if (existingPopup != null)
                    {
                        string arpaReport = ReportGenerator.GenerateARPAReport((ARPATarget)arpaTarget, false);
                        FlowDocumentPanel arpaReportPanel = (FlowDocumentPanel)existingPopup.PopupContent;
                        arpaReportPanel.DataContext = ReportGenerator.GenerateReportFlowDoc(arpaReport);
                    }
                }
                catch (System.Exception ex)
                {
                    ExceptionHandler handler = new ExceptionHandler(ex);
                }
            }
        }

        /// <summary>
        /// Walks a copy of the list and returns the first open popup whose Tag equals the target
        /// under ==. A popup that is closed but still listed is skipped, so a new one gets created.
        /// </summary>
        public static QuameroPopup GetExistingPopup(IARPATarget arpaTarget)
        {
            foreach (QuameroPopup existingPopup in popups.ToList())
            {
                ARPATarget tag = existingPopup.Tag as ARPATarget;
                if (tag != null)
                {
                    if (tag == arpaTarget && existingPopup.IsOpen)
                        return existingPopup;
                }
            }

            return null;
        }

        private void uiArpaTargetsGrid_Loaded(object sender, RoutedEventArgs e)
        {
            // A zero height means none was set, so the grid keeps the height given in XAML.
            if (DataGridHeight != 0)
            {
                uiArpaTargetsGrid.MaxHeight = DataGridHeight;
            }
        }

        private void uiARPAInfoButton_Click(object sender, RoutedEventArgs e)
        {
            // Clicks from another sender type, or from a row whose data is not an ARPATarget, are
            // ignored.
            if (sender is DropDownButton button && button.DataContext is ARPATarget arpaTarget)
            {
                // The popup is built for the row whose button raised the event.
                ARPAGrid.CreateARPAPopup(arpaTarget);
            }
        }
    }
}
