/*
 * Shows ENC cells (IS57ENC) in a DataGrid through the "encSource" CollectionViewSource and narrows
 * them with a text search, checked product-type and usage-band lists, an on-board toggle and an
 * under-cursor toggle. The host supplies the cells through EncsToDisplay and the filter choices
 * through AvailableProductTypes and AvailableUsageBands. It also supplies the callbacks to run for
 * loading, correcting, deleting, auto-loading, clearing and redrawing. Typing and filter changes
 * share one 500 ms DispatcherTimer, so a burst of edits causes a single view refresh followed by
 * UpdateDisplay. Row buttons hand the selected cell to those callbacks or add it to the saved
 * order in AppConfig.
 */
using Drasavo.Data.ENC;
using Drasavo.Data.ENC.SQLDB;
using Drasavo.UI.Controls;
using Drasavo.UI.Utils;
using Drasavo.UI.Utils.HelperClasses;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Threading;

namespace Drasavo.UI.Components
{
    /// <summary>
    /// Interaction logic for ENCSearchGrid.xaml
    /// </summary>
    public partial class ENCSearchGrid : UserControl
    {
        /// <summary>
        /// One row per available product type; EncFilterOptionsCheck reads the IsChecked flags, and
        /// the setter of AvailableProductTypes rebuilds the list in place, so the ItemsSource
        /// binding keeps the same collection.
        /// </summary>
        ObservableCollection<CheckedListItem<ProductTypeItem>> productTypeFilter = new ObservableCollection<CheckedListItem<ProductTypeItem>>();
        /// <summary>
        /// One row per recognised usage band, rebuilt by AvailableUsageBands; EncFilterOptionsCheck
        /// matches an ENC's integer UsageBand against the checked rows.
        /// </summary>
        ObservableCollection<CheckedListItem<UsageBandItem>> usageBandFilter = new ObservableCollection<CheckedListItem<UsageBandItem>>();
        private IList<IENCProduct> availableProductTypes;
        private IList<UsageBand> availableUsageBands;
        /// <summary>
        /// Set by SetEncsInderCursor; consulted by the filter only when the search box is empty and
        /// the cursor toggle is checked.
        /// </summary>
        private List<IS57ENC> encsUnderCursor;
        /// <summary>
        /// The full candidate list; the on-board toggle swaps the view source between this list and
        /// a sorted copy of its SENC-compiled members.
        /// </summary>
        private IList<IS57ENC> encsToDisplay;
        /// <summary>
        /// Created on first use and shared by the text and option-filter handlers, so a change to
        /// either restarts the same countdown.
        /// </summary>
        private DispatcherTimer timer;

        /// <summary>
        /// Filled once, on the first dropdown click that finds it empty, with the usage-band toggle
        /// switch found inside each generated row container.
        /// </summary>
        List<Control> usageBandToggles = new List<Control>();

        public ENCSearchGrid()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Run by the auto-load button, if set.
        /// </summary>
        public Action AutoLoadAction { get; set; }
        /// <summary>
        /// Run after each view refresh, whether the refresh comes from the timer or from
        /// RefreshData.
        /// </summary>
        public Action UpdateDisplay { get; set; }
        /// <summary>
        /// Run at the end of the Clear button handler, after the local filters are reset.
        /// </summary>
        public Action ClearENCFilters { get; set; }

        /// <summary>
        /// Returns the same grid instance as DataGrid.
        /// </summary>
        public DataGrid TheGrid
        {
            get { return this.uiENCGrid; }
        }

        /// <summary>
        /// A value of 0, the default, leaves the grid's MaxHeight untouched when the control loads.
        /// </summary>
        public double DataGridHeight { get; set; }

        /// <summary>
        /// Defaults to true; the changed callback shows or collapses the search panel and the Clear
        /// button together.
        /// </summary>
        public static readonly DependencyProperty ShowSearchPanelProperty = DependencyProperty.Register(
          "ShowSearchPanelProperty", typeof(bool),
          typeof(ENCSearchGrid),
           new UIPropertyMetadata(true, ShowSearchPanelPropertyChangedCallback));

        public bool ShowSearchPanel
        {
            get { return (bool)GetValue(ShowSearchPanelProperty); }
            set { SetValue(ShowSearchPanelProperty, value); }
        }

