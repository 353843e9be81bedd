/*
 * A properties popup for a single route waypoint, bound to the RoutePoint in DataContext. Loaded
 * copies the point's values into the controls, and the buttons switch which sub-panel is shown
 * through HideAllPanels. Once BindValueChanged has been called, edits to the UKC spinners push
 * values into the point and recompute squat through Route.CalcSquat. Unloaded commits every field
 * back, saves the current voyage plan and refreshes the globe layers. ENCManager and
 * GlobeController must be assigned before the panel loads, because Loaded, Unloaded and the hazard
 * and notes handlers dereference them.
 */
using Drasavo.Data.ENC;
using Drasavo.Data.Navigation;
using Drasavo.UI.Controls;
using Drasavo.UI.Utils;
using Drasavo.UI.Utils.ValueConverters;
using Quamero.Media;
using Quamero.SkiaUI.GlobeViewer;
using Quamero.SkiaUI.S57ENCProvider;
using Quamero.SkiaUI.Utils;
using Quamero.SkiaUI.Utils.Adorners;
using Drasavo.Data.VoyagePlan;
using Xceed.Wpf.Toolkit;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Drasavo.UI.Components.PropertiesPanel
{
    /// <summary>
    /// Interaction logic for RoutePointPanel.xaml
    /// </summary>
    public partial class RoutePointPanel : UserControl
    {
        /// <summary>
        /// Backing field for ENCManager; the hazard highlight handlers and Unloaded use it to clear
        /// and mark chart features.
        /// </summary>
        private ENCManager encManager;

        public RoutePointPanel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Cast directly from DataContext, so a DataContext of another type throws
        /// InvalidCastException whenever this is read.
        /// </summary>
        public RoutePoint RoutePoint => (RoutePoint)this.DataContext;

        public ENCManager ENCManager
        {
            get => encManager;
            // Assigning also hands the manager's cell finder to the CellIdNameConverter resource.
            // Assigning null therefore throws, and FindResource throws if that resource key is
            // absent.
            set { encManager = value;
                ((CellIdNameConverter)this.FindResource("CellIdNameConverter")).S57CellFinder = ENCManager.CellFinder;
            }
        }
        /// <summary>
        /// Read by RouteAdorner and by every layer refresh, so it must be set before Loaded runs.
        /// </summary>
        public GlobeController GlobeController { get; set; }
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

            // The designer supplies no RoutePoint, so the data-dependent setup is skipped there.
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                uiPosition.GeogPosition = RoutePoint;

                uiTidalHeight.Value = (decimal)RoutePoint.Tide.Height;
                uiSquat.Text = RoutePoint.Squat.ToString("0.00");
                uiUKC.Text = RoutePoint.UnderKeelClearance.ToString("0.00");

                uiCanalWidth.Value = (decimal)RoutePoint.CanalWidth;
                // The canal width limit is only ever raised, never lowered: with a beam of 32 the
                // coefficient is 256, which replaces a maximum of 200 but leaves a maximum of 300
                // as it is.
                decimal maxCanalWidthCoefficient = (decimal)(PlanOverview.VesselBeam * 8);

                if (maxCanalWidthCoefficient > uiCanalWidth.Maximum)
                {
                    uiCanalWidth.Maximum = maxCanalWidthCoefficient;
                }

                // The height is applied only when the popup exposes a height callback.
                if (QuameroPopup.GetMaxScrollViewerHeight != null)
                {
                    uiScrollviewer.MaxHeight = QuameroPopup.GetMaxScrollViewerHeight();
                }


                // Where is lazy, so the grid re-filters the current plan's annotations on each
                // enumeration, keeping those whose SortingIndex equals this waypoint's Number.
                uiHazardsGrid.ItemsSource = Drasavo.Data.VoyagePlan.VoyagePlan.CurrentPlan.Annotations.Where(a => a.SortingIndex == RoutePoint.Number);
            }
            // This runs outside the design-mode guard. RouteAdorner is null when the viewer has no
            // route support; the toggle then stays off.
            uiHideShowNotes.IsChecked = RouteAdorner?.IsWaypointNotesVisible ?? false;

        }


        /// <summary>
        /// Null when the viewer does not implement IS100GlobeViewerRoute; a null GlobeController
        /// throws here instead.
        /// </summary>
        public RouteAdorner RouteAdorner => (GlobeController.GlobePresenter.GlobeViewer as IS100GlobeViewerRoute)?.RouteAdorner;


        /// <summary>
        /// Not called from Loaded, so the owner must call it to enable live squat updates. Each
        /// call adds another subscription per control, while Unloaded removes one.
        /// </summary>
        public void BindValueChanged()
        {
            this.uiSwell.ValueChanged += ui_ValueChanged;
            this.uiDraft.ValueChanged += ui_ValueChanged;
            this.uiHeel.ValueChanged += ui_ValueChanged;
            this.uiDensity.ValueChanged += ui_ValueChanged;
            this.uiDynamicDensity.ValueChanged += ui_ValueChanged;
            this.uiChartedDepth.ValueChanged += ui_ValueChanged;
            this.uiTidalHeight.ValueChanged += ui_ValueChanged;
            this.uiDisplacement.ValueChanged += ui_ValueChanged;
        }


        /// <summary>
        /// This is the only place where position, radius, tide, fix, engine and note edits are
        /// written back to the RoutePoint.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            this.uiSwell.ValueChanged -= ui_ValueChanged;
            this.uiDraft.ValueChanged -= ui_ValueChanged;
            this.uiHeel.ValueChanged -= ui_ValueChanged;
            this.uiDensity.ValueChanged -= ui_ValueChanged;
            this.uiDynamicDensity.ValueChanged -= ui_ValueChanged;
            this.uiChartedDepth.ValueChanged -= ui_ValueChanged;
            this.uiTidalHeight.ValueChanged -= ui_ValueChanged;
            this.uiDisplacement.ValueChanged -= ui_ValueChanged;


            RoutePoint.Latitude = uiPosition.GeogPosition.Latitude;
            RoutePoint.Longitude = uiPosition.GeogPosition.Longitude;

            RoutePoint.Radius = (double)uiRadius.Value;
            RoutePoint.CrossTrackLimit = (double)uiCrossTrack.Value;

            RoutePoint.Tide.Phase = (TidePhase)uiTidePhase.SelectedItem;
            RoutePoint.Tide.Height = (double)uiTidalHeight.Value;
            RoutePoint.Tide.Direction = (int)uiSet.Value;
            RoutePoint.Tide.Rate = (double)uiRate.Value;

            RoutePoint.ExpectedSpeed = (double)uiExpectedSpeed.Value;
            RoutePoint.ExpectedDraft = (double)uiDraft.Value;
            RoutePoint.ExpectedDisplacement = (double)uiDisplacement.Value;
            RoutePoint.CanalWidth = (double)uiCanalWidth.Value;

            RoutePoint.MinimumChartedDepth = (double)uiChartedDepth.Value;

            RoutePoint.Swell = (double)uiSwell.Value;
            RoutePoint.Heel = (double)uiHeel.Value;
            RoutePoint.Density = (double)uiDensity.Value;
            RoutePoint.DynamicDensity = (double)uiDynamicDensity.Value;

            RoutePoint.Text = uiNote.Text;

            RoutePoint.UKCCalculationType = (UKCCalculationType)uiUKCCalculationType.SelectedItem;
            RoutePoint.UKCCompanyPolicyType = (UKCCompanyPolicyType)uiUKCPolicyType.SelectedItem;

            RoutePoint.FixType1 = (Drasavo.Data.Navigation.FixType)uiFixType1.SelectedItem;
            RoutePoint.FixType2 = (Drasavo.Data.Navigation.FixType)uiFixType2.SelectedItem;
            RoutePoint.EngineState = (EngineState)uiEngineSate.SelectedItem;
            RoutePoint.EngineSpeed = (EngineSpeed)uiEngineSpeed.SelectedItem;
            RoutePoint.CalculationType = (CalculationType)uiCalculationType.SelectedItem;

            // The save runs after every field has been copied, so all edits from this panel are
            // persisted together.
            Drasavo.Data.VoyagePlan.VoyagePlan.CurrentPlan.SaveToDB(true, false);

            // Clears any highlight left by a hazard selection before the layers are redrawn.
            ENCManager.ClearHighlightedOnly();
            GlobeController.GlobePresenter.RefreshLayers();
        }



        private void uiDeleteButton_Click(object sender, RoutedEventArgs e)
        {
            // The leg is flagged invalid and modified before the point is removed from its route.
            RoutePoint.IsLegValidated = false;
            RoutePoint.Modified = true;
            RoutePoint?.Route.Remove(RoutePoint);

            // Closes the hosting popup by walking the StackPanel, Border, QuameroPopup parent
            // chain; if the panel is hosted any other way, the popup stays open.
            if ((((this.Parent as StackPanel)?.Parent as Border)?.Parent as QuameroPopup) is QuameroPopup popup)
                popup.IsOpen = false;
        }




        private void uiEditButton_Click(object sender, RoutedEventArgs e)
        {
            HideAllPanels();
            uiEditPanel.Visibility = Visibility.Visible;
        }

        private void uiUKCButton_Click(object sender, RoutedEventArgs e)
        {
            HideAllPanels();
            uiUKCPanel.Visibility = Visibility.Visible;
        }
        private void uiMoveButton_Click(object sender, RoutedEventArgs e)
        {
            HideAllPanels();
            uiMovePanel.Visibility = Visibility.Visible;
        }
        private void uiHazardsButton_Click(object sender, RoutedEventArgs e)
        {
            HideAllPanels();
            uiHazardsPanel.Visibility = Visibility.Visible;
        }
        private void uiETAButton_Click(object sender, RoutedEventArgs e)
        {
            HideAllPanels();
            uiETAPanel.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Collapses all six sub-panels; each button handler calls this and then shows its own
        /// panel, so at most one is visible at a time.
        /// </summary>
        private void HideAllPanels()
        {
            uiEditPanel.Visibility = Visibility.Collapsed;
            uiUKCPanel.Visibility = Visibility.Collapsed;
            uiMovePanel.Visibility = Visibility.Collapsed;
            uiHazardsPanel.Visibility = Visibility.Collapsed;
            uiDraftPanel.Visibility = Visibility.Collapsed;
            uiETAPanel.Visibility = Visibility.Collapsed;
        }

        private void uiHazardsGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The exact-type check excludes subclasses of AnnotationPoint as well as null
            // selections.
            if (uiHazardsGrid.SelectedItem != null && uiHazardsGrid.SelectedItem.GetType() == typeof(AnnotationPoint))
            {
                var annotationItem = uiHazardsGrid.SelectedItem as AnnotationPoint;

                GlobeController.GlobePresenter.MoveTo(annotationItem);
                HighlightFeature(annotationItem.FeatureID);
            }
        }
        /// <summary>
        /// Clearing first leaves only this feature highlighted; UpdateMarkedFeatures and
        /// RefreshLayers then make the change visible on the globe.
        /// </summary>
        private void HighlightFeature(ulong featureId)
        {
            ENCManager.ClearHighlightedOnly();
            ENCManager.HighlightFeature(featureId);
            ENCManager.UpdateMarkedFeatures();
            GlobeController.GlobePresenter.RefreshLayers();
        }

        /// <summary>
        /// The handler fires on both show and hide but acts only on show, choosing between the
        /// hazard grid and the error text by IsTurnValid.
        /// </summary>
        private void uiHazardsPanel_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (uiHazardsPanel.IsVisible)
            {
                if(RoutePoint.IsTurnValid)
                {
                    uiHazardsError.Visibility = Visibility.Collapsed;
                    uiHazardsGrid.Visibility = Visibility.Visible;
                }
                else
                {
                    uiHazardsError.Visibility = Visibility.Visible;
                    uiHazardsGrid.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Pushes only the UKC-related inputs into the point, recalculates squat on its route, and
        /// displays the resulting squat, UKC and dynamic draft. It is driven by the spinners and
        /// the recalculate button.
        /// </summary>
        private void updateDynamicDraft()
        {
            if (RoutePoint != null)
            {
                RoutePoint.Tide.Height = (double)uiTidalHeight.Value;

                RoutePoint.ExpectedSpeed = (double)uiExpectedSpeed.Value;
                RoutePoint.ExpectedDraft = (double)uiDraft.Value;
                RoutePoint.ExpectedDisplacement = (double)uiDisplacement.Value;
                RoutePoint.CanalWidth = (double)uiCanalWidth.Value;


                RoutePoint.Swell = (double)uiSwell.Value;
                RoutePoint.Heel = (double)uiHeel.Value;

                RoutePoint.MinimumChartedDepth = (double)uiChartedDepth.Value;

                RoutePoint.Density = (double)uiDensity.Value;
                RoutePoint.DynamicDensity = (double)uiDynamicDensity.Value;

                // A cleared combo box leaves the point's previous calculation or policy type
                // unchanged.
                if (uiUKCCalculationType.SelectedItem != null)
                    RoutePoint.UKCCalculationType = (UKCCalculationType)uiUKCCalculationType.SelectedItem;
                if (uiUKCPolicyType.SelectedItem != null)
                    RoutePoint.UKCCompanyPolicyType = (UKCCompanyPolicyType)uiUKCPolicyType.SelectedItem;

                RoutePoint.Route.CalcSquat(RoutePoint);

                uiSquat.Text = RoutePoint.Squat.ToString("0.00");
                uiUKC.Text = RoutePoint.UnderKeelClearance.ToString("0.00");

                // The same dynamic draft value is shown in two places on the panel.
                uiDynamicDraft.Text = uiDynamicDraft2.Text = RoutePoint.DynamicDraft.ToString("0.00");
                uiSquatText.Text = RoutePoint.Squat.ToString("0.00");
            }
        }

        private void uiRecalculateSquat_Click(object sender, RoutedEventArgs e)
        {
            updateDynamicDraft();
        }

        private void uiDraftButton_Click(object sender, RoutedEventArgs e)
        {
            HideAllPanels();
            uiDraftPanel.Visibility = Visibility.Visible;
        }

        private void ui_ValueChanged(object sender, RoutedPropertyChangedEventArgs<Decimal> e)
        {
            updateDynamicDraft();
        }

        /// <summary>
        /// -1 means no pending speed; a positive value is the speed computed from the ETA picker
        /// and waiting to be applied.
        /// </summary>
        private double adjustedSpeed = -1;

        private void uiAdjustSpeedButton_Click(object sender, RoutedEventArgs e)
        {
            // Only a positive pending speed is applied. It is then reset to -1, so a second click
            // does nothing until a new ETA is chosen.
            if (adjustedSpeed > 0)
            {
                if (uiUpdateAllSpeed.IsChecked == true)
                {
                    var routePoints = RoutePoint.Route.RoutePoints.ToArray();
                    // Number is 1-based, so the points below index Number - 1 are those before
                    // this waypoint: each holds the speed of the leg after it, every leg before
                    // this waypoint.
                    for (int i = 0; i < RoutePoint.Number - 1; i++)
                    {
                        routePoints[i].ExpectedSpeed = adjustedSpeed;
                    }
                }
                else
                {
                    // The previous point holds the speed of the leg that ends at this waypoint.
                    RoutePoint.PreviousRoutePoint.ExpectedSpeed = adjustedSpeed;
                }
                adjustedSpeed = -1;
            }
        }

        private void uiETAPicker_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // Number 1 has no earlier leg to re-time, and a cleared picker gives no ETA, so any
            // pending speed is cleared.
            if(RoutePoint.Number == 1 || this.uiETAPicker.Value == null)
            {
                this.uiAdjustedSpeed.Text = "---";
                this.adjustedSpeed = -1;
                return;
            }
            // The start of the span being re-timed: the route's first point when all speeds are
            // updated, otherwise the previous point.
            RoutePoint routePoint;

            if (uiUpdateAllSpeed.IsChecked == true)
            {
                routePoint = RoutePoint.Route.RoutePoints.FirstOrDefault();
            }
            else
            {
                routePoint = RoutePoint.PreviousRoutePoint;
            }
            if (routePoint != null)
            {
                var etaEnd = routePoint.ETA;
                var etaStart = this.uiETAPicker.Value.Value;

                var diff = etaStart.Subtract(etaEnd);
                // Seconds are dropped: a difference of 1 day 2 h 30 min 40 s gives 24 + 2 + 0.5 =
                // 26.5 hours.
                var dt = diff.Hours + (diff.Days * 24) + ((double)diff.Minutes / 60);

                // The distance from the start point to this waypoint: 120 nm to go at the start
                // minus 90 nm here gives 30 nm, which over 2.5 h is 12 knots, shown as "12.0Kts".
                var ds = routePoint.TotalDistToGo - RoutePoint.TotalDistToGo;

                // A chosen ETA that is not after the start point's ETA shows the error text, and
                // adjustedSpeed is left as it was.
                if (dt > 0)
                {
                    this.adjustedSpeed = ds / dt;
                    this.uiAdjustedSpeed.Text = $"{this.adjustedSpeed:00.0}Kts";
                }
                else
                {
                    this.uiAdjustedSpeed.Text = "Error: Invalid configuration";
                }
            }
            else
            {
                this.uiAdjustedSpeed.Text = "---";
                this.adjustedSpeed = -1;
            }
        }

        private void uiUpdateAllSpeed_Click(object sender, RoutedEventArgs e)
        {
            // The handler reads neither argument, so null is passed; it recomputes the pending
            // speed for the newly chosen scope.
            uiETAPicker_ValueChanged(sender, null);
        }

        /// <summary>
        /// Flips the adorner's notes flag and redraws; it does nothing when the viewer has no route
        /// adorner.
        /// </summary>
        private void uiHideShowNotes_Click(object sender, RoutedEventArgs e)
        {
            if (RouteAdorner != null)
            {
                RouteAdorner.IsWaypointNotesVisible = !RouteAdorner.IsWaypointNotesVisible;
                GlobeController.GlobePresenter.RefreshLayers();
            }
        }
    }
}
