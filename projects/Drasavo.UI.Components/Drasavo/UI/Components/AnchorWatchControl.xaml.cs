/*
 * Shows the distance to the anchor and lets the user edit the anchor zone range and offsets, all
 * through the shared InstrumentPanel.TheInstrumentPanel instance. On load, outside the designer,
 * Bind sets the DataContext to the panel's RouterConfig and subscribes to AnchorWatch.OnUpdate.
 * Unload removes that subscription. Each update is marshalled onto the UI thread. The three value
 * handlers write the spinner values back to RouterConfig as doubles.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using Drasavo.IO.NMEA.Instruments;


namespace Drasavo.UI.Components
{
    /// <summary>
    /// Interaction logic for AnchorWatchControl.xaml
    /// </summary>
    public partial class AnchorWatchControl : UserControl
    {
        public AnchorWatchControl()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded_1(object sender, RoutedEventArgs e)
        {
            // The designer has no running instrument panel, so binding is skipped there.
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                Bind();
            } 
        }

        private void UserControl_Unloaded_1(object sender, RoutedEventArgs e)
        {
            if ( InstrumentPanel.TheInstrumentPanel != null)
            {
                // Removing the handler stops later anchor updates from reaching a control that is
                // no longer shown.
                InstrumentPanel.TheInstrumentPanel.AnchorWatch.OnUpdate -= UpdateAnchorWatch;
            }
        }

        void Bind()
        {
            // With no panel, the control stays unbound and never receives updates.
            if (InstrumentPanel.TheInstrumentPanel != null)
            {
                this.DataContext = InstrumentPanel.TheInstrumentPanel.RouterConfig;
                InstrumentPanel.TheInstrumentPanel.AnchorWatch.OnUpdate += UpdateAnchorWatch;
            }
        }

        private void UpdateAnchorWatch()
        {
            // OnUpdate may fire off the UI thread. Invoke runs the lambda synchronously on the
            // dispatcher, blocking the caller until the text is set.
            this.Dispatcher.Invoke(() =>
            {
                try
                {
                    if (InstrumentPanel.TheInstrumentPanel != null && InstrumentPanel.TheInstrumentPanel.AnchorWatch != null)
                    {
                        if (InstrumentPanel.TheInstrumentPanel.RouterConfig.AnchorWatchEnabled)
                        {
                            // The 0.0 format keeps one decimal, so a distance of 12.36 shows as
                            // "Distance to anchor 12.4(m)".
                            uiDisplayText.Text = String.Format("Distance to anchor {0:0.0}(m)", InstrumentPanel.TheInstrumentPanel.AnchorWatch.DistanceFromAnchor);
                        }
                        else
                        {
                            uiDisplayText.Text = "Not Set";
                        }
                    }
                }
                catch (Exception)
                {
                    //we dont need this error
                }
            });
        }

        private void uiAnchorWatchRange_ValueChanged_1(object sender, RoutedPropertyChangedEventArgs<decimal> e)
        {
            // The spinner reports a decimal, while RouterConfig stores doubles, hence the casts
            // here and below.
            InstrumentPanel.TheInstrumentPanel.RouterConfig.AnchorZoneRange = (double)e.NewValue;
        }

        private void uiAnchorOffsetX_ValueChanged_1(object sender, RoutedPropertyChangedEventArgs<decimal> e)
        {
            InstrumentPanel.TheInstrumentPanel.RouterConfig.AnchorOffsetX = (double)e.NewValue;
        }

        private void uiAnchorOffsetY_ValueChanged_1(object sender, RoutedPropertyChangedEventArgs<decimal> e)
        {
            InstrumentPanel.TheInstrumentPanel.RouterConfig.AnchorOffsetY = (double)e.NewValue;
        }
    }
}
