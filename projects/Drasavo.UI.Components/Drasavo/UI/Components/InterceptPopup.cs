/*
 * Shows a single report popup for a clicked route waypoint and links it to the instrument panel's
 * interception state. CreateWaypointPopup wraps the route point in a WaypointTarget, builds a
 * flow-document report for it, and opens a popup that carries the target in its Tag. When WECDIS
 * mode is enabled, the popup gets an Intercept button whose action hands the target to the
 * interception manager. Focusing the popup selects the target and redraws the tracking adorner.
 * Closing the popup detaches the handlers and clears interception if this target was the one being
 * intercepted.
 */
using Drasavo.Data.General;
using Drasavo.Data.Navigation;
using Drasavo.IO.NMEA.Instruments;
using System;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Drasavo.UI.Components.PropertiesPanel;
using System.Windows;
using Drasavo.UI.Utils.Instrumentation.Adorners;
using Drasavo.UI.Utils;
using Drasavo.UI.Utils.Reporting;

namespace Drasavo.UI.Components
{
    public class InterceptPopup
    {
        /// <summary>
        /// The popup opened last, kept so the next call can close it first; it is set to null when
        /// that popup closes.
        /// </summary>
        QuameroPopup existingPopup;
        public void CreateWaypointPopup(RoutePoint routePt, ITargetHandler ownShipHandler)
        {
            try
            {
                // Closing the previous popup first means that at most one waypoint popup is open
                // through this instance.
                if (existingPopup != null)
                {
                    existingPopup.IsOpen = false;
                    existingPopup = null;
                }

                var target = new WaypointTarget(routePt, ownShipHandler);

                //if we are in wecdis mode, then clicking on a waypoint target will create an intercept target
                var isWecDis = AppConfig.Current.IsWecdisEnabled;
                if (isWecDis)
                    target.IsInterceptTarget = true;

                var report = ReportGenerator.GenerateWaypointReport(target);
                var uiPanel = new FlowDocumentPanel();
                uiPanel.DataContext = ReportGenerator.GenerateReportFlowDoc(report);

                var popupHeading = $"Waypoint target {target.ID} {Environment.NewLine} " +
                    $"Name {target.Name}";

                QuameroPopup popup;
                if (isWecDis)
                    popup = QuameroPopup.CreateButtonPopup(null, uiPanel, popupHeading, "Intercept");
                else
                    popup = QuameroPopup.CreateButtonPopup(null, uiPanel, popupHeading);

                // The handlers below read the target back from Tag, so the same handler methods
                // serve any popup.
                popup.Tag = target;

                popup.OnClosedEvent += PopupClosedEvent;
                popup.OnReceivedFocus += PopupFocused;
                if (isWecDis)
                    popup.OnSecondaryAction += PopupInterceptEvent;

                popup.IsOpen = true;
                existingPopup = popup;
            }
            catch (Exception ex) { new ExceptionHandler(ex); }
        }

        private static void PopupFocused(QuameroPopup popup)
        {
            //This only happens when the popup contains a panel with all the details
            if (popup.PopupContent is FlowDocumentPanel)
            {
                if (popup.Tag is WaypointTarget target)
                {
                    target.IsSelected = true;
                    TargetTrackingAdorner.TheAdorner.InvalidateVisual();
                }
            }
        }

        void PopupClosedEvent(QuameroPopup popup)
        {
            // Detaching here stops a closed popup from being kept alive or handled again.
            popup.OnClosedEvent -= PopupClosedEvent;
            popup.OnReceivedFocus -= PopupFocused;

            if (AppConfig.Current.IsWecdisEnabled)
                popup.OnSecondaryAction -= PopupInterceptEvent;

            existingPopup = null;

            if (popup.Tag is WaypointTarget target)
            {
                // If closing the popup of "to intercept" target, remove the intercept state
                if (target == InstrumentPanel.TheInstrumentPanel?.InterceptionManager?.ToIntercept)
                {
                    InstrumentPanel.TheInstrumentPanel.InterceptionManager.Clear();
                }
            }
        }

        private static void PopupInterceptEvent(QuameroPopup popup)
        {
            if (popup.Tag is WaypointTarget target)
            {
                InstrumentPanel.TheInstrumentPanel?.InterceptionManager?.Intercept(target);
            }
        }
    }
}
