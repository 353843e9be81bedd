/*
 * Works out the ETA and speed for a leg between two route points of the active cross-track route,
 * in one of two modes fixed at construction. In waypoint mode the user picks a from-point and a
 * to-point in combo boxes; changing the speed recomputes the ETA from the from-point's ETA, and
 * changing the ETA recomputes the speed. In own-ship mode the leg starts at the next route point,
 * the speed comes from the vessel vector and the start time is projected from the latest fix.
 * Loading fills the lists and calls Bind, which sets the starting values before it attaches the
 * change handlers; unloading detaches them. Each recalculation detaches the handler of the control
 * it writes to, so speed and ETA updates don't feed back into each other.
 */
namespace Drasavo.UI.Components.PropertiesPanel
{
    using Drasavo.Data.Navigation;
    using Drasavo.IO.NMEA.Instruments;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;

    /// <summary>
    /// Interaction logic for QuickETAPanel.xaml
    /// </summary>
    public partial class QuickETAPanel : UserControl
    {
        /// <summary>
        /// Start time of the leg, which both directions of the calculation use as their base: the
        /// from-point's ETA in waypoint mode, or now plus the run to the from-point in own-ship
        /// mode.
        /// </summary>
        DateTime startTime;
        private const string csDateFormat = "dd-MMM-yyyy HH:mm:ss";
        /// <summary>
        /// Fixed by the constructor. It selects own-ship mode, where the from-point comes from the
        /// cross-track state instead of the from combo box.
        /// </summary>
        bool CalculateFromOwnShipPosition;
        public QuickETAPanel(bool fromOwnShip)
        {
            InitializeComponent();
            CalculateFromOwnShipPosition = fromOwnShip;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Clearing the sources first means a repeated Loaded starts from empty lists. If there
            // is no instrument panel the lists stay empty and Bind is not called, so no change
            // handlers are attached.
            uiFromWaypoint.ComboBox.ItemsSource = null;
            uiToWaypoint.ComboBox.ItemsSource = null;

            if (InstrumentPanel.TheInstrumentPanel != null)
            {
                uiFromWaypoint.ComboBox.ItemsSource = InstrumentPanel.TheInstrumentPanel.CrossTrack.Route.RoutePoints;
                uiToWaypoint.ComboBox.ItemsSource = InstrumentPanel.TheInstrumentPanel.CrossTrack.Route.RoutePoints;
                if (InstrumentPanel.TheInstrumentPanel.CrossTrack.Route.RoutePoints.Count > 0)
                {
                    // Defaults the leg to the whole route, first point to last; an empty route
                    // leaves both selections unset.
                    uiFromWaypoint.ComboBox.SelectedItem = InstrumentPanel.TheInstrumentPanel.CrossTrack.Route.RoutePoints.First();
                    uiToWaypoint.ComboBox.SelectedItem = InstrumentPanel.TheInstrumentPanel.CrossTrack.Route.RoutePoints.Last();
                }
                Bind();
            }
        }

        public RoutePoint FromWayPoint
        {
            get
            {
                if (CalculateFromOwnShipPosition)
                {
                    // The leg starts at the point after the cross-track selected point, falling
                    // back to the selected point itself when it has no successor.
                    if (InstrumentPanel.TheInstrumentPanel.CrossTrack.SelectedRoutePoint.NextRoutePoint != null)
                        return InstrumentPanel.TheInstrumentPanel.CrossTrack.SelectedRoutePoint.NextRoutePoint;
                    else
                        return InstrumentPanel.TheInstrumentPanel.CrossTrack.SelectedRoutePoint;
                }
                else
                {
                    return this.uiFromWaypoint.ComboBox.SelectedItem as RoutePoint;
                }
            }
        }
        public RoutePoint ToWayPoint
        {
            get
            {
                return (RoutePoint)this.uiToWaypoint.ComboBox.SelectedItem;
            }
        }
        public DateTime ETA
        {
            get
            {
                // An empty ETA control yields DateTime.MinValue.
                return uiETA.Value.GetValueOrDefault();
            }
        }