        private static void ShowSearchPanelPropertyChangedCallback(
    DependencyObject property,
    DependencyPropertyChangedEventArgs args)
        {
            // The cast holds because the property is registered with ENCSearchGrid as owner type.
            ENCSearchGrid grid = (ENCSearchGrid)property;
            if (args.NewValue != null)
            {
                if (((bool)args.NewValue))
                {
                    grid.uiSearchPanel.Visibility = Visibility.Visible;
                    grid.uiClearButton.Visibility = Visibility.Visible;
                }
                else
                {
                    grid.uiSearchPanel.Visibility = Visibility.Collapsed;
                    grid.uiClearButton.Visibility = Visibility.Collapsed;
                }
            }
        }

        public OnLoadENC OnLoadENC { get; set; }

        public OnLoadENC OnCorrectENC { get; set; }

        public OnDeleteENC OnDeleteENC { get; set; }

        public IList<IENCProduct> AvailableProductTypes
        {
            get { return availableProductTypes; }
            set
            {
                // Wrapped in Dispatcher.Invoke so the host can assign this from a worker thread
                // while the filter collection, which is bound to the UI, is still changed on the
                // UI thread.
                this.Dispatcher.Invoke(() =>
                {
                    availableProductTypes = value;

                    productTypeFilter.Clear();

                    foreach (IENCProduct item in availableProductTypes) {
                        // Product types start checked, like the usage bands, so no ENC fails
                        // EncFilterOptionsCheck on its product type until the user unchecks it.
                        productTypeFilter.Add(new CheckedListItem<ProductTypeItem>(new ProductTypeItem { ProductType = item }, true));
                    }

                    this.uiProductTypeFilters.ItemsSource = productTypeFilter;
                });
            }
        }

        public IList<UsageBand> AvailableUsageBands
        {
            get { return availableUsageBands; }
            set
            {
                // Runs on the UI thread for the same reason as AvailableProductTypes; every band
                // added starts checked.
                this.Dispatcher.Invoke(() =>
                {
                    availableUsageBands = value;

                    usageBandFilter.Clear();

                    foreach (UsageBand item in availableUsageBands)
                    {
                        // The switch has no default branch, so a UsageBand value outside these six
                        // gets no filter row and cannot be matched by EncFilterOptionsCheck.
                        switch (item)
                        {
                            case UsageBand.Overview:
                                usageBandFilter.Add(new CheckedListItem<UsageBandItem>(new UsageBandItem { UsageBand = item, DisplayColour = (Color)ColorConverter.ConvertFromString("#FFFB3200") }, true));
                                break;
                            case UsageBand.General:
                                usageBandFilter.Add(new CheckedListItem<UsageBandItem>(new UsageBandItem { UsageBand = item, DisplayColour = (Color)ColorConverter.ConvertFromString("#FF019E01") }, true));
                                break;
                            case UsageBand.Coastal:
                                usageBandFilter.Add(new CheckedListItem<UsageBandItem>(new UsageBandItem { UsageBand = item, DisplayColour = (Color)ColorConverter.ConvertFromString("#FF2A14AE") }, true));
                                break;
                            case UsageBand.Approach:
                                usageBandFilter.Add(new CheckedListItem<UsageBandItem>(new UsageBandItem { UsageBand = item, DisplayColour = (Color)ColorConverter.ConvertFromString("#FF973200") }, true));
                                break;
                            case UsageBand.Harbour:
                                usageBandFilter.Add(new CheckedListItem<UsageBandItem>(new UsageBandItem { UsageBand = item, DisplayColour = (Color)ColorConverter.ConvertFromString("#FFFF7400") }, true));
                                break;
                            case UsageBand.Berthing:
                                usageBandFilter.Add(new CheckedListItem<UsageBandItem>(new UsageBandItem { UsageBand = item, DisplayColour = (Color)ColorConverter.ConvertFromString("#FFC532C5") }, true));
                                break;
                        }
                    }
                    this.uiUsageBandFilters.ItemsSource = usageBandFilter;
                });
            }
        }

        public void SetEncsInderCursor(List<IS57ENC> encs)
        {
            encsUnderCursor = encs;
        }

        public IList<IS57ENC> EncsToDisplay
        {
            get { return encsToDisplay; }
            set
            {
                encsToDisplay = value;

                // Replaces the view's source directly, so the on-board restriction is not
                // reapplied here; OnBoardFilter_Changed rebuilds it from this list when it next
                // runs.
                var viewSource = (CollectionViewSource)this.FindResource("encSource");

                viewSource.Source = encsToDisplay;
            }
        }

        /// <summary>
        /// Copies the grid's Items, which hold only the rows the view accepted in the view's
        /// current order, into a new list that later filtering does not change.
        /// </summary>
        public IEnumerable<IS57ENC> FilteredEncs
        {
            get
            {
                var encs = new List<IS57ENC>();

                foreach (IS57ENC enc in this.uiENCGrid.Items)
                {
                    encs.Add(enc);
                }

                return encs;
            }
        }

