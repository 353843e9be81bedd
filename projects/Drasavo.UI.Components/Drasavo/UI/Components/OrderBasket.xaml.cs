/*
 * Implements an order basket panel: a grid bound to the shared order in AppConfig.Current.Order,
 * with buttons to clear it, send it through OEMClient, remove single items and export it to a
 * removable drive, plus a duration combo that sets an item's quantity. Every change to the order
 * is written back with SaveOrder. Each item is matched either to an ENC through SQLDBManager or to
 * a publication in the product catalogue, and HighlightOrderItems redraws both map layers with all
 * basket items and the selected ones. Grid selection and map selection are kept in step both ways:
 * grid selection changes redraw the map, and the globe presenter's DisplayGISItemProperties event
 * rewrites the grid selection. ENCBordersLayerProvider and SQLDBManager must be set before the
 * control loads, since Loaded uses them at once.
 */
using Microsoft.Win32;
using System;
using System.Windows;
using System.Windows.Controls;
using Drasavo.UI.Controls;
using System.Linq;
using Drasavo.UI.Utils;
using System.Xml.Linq;
using System.Collections.Generic;
using Drasavo.IO.Spatial;
using Drasavo.Data.ENC;
using System.Windows.Input;
using Drasavo.Data.ENC.SQLDB;
using XMLtoSHP;
using Drasavo.Data.General;
using Drasavo.UI.Utils.LayerProviders;
using Quamero.SkiaUI.GlobeViewer;
using Quamero.SkiaUI.S57ENCProvider;
using System.IO;
using Drasavo.Data.ENC.OEMProcesses;
using Drasavo.Web.Client;
using Drasavo.UI.Utils.Popups;
using System.Net.Http;
using Drasavo.OEM.DataModel;

namespace Drasavo.UI.Components
{
    /// <summary>
    /// Interaction logic for OrderBasket.xaml
    /// </summary>
    public partial class OrderBasket : UserControl
    {
        /// <summary>
        /// Invoked to dismiss the basket after clearing, exporting, or finding nothing to export;
        /// it is called without a null check, so it must be assigned before those buttons are used.
        /// </summary>
        public Action Close;

        /// <summary>
        /// Supplies the globe viewer and the ENC border layer; Loaded, Unloaded and the lazily
        /// built publications layer all dereference it.
        /// </summary>
        public ENCBordersLayerProvider ENCBordersLayerProvider { get; set; }

        private DigitalPublicationsLayerProvider digitalPublicationsLayerProvider;
        /// <summary>
        /// Built on first access on the ENC provider's globe viewer, with its layers added only at
        /// that moment; later reads return the same instance.
        /// </summary>
        public DigitalPublicationsLayerProvider DigitalPublicationsLayerProvider
        {
            get
            {
                if (digitalPublicationsLayerProvider == null)
                {
                    digitalPublicationsLayerProvider = new DigitalPublicationsLayerProvider(ENCBordersLayerProvider.GlobeViewer);
                    digitalPublicationsLayerProvider.GlobeViewer = ENCBordersLayerProvider.GlobeViewer;
                    digitalPublicationsLayerProvider.AddLayers();
                }
                return digitalPublicationsLayerProvider;
            }
        }

        /// <summary>
        /// Resolves an order item's ENCId to an ENC; highlighting calls it for every basket item on
        /// each redraw.
        /// </summary>
        public AbstractSQLDBManager SQLDBManager { get; set; }

        private BELRITIAProductCatalogueManager belritiaProductCatalogueManager;
        /// <summary>
        /// Caches the shared catalogue instance on first read; its publications are matched to
        /// order items by ShortName.
        /// </summary>
        public BELRITIAProductCatalogueManager BELRITIAProductCatalogueManager
        {
            get
            {
                if (belritiaProductCatalogueManager == null)
                {
                    belritiaProductCatalogueManager = BELRITIAProductCatalogueManager.TheBELRITIAProductCatalogueManager;
                }
                return belritiaProductCatalogueManager;
            }
        }

