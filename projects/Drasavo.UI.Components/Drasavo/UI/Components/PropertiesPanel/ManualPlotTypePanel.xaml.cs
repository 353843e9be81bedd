/*
 * A properties-panel control that lets the user pick a manual plot type and commit a position line
 * dragged on screen. It works through the shared PositionLineAdorner.TheAdorner: a plot-type
 * change is copied onto the adorner's current line, and the plot button checks the drag before
 * calling PlotNewPostionLine. The bearing value wraps round the compass, and lastPlot remembers
 * the last committed end point.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;
using Drasavo.Data.Navigation;
using Drasavo.WPFComponents.GlobeView.Adorners;
using Drasavo.UI.Utils.Popups;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using Drasavo.UI.Controls;
using SkiaSharp;
using Drasavo.Web.Client;
using Drasavo.Data.VoyagePlan;
using Quamero.IO.NMEA;
using Drasavo.RoutingDB;
using Drasavo.UI.Utils;
using Drasavo.UI.Utils.Reporting;
using Drasavo.Data;
using MessageBox = Drasavo.UI.Utils.Popups.MessageBox;

namespace Drasavo.UI.Components.PropertiesPanel
{
    /// <summary>
    /// Interaction logic for ManualPlotTypePanel.xaml
    /// </summary>
    public partial class ManualPlotTypePanel : UserControl
    {
        /// <summary>
        /// End point of the last committed line; it starts at (0,0), and a plot whose drag ends at
        /// the stored point is refused.
        /// </summary>
        private System.Windows.Point lastPlot;

        public ManualPlotTypePanel()
        {
            InitializeComponent();
            this.uiRangeLabel.Text = string.Format("Range {0}", "NM");
            this.uiBearingLable.Text = string.Format("Bearing {0}", "° (true)");
            // Starts on the first plot type so PlotType has a value from the outset.
            this.uiPlotType.SelectedIndex = 0;
        }

        public ManualPlot PlotType
        {
            get
            {
                // Returns the enum's default rather than casting null when nothing is selected.
                if (this.uiPlotType.SelectedItem == null)
                    return default(ManualPlot);
                return (ManualPlot)this.uiPlotType.SelectedItem;
            }
        }

        public PositionLineAdorner Adorner
        {
            get { return PositionLineAdorner.TheAdorner; }
        }

        private void uiPlotType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The adorner is shared and may be null, so the change is only passed on when one
            // exists.
            if (Adorner != null)
                Adorner.CurrentPositionLine.PlotType = (ManualPlot)this.uiPlotType.SelectedItem;
        }
        private void uiBearing_ValueChanged(object sender, RoutedPropertyChangedEventArgs<decimal> e)
        {
            // Wraps stepping past either end, for example 360 becomes 0 and -1 becomes 359.
            if (e.NewValue == 360)
                this.uiBearing.Value = 0;
            if (e.NewValue == -1)
                this.uiBearing.Value = 359;
        }

        private void uiPlot_Click(object sender, RoutedEventArgs e)
        {
            if (this.uiPlotType.SelectedIndex < 0 )
            {
                MessageBox.Show("Please select the type of position line you wish to plot.", "Plotting Position Lines", MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.None);
                return;
            }

            // Matching start and end points give a zero-length line, meaning nothing has been
            // dragged.
            if (Adorner == null || (Adorner.FromPoint.X == Adorner.ToPoint.X && Adorner.FromPoint.Y == Adorner.ToPoint.Y))
            {
                MessageBox.Show("Please drag the position line on screen.", "Plotting Position Lines", MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.None);
                return;
            }

            if (lastPlot.X == Adorner.ToPoint.X && lastPlot.Y == Adorner.ToPoint.Y)
            {
                MessageBox.Show("Please drag the new position line on screen.", "Plotting Position Lines", MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.None);
                return;
            }
            // The end point is stored before plotting, so the next click needs a fresh drag.
            lastPlot.X = Adorner.ToPoint.X;
            lastPlot.Y = Adorner.ToPoint.Y;
            Adorner.PlotNewPostionLine();
        }
    }
}