        /// <summary>
        /// Snapshot of the grid's current selection as a new list.
        /// </summary>
        public IEnumerable<IS57ENC> SelectedEncs
        {
            get
            {
                var encs = new List<IS57ENC>();

                foreach (IS57ENC enc in this.uiENCGrid.SelectedItems)
                {
                    encs.Add(enc);
                }

                return encs;
            }
        }

        public DataGrid DataGrid
        {
            get { return this.uiENCGrid; }
        }

        public void ENCSearchGrid_Loaded(object sender, RoutedEventArgs e)
        {
            if (DataGridHeight != 0)
            {
                this.uiENCGrid.MaxHeight = DataGridHeight;
            }
        }

        private void uiSearchTerm_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Lazy creation registers the Tick handler exactly once, however many times this
            // handler runs.
            if (timer == null)
            {
                timer = new DispatcherTimer();
                timer.Interval = TimeSpan.FromMilliseconds(500);
                timer.Tick += Timer_Tick;
            }

            // Stop then Start restarts the 500 ms countdown: five keystrokes 100 ms apart give one
            // Tick, 500 ms after the last keystroke.
            timer.Stop();
            timer.Start();
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            // Stopping here makes the timer fire once per burst of edits instead of every 500 ms.
            if (timer != null)
            {
                timer.Stop();
            }

            if (this.uiENCGrid.ItemsSource != null)
            {
                // Refresh re-runs CollectionViewSource_Filter on every item of the current source.
                CollectionViewSource.GetDefaultView(this.uiENCGrid.ItemsSource).Refresh();
            }

            if (this.UpdateDisplay != null)
            {
                this.UpdateDisplay();
            }
        }

        private void CollectionViewSource_Filter(object sender, FilterEventArgs e)
        {
            // Every comparison reads controls and filter lists owned by the UI thread.
            this.Dispatcher.Invoke(() =>
            {
                // A non-ENC item gives null here; with a search term the branches below then leave
                // e.Accepted unchanged.
                var enc = e.Item as IS57ENC;

                // if there is a search term, do a partial match on title and cell name
                if (this.uiSearchTerm.Text.Length > 0)
                {
                    // Both the term and the fields are lower-cased, so "ab" matches a cell name
                    // "XAB01".
                    string filter = this.uiSearchTerm.Text.ToLower();

                    if (enc != null)
                    {
                        // With no title, only the cell name is searched, so a null title does not
                        // stop a cell-name match.
                        if (enc.Title != null)
                        {
                            if (enc.CellName.ToLower().Contains(filter) || enc.Title.ToLower().Contains(filter))
                            {
                                // A text match still has to pass the product-type and usage-band
                                // check; the cursor toggle is not consulted while a search term is
                                // present.
                                e.Accepted = this.EncFilterOptionsCheck(enc);
                            }
                            else
                            {
                                e.Accepted = false;
                            }
                        }
                        else
                        {
                            if (enc.CellName.ToLower().Contains(filter))
                            {
                                e.Accepted = this.EncFilterOptionsCheck(enc);
                            }
                            else
                            {
                                e.Accepted = false;
                            }
                        }
                    }
                }
                else
                {
                    e.Accepted = this.EncFilterOptionsCheck(enc);

                    // With an empty search box and the toggle checked, membership in the
                    // under-cursor list replaces the option-filter result, so an under-cursor ENC
                    // is accepted even if its product type is unchecked.
                    if (this.uiCursroFilter.IsChecked.GetValueOrDefault())
                    {

                        // If no under-cursor list has been set yet, the option-filter result
                        // stands.
                        if (encsUnderCursor != null)
                        {
                            e.Accepted = encsUnderCursor.IndexOf(enc) > -1;
                        }
                    }
                }
            });
        }

        /// <summary>
        /// An ENC passes only when some checked product type equals its Product and some checked
        /// usage band has the integer value of its UsageBand; if every band is unchecked, every ENC
        /// fails.
        /// </summary>
        private bool EncFilterOptionsCheck(IS57ENC encItem)
        {
            // An empty product-type or usage-band list means no filter choices were supplied, so
            // every ENC passes.
            if (productTypeFilter?.Count == 0 || usageBandFilter?.Count == 0)
            {
                return true;
            }

            bool productMatch = false;
            foreach (var productType in productTypeFilter)
            {
                if (productType.IsChecked && encItem.Product == productType.Item.ProductType)
                {
                    productMatch = true;
                    break;
                }
            }

            bool usageBandMatch = false;
            foreach (var ub in usageBandFilter)
            {
                if (ub.IsChecked && encItem.UsageBand == (int)ub.Item.UsageBand)
                {
                    usageBandMatch = true;
                    break;
                }
            }

            return productMatch && usageBandMatch;
        }

