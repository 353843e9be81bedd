/*
 * Shows cross-track status for the active route, taken from the shared instrument panel singleton,
 * either as text fields or as a Skia rolling-road widget. Bind runs on Loaded outside the
 * designer. It chooses the display from the S-100 setting, subscribes UpdateCrossTrack to the
 * cross-track OnUpdate event and wires the route-point combo box with a two-way binding to the
 * route. UpdateCrossTrack moves to the UI thread and formats deviation, distance, range and
 * bearing text, switching between metres and nautical miles. Unloaded removes the handlers Bind
 * added, and the click handlers raise full-screen toggles on the widget config.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.ComponentModel;
using Drasavo.Data.Navigation;
using System.Windows.Media;
using Drasavo.Data.General;
using Drasavo.IO.NMEA.Instruments;
using Drasavo.UI.Utils;
using SkiaSharp.Views.Desktop;
using Quamero.SkiaUI.Widgets;
using Quamero.SkiaUI.Widgets.Collection;
using System.Windows.Input;
using SkiaSharp.Views.WPF;

namespace Drasavo.UI.Components
{
    public partial class CrossTrackControl : UserControl
    {

        #region Private member variables ...          
       
        /// <summary>
        /// Created once per control and drawn on every paint of the Skia element; its OnRefresh
        /// event is subscribed only when S-100 extensions are enabled.
        /// </summary>
        private readonly RollingRoadMini rollingRoadWidget = new RollingRoadMini(0);
   
        #endregion




        #region Constructor ...

        public CrossTrackControl()
        {
            InitializeComponent();
        }

        #endregion






        #region Event Handlers ...

        /// <summary>
        /// Widget draw event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void RolligRoadWidget_PaintSurface(object sender, SKPaintSurfaceEventArgs e)
        {
            // Draws into the surface canvas using its size info; each InvalidateVisual from
            // OnRefresh_RollingRoad ends up here.
            rollingRoadWidget.Draw(e.Surface.Canvas, e.Info);
        }

        /// <summary>
        /// Redraws the rolling road widget
        /// </summary>
        private void OnRefresh_RollingRoad()
        {
            // Dispatcher.Invoke runs the invalidation synchronously on the UI thread, so the
            // widget can raise OnRefresh from any thread; the caller blocks until it is done.
            this.Dispatcher.Invoke(new Action(uiRolligRoadWidget.InvalidateVisual));
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Skips binding in the designer, so design-time rendering never reads AppConfig or the
            // instrument panel.
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                Bind();
            }
        }
        /// <summary>
        /// Binds the Instrument
        /// </summary>
        public void Bind()
        {
            //if S-100 extensions are enabled make sure to show the widgets and hide the normal
            //cross track control panel
            if (AppConfig.Current.IsS100ExtensionsEnabled)
            {
                // S-100 mode hides both text panels and shows only the rolling-road widget.
                uiCrosstrackXteDtg.Visibility = Visibility.Collapsed;
                uiCrosstrackGrid.Visibility = Visibility.Collapsed;
                uiRollingRoadWidgetContainer.Visibility = Visibility.Visible;

                // Unloaded removes this subscription under the same configuration check.
                rollingRoadWidget.OnRefresh += new Action(OnRefresh_RollingRoad);
            }
            else
            {
                uiCrosstrackXteDtg.Visibility = Visibility.Visible;
                uiCrosstrackGrid.Visibility = Visibility.Visible;
                uiRollingRoadWidgetContainer.Visibility = Visibility.Collapsed;
            }

            if (InstrumentPanel.TheInstrumentPanel != null
                && InstrumentPanel.TheInstrumentPanel.CrossTrack != null)
            {
                // Removing the handler before adding it again keeps repeated Loaded events from
                // subscribing UpdateCrossTrack twice; removing a handler that is not attached does
                // nothing.
                InstrumentPanel.TheInstrumentPanel.CrossTrack.OnUpdate -= UpdateCrossTrack;
            }
            // A new delegate for the same target and method compares equal, so this detaches the
            // handler attached below.
            uiSelectedRoutePoint.ComboBox.SelectionChanged -= new System.Windows.Controls.SelectionChangedEventHandler(this.ComboBox_SelectionChanged);
            if (InstrumentPanel.TheInstrumentPanel != null
                && InstrumentPanel.TheInstrumentPanel.CrossTrack != null)
            {
                try
                {
                    // XAML bindings in the control resolve against the cross-track object from
                    // here on.
                    DataContext = InstrumentPanel.TheInstrumentPanel.CrossTrack;
                    InstrumentPanel.TheInstrumentPanel.CrossTrack.OnUpdate += UpdateCrossTrack;

                    if (InstrumentPanel.TheInstrumentPanel.RouterConfig.CrossTrackEnabled == false)
                    {
                        // Binding the control forces cross-track tracking on in the router
                        // configuration.
                        InstrumentPanel.TheInstrumentPanel.RouterConfig.CrossTrackEnabled = true;
                    }

                    uiCrossDisplayTrackEnabled.DataContext = InstrumentPanel.TheInstrumentPanel.RouterConfig;

                    // Without a route the combo box gets no items, no selection binding and no
                    // SelectionChanged handler.
                    if (InstrumentPanel.TheInstrumentPanel.CrossTrack.Route != null)
                    {
                        uiSelectedRoutePoint.ConfigureItemsSourceBinding(InstrumentPanel.TheInstrumentPanel.CrossTrack.Route.RoutePoints, BindingMode.OneWay);
                        // TwoWay makes a user selection write SelectedCrossTrackRoutePoint on the
                        // route, and route changes move the combo box selection.
                        var selectedRoutePointBinding = new Binding("SelectedCrossTrackRoutePoint")
                        {
                            Source = InstrumentPanel.TheInstrumentPanel.CrossTrack.Route,
                            Mode = BindingMode.TwoWay,
                        };

                        uiSelectedRoutePoint.ComboBox.SetBinding(System.Windows.Controls.ComboBox.SelectedItemProperty, selectedRoutePointBinding);
                        // The handler is attached after the binding is set, so later selections
                        // reach ManualSelect.
                        uiSelectedRoutePoint.ComboBox.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.ComboBox_SelectionChanged);
                    }

                }
                catch (Exception ex)
                {
                    // The handler object is created only for its side effect; Bind then returns
                    // normally, leaving any bindings made before the failure in place.
                    new ExceptionHandler(ex);
                }
            }
        }

        /// <summary>
        /// Manually change the current route point
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clearing the selection gives an empty AddedItems, which this ignores.
            if (e.AddedItems.Count > 0)
            {
                var newSelectedRoutePoint = (RoutePoint)e.AddedItems[0];
                if (InstrumentPanel.TheInstrumentPanel.CrossTrack != null
                    && newSelectedRoutePoint != null
                    && newSelectedRoutePoint.PreviousRoutePoint != null)
                {
                    // The predecessor of the chosen point is passed, so choosing a point without a
                    // PreviousRoutePoint changes nothing.
                    InstrumentPanel.TheInstrumentPanel.CrossTrack.ManualSelect(newSelectedRoutePoint.PreviousRoutePoint);
                }
            }
        }

        /// <summary>
        /// Gets the brush for a traffic light status
        /// </summary>
        /// <param name="light"></param>
        /// <returns></returns>
        private Brush GetBrush(TrafficLight light)
        {
            Brush retVal = null;
            // Red covers Red and any other value not listed.
            switch (light)
            {
                case TrafficLight.Amber:
                    retVal = Brushes.Yellow;
                    break;
                case TrafficLight.DarkAmber:
                    retVal = Brushes.Orange;
                    break;
                case TrafficLight.Green:
                    retVal = Brushes.YellowGreen;
                    break;
                default:
                    retVal = Brushes.Red;
                    break;
            }
            return retVal;
        }

        /// <summary>
        /// Update the cross track display
        /// </summary>
        private void UpdateCrossTrack()
        {
            // Invoke blocks the thread that raised OnUpdate until the text fields are updated.
            this.Dispatcher.Invoke(() =>
            {
                try
                {
                    // With no selected route point the texts keep whatever they last showed.
                    if (InstrumentPanel.TheInstrumentPanel != null
                        && InstrumentPanel.TheInstrumentPanel.CrossTrack != null
                        && InstrumentPanel.TheInstrumentPanel.CrossTrack.SelectedRoutePoint != null)
                    {
                        var bckColor = GetBrush(InstrumentPanel.TheInstrumentPanel.CrossTrack.TrafficLight);
                        if (InstrumentPanel.TheInstrumentPanel.CrossTrack.IsPassedFirstWayPoint)
                        {
                            // The magnitude chooses the unit but the sign is kept, so a deviation
                            // of -250 prints "XTD -250.0m"; one nautical mile or more is divided
                            // down and printed with two decimals plus "NM".
                            if (Math.Abs(InstrumentPanel.TheInstrumentPanel.CrossTrack.CrossTrackDeviation) < GeogPosition.METERSinNAUTICALMILE)
                            {
                                //meters
                                this.uiXTE.Text = string.Format("XTD {0:0.0}{1}", InstrumentPanel.TheInstrumentPanel.CrossTrack.CrossTrackDeviation, "m");
                            }
                            else
                            {
                                //NM
                                this.uiXTE.Text = string.Format("XTD {0:0.00}{1}", InstrumentPanel.TheInstrumentPanel.CrossTrack.CrossTrackDeviation / GeogPosition.METERSinNAUTICALMILE, "NM");
                            }
                        }
                        else
                        {
                            // Until the first waypoint is passed, deviation is shown as a
                            // placeholder, still coloured by the traffic light below.
                            this.uiXTE.Text = string.Format("XTD -.-");
                        }

                        // The traffic-light brush colours only the deviation text.
                        this.uiXTE.Foreground = bckColor;

                        // Same unit rule as the deviation: below one nautical mile in metres with
                        // one decimal, otherwise in nautical miles with two.
                        if (Math.Abs(InstrumentPanel.TheInstrumentPanel.CrossTrack.DistanceToWaypoint) < GeogPosition.METERSinNAUTICALMILE)
                        {
                            //Meter
                            this.uiXTEDtG.Text = string.Format("DWOL {0:0.0}{1}", InstrumentPanel.TheInstrumentPanel.CrossTrack.DistanceToWaypoint, "m");
                        }
                        else
                        {
                            //NM..
                            this.uiXTEDtG.Text = string.Format("DWOL {0:0.00}{1}", InstrumentPanel.TheInstrumentPanel.CrossTrack.DistanceToWaypoint / GeogPosition.METERSinNAUTICALMILE, "NM");
                        }

                        // On the last point there is no next point, and uiSelectedText keeps its
                        // previous value.
                        var nextRoutePoint = InstrumentPanel.TheInstrumentPanel.CrossTrack.SelectedRoutePoint.NextRoutePoint;
                        if (nextRoutePoint != null)
                        {
                            //Bearing and range to current way point
                            string postfix = string.Empty;

                            // RangeToWaypoint is in nautical miles, so under 1 it is multiplied
                            // out to metres; 2.35 instead prints "Rng 2.4NM". The bearing format
                            // pads to three integer digits, so 5.2 prints "005.2°".
                            if (InstrumentPanel.TheInstrumentPanel.CrossTrack.RangeToWaypoint < 1)
                            {
                                postfix = string.Format("Rng {0:0.0}{2} and Brg {1:000.0}{3}.", InstrumentPanel.TheInstrumentPanel.CrossTrack.RangeToWaypoint * GeogPosition.METERSinNAUTICALMILE, InstrumentPanel.TheInstrumentPanel.CrossTrack.BrgToWaypoint, "m", "\u00B0 (true)");
                            }
                            else
                            {
                                postfix = string.Format("Rng {0:0.0}{2} and Brg {1:000.0}{3}.", InstrumentPanel.TheInstrumentPanel.CrossTrack.RangeToWaypoint, InstrumentPanel.TheInstrumentPanel.CrossTrack.BrgToWaypoint, "NM", "\u00B0 (true)");
                            }

                            // Produces text such as "Wpt3 Rng 2.4NM and Brg 045.0° (true).".
                            this.uiSelectedText.Text = string.Format("Wpt{0} {1}", nextRoutePoint.Number, postfix);
                        }
                    }
                }
                catch { }
            });
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (InstrumentPanel.TheInstrumentPanel != null
                && InstrumentPanel.TheInstrumentPanel.CrossTrack != null)
            {
                // The panel's event holds a reference to this control, so unsubscribing lets an
                // unloaded control stop receiving updates.
                InstrumentPanel.TheInstrumentPanel.CrossTrack.OnUpdate -= UpdateCrossTrack;
            }
            uiSelectedRoutePoint.ComboBox.SelectionChanged -= new System.Windows.Controls.SelectionChangedEventHandler(this.ComboBox_SelectionChanged);

            if (AppConfig.Current.IsS100ExtensionsEnabled)
            {
                // Mirrors the condition under which Bind subscribed.
                rollingRoadWidget.OnRefresh -= new Action(OnRefresh_RollingRoad);
            }
        }
        #endregion

        private void uiCrossDisplayTrackEnabled_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Double click on rolling road toogles full screen
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RolligRoadWidget_Clicked(object sender, MouseButtonEventArgs e)
        {
            // Only double clicks toggle full screen; single clicks are ignored.
            if (e.ClickCount == 2)
            {
                WidgetsConfig.TheWidgets.OnRollingRoadWidgetFSToggled();
            }
        }

        private void PerspectiveViewMode_Click(object sender, RoutedEventArgs e)
        {
            // Both the config and the delegate are checked, so the button does nothing when no
            // full-screen handler is registered.
            if(WidgetsConfig.TheWidgets != null && WidgetsConfig.TheWidgets.OnPerspectiveWidgetFSToggled != null)
                WidgetsConfig.TheWidgets.OnPerspectiveWidgetFSToggled();
        }
    }
}
