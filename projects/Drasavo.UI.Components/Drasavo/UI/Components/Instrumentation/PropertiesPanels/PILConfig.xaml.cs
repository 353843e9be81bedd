/*
 * A WPF panel for editing a parallel index line: range, bearing, heading and name edits refresh a
 * beam-range label and restart a short timer. Once edits pause, the five bindings are written back
 * to the data context and the line object is told to update. The timer is the only state shared
 * between handlers.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Drasavo.Data.VoyagePlan;
using Drasavo.UI.Controls;

namespace Drasavo.UI.Components.Instrumentation.PropertiesPanels
{
    public partial class PILConfig : UserControl
    {
        /// <summary>
        /// Null between bursts of edits; InitialiseActionTimer creates it when needed and
        /// OnActionTimeout discards it.
        /// </summary>
        DispatcherTimer actionTimer;

        public PILConfig()
        {
            InitializeComponent();

            uiPILOffsetRange.Text = string.Format("Offset Range ({0})", "NM");
            uiPILOffsetBearing.Text = string.Format("Offset Bearing ({0})", "°T");
            uiPILineHeading.Text = string.Format("Line Heading ({0})", "°T");
            uiPILineLength.Text = string.Format("Line Length ({0})", "NM");
        }

        /// <summary>
        /// Uses a direct cast, so a DataContext of another type throws here on every access.
        /// </summary>
        ParallelIndexLine ParallelIndexConfig { get { return (ParallelIndexLine)base.DataContext; } }

        private void uiBearing_ValueChanged(object sender, RoutedPropertyChangedEventArgs<decimal> e)
        {
            SpinnerControl control = sender as SpinnerControl;

            if (sender != null)
            {
                // Wraps the bearing so stepping past 359 gives 0 and stepping below 0 gives 359.
                if (e.NewValue == 360)
                {
                    control.Value = 0;
                }

                if (e.NewValue == -1)
                {
                    control.Value = 359;
                }
            }

            BindBeamBearing();
        }

        public double PILBeamRange { get { return GetBeamRange(ParallelIndexConfig.OffsetRange, ParallelIndexConfig.OffsetBearing, ParallelIndexConfig.LineHeading); } }
        public void BindBeamBearing()
        {
            // Ranges above 1 NM show in nautical miles with two decimals; smaller ones are
            // multiplied by CONSTS.M_PER_NM and shown as whole metres.
            if (PILBeamRange > 1) 
            {
                uiPILBeamBearing.Text = string.Format("Beam Range {0:0.00} {1}", PILBeamRange, "NM");
            } 
            else
            {
                uiPILBeamBearing.Text = string.Format("Beam Range {0:0} {1}", (PILBeamRange * CONSTS.M_PER_NM), "m");
            }

            // Each recompute also restarts the timer, so write-back waits until edits pause.
            InitialiseActionTimer();
        }

        /// <summary>
        /// Returns |sin(hdg − brg)| × range, the offset across the line. For range 2, bearing 0 and
        /// heading 30, sin 30° = 0.5, giving 1.0 NM; equal angles give 0.
        /// </summary>
        public double GetBeamRange(double range, double brg, double hdg)
        {
            double beam = 0;

            double AB = hdg - brg;
            if (AB != 0)
            {
                beam = (Math.Sin(AB * (Math.PI / 180))) * range;
            }

            return Math.Abs(beam);
        }

        private void uiPIRange_ValueChanged(object sender, RoutedPropertyChangedEventArgs<decimal> e)
        {
            BindBeamBearing();
        }

        void InitialiseActionTimer()
        {
            if (actionTimer == null)
            {
                actionTimer = new DispatcherTimer();
                actionTimer.Interval = TimeSpan.FromMilliseconds(231);
                actionTimer.Tick += OnActionTimeout;
            }

            // Stop then Start resets the countdown, so each edit within 231 ms postpones the tick.
            actionTimer.Stop();
            actionTimer.Start();
        }


        void OnActionTimeout(object sender, EventArgs e)
        {
            // The timer is released before writing back, so the next edit builds a fresh one.
            actionTimer.Stop();
            actionTimer.Tick -= OnActionTimeout;
            actionTimer = null;

            // Writes each control's current value into its bound source, so DoUpdate below sees
            // all five values together.
            this.uiPILRange.GetBindingExpression(SpinnerControl.ValueProperty).UpdateSource();
            this.uiPILBearing.GetBindingExpression(SpinnerControl.ValueProperty).UpdateSource();
            this.uiPILHeading.GetBindingExpression(SpinnerControl.ValueProperty).UpdateSource();
            this.uiPILLength.GetBindingExpression(SpinnerControl.ValueProperty).UpdateSource();
            this.uiPLName.GetBindingExpression(TextBox.TextProperty).UpdateSource();

            this.ParallelIndexConfig.DoUpdate();
        }

        private void SpinnerControl_ValueChanged(object sender, RoutedPropertyChangedEventArgs<decimal> e)
        {
            this.BindBeamBearing();
        }

        private void uiPLName_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.InitialiseActionTimer();
        }
    }
}
