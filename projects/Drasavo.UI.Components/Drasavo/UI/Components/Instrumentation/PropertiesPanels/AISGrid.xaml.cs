/*
 * Hosts the vessels data grid and keeps each AIS target's IsSelected flag in step with the grid's
 * selection, redrawing the tracking adorner and re-raising the change as a bubbling routed event.
 * It also manages a static list of report popups shared by every instance, one per open target.
 * CreateAISPopup either refreshes an open popup's report or builds a new one, closing the oldest
 * once the cap is passed. Focusing a popup pushes its target back into the grid through the static
 * TheAISGrid instance. Closing a popup unhooks its handlers, drops it from the list and clears
 * interception of its target.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Drasavo.IO.NMEA;
using Drasavo.IO.NMEA.AIS;
using Drasavo.IO.NMEA.Instruments;
using Drasavo.UI.Components.PropertiesPanel;
using Drasavo.UI.Utils;
using Drasavo.UI.Utils.Instrumentation;
using Drasavo.UI.Utils.Instrumentation.Adorners;
using Drasavo.UI.Utils.Reporting;
using Xceed.Wpf.Toolkit;

namespace Drasavo.UI.Components.Instrumentation.PropertiesPanels
{
    /// <summary>
    /// Interaction logic for AISGrid.xaml
    /// </summary>
    public partial class AISGrid : UserControl
    {
        /// <summary>
        /// Each constructor assigns this, so it holds the most recently constructed grid; the
        /// static popup handlers use it to move the grid selection.
        /// </summary>
        public static AISGrid TheAISGrid { get; set; }
        /// <summary>
        /// Selection changed routed event
        /// </summary>
        public static readonly RoutedEvent SelectionChangedEvent =
            EventManager.RegisterRoutedEvent(
                "SelectionChangedEvent",
                RoutingStrategy.Bubble,
                typeof(SelectionChangedEventHandler),
                typeof(AISGrid));

        /// <summary>
        /// Kept in creation order, so the first entry is the oldest popup; entries leave the list
        /// in PopupClosedEvent and ClosePopUps.
        /// </summary>
        private static List<QuameroPopup> popups = new List<QuameroPopup>();

        /// <summary>
        /// The list may briefly hold one more than this; with the value 3, opening a fourth popup
        /// sets the first popup's IsOpen to false.
        /// </summary>
        public static int MaxAISPopupsCount = 3;

        public AISGrid()
        {
            InitializeComponent();
			TheAISGrid = this;
        }

        /// <summary>
        /// Selection changed event
        /// </summary>
        public event SelectionChangedEventHandler SelectionChanged
        {
            add { AddHandler(SelectionChangedEvent, value); }
            remove { RemoveHandler(SelectionChangedEvent, value); }
        }

        public System.Windows.Controls.DataGrid DataGrid => uiVesselsGrid;

        public double DataGridHeight { get; set; }


        /// <summary>
        /// Flags are updated before the adorner is invalidated so the redraw sees the new
        /// selection, and the event is then re-raised under this control's own routed event so
        /// parent elements can handle it.
        /// </summary>
        private void uiVesselsGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            foreach (IAISTarget item in e.AddedItems)
            {
                // Each added item must be an IAISTarget whose Data is an AISMsg, otherwise the
                // cast throws.
                var aisComData = ((AISMsg)item.Data)
                    .CommonNavigationalBlock;

                var navStatus = aisComData.NavigationStatus;
                var status = navStatus.ToString();

                item.IsSelected = true;
            }

            foreach (var item in e.RemovedItems)
            {
                ((IAISTarget)item).IsSelected = false;
            }

            TargetTrackingAdorner.TheAdorner.InvalidateVisual();
            RaiseEvent(new SelectionChangedEventArgs(SelectionChangedEvent, e.AddedItems, e.RemovedItems));
        }

        public void SelectAIS(IAISTarget ais)
        {
            uiVesselsGrid.SelectedItem = ais;
        }

        public void SelectAISAndScrollIntoView(IAISTarget ais)
        {
            // ScrollIntoView brings the newly selected row into view when it is off screen.
            uiVesselsGrid.SelectedItem = ais;
            uiVesselsGrid.ScrollIntoView(ais);

        }

        public void ShowPopup(System.Windows.UIElement targetElement)
        {
            if (targetElement == null)
            {
                // When targetElement is null, the selected row's container is found, then its
                // first cell, to reach that cell's content; ContainerFromItem gives null for a row
                // that is not generated.
                var datagridCell = uiVesselsGrid.ItemContainerGenerator.ContainerFromItem(uiVesselsGrid.SelectedItem) as DataGridRow;
                var presenter = GetVisualChild<DataGridCellsPresenter>(datagridCell);
                var cell = (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(0);
                targetElement = cell.Content as System.Windows.UIElement;
            }

            try
            {
                // The selected item must be an AISTarget; any exception from the cast or from
                // building the popup is swallowed here.
                CreateAISPopup(((AISTarget)uiVesselsGrid.SelectedItem));
            }
            catch { }
        }

        private void uiAISInfoButton_Click(object sender, RoutedEventArgs e)
        {
            // The popup is built for the row whose button raised the event.
            if (((DropDownButton)sender).DataContext is AISTarget aisTarget)
            {
                CreateAISPopup(aisTarget);
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Depth-first search that tests each child before descending into it and returns the first
        /// match in visit order, or null when the subtree has none.
        /// </summary>
        private static T GetVisualChild<T>(System.Windows.Media.Visual parent) where T : System.Windows.Media.Visual
        {
            T child = default(T);

            int numVisuals = VisualTreeHelper.GetChildrenCount(parent);

            for (int i = 0; i < numVisuals; i++)
            {
                System.Windows.Media.Visual v = (System.Windows.Media.Visual)VisualTreeHelper.GetChild(parent, i);
                child = v as T;
                if (child == null)
                {
                    child = GetVisualChild<T>(v);
                }
                if (child != null)
                {
                    break;
                }
            }
            return child;
        }

        public static void CreateAISPopup(IAISTarget aisTarget)
        {
            try
            {
                // An open popup already tagged with this target is reused, so a target gets at
                // most one open popup; only its report is regenerated.
                QuameroPopup popupEx = GetExistingPopup(aisTarget);

                if (popupEx == null) // if no existing popup..
                {
                    // With the interception setting on, the target is flagged and the popup gets
                    // an "Intercept" secondary button wired to PopupInterceptEvent.
                    bool isInterception = AppConfig.Current.IsWecdisEnabled;

                    if (isInterception)
                        aisTarget.IsInterceptTarget = true;

                    FlowDocumentPanel panel = new FlowDocumentPanel();
                    panel.DataContext = ReportGenerator.GenerateAISReportFlowDoc(aisTarget);

                    string header = $"MMSI {aisTarget.MMSI} {Environment.NewLine} Name {aisTarget.Name}";

                    popupEx = isInterception
                        ? QuameroPopup.CreateButtonPopup(null,
                            panel,
                            header,
                            "Intercept", 
                            PlacementMode.Left
                        )
                        : QuameroPopup.CreateButtonPopup(null,
                            panel,
                            header,
                            PlacementMode.Left
                        );

                    // The tag links the popup back to its target; GetExistingPopup, PopupFocused,
                    // PopupClosedEvent and PopupInterceptEvent all read it.
                    popupEx.Tag = aisTarget;

                    popupEx.OnClosedEvent += PopupClosedEvent;
                    popupEx.OnReceivedFocus += PopupFocused;

                    if (isInterception)
                        popupEx.OnSecondaryAction += PopupInterceptEvent;

                    popupEx.IsOpen = true;
                    popups.Add(popupEx);
                    if (popups.Count > MaxAISPopupsCount)
                    {
                        // Example: with the cap at 3 and popups A, B, C open, adding D makes the
                        // count 4, so A, the first entry, is closed.
                        var firstPopup = popups.FirstOrDefault();
                        if (firstPopup != null)
                        {
                            firstPopup.IsOpen = false;
                        }
                    }
                }
                else
                {
                    var panel = popupEx.PopupContent as FlowDocumentPanel;
                    panel.DataContext = ReportGenerator.GenerateAISReportFlowDoc(aisTarget);
                }
            }
            catch (Exception e)
            {
	            // Failures are handed to ExceptionHandler instead of propagating to the caller.
	            new Drasavo.Data.General.ExceptionHandler(e);
            }
        }

        /// <summary>
        /// Makes selection exclusive: every target in the tracker's display list is cleared, then
        /// only the popup's target is selected in the grid and the adorner is redrawn.
        /// </summary>
        private static void PopupFocused(QuameroPopup popup)
        {
            if (popup.PopupContent is FlowDocumentPanel)
            {
                foreach (var item in InstrumentPanel.TheInstrumentPanel.AISReceiver.AISTracker.DisplayList)
                {
                    item.IsSelected = false;
                }
                var ais = popup.Tag as AISTarget;
                if (ais != null)
                {
                    ais.IsSelected = true;
                    TheAISGrid?.SelectAIS(ais);
                    TargetTrackingAdorner.TheAdorner.InvalidateVisual();
                }
            }
        }

        private static void PopupClosedEvent(QuameroPopup popup)
		{
			popup.OnClosedEvent -= PopupClosedEvent;
			popup.OnReceivedFocus -= PopupFocused;
			// The secondary-action handler is removed only when the setting is on, mirroring how
			// CreateAISPopup attached it.
			if (AppConfig.Current.IsWecdisEnabled)
                popup.OnSecondaryAction -= PopupInterceptEvent;

			if(popups.IndexOf(popup) != -1)
				popups.Remove(popup);

			var ais = popup.Tag as AISTarget;
			if (ais != null)
            {
				// Interception is cleared only when the closed popup's target is the one being
				// intercepted; the null-conditionals skip this when the panel or manager is
				// absent.
				if(ais == InstrumentPanel.TheInstrumentPanel?.InterceptionManager?.ToIntercept)
                    InstrumentPanel.TheInstrumentPanel.InterceptionManager.Clear();

            }
		}

        /// <summary>
        /// Starts interception of the popup's target; nothing happens when the tag is not an
        /// AISTarget or the panel or manager is absent.
        /// </summary>
        private static void PopupInterceptEvent(QuameroPopup popup)
        {
            var ais = popup.Tag as AISTarget;
            if (ais != null)
                InstrumentPanel.TheInstrumentPanel?.InterceptionManager?.Intercept(ais);
          
        }

        public static void UpdatePopups()
        {
            // Does nothing until an instrument panel exists.
            if (InstrumentPanel.TheInstrumentPanel != null)
                UpdatePopups(InstrumentPanel.TheInstrumentPanel.AISReceiver.AISTracker.DisplayList);
        }

        /// <summary>
        /// Only targets that already have an open popup are refreshed; each target has its own try,
        /// so one failure does not stop the rest.
        /// </summary>
        public static void UpdatePopups(List<IAISTarget> displayList)
        {
            foreach (IAISTarget aisTarget in displayList)
            {
                try
                {
                    QuameroPopup popupEx = GetExistingPopup((AISTarget)aisTarget);

                    if (popupEx != null) // if existing popup..
                    {
                        var panel = popupEx.PopupContent as FlowDocumentPanel;
                        panel.DataContext = ReportGenerator.GenerateAISReportFlowDoc((AISTarget)aisTarget);
                    }
                }
                catch (Exception e)
                {
	                new Drasavo.Data.General.ExceptionHandler(e);
                }
            }
        }

        public static QuameroPopup GetExistingPopup(IAISTarget aisTarget)
        {
            // Iterates over a copy of the list; popups that are closed but still listed are
            // skipped, so they are never returned.
            foreach (QuameroPopup popup in popups.ToList())
            {
                var ais = popup.Tag as AISTarget;
                if (ais != null && ais == aisTarget && popup.IsOpen)
                {
                    return popup;
                }
            }

            return null;
        }

        public static void ClosePopUps()
        {
            try
            {
                // A copy is iterated so entries can be removed from the shared list during the
                // loop.
                foreach (QuameroPopup popup in popups.ToList())
                {
                    if (popup != null)
                    {
                        popup.IsOpen = false;
                        popups.Remove(popup);
                    }
                }
            }
            catch (Exception e) {
	            new Drasavo.Data.General.ExceptionHandler(e);
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Zero, the default, leaves MaxHeight untouched, so DataGridHeight must be set before
            // the control loads to take effect.
            if(DataGridHeight != 0d)
                uiVesselsGrid.MaxHeight = DataGridHeight;
        
        }
    }
}
