/*
 * Provides a properties panel that lists the voyage plan's routes in a grid and lets the user
 * select, delete, clear, rename, promote, transfer, export, import and auto-generate routes. Every
 * action works on the RouteAdorner's AllRoutes collection and on VoyagePlan.CurrentPlan, and most
 * of them save the plan to the database afterwards. Handlers that change the selected route call
 * OnRouteChanging before the change and OnRouteChanged after it. The grid is bound to AllRoutes
 * when the panel loads, and it is refreshed through AllRoutes.OnUpdate only while the panel stays
 * loaded.
 */
using Drasavo.Data.General;
using Drasavo.IO.NMEA.Exec;
using Drasavo.RoutingDB;
using Drasavo.UI.Components;
using Drasavo.UI.Utils;
using Drasavo.UI.Utils.Popups;
using Drasavo.Web.Client;
using Quamero.Data.IHO;
using Quamero.SkiaUI.Utils.Adorners;
using Drasavo.Data.Navigation;
using Drasavo.Data.Utils;
using Drasavo.UI.Utils.LayerProviders;
using Drasavo.Data.VoyagePlan;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Drasavo.UI.Components.PropertiesPanel
{
    /// <summary>
    /// Interaction logic for RoutePanel.xaml
    /// </summary>
    public partial class RoutePanel : UserControl
    {
        /// <summary>
        /// Shared by the transfer and export handlers, and re-read from the grid's selected item
        /// each time either one runs.
        /// </summary>
        Route currentRoute;

        /// <summary>
        /// Plain delegates, not events; callers assign them directly, and each handler checks them
        /// for null before invoking them.
        /// </summary>
        public Action OnRouteChanging;
        public Action OnRouteChanged;

        global::Quamero.SkiaUI.Utils.Adorners.RouteAdorner routeAdorner;

        public RoutePanel(global::Quamero.SkiaUI.Utils.Adorners.RouteAdorner routeAdorner)
        {
            this.InitializeComponent();
            this.routeAdorner = routeAdorner;
        }

        public global::Quamero.SkiaUI.Utils.Adorners.RouteAdorner RouteAdorner { get { return this.routeAdorner;}}

        /// <summary>
        /// Bubbling event raised just before the delete and clear confirmation prompts and before
        /// the missing-USB message, so ancestor elements can react before a modal popup appears.
        /// </summary>
        public static readonly RoutedEvent RouteDeletingEvent = EventManager.RegisterRoutedEvent("RouteDeletingEvent", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(RoutePanel));

        public event RoutedEventHandler RouteDeleting
        {
            add { this.AddHandler(RoutePanel.RouteDeletingEvent, value); }
            remove { this.RemoveHandler(RoutePanel.RouteDeletingEvent, value); }
        }
           
        /// <summary>
        /// Deletes the route bound to the clicked button's row, not the grid selection, so the
        /// button's DataContext must be a Route.
        /// </summary>
        private void uiDeleteButton_Click(object sender, RoutedEventArgs e)
        {
            this.RaiseEvent(new RoutedEventArgs(RouteDeletingEvent));
      
            if (Drasavo.UI.Utils.Popups.MessageBox.Show("This action will delete the route and cannot be reversed.  Are you sure? ", "", MessageBoxButton.YesNoCancel, MessageBoxImage.None, MessageBoxResult.None) == MessageBoxResult.Yes)
            {             
                Route route = (sender as Button).DataContext as Route;
                if (route.IsPrimary)
                {
                    //we are deleting primary route, clear validation
                    VoyagePlan.CurrentPlan.ClearValidation();
                }
                // Recorded before removal because the route is cleared below. A true value means a
                // non-alternative route is being deleted and another route must be promoted.
                bool wasChanged = !route.IsAlternative;
                this.RouteAdorner.AllRoutes.Remove(route);
                if (VoyagePlan.CurrentPlan != null)
                {
                    VoyagePlan.CurrentPlan.NotifyRouteDelete(route.UniqueID);
                }   
                route.Clear();

                // The adorner must always hold at least one route, so deleting the last one
                // replaces it with a fresh route that gets a generated description and plan
                // defaults.
                if (this.RouteAdorner.AllRoutes.Count() == 0)
                {
                    Route newRoute = new Route(Drasavo.Data.VoyagePlan.VoyagePlan.GetMinDepthAnnotationPoint);
                    this.RouteAdorner.AllRoutes.AddRoute(newRoute);
                    newRoute.Description = newRoute.CreateDescription();
                    VoyagePlan.CurrentPlan.SetDefaults(newRoute);
                }
                else if (wasChanged)
                {
                    // With at least one route left, the first remaining route becomes the
                    // non-alternative one. For example, deleting the main route of three promotes
                    // whichever route is now first.
                    Route firstRoute = this.RouteAdorner.AllRoutes.FirstOrDefault();
                    firstRoute.IsAlternative = false;
                    VoyagePlan.CurrentPlan.SetDefaults(firstRoute);
                }

                // The plan is saved only after the route list is fixed up, so the stored plan
                // never lacks a non-alternative route.
                VoyagePlan.CurrentPlan.SaveToDB(true);

                if (OnRouteChanging != null)
                {
                    OnRouteChanging();
                }

                // Selection moves to the first route, and the change is wrapped in the
                // changing/changed callbacks like every other selection change.
                this.RouteAdorner.AllRoutes.SelectedRoute = this.RouteAdorner.AllRoutes.FirstOrDefault();

                if (OnRouteChanged != null)
                {
                    OnRouteChanged();
                }
            }
        }

        /// <summary>
        /// Makes the adorner's selected route the non-alternative one. Validation is cleared first
        /// because it belongs to the old main route, and InvalidateVisual redraws the adorner so
        /// the new main route is shown.
        /// </summary>
        private void uiMainRouteButton_Click(object sender, RoutedEventArgs e)
        {   
            //we are changing primary route, clear validation
            VoyagePlan.CurrentPlan.ClearValidation();

            this.RouteAdorner.AllRoutes.SelectedRoute.IsAlternative = false;     
            VoyagePlan.CurrentPlan.SaveToDB();

            this.RouteAdorner.InvalidateVisual();
        }

        private void uiTransferButton_Click(object sender, RoutedEventArgs e)
        {
            // Saves before sending so the stored plan matches what goes to the device. The send is
            // skipped when no route is selected or no transfer device exists.
            VoyagePlan.CurrentPlan.SaveToDB(true);
            currentRoute = this.uiRoutesGrid.SelectedItem as Route;
            if (currentRoute != null && RouteTransferDevice.TheRouteTransferDevice != null)
            {   
                RouteTransferDevice.TheRouteTransferDevice.Send(VoyagePlan.CurrentPlan, currentRoute);   
            }
        }

        private void uiClearButton_Click(object sender, RoutedEventArgs e)
        {
            this.RaiseEvent(new RoutedEventArgs(RouteDeletingEvent));

            if (Drasavo.UI.Utils.Popups.MessageBox.Show("This action will clear all the routes from the current plan.  Are you sure? ", "", MessageBoxButton.YesNoCancel, MessageBoxImage.None, MessageBoxResult.None) == MessageBoxResult.Yes)
            {
                // OnRouteChanging runs before the collection is emptied so listeners see the old
                // routes one last time.
                if (OnRouteChanging != null)
                {
                    OnRouteChanging();
                }

                this.RouteAdorner.AllRoutes.Clear();
                // A single empty route is added back at once so the collection is never left
                // empty, matching the delete path.
                this.RouteAdorner.AllRoutes.AddRoute(new Route(Drasavo.Data.VoyagePlan.VoyagePlan.GetMinDepthAnnotationPoint));
                VoyagePlan.CurrentPlan.SaveToDB();

                if (this.RouteAdorner.AllRoutes != null)
                {
                    this.uiRoutesGrid.SelectedItem = this.RouteAdorner.AllRoutes.MainRoute;
                }

                if (OnRouteChanged != null)
                {
                    OnRouteChanged();
                }
            }
        }

        private void uiRoutesGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A null selection, which can happen while the grid's items are being refreshed or
            // replaced, is ignored so the adorner keeps its current selected route.
            if (this.uiRoutesGrid.SelectedItem != null)
            {
                if (OnRouteChanging != null)
                {
                    OnRouteChanging();
                }

                this.RouteAdorner.AllRoutes.SelectedRoute = this.uiRoutesGrid.SelectedItem as Route;

                if (OnRouteChanged != null)
                {
                    OnRouteChanged();
                }
            }
        }

        private void uiRenameButton_Click(object sender, RoutedEventArgs e)
        {
            // Locates the Description column by its header text and uses its DisplayIndex. GetCell
            // indexes cells in display order, so this still works after the user reorders columns.
            var index = this.uiRoutesGrid.Columns.Where(x => x.Header.ToString() == "Description").FirstOrDefault().DisplayIndex;

            var cell = GetCell(this.uiRoutesGrid.SelectedIndex, index);
            if (cell != null)
            {
                // The on-screen keyboard is launched before the cell enters edit mode.
                // TextBox_LostFocus closes it again.
                if (AppConfig.Current.PopupKeyboardEnabled)
                {
                    Drasavo.UI.Utils.KeyBoard.Launch(null);
                }
                cell.Focus();
                cell.IsEditing = true;
            }
        }

        /// <summary>
        /// Returns the cell at a row index and a display column index, or null when the row
        /// container cannot be produced. Under virtualization the cell may not exist yet, so it is
        /// scrolled into view and looked up once more.
        /// </summary>
        public DataGridCell GetCell(int row, int column)
        {
            DataGridRow rowContainer = this.GetRow(row);

            if (rowContainer != null)
            {
                DataGridCellsPresenter presenter = GetVisualChild<DataGridCellsPresenter>(rowContainer);

                // try to get the cell but it may possibly be virtualized
                DataGridCell cell = (DataGridCell)(presenter.ItemContainerGenerator.ContainerFromIndex(column));
                if (cell == null)
                {
                    // now try to bring into view and retreive the cell
                    this.uiRoutesGrid.ScrollIntoView(rowContainer, this.uiRoutesGrid.Columns[column]);

                    cell = (DataGridCell)(presenter.ItemContainerGenerator.ContainerFromIndex(column));
                }
                return cell;
            }
            return null;
        }

        /// <summary>
        /// Tries the row container, and if it is null because of virtualization, scrolls the item
        /// into view and tries once more. The index must be a valid position in the grid's Items,
        /// or the lookup through Items throws.
        /// </summary>
        public DataGridRow GetRow(int index)
        {
            DataGridRow row = (DataGridRow)this.uiRoutesGrid.ItemContainerGenerator.ContainerFromIndex(index);
            if (row == null)
            {
                // may be virtualized, bring into view and try again
                this.uiRoutesGrid.ScrollIntoView(this.uiRoutesGrid.Items[index]);

                row = (DataGridRow)this.uiRoutesGrid.ItemContainerGenerator.ContainerFromIndex(index);
            }
            return row;
        }

        /// <summary>
        /// Depth-first search of the visual tree that returns the first descendant of type T found
        /// in child order, or null when there is none. The parent itself is never tested.
        /// </summary>
        static T GetVisualChild<T>(Visual parent) where T : Visual
        {
            T child = default(T);

            int numVisuals = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < numVisuals; i++)
            {
                Visual v = (Visual)VisualTreeHelper.GetChild(parent, i);
                child = v as T;
                if (child == null)
                {
                    child = GetVisualChild<T>(v);
                }
                if (child != null)
                {
                    break;
                }
            }

            return child;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {   
            // Binds the grid to the route collection. It then selects the adorner's selected
            // route, or the main route when nothing is selected, which also runs the selection
            // handler and its callbacks.
            this.uiRoutesGrid.DataContext = this.RouteAdorner.AllRoutes;

            if (this.RouteAdorner.AllRoutes != null)
            {
                if (this.RouteAdorner.AllRoutes.SelectedRoute != null)
                {
                    this.uiRoutesGrid.SelectedItem = this.RouteAdorner.AllRoutes.SelectedRoute;
                }
                else
                {            
                    this.uiRoutesGrid.SelectedItem = this.RouteAdorner.AllRoutes.MainRoute;

                }
            }

            // Paired with the unsubscription in UserControl_Unloaded, so repeated load and unload
            // cycles keep at most one handler attached.
            this.RouteAdorner.AllRoutes.OnUpdate += this.OnUpdate; 
        }

        private void OnUpdate()
        {   
            // Rebuilds the grid rows from the collection, so edits that the collection reports
            // only through OnUpdate become visible.
            this.uiRoutesGrid.Items.Refresh();
        }
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            this.RouteAdorner.AllRoutes.OnUpdate -= this.OnUpdate;
            this.uiGenerateRoutePanel.Visibility = AppConfig.Current.IsA2BEnabled ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Runs when the description editor loses focus. It closes the on-screen keyboard and
        /// reports a route change so listeners pick up the new description.
        /// </summary>
        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {   
            Drasavo.UI.Utils.KeyBoard.Kill();

            if (OnRouteChanged != null)
            {
                OnRouteChanged();
            }
        }

        private void uiExportButton_Click(object sender, RoutedEventArgs e)
        {
            // With no removable drive detected, the user is told and the popup is not opened.
            // Otherwise the export itself happens only when a drive is picked in the popup.
            if (this.uiDriveSelector.DriveCount == 0)
            {
                this.RaiseEvent(new RoutedEventArgs(RouteDeletingEvent));

                Drasavo.UI.Utils.Popups.MessageBox.Show("Cannot detect any USB devices.  Please insert a USB device to export the route RTZ file.", "", MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.None);
                return;
            }

            this.SavePopup.PlacementTarget = sender as FrameworkElement;
            this.SavePopup.IsOpen = true;
        }

        private void uiDriveSelector_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Picking a drive performs the whole export: it creates a dated folder on the drive,
            // then writes an RTZ file, a zipped copy of that file and a CSV file for the selected
            // route.
            if (this.uiDriveSelector.SelectedDrive != null)
            {
                // Slashes in the short date are replaced so the date is not split into nested
                // folders; e.g. 3/14/2024 becomes QUAMERORouteExport_3_14_2024.
                string saveFolder = System.IO.Path.Combine(this.uiDriveSelector.SelectedDrive.Name,
                    string.Format("QUAMERORouteExport_{0}", DateTime.Now.ToShortDateString().Replace("/", "_")));

                // The folder is created before the route check, so it can exist even when no route
                // is selected and nothing is written.
                if (!Directory.Exists(saveFolder))
                {
                    Directory.CreateDirectory(saveFolder);
                }

                currentRoute = this.uiRoutesGrid.SelectedItem as Route;
                if (currentRoute == null)
                {
                    return;
                }
                // Slashes and colons are removed from the plan name, and colons from the time,
                // e.g. 10:45 AM becomes "1045 AM"; characters not allowed in file names are
                // replaced with underscores in the route description.
                string exportPath = System.IO.Path.Combine(saveFolder,
                        string.Format("{0}_{1}_{2}.rtz", VoyagePlan.CurrentPlan.Name.Replace("/", "").Replace(":", ""),
                                                        string.Join("_", (currentRoute.Description ?? string.Empty).Split(System.IO.Path.GetInvalidFileNameChars())),
                                                        DateTime.Now.ToShortTimeString().Replace(":", "")));

                string exportZipPath = exportPath.Replace(".rtz", ".rtzp");
                string exportCSVPath = exportPath.Replace(".rtz", ".csv");

                int stratWayPointIndex = 0;

                // When the configuration asks exports to start at 0, the writer receives -1 as its
                // starting waypoint index instead of 0.
                if (AppConfig.Current.RouteExportStartAt0)
                {
                    stratWayPointIndex = -1;
                }

                RTZWriter x = new RTZWriter(stratWayPointIndex);
                x.ConvertToXML(exportPath, VoyagePlan.CurrentPlan, currentRoute, 0, 0);
                // The zip is written in the same folder and contains only the RTZ file just
                // produced.
                var zc = new ZipController(saveFolder);
                zc.Zip(new List<string> { exportPath }, exportZipPath);
                Drasavo.Data.VoyagePlan.VoyagePlan.ExportCSVfile(exportCSVPath, currentRoute);
                this.SavePopup.IsOpen = false;
                Drasavo.UI.Utils.Popups.MessageBox.Show(string.Format("Route file successfully saved to {0}", saveFolder), "", MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.None);
            }
        }

        private void UiImportButton_Click(object sender, RoutedEventArgs e)
        {   
            // Refreshes the explorer before showing it so the file list reflects the drives and
            // files present now.
            this.uiFileExplorer.RefreshData();
            this.ImportRoutePopup.IsOpen = true;
        }

        private void uiFileExplorer_FileExplorerOpen(object sender, RoutedEventArgs e)
        {
            // Closes the popup before the confirmation box appears. The import then goes into the
            // grid's selected route only if the chosen path exists and the user answers Yes.
            this.ImportRoutePopup.IsOpen = false;

            string path = this.uiFileExplorer.SelectedPath;

            if (!string.IsNullOrEmpty(path) && File.Exists(path))
            {
                if (Drasavo.UI.Utils.Popups.MessageBox.Show("Importing this file will clear the existing route and replace it with the imported route.  Are you sure you want to continue?",
                    "Import Route Confirmation", MessageBoxButton.YesNoCancel, MessageBoxImage.None, MessageBoxResult.None) == MessageBoxResult.Yes)
                {
                    ImportRouteFile(path, this.uiRoutesGrid.SelectedItem as Route);
                }
            }
        }

        private void uiFileExplorer_FileExplorerClosed(object sender, RoutedEventArgs e)
        {
            this.ImportRoutePopup.IsOpen = false;
        }

        /// <summary>
        /// Dispatches on the file extension, which is matched case-sensitively. Any other
        /// extension, including upper-case variants, does nothing. RTZ files go through a static
        /// VoyagePlan method, while RTN and CSV files go through the current plan. Any exception is
        /// passed to ExceptionHandler instead of propagating to the UI.
        /// </summary>
        private void ImportRouteFile(string fileName, Route route)
        {
            FileInfo fileInfo = new FileInfo(fileName);
            try
            {
                switch (fileInfo.Extension)
                {
                    case ".rtz":
                        VoyagePlan.ImportRTZFile(fileName, route);
                        break;
                    case ".rtn":
                        VoyagePlan.CurrentPlan.ImportRTNFile(fileName, route);
                        break;
                    case ".csv":
                        VoyagePlan.CurrentPlan.ImportCSVFile(fileName, route);
                        break;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler exh = new ExceptionHandler(ex);

            }
        }

        private void uiGenerateRoute_Click(object sender, RoutedEventArgs e)
        {

            var listPorts = PortLayerProvider.Current.LookUp;
            string departurePortName = this.uiDeparturePort.uiAutoComplete.Text;
            string arrivalPortName = this.uiArrivalPort.uiAutoComplete.Text;
          
            // Port names are matched against the port layer without regard to case. Generation
            // proceeds only when both names resolve to different ports.
            var departurePortInfo = listPorts.FirstOrDefault(p => departurePortName.Equals(p.Name, StringComparison.OrdinalIgnoreCase));
            var arrivalPortInfo = listPorts.FirstOrDefault(p => arrivalPortName.Equals(p.Name, StringComparison.OrdinalIgnoreCase));
            if (departurePortInfo != null
                && arrivalPortInfo != null
                && arrivalPortInfo != departurePortInfo)
            {
                GeogPosition departurePosition = PortLayerProvider.Current.GetPortPosition(departurePortInfo);
                GeogPosition arrivalPosition = PortLayerProvider.Current.GetPortPosition(arrivalPortInfo);
                var route = VoyagePlan.CurrentPlan.AllRoutes.LastOrDefault();
                // Decided before generation: if the last route already has more than two entries,
                // the generated route is added to the plan as a new route. For example, a last
                // route of two entries leads to no AddRoute call.
                bool appendNew =  route.Count > 2;                
                route = RouteGenerator.AddRoute(departurePosition, arrivalPosition, route);
                if(appendNew)
                {
                    VoyagePlan.CurrentPlan.AllRoutes.AddRoute(route);
                }
                
                if(!string.IsNullOrEmpty(arrivalPortName) || !string.IsNullOrEmpty(departurePortName))
                    route.Description = departurePortName + " to " + arrivalPortName;

                // The arrival port becomes the next departure and the arrival box is emptied, so
                // the next leg can be generated by entering only a new destination.
                this.uiDeparturePort.uiAutoComplete.Text = arrivalPortName;
                this.uiArrivalPort.uiAutoComplete.Text = string.Empty;
            }
        }
    }
}