        /// <summary>
        /// Shares the debounce timer with the search box, so option toggles and typing collapse
        /// into one refresh.
        /// </summary>
        private void SearchFilters_Changed(object sender, RoutedEventArgs e)
        {
            if (timer == null)
            {
                timer = new DispatcherTimer();
                timer.Interval = TimeSpan.FromMilliseconds(500);
                timer.Tick += Timer_Tick;
            }

            timer.Stop();
            timer.Start();
        }

        /// <summary>
        /// Also called directly with null event arguments after a delete, to rebuild the on-board
        /// list from the updated candidates.
        /// </summary>
        private void OnBoardFilter_Changed(object sender, RoutedEventArgs e)
        {
            if (uiToggleOnBoardFilter.IsChecked.GetValueOrDefault() && encsToDisplay != null)
            {
                // Builds a separate list of the SENC-compiled ENCs sorted by cell name, so
                // removals from encsToDisplay reach it only when this handler runs again.
                var onboardENCs = encsToDisplay.Where(enc => enc.IsCompiledToSENC).OrderBy(IENC => IENC.CellName).ToList();

                var viewSource = (CollectionViewSource)this.FindResource("encSource");

                viewSource.Source = onboardENCs;
            }
            else
            {
                var viewSource = (CollectionViewSource)this.FindResource("encSource");

                viewSource.Source = encsToDisplay;
            }

            // The source change is followed by a refresh and UpdateDisplay, without waiting for
            // the debounce timer.
            this.RefreshData();
        }

        public void RefreshData()
        {
            // Runs the refresh on the UI thread so the host can call this from any thread.
            this.Dispatcher.Invoke(() =>
            {
                if (this.uiENCGrid.ItemsSource != null)
                {
                    CollectionViewSource.GetDefaultView(this.uiENCGrid.ItemsSource).Refresh();
                }

                if (this.UpdateDisplay != null)
                {
                    this.UpdateDisplay();
                }
            });
        }

        private void uiLoadCellButton_Click(object sender, RoutedEventArgs e)
        {
            var button = (Button)sender;
            // The button stays disabled until RunWorkerCompleted, and its original content is kept
            // in Tag so the completion handler can restore it.
            button.IsEnabled = false;
            button.Tag = button.Content;

            // now put in Busy indicator as this can take some time
            var backgroundWorker = new BackgroundWorker();
            // The lambda passes the clicked button as sender, which
            // backgroundWorker_RunWorkerCompleted casts back to a Button.
            backgroundWorker.RunWorkerCompleted += (s, args) => backgroundWorker_RunWorkerCompleted(button, args);
            backgroundWorker.DoWork += DoLoad;
            backgroundWorker.RunWorkerAsync(button);
        }

        private void DoLoad(object sender, DoWorkEventArgs e)
        {
            // DoWork runs off the UI thread, so swapping the button content has to go through the
            // dispatcher.
            this.Dispatcher.Invoke(() =>
            {
                var button = (Button)e.Argument;

                // hide button content (title) and put in busy indicator
                var busyIndicator = new BusyIndicator();
                busyIndicator.Width = button.Width;
                busyIndicator.Height = button.Height;
                busyIndicator.IsIndeterminate = true;
                busyIndicator.Style = (Style)FindResource("BusyIndicator");

                button.Content = busyIndicator;
            });

            // load cell
            this.Dispatcher.Invoke(() =>
            {
                // This second dispatcher call runs the load callback on the UI thread as well; the
                // grid's selected item is read at this point, not at click time.
                var enc = (ENC)uiENCGrid.SelectedItem;

                // load
                if (this.OnLoadENC != null)
                {
                    this.OnLoadENC(enc, false);
                }
            });

            // Sets the result for RunWorkerCompleted, which BackgroundWorker raises on the UI
            // thread that started it; that handler receives the button as sender.
            e.Result = e.Argument;
        }

        private void backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            var button = (Button)sender;

