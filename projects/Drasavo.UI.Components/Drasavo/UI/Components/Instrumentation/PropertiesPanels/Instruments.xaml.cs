/*
 * Code-behind for a settings panel that ties toggle buttons and alarm-priority selectors to the
 * shared RouterConfig on the static InstrumentPanel.TheInstrumentPanel, and starts or stops
 * instrument services as the user clicks. On load, most toggles get their IsChecked bound two-way
 * to a RouterConfig flag. Ticking one of those both changes the stored setting and, through its
 * Click handler, calls the matching start or shutdown method on the panel. VDR and radar are
 * started and stopped through Action properties that the hosting code assigns. Closing the VDR
 * image selector copies source and destination IDs from RouterConfig into static VDRImageCapture
 * fields.
 */
using Drasavo.UI.Utils;

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace Drasavo.UI.Components.Instrumentation.PropertiesPanels
{
    /// <summary>
    /// Interaction logic for Instruments.xaml
    /// </summary>
    public partial class Instruments : UserControl
    {

        public Instruments()
        {
            // InitializeComponent builds the XAML tree and assigns the ui* fields that every
            // handler below reads, so it has to run first.
            InitializeComponent();
        }

        /// <summary>
        /// Assigned by whoever hosts this panel and invoked by uiVDREnabled_Click. If left null,
        /// the ?. call means toggling VDR does nothing.
        /// </summary>
        public Action StartupVDR { get; set; }
        public Action ShutdownVDR { get; set; }
        /// <summary>
        /// Same pattern as the VDR callbacks, invoked by UiRadarEnabled_Click and again when the
        /// radar image selector closes.
        /// </summary>
        public Action StartupRadar { get; set; }
        public Action ShutdownRadar { get; set; }

        /// <summary>
        /// Loaded can fire more than once if the control leaves and re-enters the visual tree. Each
        /// time, the bindings below are set again and replace the earlier ones on the same
        /// properties.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Returns before touching TheInstrumentPanel when hosted by a visual designer, so the
            // designer never evaluates the static panel or its RouterConfig.
            if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
                return;

            // TwoWay writes the toggle state back into RouterConfig as IsChecked changes. The path
            // is a string, so a renamed RouterConfig property is only reported in WPF's binding
            // trace at run time, not as a compile error.
            uiSystemDesignation.SetBinding(ToggleButton.IsCheckedProperty, new System.Windows.Data.Binding("IsPrimaryDesignation")
            {
                Source = Drasavo.IO.NMEA.Instruments.InstrumentPanel.TheInstrumentPanel.RouterConfig,
                Mode = BindingMode.TwoWay
            });
            uiGPSEnabled.SetBinding(ToggleButton.IsCheckedProperty, new System.Windows.Data.Binding("GPSEnabled")
            {
                Source = Drasavo.IO.NMEA.Instruments.InstrumentPanel.TheInstrumentPanel.RouterConfig,
                Mode = BindingMode.TwoWay
            });
            uiGPS2Enabled.SetBinding(ToggleButton.IsCheckedProperty, new System.Windows.Data.Binding("GPS2Enabled")
            {
                Source = Drasavo.IO.NMEA.Instruments.InstrumentPanel.TheInstrumentPanel.RouterConfig,
                Mode = BindingMode.TwoWay
            });
            uiGyroEnabled.SetBinding(ToggleButton.IsCheckedProperty, new System.Windows.Data.Binding("GyroEnabled")
            {
                Source = Drasavo.IO.NMEA.Instruments.InstrumentPanel.TheInstrumentPanel.RouterConfig,
                Mode = BindingMode.TwoWay
            });
            uiEchoSounderEnabled.SetBinding(ToggleButton.IsCheckedProperty, new System.Windows.Data.Binding("EchoSounderEnabled")
            {
                Source = Drasavo.IO.NMEA.Instruments.InstrumentPanel.TheInstrumentPanel.RouterConfig,
                Mode = BindingMode.TwoWay
            });
            uiAnemometerEnabled.SetBinding(ToggleButton.IsCheckedProperty, new System.Windows.Data.Binding("AnemometerEnabled")
            {
                Source = Drasavo.IO.NMEA.Instruments.InstrumentPanel.TheInstrumentPanel.RouterConfig,
                Mode = BindingMode.TwoWay
            });
            uiLogEnabled.SetBinding(ToggleButton.IsCheckedProperty, new System.Windows.Data.Binding("LogEnabled")
            {
                Source = Drasavo.IO.NMEA.Instruments.InstrumentPanel.TheInstrumentPanel.RouterConfig,
                Mode = BindingMode.TwoWay
            });
            uiAISEnabled.SetBinding(ToggleButton.IsCheckedProperty, new System.Windows.Data.Binding("AisEnabled")
            {
                Source = Drasavo.IO.NMEA.Instruments.InstrumentPanel.TheInstrumentPanel.RouterConfig,
                Mode = BindingMode.TwoWay
            });
            uiARPAEnabled.SetBinding(ToggleButton.IsCheckedProperty, new System.Windows.Data.Binding("ARPAEnabled")
            {
                Source = Drasavo.IO.NMEA.Instruments.InstrumentPanel.TheInstrumentPanel.RouterConfig,
                Mode = BindingMode.TwoWay
            });

            // The priority selectors go through a Binding method that takes only the binding
            // object, so that method decides which property is targeted. The source and two-way
            // mode match the toggles above.
            uiGNSSAlertPrority.Binding(new System.Windows.Data.Binding("GNSSAlarmPriority")
            {
                Source = Drasavo.IO.NMEA.Instruments.InstrumentPanel.TheInstrumentPanel.RouterConfig,
                Mode = BindingMode.TwoWay
            });
            uiGNSS2AlertPrority.Binding(new System.Windows.Data.Binding("GNSS2AlarmPriority")
            {
                Source = Drasavo.IO.NMEA.Instruments.InstrumentPanel.TheInstrumentPanel.RouterConfig,
                Mode = BindingMode.TwoWay
            });
            uiLogAlertPrority.Binding(new System.Windows.Data.Binding("LogAlarmPriority")
            {
                Source = Drasavo.IO.NMEA.Instruments.InstrumentPanel.TheInstrumentPanel.RouterConfig,
                Mode = BindingMode.TwoWay
            });
            uiEchoSounderAlertPrority.Binding(new System.Windows.Data.Binding("EchoSounderAlarmPriority")
            {
                Source = Drasavo.IO.NMEA.Instruments.InstrumentPanel.TheInstrumentPanel.RouterConfig,
                Mode = BindingMode.TwoWay
            });
            uiAnemometerAlertPriority.Binding(new System.Windows.Data.Binding("AnemometerAlarmPriority")
            {
                Source = Drasavo.IO.NMEA.Instruments.InstrumentPanel.TheInstrumentPanel.RouterConfig,
                Mode = BindingMode.TwoWay
            });
            uiAisAlertPrority.Binding(new System.Windows.Data.Binding("AisAlarmPriority")
            {
                Source = Drasavo.IO.NMEA.Instruments.InstrumentPanel.TheInstrumentPanel.RouterConfig,
                Mode = BindingMode.TwoWay
            });
            uiArpaAlertPrority.Binding(new System.Windows.Data.Binding("ArpaAlarmPriority")
            {
                Source = Drasavo.IO.NMEA.Instruments.InstrumentPanel.TheInstrumentPanel.RouterConfig,
                Mode = BindingMode.TwoWay
            });
            uiGyroAlertPrority.Binding(new System.Windows.Data.Binding("GyroAlarmPriority")
            {
                Source = Drasavo.IO.NMEA.Instruments.InstrumentPanel.TheInstrumentPanel.RouterConfig,
                Mode = BindingMode.TwoWay
            });

            // With RouterConfig as DataContext, bindings declared in XAML without an explicit
            // Source resolve against the same object as those set in code above. Child elements
            // inherit it.
            DataContext = Drasavo.IO.NMEA.Instruments.InstrumentPanel.TheInstrumentPanel.RouterConfig;

            // The three VDR image drop-downs list their allowed addresses, ports and destinations
            // from static ranges on VDRImageCapture.
            uiVDRImageIPAddress.ItemsSource = Drasavo.IO.NMEA.Exec.VDRImageCapture.VDRRetransmitIPAddressRange;
            uiVDRImagePort.ItemsSource = Drasavo.IO.NMEA.Exec.VDRImageCapture.VDRRetransmitPortRange;
            uiVDRImageDest.ItemsSource = Drasavo.IO.NMEA.Exec.VDRImageCapture.VDRImageDestRange;
        }

        private void uiGPSEnabled_Click(object sender, RoutedEventArgs e)
        {

            // IsChecked is a bool?, so comparing with true sends both false and the indeterminate
            // null state to the shutdown branch. WPF toggles IsChecked before raising Click, so
            // the value read here is already the new state.
            if (uiGPSEnabled.IsChecked == true)
                Drasavo.IO.NMEA.Instruments.InstrumentPanel.TheInstrumentPanel.StartUpGPS();
            else
                Drasavo.IO.NMEA.Instruments.InstrumentPanel.TheInstrumentPanel.ShutDownGPS();
        }
        /// <summary>
        /// Same start-or-stop pattern as uiGPSEnabled_Click, applied to the AIS service.
        /// </summary>
        private void uiAISEnabled_Click(object sender, RoutedEventArgs e)
        {

            if (uiAISEnabled.IsChecked == true)
                Drasavo.IO.NMEA.Instruments.InstrumentPanel.TheInstrumentPanel.StartUpAIS();
            else
                Drasavo.IO.NMEA.Instruments.InstrumentPanel.TheInstrumentPanel.ShutDownAIS();
        }
        private void uiGyroEnabled_Click(object sender, RoutedEventArgs e)
        {

            if (uiGyroEnabled.IsChecked == true)
                Drasavo.IO.NMEA.Instruments.InstrumentPanel.TheInstrumentPanel.StartUpGyro();
            else
                Drasavo.IO.NMEA.Instruments.InstrumentPanel.TheInstrumentPanel.ShutDownGyro();
        }

        private void uiARPAEnabled_Click(object sender, RoutedEventArgs e)
        {
            if (uiARPAEnabled.IsChecked == true)
                Drasavo.IO.NMEA.Instruments.InstrumentPanel.TheInstrumentPanel.StartUpARPA();
            else
                Drasavo.IO.NMEA.Instruments.InstrumentPanel.TheInstrumentPanel.ShutDownARPA();
        }

        private void uiGPS2Enabled_Click(object sender, RoutedEventArgs e)
        {

            if (uiGPS2Enabled.IsChecked == true)
                Drasavo.IO.NMEA.Instruments.InstrumentPanel.TheInstrumentPanel.StartUpGPS2();
            else
                Drasavo.IO.NMEA.Instruments.InstrumentPanel.TheInstrumentPanel.ShutDownGPS2();
        }
        private void uiEchoSounderEnabled_Click(object sender, RoutedEventArgs e)
        {

            if (uiEchoSounderEnabled.IsChecked == true)
                Drasavo.IO.NMEA.Instruments.InstrumentPanel.TheInstrumentPanel.StartUpEchoSounder();
            else
                Drasavo.IO.NMEA.Instruments.InstrumentPanel.TheInstrumentPanel.ShutDownEchoSounder();
        }
        private void uiAnemometerEnabled_Click(object sender, RoutedEventArgs e)
        {

            if (uiAnemometerEnabled.IsChecked == true)
                Drasavo.IO.NMEA.Instruments.InstrumentPanel.TheInstrumentPanel.StartUpAnemometer();
            else
                Drasavo.IO.NMEA.Instruments.InstrumentPanel.TheInstrumentPanel.ShutDownAnemometer();
        }
        private void uiLogEnabled_Click(object sender, RoutedEventArgs e)
        {

            if (uiLogEnabled.IsChecked == true)
                Drasavo.IO.NMEA.Instruments.InstrumentPanel.TheInstrumentPanel.StartUpLog();
            else
                Drasavo.IO.NMEA.Instruments.InstrumentPanel.TheInstrumentPanel.ShutDownLog();
        }

        private void uiRunReport_Click(object sender, RoutedEventArgs e)
        {
            // The handler is copied to a local before the null check, so another thread clearing
            // it between the check and the call cannot turn into a NullReferenceException. With no
            // handler assigned, the click does nothing.
            var launchConfigReport = IO.NMEA.Instruments.InstrumentPanel.TheInstrumentPanel.OnLaunchConfigurationReport;
            if(launchConfigReport != null)
            {
                launchConfigReport();
            }
        }
        private void uiGPSEnabled_Checked(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Runs when the VDR image selector closes and pushes the current RouterConfig IDs into
        /// static fields on VDRImageCapture.
        /// </summary>
        private void uiVDRImage_Closed(object sender, RoutedEventArgs e)
        {
            Drasavo.IO.NMEA.Exec.VDRImageCapture.SrcID = Drasavo.IO.NMEA.Instruments.InstrumentPanel.TheInstrumentPanel.RouterConfig.GetSrcID();
            // int.Parse throws FormatException if DesignationID is not a plain integer such as
            // "3", and ArgumentNullException if it is null. Nothing here catches either, and SrcID
            // has already been written by then.
            Drasavo.IO.NMEA.Exec.VDRImageCapture.ISrcID = int.Parse(Drasavo.IO.NMEA.Instruments.InstrumentPanel.TheInstrumentPanel.RouterConfig.DesignationID);
            Drasavo.IO.NMEA.Exec.VDRImageCapture.DestID = Drasavo.IO.NMEA.Instruments.InstrumentPanel.TheInstrumentPanel.RouterConfig.GetVDRImageDest();
        }

        /// <summary>
        /// Unlike the toggles set up in UserControl_Loaded, uiBAMEnabled gets no binding in code.
        /// Its checked state reaches RouterConfig only through whatever XAML declares; the same
        /// holds for the CAM, VDR, SysLog, NavTex, radar, autopilot, AC-fail and route-transfer
        /// toggles.
        /// </summary>
        private void uiBAMEnabled_Click(object sender, RoutedEventArgs e)
        {
            if (uiBAMEnabled.IsChecked == true)
                Drasavo.IO.NMEA.Instruments.InstrumentPanel.TheInstrumentPanel.StartBAM();
            else
                Drasavo.IO.NMEA.Instruments.InstrumentPanel.TheInstrumentPanel.ShutDownBAM();
        }

        private void uiCAMEnabled_Click(object sender, RoutedEventArgs e)
        {
            if (uiCAMEnabled.IsChecked == true)
                Drasavo.IO.NMEA.Instruments.InstrumentPanel.TheInstrumentPanel.StartCAM();
            else
                Drasavo.IO.NMEA.Instruments.InstrumentPanel.TheInstrumentPanel.ShutDownCAM();
        }

        private void uiVDREnabled_Click(object sender, RoutedEventArgs e)
        {
            // VDR goes through the host-supplied delegates rather than TheInstrumentPanel. With
            // none assigned, the toggle still flips but nothing starts or stops.
            if (uiVDREnabled.IsChecked == true)
            {
                StartupVDR?.Invoke();
            }
            else
            {
                ShutdownVDR?.Invoke();
            }
        }

        private void uiSysLogEnabled_Click(object sender, RoutedEventArgs e)
        {
            if (uiSysLogEnabled.IsChecked == true)
                Drasavo.IO.NMEA.Instruments.InstrumentPanel.TheInstrumentPanel.StartSysLog();
            else
                Drasavo.IO.NMEA.Instruments.InstrumentPanel.TheInstrumentPanel.ShutDownSysLog();
        }

        private void uiNavTexEnabled_Click(object sender, RoutedEventArgs e)
        {
            if (uiNavTexEnabled.IsChecked == true)
                Drasavo.IO.NMEA.Instruments.InstrumentPanel.TheInstrumentPanel.StartupNavTex();
            else
                Drasavo.IO.NMEA.Instruments.InstrumentPanel.TheInstrumentPanel.ShutDownNavTex();
        }

        /// <summary>
        /// Mirrors uiVDREnabled_Click, using the StartupRadar and ShutdownRadar delegates.
        /// </summary>
        private void UiRadarEnabled_Click(object sender, RoutedEventArgs e)
        {
            if (uiRadarEnabled.IsChecked == true)
            {
                StartupRadar?.Invoke();
            }
            else
            {
                ShutdownRadar?.Invoke();
            }
        }

        private void UiRadarImage_Closed(object sender, RoutedEventArgs e)
        {
            // Reuses the radar toggle handler, so closing the radar image selector starts radar
            // again if uiRadarEnabled is checked, or shuts it down if not. A changed image setting
            // therefore takes effect through a fresh start.
            UiRadarEnabled_Click(sender, e);
        }

        private void uiAutoPilot_Click(object sender, RoutedEventArgs e)
        {
            if (uiAutoPilot.IsChecked == true)
                Drasavo.IO.NMEA.Instruments.InstrumentPanel.TheInstrumentPanel.StartUpAutoPilot();
            else
                Drasavo.IO.NMEA.Instruments.InstrumentPanel.TheInstrumentPanel.ShutDownAutoPilot();
        }

        /// <summary>
        /// The AC-fail alarm toggle starts or stops the panel's power monitor.
        /// </summary>
        private void uiAlarmOnACFail_Click(object sender, RoutedEventArgs e)
        {
            if (uiAlarmOnACFail.IsChecked == true)
                Drasavo.IO.NMEA.Instruments.InstrumentPanel.TheInstrumentPanel.StartupPowerMonitor();
            else
                Drasavo.IO.NMEA.Instruments.InstrumentPanel.TheInstrumentPanel.ShutDownPowerMonitor();
        }

        /// <summary>
        /// Same checked-means-start rule as the other toggles, applied to route transfer on
        /// TheInstrumentPanel.
        /// </summary>
        private void uiRouteTransferEnabled_Click(object sender, RoutedEventArgs e)
        {
            if (uiRouteTransferEnabled.IsChecked == true)
                Drasavo.IO.NMEA.Instruments.InstrumentPanel.TheInstrumentPanel.StartUpRouteTransfer();
            else
                Drasavo.IO.NMEA.Instruments.InstrumentPanel.TheInstrumentPanel.ShutDownRouteTransfer();
        }
    }
}