        private void Bind()
        {
            if (CalculateFromOwnShipPosition)
            {
                var currentShipSpeed = GetOwnshipSpeed();
                uiSpeed.Value = (decimal)currentShipSpeed;

                //FromWayPoint
                uiNextWayPointLabel.Visibility = Visibility.Hidden;
                uiDistanceBetween.Visibility = Visibility.Hidden;
                uiFromWaypoint.Visibility = Visibility.Hidden;
                uiFromInfo.Visibility = Visibility.Hidden;

                //ToWayPoint
                uiToInfo.Visibility = Visibility.Hidden;

                //Accept button
                QuickETAAcceptButton.Visibility = Visibility.Hidden;
                uiAcceptLabel.Visibility = Visibility.Hidden;

                //ETA
                CalculateETAGivenSpeed(currentShipSpeed);
            }
            else
            {
                uiOwnShipInfo.Visibility = Visibility.Hidden;
                if (FromWayPoint != null)
                {
                    // Takes the start time and speed from the from-point and the ETA from the
                    // to-point, then derives the leg speed from them. All of this runs before the
                    // handlers below are attached, so these assignments trigger no recalculation.
                    startTime = FromWayPoint.ETA;
                    uiSpeed.Value = (decimal)FromWayPoint.ExpectedSpeed;
                }
                if (ToWayPoint != null)
                    uiETA.Value = ToWayPoint.ETA;
                CalculateSpeedGivenETA(ETA);
            }

            // Attached only after the starting values are set. UserControl_Unloaded removes the
            // same four handlers, which keeps one subscription per load.
            uiSpeed.ValueChanged += uiSpeed_ValueChanged;
            this.uiETA.ValueChanged += uiETA_ValueChanged;

            uiFromWaypoint.ComboBox.SelectionChanged += fromWaypoint_SelectionChanged;
            uiToWaypoint.ComboBox.SelectionChanged += toWaypoint_SelectionChanged;
        }


        private void CalcStartETA(double speed = 0)
        {
            try
            {
                if (CalculateFromOwnShipPosition)
                {
                    // The start time is now plus the rhumb-line run from the latest fix to the
                    // from-point at the given speed; for example, 12 nm at 6 kn puts the start 2
                    // hours from now. Any exception is passed to ExceptionHandler instead of
                    // propagating.
                    startTime = InstrumentPanel.TheInstrumentPanel.TimeReceiver.TimeNow;

                    double hoursInterval = InstrumentPanel.TheInstrumentPanel.LastFix.GeogPosition.RLDistTo(this.FromWayPoint) / speed;
                    startTime = startTime.AddHours(hoursInterval);
                }
                else
                {
                    if (FromWayPoint != null)
                    {
                        startTime = FromWayPoint.ETA;
                    }
                }
            }
            catch (Exception e) { new Drasavo.Data.General.ExceptionHandler(e, "CalcStartETA"); }
        }

        /// <summary>
        /// Gets the ownship speed from the current Nav info
        /// </summary>
        /// <returns></returns>
        private double GetOwnshipSpeed()
        {
            return InstrumentPanel.TheInstrumentPanel.VesselVector.Speed;
        }

        private void Accept_Click(object sender, RoutedEventArgs e)
        {
            // Route point numbers are treated as 1-based, with Number n mapping to array position
            // n - 1. The speed is written for each point from the from-point up to, but not
            // including, the to-point; for example, from 3 to 6 sets positions 2, 3 and 4. Nothing
            // is written when the to-point does not come after the from-point.
            RoutePoint[] RoutePoints = InstrumentPanel.TheInstrumentPanel.CrossTrack.Route.RoutePoints.ToArray();
            for (int Index = this.FromWayPoint.Number; Index < this.ToWayPoint.Number; Index++)
            {
                if (Index <= RoutePoints.Length)
                {
                    RoutePoints[Index - 1].ExpectedSpeed = (double)this.uiSpeed.Value;
                }
            }
            UpdateUI();
        }

        private void UpdateUI()
        {
            double dist = 0.0; ;
            double distance2Go = 0.0;
            Drasavo.Data.Navigation.GeogPosition pos = null;
            IFix ownship;
            ownship = Drasavo.IO.NMEA.Instruments.InstrumentPanel.TheInstrumentPanel.LastFix;
            if (ownship != null)
            {
                pos = ownship.GeogPosition;
                // Own-ship distance to the from-point; it stays 0 when there is no fix.
                dist = pos.RLDistTo(this.FromWayPoint);
            }

            if (this.FromWayPoint != null)
            {
                this.uiFromInfo.Text = "ETD: " + this.FromWayPoint.ETA.ToString(csDateFormat) + " ";
            }
            else
            {
                this.uiFromInfo.Text = "";
            }
            if (this.FromWayPoint != null && this.ToWayPoint != null)
            {
                distance2Go = this.GetDistance();
                this.uiDistanceBetween.Text = string.Format(" {0:0.0} nm ", distance2Go);
            }
            else
            {
                this.uiDistanceBetween.Text = "";
            }
            this.uiToInfo.Text = "ETA: " + this.ETA.ToString(csDateFormat);
            // Adds the leg distance to the run from the fix to the from-point, giving the total
            // distance to the to-point.
            this.uiOwnShipInfo.Text = string.Format("to Wpt{0} = {1:00.0} nm", this.ToWayPoint.Number, distance2Go + dist);

            // Time to go is measured from the leg's start time in waypoint mode and from the
            // current receiver time in own-ship mode.
            var ts = this.ETA - startTime;
            if (CalculateFromOwnShipPosition)
            {
                ts = this.ETA - InstrumentPanel.TheInstrumentPanel.TimeReceiver.TimeNow;
            }
            this.uiResult.Text = string.Format("TTG {0} days, {1} hours, {2} mins", ts.Days, ts.Hours, ts.Minutes);

        }