        public OrderBasket()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Clear order basket button click event. 
        /// </summary>
        /// <param name="sender">Object that raise this event.</param>
        /// <param name="e">The event data.</param>
        private void uiClearButton_Click(object sender, RoutedEventArgs e)
        {
            // Empties the order, then restores machine and vessel identification so the empty
            // order still says where it comes from; IMONumber is left unset when the configuration
            // has none.
            AppConfig.Current.Order.Clear();
            AppConfig.Current.Order.SystemID = MachineInfo.MachineGUID;
            AppConfig.Current.Order.VesselName = AppConfig.Current.VesselName;
            if (AppConfig.Current.IMONumber != null)
            {
                AppConfig.Current.Order.IMONumber = AppConfig.Current.IMONumber.ToString();
            }
            // Saved before the grid refresh; the grid still views the same Items collection, so a
            // refresh is enough to show it empty.
            AppConfig.Current.SaveOrder();

            uiBasketGrid.Items.Refresh();

            Close();
        }

        /// <summary>
        /// Send order to server button click event.
        /// </summary>
        /// <param name="sender">Object that raise this event.</param>
        /// <param name="e">The event data.</param>
        private void uiSendButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // SendAsync returns void and is not awaited, so this handler returns as soon as
                // the send reaches its first await.
                SendAsync();
            }
            catch (Exception ex)
            {
                ExceptionHandler logic = new ExceptionHandler(ex);
            }      
        }

        /// <summary>
        /// Send data to server async.
        /// </summary>
        private async void SendAsync()
        {
            // When no network interface is available nothing is sent and no status text is shown.
            if (System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable())
            {
                // A new client is built for each send from the configured endpoint, the default
                // credentials and the root data folder.
                OEMClient client = new OEMClient(AppConfig.Current.OEMWebAPI, OEMClient.DefaultUserName, OEMClient.DefaultPassword, AppConfig.Current.RootDataFolder);
                var response = await client.SendOrder(AppConfig.Current.Order);

                // The voyage plan send is started without being awaited, so its outcome has no
                // effect on the status shown below.
                if (AppConfig.Current.IsAutomaticStatusReportsEnabled)
                    client.SendVoyagePlan();

                String status = string.Empty;
                // Only a non-null response with a 2xx status counts as success; the order is then
                // reset and saved the same way as the Clear button does.
                if (response != null && response.IsSuccessStatusCode)
                {
                    status = "Order Sent";
                    AppConfig.Current.Order.Clear();
                    AppConfig.Current.Order.SystemID = MachineInfo.MachineGUID;
                    AppConfig.Current.Order.VesselName = AppConfig.Current.VesselName;
                    if (AppConfig.Current.IMONumber != null)
                    {
                        AppConfig.Current.Order.IMONumber = AppConfig.Current.IMONumber.ToString();
                    }
                    AppConfig.Current.SaveOrder();
                }
                else
                {
                    // On failure the order is kept as it is; the message carries the reason
                    // phrase, for example "Send order failed..  Error = Unauthorized", or "null
                    // response" when nothing came back.
                    string error = "null response";
                    if (response != null)
                    {
                        error = response.ReasonPhrase;
                    }
                    status = string.Format("Send order failed..  Error = {0}", error);
                }

                // These lines run after the await; in a WPF event handler the continuation resumes
                // on the UI thread, so the controls can be updated here.
                uiSendStatus.Text = status;
                uiBasketGrid.Items.Refresh();

                HighlightOrderItems();
            }            
        }

        /// <summary>
        /// Remove product item from basket button click event.
        /// </summary>
        /// <param name="sender">Object that raise this event.</param>
        /// <param name="e">The event data.</param>
        private void uiRemoveFromBasket_Click(object sender, RoutedEventArgs e)
        {
            // Each row's remove button carries its OrderItem as CommandParameter, which this cast
            // relies on.
            var orderItem = (OrderItem)((Button)sender).CommandParameter;
            AppConfig.Current.Order.Remove(orderItem);
            AppConfig.Current.SaveOrder();

            // Rebinding makes the grid drop the removed row, then the map is redrawn without it.
            BindOrderItems();

            HighlightOrderItems();
        }

        /// <summary>
        /// Highlight order items selected by user.
        /// </summary>
        private void HighlightOrderItems()
        {
            // Rebuilds both map layers from scratch: clear them, collect every basket item as an
            // ENC or else a publication, collect the grid's selected rows, then pass all items and
            // the selected subset to each provider. Any exception goes to ExceptionHandler.
            try
            {
                // Clearing first makes items removed from the basket vanish from the map.
                ENCBordersLayerProvider.ClearSearchResults();
                DigitalPublicationsLayerProvider.ClearLayer();

                IList<IS57ENC> encs = new List<IS57ENC>();
                IList<Publication> publications = new List<Publication>();
                foreach (var item in AppConfig.Current.Order.Items)
                {
                    // An item that resolves to an ENC is never also looked up as a publication; an
                    // item matching neither is left off the map.
                    var enc = GetENCFromOrderitem(item);
                    if (enc != null)
                    {
                        encs.Add(enc);
                    }
                    else
                    {
                        var publication = GetPublicationFromOrderItem(item);
                        if (publication != null)
                        {
                            publications.Add(publication);
                        }
                    }
                }

                var selectedENCs = new List<IS57ENC>();
                var selectedPublications = new List<Publication>();
                // Selected rows are sorted by ProductType rather than by lookup: an "AVCS" row
                // adds whatever GetENC returns, and any other row adds every publication whose
                // ShortName equals its ProductID, ignoring case.
                foreach (OrderItem selected in uiBasketGrid.SelectedItems)
                {
                    if (selected != null)
                    {
                        if (selected.ProductType == "AVCS")
                        {
                            //ENC
                            var s = SQLDBManager.GetENC(selected.ENCId);
                            selectedENCs.Add(s);
                        }
                        else
                        {
                            //S101 or AML
                            var p = BELRITIAProductCatalogueManager.Publications.Where(p => p.ShortName.Equals(selected.ProductID, StringComparison.InvariantCultureIgnoreCase));
                            selectedPublications.AddRange(p);
                        }
                    }
                }

                DigitalPublicationsLayerProvider.ShowPublications(publications, selectedPublications);
                ENCBordersLayerProvider.ShowSearchResults(encs, selectedENCs);

            }
            catch (Exception ex)
            {
                ExceptionHandler logic = new ExceptionHandler(ex);
            }
        }

        /// <summary>
        /// Returns whatever SQLDBManager gives for the item's ENCId; callers treat null as meaning
        /// the item is not an ENC.
        /// </summary>
        private IS57ENC GetENCFromOrderitem(OrderItem item)
        {
            return SQLDBManager.GetENC(item.ENCId);
        }

        /// <summary>
        /// First publication whose ShortName equals the item's ProductID under invariant
        /// case-insensitive comparison, or null when none matches.
        /// </summary>
        private Publication GetPublicationFromOrderItem(OrderItem item)
        {
            return BELRITIAProductCatalogueManager.Publications.Where(p => p.ShortName.Equals(item.ProductID, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();
        }

        /// <summary>
        /// OnLoad event of the UserControl.
        /// </summary>
        /// <param name="sender">Object that raise this event.</param>
        /// <param name="e">Event data.</param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Extended mode allows several rows to be selected, which HighlightOrderItems reads
            // from SelectedItems.
            uiBasketGrid.SelectionMode = DataGridSelectionMode.Extended;
            BindOrderItems();

            // Handlers are attached in code so Unloaded can detach exactly these; the presenter
            // subscription carries map selections back into the grid.
            uiBasketGrid.SelectionChanged += UiBasketGrid_SelectionChanged;
            uiBasketGrid.MouseDoubleClick += UiBasketGrid_MouseDoubleClick;

            HighlightOrderItems();

            ENCBordersLayerProvider.GlobeViewer.GlobeController.GlobePresenter.DisplayGISItemProperties += DisplayGISItemProperties;
        }

        private void BindOrderItems()
        {
            // Clearing the source first forces a full rebind, since the same Items collection is
            // assigned again.
            uiBasketGrid.ItemsSource = null;
            uiBasketGrid.ItemsSource = AppConfig.Current.Order.Items;
        }

        /// <summary>
        /// Navigate map to product data
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UiBasketGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {                
                // Centres the globe on the row's extent: an "AVCS" item uses the ENC's Bounds, any
                // other uses the first matching publication's ShapesBound, and the view stays put
                // when either is missing.
                var selected = (OrderItem)uiBasketGrid.SelectedItem;
                if (selected != null)
                {
                    // AVCS case
                    if (selected.ProductType == "AVCS")
                    {
                        var s = SQLDBManager.GetENC(selected.ENCId);
                        if (s != null)
                        {
                            ENCBordersLayerProvider.GlobeViewer.GlobeController.GlobePresenter.SetView(s.Bounds.TopLeft, s.Bounds.BottomRight, true, true);                            
                        }
                    }
                    else
                    {
                        //Non AVCS case
                        var p = BELRITIAProductCatalogueManager.Publications.Where(p => p.ShortName.Equals(selected.ProductID, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();
                        if (p != null)
                        {
                            if (p.ShapesBound != null)
                            {
                                GBounds? bounds = p.ShapesBound;
                                ENCBordersLayerProvider.GlobeViewer.GlobeController.GlobePresenter.SetView(bounds.Value.TopLeft, bounds.Value.BottomRight, true, true);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler logic = new ExceptionHandler(ex);
            }
        }

        /// <summary>
        /// Show order items in selected case in map
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UiBasketGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            HighlightOrderItems();
        }

        /// <summary>
        /// Update order item duration in days based on user selection.
        /// </summary>
        /// <param name="sender">Object that raise this event.</param>
        /// <param name="e">The event data.</param>
        private void uiDurationCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Any exception is swallowed, so a combo with no OrderItem data context or a selected
            // value that is not an int leaves the order unchanged and unsaved.
            try
            {
                var item = sender as ComboBox;
                if (item.SelectedValue != null)
                {
                    ((sender as FrameworkElement).DataContext as OrderItem).ProductQuantity = (int)item.SelectedValue;
                    AppConfig.Current.SaveOrder();
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Export order button click event.
        /// </summary>
        /// <param name="sender">Object that raise this event.</param>
        /// <param name="e">The event data.</param>
        private void uiExportButton_Click(object sender, RoutedEventArgs e)
        {
            // Export needs at least one drive in the selector; picking a drive in the popup then
            // triggers uiDriveSelector_SelectionChanged, which writes the files.
            if (uiDriveSelector.DriveCount == 0)
            {
                ExportPopup.IsOpen = false;

                Utils.Popups.MessageBox.Show("Cannot detect any USB devices.  Please insert a USB device to export the order file.", "", MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.None);
                return;
            }
            
            if (AppConfig.Current.Order.Items.Count > 0)
            {
                // Anchors the drive popup to the clicked button.
                ExportPopup.PlacementTarget = (UIElement)sender;
                ExportPopup.IsOpen = true;
            }
            else
            {
                // With an empty order the basket is closed before the message appears.
                ExportPopup.IsOpen = false;
                Close();
                Utils.Popups.MessageBox.Show("No order items to export.", "", MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.None);
            }
        }

        /// <summary>
        /// Export order of user's selection.
        /// </summary>
        /// <param name="sender">Object that raise this event.</param>
        /// <param name="e">The event data.</param>
        private void uiDriveSelector_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (uiDriveSelector.SelectedDrive != null)
            {
                // One folder per UTC date. The "/" characters in the culture's short date are
                // replaced so that they are not read as path separators; other date separators
                // pass through unchanged. For example, 3/14/2024 becomes
                // QUAMEROOrderExport_3_14_2024.
                string targetPath = System.IO.Path.Combine(uiDriveSelector.SelectedDrive.Name, string.Format("QUAMEROOrderExport_{0}", DateTime.UtcNow.ToShortDateString().Replace("/", "_")));
                
                // Repeat exports on the same UTC day reuse this folder.
                if (!Directory.Exists(targetPath))
                {
                    Directory.CreateDirectory(targetPath);
                }
                // Two files share one time-based name, one from Order.ToString and one from
                // ToTxtString; colons are removed from the short time, so under en-US 2:05 PM
                // gives OrderBasket_205 PM.bsk. WriteAllText replaces an existing file, so a
                // second export in the same minute overwrites the first.
                File.WriteAllText(System.IO.Path.Combine(targetPath, string.Format("OrderBasket_{0}.bsk", DateTime.UtcNow.ToShortTimeString().Replace(":", ""))), AppConfig.Current.Order.ToString());
                File.WriteAllText(System.IO.Path.Combine(targetPath, string.Format("OrderBasket_{0}.txt", DateTime.UtcNow.ToShortTimeString().Replace(":", ""))), AppConfig.Current.Order.ToTxtString());
                Close();
                

                Utils.Popups.MessageBox.Show("Order exported successfully", "Order Export", MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.None);
            }
        }

        /// <summary>
        /// Mirrors a selection made on the globe into the grid. SelectionChanged is detached while
        /// rows are added, so each added row does not trigger its own redraw; one
        /// HighlightOrderItems call follows, then the handler is reattached.
        /// </summary>
        private void DisplayGISItemProperties(IList<object> selectedItems)
        {
            // Unattach event
            uiBasketGrid.SelectionChanged -= UiBasketGrid_SelectionChanged;

            // Matches exact runtime types, so subclasses of ENC or Publication are not picked up;
            // both queries are deferred and rerun on each Contains below.
            var encs = selectedItems.Where(i => i.GetType() == typeof(Data.ENC.SQLDB.ENC));
            var publications = selectedItems.Where(i => i.GetType() == typeof(Publication));

            //Uncheck all items in basket
            foreach (OrderItem item in AppConfig.Current.Order.Items)
            {
                item.IsSelected = false;
            }

            // Clear items in basket
            this.uiBasketGrid.SelectionMode = DataGridSelectionMode.Extended;
            this.uiBasketGrid.SelectedItems.Clear();

            foreach (var item in uiBasketGrid.Items)
            {
                OrderItem orderitem = (OrderItem)item;
                // The cast expects GetENC to return this ENC type or null; Contains then compares
                // it with the map's ENC objects using that type's equality.
                Data.ENC.SQLDB.ENC enc = (Data.ENC.SQLDB.ENC)GetENCFromOrderitem(orderitem);
                if (enc != null)
                {
                    if (encs.Contains(enc))
                    {
                        this.uiBasketGrid.SelectedItems.Add(item);
                        orderitem.IsSelected = true;
                    }
                }
                else
                {
                    Publication pub = GetPublicationFromOrderItem(orderitem);
                    if (pub != null && publications.Contains(pub))
                    {
                        this.uiBasketGrid.SelectedItems.Add(item);
                        orderitem.IsSelected = true;
                    }
                }
            }
            HighlightOrderItems();

            // Reattach event
            uiBasketGrid.SelectionChanged += UiBasketGrid_SelectionChanged;
        }      

        /// <summary>
        /// Unload event of the UserControl
        /// </summary>
        /// <param name="sender">Object that raise this event.</param>
        /// <param name="e">Event data.</param>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Detaches every handler attached in Loaded and clears both layers so basket
            // highlights leave the map with the control; the publications layer is built here if
            // it was never used.
            ENCBordersLayerProvider.GlobeViewer.GlobeController.GlobePresenter.DisplayGISItemProperties -= DisplayGISItemProperties;            

            uiBasketGrid.SelectionChanged -= UiBasketGrid_SelectionChanged;            
            uiBasketGrid.MouseDoubleClick -= UiBasketGrid_MouseDoubleClick;
            uiBasketGrid.ItemsSource = null;
            
            this.ENCBordersLayerProvider.ClearSearchResults();
            this.DigitalPublicationsLayerProvider.ClearLayer();
        }

    }
}
