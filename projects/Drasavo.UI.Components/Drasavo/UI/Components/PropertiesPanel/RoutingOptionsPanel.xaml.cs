/*
 * Lets the user mark routing options as open or closed, choose a route processing method, and then
 * generate the main route of the current voyage plan. The constructor binds the option grid, the
 * ECA toggle and the method list, and the combo box handler keeps the selected method in a field.
 * The run button shows a busy state; FindRoute then builds a RouteQuery from the closed options
 * and the method and hands it to RouteGenerator, and the busy state is cleared afterwards.
 */
using Drasavo.Data.General;
using Drasavo.Data.Navigation;
using Drasavo.Data.VoyagePlan;
using Drasavo.RoutingDB;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Drasavo.UI.Utils;

namespace Drasavo.UI.Components.PropertiesPanel
{
    /// <summary>
    /// Interaction logic for RoutingOptionsPanel.xaml
    /// </summary>
    public partial class RoutingOptionsPanel : UserControl
    {
        #region Non-Public Members
        /// <summary>
        /// Updated only by the selection handler, which is attached after Auto is selected in the
        /// constructor. Until the user changes the selection, this field holds the enum's default
        /// value.
        /// </summary>
        private RouteQueryProcessingOption routingOption;
        private IEnumerable<RoutingOptionDisplay> options;
        private VoyagePlan voyagePlan;
        #endregion

        #region Constructors
        public RoutingOptionsPanel(VoyagePlan voyagePlan, IEnumerable<RoutingOptionDisplay> options)
            :
            base()
        {
            InitializeComponent();
            this.voyagePlan = voyagePlan;
            this.options = options;

            uiCheckListGrid.ItemsSource = this.options;
            // The ECA toggle binds to the application configuration rather than to this panel.
            uitoggleEcaZone.DataContext = AppConfig.Current;

            this.uiRoutingMethod.ConfigureItemsSourceBinding(System.Enum.GetValues(typeof(RouteQueryProcessingOption)), System.Windows.Data.BindingMode.OneWay);
            this.uiRoutingMethod.ComboBox.SelectedItem = RouteQueryProcessingOption.Auto;
            this.uiRoutingMethod.ComboBox.SelectionChanged += RouteMethodComboBox_SelectionChanged;
        }
        #endregion

        #region Event Handlers

        private void RouteMethodComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            routingOption = (RouteQueryProcessingOption)uiRoutingMethod.ComboBox.SelectedItem;
        }

        private void uiRunRouteGeneration_Click(object sender, RoutedEventArgs e)
        {
            ShowBusyIndicator();
            // FindRoute runs on the UI thread through the dispatcher, after a half-second pause on
            // a pool thread that gives the busy state set above a chance to be drawn first. The
            // continuation runs off the UI thread, which is why HideBusyIndicator goes back
            // through the dispatcher.
            Task.Run(() =>
            {
                System.Threading.Thread.Sleep(500);
                Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                {
                    FindRoute();
                }));
                ;
            }).ContinueWith((x) =>
            {
                HideBusyIndicator();
            });

        }

        private void FindRoute()
        {


            try
            {
                //Create a list with the closed options
                string ClosedList = "";
                // Builds a comma-separated list of the identifiers of options whose IsOpen is
                // false; for example, closed A and C give "A,C". With none closed, the list stays
                // empty.
                foreach (RoutingOptionDisplay wp in options)
                {
                    if (!wp.IsOpen)
                    {
                        if (!string.IsNullOrEmpty(ClosedList))
                            ClosedList += ",";
                        ClosedList += wp.Identifier;
                    }
                }

                //Create the query
                var query = new RouteQuery();
                query.ClosedList = ClosedList;
                query.ProcessingOption = routingOption;


                // Generation runs only when both the departure and destination ports are set;
                // otherwise the click does nothing beyond showing the busy indicator. The route
                // generated is the first non-alternative route of VoyagePlan.CurrentPlan, not the
                // plan passed to the constructor, and its description is built from the two port
                // names. Any failure goes to ExceptionHandler.
                if (VoyagePlan.CurrentPlan.PlanOverview.DestinationPort != null && VoyagePlan.CurrentPlan.PlanOverview.DeparturePort != null)
                    try
                    {
                        //Retrieve the route and generate it
                        Route route = VoyagePlan.CurrentPlan.AllRoutes.Where(x => !x.IsAlternative).FirstOrDefault();
                        RouteGenerator.GenerateRoute(route, query);
                        route.Description = VoyagePlan.CurrentPlan.PlanOverview.DeparturePort.Name + " to  " + VoyagePlan.CurrentPlan.PlanOverview.DestinationPort.Name;

                    }
                    catch (Exception e) { new ExceptionHandler(e); }
            }
            catch (Exception e)
            {
                new ExceptionHandler(e);
            }
        }

        private void HideBusyIndicator()
        {
            Dispatcher.BeginInvoke((System.Action)(() =>
            {
                this.lblRoutingBusy.Content = "";
                this.uiRunRouteGeneration.Visibility = Visibility.Visible;
                this.uiRouteBusy.Visibility = Visibility.Hidden;
            }));
        }

        private void ShowBusyIndicator()
        {
            // Swaps the run button for an indeterminate progress indicator until HideBusyIndicator
            // restores it.
            this.lblRoutingBusy.Content = "Please wait...";
            this.uiRouteBusy.Visibility = Visibility.Visible;
            this.uiRunRouteGeneration.Visibility = Visibility.Hidden;
            uiRouteBusy.IsIndeterminate = true;
        }
        #endregion
    }
}
