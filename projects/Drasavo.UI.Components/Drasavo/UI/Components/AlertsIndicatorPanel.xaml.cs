/*
 * Shows up to three indicator buttons (alarm, warning, caution), each only while the alarm list of
 * the instrument panel's alarm panel holds an alert of that priority. Handlers attached to the
 * alarm panel's flash and update events drive the button changes, and every change is marshalled
 * onto the control's dispatcher. The buttons share one click handler that calls the
 * DisplayAlertsPanel callback. ConfigureAlertsIndicatorPanel must run after construction to attach
 * the handlers, and Disconnect removes the same set. Both read the static
 * InstrumentPanel.TheInstrumentPanel and AlarmPanel.TheAlarmPanel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Drasavo.Data.General;
using Drasavo.IO.NMEA.AlarmHandling;
using Drasavo.IO.NMEA.Instruments;
using Quamero.Data.IHO;

namespace Drasavo.UI.Components
{
    /// <summary>
    /// Interaction logic for the Alerts indicator tab
    /// </summary>
    public partial class AlertsIndicatorPanel : UserControl
    {
        public AlertsIndicatorPanel()
        {
            InitializeComponent();


            // All three buttons share one handler, so any of them opens the same alerts panel
            // through the DisplayAlertsPanel callback.
            uiAlertButton.Click += AlertButtonClick;
            uiWarningButton.Click += AlertButtonClick;
            uiCautionButton.Click += AlertButtonClick;
        }

        /// <summary>
        /// Callback used to display alerts panel
        /// </summary>
        public Action DisplayAlertsPanel { get; set; }

        public void ConfigureAlertsIndicatorPanel()
        {
            // Handlers are attached only when both the instrument panel and its alarm panel exist;
            // otherwise the method goes straight to SetButtonVisibility, which then leaves every
            // button collapsed. Calling this method twice adds each handler a second time.
            if (InstrumentPanel.TheInstrumentPanel != null && InstrumentPanel.TheInstrumentPanel.AlarmPanel != null)
            {
                // Connect to alarm panel events.
                InstrumentPanel.TheInstrumentPanel.AlarmPanel.OnAlarmFlashOn += AlertFlashOn;
                InstrumentPanel.TheInstrumentPanel.AlarmPanel.OnAlarmFlashOff += AlertFlashOff;
                InstrumentPanel.TheInstrumentPanel.AlarmPanel.OnWarningFlashOn += WarningFlashOn;
                InstrumentPanel.TheInstrumentPanel.AlarmPanel.OnWarningFlashOff += WarningFlashOff;
                // The update event comes from the static TheAlarmPanel, not from the instrument
                // panel's AlarmPanel used above. It is hooked only when the outer check has
                // already passed.
                if (AlarmPanel.TheAlarmPanel != null)
                {
                    AlarmPanel.TheAlarmPanel.OnUpdate += UpdateAlarmPanel;
                }
            }

            // Runs in every case, so the buttons match the current alarm list as soon as
            // configuration ends.
            SetButtonVisibility();
        }

        public void Disconnect()
        {
            // Detaches exactly the handlers that ConfigureAlertsIndicatorPanel attaches, under the
            // same null checks.
            if (InstrumentPanel.TheInstrumentPanel != null &&
                InstrumentPanel.TheInstrumentPanel.AlarmPanel != null)
            {
                // Disconnect from alarm panel events.
                InstrumentPanel.TheInstrumentPanel.AlarmPanel.OnAlarmFlashOn -= AlertFlashOn;
                InstrumentPanel.TheInstrumentPanel.AlarmPanel.OnAlarmFlashOff -= AlertFlashOff;
                InstrumentPanel.TheInstrumentPanel.AlarmPanel.OnWarningFlashOn -= WarningFlashOn;
                InstrumentPanel.TheInstrumentPanel.AlarmPanel.OnWarningFlashOff -= WarningFlashOff;
                if (AlarmPanel.TheAlarmPanel != null)
                {
                    AlarmPanel.TheAlarmPanel.OnUpdate -= UpdateAlarmPanel;
                }
            }
        }

        /// <summary>
        /// Runs on each OnUpdate from the alarm panel and rebuilds the visibility of all three
        /// buttons from the full alarm list, instead of tracking single changes.
        /// </summary>
        private void UpdateAlarmPanel()
        {
            SetButtonVisibility();
        }

        private void AlertFlashOn()
        {
            try
            {
                // Dispatcher.Invoke runs the change on the control's UI thread and waits until it
                // is done. Any exception it throws is caught and dropped, so a failed update never
                // reaches the code that raised the flash event.
                Dispatcher.Invoke(
                    new Action(
                        () =>
                        {
                            // Update the alert button.
                            uiAlertButton.Flash = false;
                        }
                    )
                );
            }
            catch
            {
            }
        }

        private void AlertFlashOff()
        {
            try
            {
                Dispatcher.Invoke(
                    new Action(
                        () =>
                        {
                            // Update the alert button.
                            uiAlertButton.Flash = true;
                        }
                    )
                );
            }
            catch
            {
            }
        }

        private void WarningFlashOn()
        {
            try
            {
                // Follows the same dispatcher pattern as the alert handlers, but targets the
                // warning button.
                Dispatcher.Invoke(
                    new Action(
                        () =>
                        {
                            // Update the warning button.
                            uiWarningButton.Flash = false;
                        }
                    )
                );
            }
            catch
            {
            }
        }

        private void WarningFlashOff()
        {
            try
            {
                Dispatcher.Invoke(
                    new Action(
                        () =>
                        {
                            // Update the warning button.
                            uiWarningButton.Flash = true;
                        }
                    )
                );
            }
            catch
            {
            }
        }

        private void CautionFlashOn()
        {
            try
            {
                Dispatcher.Invoke(
                    new Action(
                        () =>
                        {
                            // Update the caution button.
                            uiCautionButton.Flash = false;
                        }
                    )
                );
            }
            catch
            {
            }
        }

        private void CautionFlashOff()
        {
            try
            {
                Dispatcher.Invoke(
                    new Action(
                        () =>
                        {
                            // Update the caution button.
                            uiCautionButton.Flash = true;
                        }
                    )
                );
            }
            catch
            {
            }
        }
        /// <summary>
        /// All three buttons are collapsed first, and each is made visible again only while alarms
        /// of its priority remain.
        /// </summary>
        private void SetButtonVisibility()
        {
            try
            {
                // The collapse and the later show steps run together as one delegate on the UI
                // thread.
                Dispatcher.Invoke(
                    new Action(
                        () =>
                        {
                            // Update the caution button.
                            uiCautionButton.Visibility = Visibility.Collapsed;
                            uiAlertButton.Visibility = Visibility.Collapsed;
                            uiWarningButton.Visibility = Visibility.Collapsed;
                            // With no alarm panel, all three buttons end up collapsed.
                            if (InstrumentPanel.TheInstrumentPanel != null && InstrumentPanel.TheInstrumentPanel.AlarmPanel != null)
                            {
                                // Alarms is enumerated once for each priority check. Example: with
                                // one Alarm-priority alert and one Caution-priority alert, the
                                // alert and caution buttons become visible and the warning button
                                // stays collapsed.
                                IEnumerable<Alert> alerts = InstrumentPanel.TheInstrumentPanel.AlarmPanel.Alarms;
                                if(alerts.Where(a => a.Priority == AlertPriority.Alarm).Count() > 0)
                                {
                                    uiAlertButton.Visibility = Visibility.Visible;
                                }
                                if (alerts.Where(a => a.Priority == AlertPriority.Warning).Count() > 0)
                                {
                                    uiWarningButton.Visibility = Visibility.Visible;
                                }
                                if (alerts.Where(a => a.Priority == AlertPriority.Caution).Count() > 0)
                                {
                                    uiCautionButton.Visibility = Visibility.Visible;
                                }
                            }
                        }
                    )
                );
            }
            catch(Exception ex)
            {
                // The caught exception is passed to an ExceptionHandler constructor, and the new
                // instance is not kept.
                ExceptionHandler handler = new ExceptionHandler(ex);
            }
        }

        private void AlertButtonClick(object sender, RoutedEventArgs e)
        {
              // The click already runs on the UI thread, so Invoke runs the delegate at once. If
              // no callback has been assigned, the click does nothing.
              Dispatcher.Invoke(
                    new Action(
                        () =>
                        {
                            if (DisplayAlertsPanel != null)
                            {
                                DisplayAlertsPanel();
                            }
                        }
                    )
                );


        }
    }
}