            // take away busy indicator and replace button content
            button.Content = button.Tag;
            // Restoring from Tag relies on uiLoadCellButton_Click having stored the original
            // content there.
            button.IsEnabled = true;
        }

        private void uiDeleteCellButton_Click(object sender, RoutedEventArgs e)
        {
            var enc = (IS57ENC)uiENCGrid.SelectedItem;

            if (enc != null)
            {
                // The host callback runs before the ENC leaves the local list, so it still
                // receives the cell as it was displayed.
                if (this.OnDeleteENC != null)
                {
                    this.OnDeleteENC(enc);
                }

                this.EncsToDisplay.Remove(enc);

                // Rebuilds the view source so the on-board copy also drops the deleted ENC, then
                // refreshes.
                this.OnBoardFilter_Changed(this, null);
            }
        }

        private void uiCorrectCellButton_Click(object sender, RoutedEventArgs e)
        {
            var button = (Button)sender;
            var item = (IS57ENC)this.uiENCGrid.SelectedItem;

            if (this.OnCorrectENC != null)
            {
                // Receives the selected row as is, which can be null when nothing is selected.
                this.OnCorrectENC(item, false);
            }
        }

        private void uiENCGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
           
        }

        private AppConfig AppConfig
        {
            // Read on every access, so each use sees whatever AppConfig.Current holds at that
            // moment.
            get { return AppConfig.Current; }
        }

        private void uiClearButton_Click(object sender, RoutedEventArgs e)
        {
            // Clearing the text raises TextChanged, which restarts the debounce timer and leads to
            // a refresh.
            this.uiSearchTerm.Text = string.Empty;

            this.uiToggleOnBoardFilter.IsChecked = false;

            foreach (var filter in productTypeFilter)
            {
                // As in the initial state, Clear checks every product type, so both option
                // filters pass.
                filter.IsChecked = true;
            }

            foreach (var filter in usageBandFilter)
            {
                // With every row checked, EncFilterOptionsCheck accepts any ENC whose product type
                // and usage band appear in the lists.
                filter.IsChecked = true;
            }

            if (this.ClearENCFilters != null)
            {
                this.ClearENCFilters();
            }
        }

        /// <summary>
        /// Depth-first walk of the visual tree below parent, listing Control descendants in
        /// pre-order; parent itself is not included.
        /// </summary>
        public List<Control> AllChildren(DependencyObject parent)
        {
            var _List = new List<Control>();
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var _Child = VisualTreeHelper.GetChild(parent, i);
                if (_Child is Control)
                    _List.Add(_Child as Control);
                _List.AddRange(AllChildren(_Child));
            }
            return _List;
        }

        private void uiPropertyENCAutoLoad_Click(object sender, RoutedEventArgs e)
        {
            if (this.AutoLoadAction != null)
            {
                this.AutoLoadAction();
            }
        }

        private void UiSearchOptionsDropDown_Click(object sender, RoutedEventArgs e)
        {
            // Only the first dropdown click that finds the list empty collects the toggles; later
            // clicks leave it as is.
            if (this.usageBandToggles.Count == 0)
            {
                foreach (var item in this.uiUsageBandFilters.Items)
                {
                    var container = this.uiUsageBandFilters.ItemContainerGenerator.ContainerFromItem(item);
                    // First throws if a row container holds no control with this name.
                    var toggleUsageBand = (ToggleSwitch)this.AllChildren(container)
                        .First(c => c.Name == "uiToggleUsageBandFilter");
                    this.usageBandToggles.Add(toggleUsageBand);
                }
            }
        }

        private void uiAddCellToOrderButton_Click(object sender, RoutedEventArgs e)
        {
            var button = (Button)sender;
            var enc = (IS57ENC)this.uiENCGrid.SelectedItem;

            // Copies the selected cell's product name, cell name, title and ID into a new order
            // line.
            var orderItem = new Drasavo.OEM.DataModel.OrderItem();
            orderItem.ProductType = enc.Product.Name;
            orderItem.ProductID = enc.CellName;
            orderItem.ProductDescription = enc.Title;
            orderItem.ENCId = enc.ID;

            AppConfig.Order.Add(orderItem);

            // The order is saved after each addition, so every click persists at once.
            AppConfig.SaveOrder();
        }
    }

    /// <summary>
    /// A Product Type row in the Filter Popup Product Type list.
    /// </summary>
    class ProductTypeItem
    {
        /// <summary>
        /// Set from one entry of AvailableProductTypes and compared with an ENC's Product in
        /// EncFilterOptionsCheck.
        /// </summary>
        public IENCProduct ProductType { get; set; }
    }

    /// <summary>
    /// A Usage Band row in the Filter Popup Usage Band list.
    /// </summary>
    class UsageBandItem
    {
        /// <summary>
        /// Compared as an integer with an ENC's UsageBand in EncFilterOptionsCheck.
        /// </summary>
        public UsageBand UsageBand { get; set; }

        /// <summary>
        /// Fixed per band by the switch in AvailableUsageBands.
        /// </summary>
        public System.Windows.Media.Color DisplayColour { get; set; }
    }
}
