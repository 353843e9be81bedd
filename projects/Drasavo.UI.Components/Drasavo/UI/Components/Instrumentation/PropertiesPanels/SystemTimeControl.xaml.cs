/*
 * Shows the time from the instrument panel's time receiver, followed by a UTC offset tag. Loading
 * the control subscribes to the receiver's OnUpdate event, and the isInitialised flag keeps that
 * to a single subscription. Unloading removes the handler and clears the flag, so each load and
 * unload cycle pairs up. Every update is passed to the UI thread before the text is set.
 */
using Drasavo.Data.Utils;
using Drasavo.IO.NMEA.Instruments;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Drasavo.UI.Controls;
using Drasavo.IO.NMEA;

namespace Drasavo.UI.Components.Instrumentation.PropertiesPanels
{
    /// <summary>
    /// Interaction logic for SystemTimeControl.xaml
    /// </summary>
    public partial class SystemTimeControl : UserControl
    {
        /// <summary>
        /// This is true only while the handler is attached. If the receiver is null at load, the
        /// flag stays false, so a later InitialiseTimeControl call can still subscribe.
        /// </summary>
        private bool isInitialised = false;

        public SystemTimeControl()
        {
            InitializeComponent();
        }

        public void InitialiseTimeControl()
        {
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                if (InstrumentPanel.TheInstrumentPanel != null)
                {
                    if (!isInitialised)
                    {
                        if (InstrumentPanel.TheInstrumentPanel.TimeReceiver != null)
                        {
                            InstrumentPanel.TheInstrumentPanel.TimeReceiver.OnUpdate += UpdateDisplayTimeStamp;
                            isInitialised = true;
                        }
                    }
                }
            }
        }

        private void UpdateDisplayTimeStamp()
        {
            // Dispatcher.Invoke runs ShowTimeStamp synchronously on the control's UI thread. The
            // thread raising OnUpdate is blocked until the text has been set.
            this.Dispatcher.Invoke(ShowTimeStamp);
        }

        private void ShowTimeStamp()
        {
            if (InstrumentPanel.TheInstrumentPanel != null)
            {
                // Any exception thrown while reading or formatting the time is swallowed, and the
                // previously shown text stays in place.
                try
                {
                    if (InstrumentPanel.TheInstrumentPanel.TimeReceiver != null)
                    {
                        // Only whole hours of the offset are used. For example, +5:30 gives
                        // "UTC(+5)" and -3:00 gives "UTC(-3)". A zero offset, or one under an hour
                        // such as +0:30, gives plain "UTC".
                        string utcZone = "UTC";
                        if (TimeZoneHelper.WorkingTimeZone.CurrentUtcOffset.Hours > 0)
                        {
                            utcZone = utcZone + $"(+{TimeZoneHelper.WorkingTimeZone.CurrentUtcOffset.Hours})";
                        }

                        if (TimeZoneHelper.WorkingTimeZone.CurrentUtcOffset.Hours < 0)
                        {
                            utcZone = utcZone + $"({TimeZoneHelper.WorkingTimeZone.CurrentUtcOffset.Hours})";
                        }
                        DateTime now = InstrumentPanel.TheInstrumentPanel.TimeReceiver.TimeNow;
                        // The tag is appended with no space, after a dd-MMM-yyyy HH:mm:ss
                        // timestamp.
                        uiSystemTime.Text = now.ToString("dd-MMM-yyyy HH:mm:ss") + utcZone;
                    }
                }
                catch
                {
                }
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            InitialiseTimeControl();
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            Disconnect();
        }

        public void Disconnect()
        {
            if (InstrumentPanel.TheInstrumentPanel != null)
            {
                if (InstrumentPanel.TheInstrumentPanel.TimeReceiver != null)
                {
                    InstrumentPanel.TheInstrumentPanel.TimeReceiver.OnUpdate -= UpdateDisplayTimeStamp;
                    // The flag is cleared only when a receiver exists to unsubscribe from.
                    // Otherwise it keeps its current value.
                    isInitialised = false;
                }
            }
        }
    }
}