        private void CalculateSpeedGivenETA(DateTime eta)
        {
            try
            {
                if (this.FromWayPoint == null || this.ToWayPoint == null)
                {
                    return;
                }
                TimeSpan ts = eta.Subtract(startTime);
                // Seconds are dropped. For example, 1 day 6 h 15 min gives 30.25 h, and 121 nm
                // over that gives 4.0 kn. An ETA at or before the start leaves the speed at 0.
                double hoursLeft = ts.Hours + ts.Days * 24 + (double)ts.Minutes / 60;
                double distance = this.GetDistance();
                double speed = 0;
                if (hoursLeft > 0)
                {
                    speed = distance / hoursLeft;
                }

                this.uiSpeed.ValueChanged -= uiSpeed_ValueChanged;  //Dont want to react to interlal changes
                uiSpeed.Value = (decimal)speed;
                this.uiSpeed.ValueChanged += uiSpeed_ValueChanged;
                UpdateUI();
            }
            catch (Exception e)
            {
                new Drasavo.Data.General.ExceptionHandler(e);
            }

        }
        private double GetDistance()
        {
            // Leg length from the route's cumulative distances to go. For example, 150 nm at the
            // from-point and 40 nm at the to-point gives 110 nm; the result is negative when the
            // to-point lies before the from-point.
            return (this.FromWayPoint.TotalDistToGo - this.ToWayPoint.TotalDistToGo);
        }
        private void CalculateETAGivenSpeed(double speed)
        {
            try
            {
                // A zero speed returns early, so CalcStartETA and the division below are never
                // reached with a zero divisor from here.
                if (this.FromWayPoint == null || this.ToWayPoint == null || speed == 0)
                {
                    return;
                }
                CalcStartETA(speed);
                double distance = this.GetDistance();
                double hourSail = (distance / speed);
                // Detaching stops the ETA change from calling CalculateSpeedGivenETA, which would
                // write the speed back and lead round into this method again.
                this.uiETA.ValueChanged -= uiETA_ValueChanged;
                this.uiETA.Value = startTime.AddHours(hourSail);
                this.uiETA.ValueChanged += uiETA_ValueChanged;
                UpdateUI();
            }
            catch (Exception e) { new Drasavo.Data.General.ExceptionHandler(e); }
        }

        private void fromWaypoint_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // In own-ship mode the from picker is hidden and FromWayPoint ignores its selection,
            // so changes to it are ignored here too.
            if (!this.CalculateFromOwnShipPosition)
            {
                if (this.FromWayPoint != null)
                {
                    this.startTime = this.FromWayPoint.ETA;
                    // Setting the speed fires uiSpeed_ValueChanged, which recomputes the ETA from
                    // the new start time. The speed is then recomputed from the to-point's stored
                    // ETA.
                    this.uiSpeed.Value = (decimal)this.FromWayPoint.ExpectedSpeed;
                }
                if (this.ToWayPoint != null)
                {
                    this.CalculateSpeedGivenETA(this.ToWayPoint.ETA);
                }
            }
        }

        private void toWaypoint_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (CalculateFromOwnShipPosition)
            {
                // In own-ship mode the current speed is kept, and the ETA to the new to-point is
                // recomputed from it.
                var speed = (double)uiSpeed.Value;
                CalculateETAGivenSpeed(speed);
                return;
            }
            if (this.ToWayPoint != null)
            {
                // The control takes the to-point's stored ETA with its handler detached, and the
                // speed is then derived from that ETA once.
                this.uiETA.ValueChanged -= uiETA_ValueChanged;
                this.uiETA.Value = this.ToWayPoint.ETA;
                this.uiETA.ValueChanged += uiETA_ValueChanged;
                this.CalculateSpeedGivenETA(this.ToWayPoint.ETA);
            }
        }

        private void uiETA_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            CalculateSpeedGivenETA(ETA);
        }

        private void uiSpeed_ValueChanged(object sender, RoutedPropertyChangedEventArgs<decimal> e)
        {
            var currentShipSpeed = (double)uiSpeed.Value;
            CalculateETAGivenSpeed(currentShipSpeed);
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            uiSpeed.ValueChanged -= uiSpeed_ValueChanged;
            this.uiETA.ValueChanged -= uiETA_ValueChanged;

            uiFromWaypoint.ComboBox.SelectionChanged -= fromWaypoint_SelectionChanged;
            uiToWaypoint.ComboBox.SelectionChanged -= toWaypoint_SelectionChanged;
        }
    }
}
