/*
 * A WPF user control that lists publications in a data grid through the "enpSource" collection
 * view, narrows them with a debounced search box, opens the selected one in an external viewer
 * when a matching permit is found, and adds it to the saved order. Setting CatalogueManager makes
 * the manager the DataContext. Filter changes then re-point the view at the manager's
 * FilteredPublications. Typing restarts a 500 ms timer whose tick refreshes the view, and the
 * refresh reruns CollectionViewSource_Filter against the current search text. After a filter
 * change, a search refresh or a selection change, the host's UpdateDisplay callback runs if it is
 * set.
 */
using System.Windows;
using System.Windows.Controls;
using Drasavo.OEM.DataModel;
using XMLtoSHP;
using System.Collections.Generic;
using Drasavo.UI.Utils;
using System.IO;
using System.Diagnostics;
using System.Linq;
using System.Collections;
using System.Windows.Data;
using System.Windows.Threading;
using System;

namespace Drasavo.UI.Components
{
    public partial class ENPCatalogGrid : UserControl
    {
        /// <summary>
        /// The default is true, so the search panel starts visible; each change is applied by the
        /// callback below.
        /// </summary>
        public static readonly DependencyProperty ShowSearchPanelProperty = DependencyProperty.Register(
            "ShowSearchPanelProperty", typeof(bool), typeof(ENPCatalogGrid),
            new UIPropertyMetadata(true, ShowSearchPanelPropertyChangedCallback));

        /// <summary>
        /// Filled lazily on the first read of EnpPermits and kept for the life of the control.
        /// </summary>
        private IEnumerable<EnpPermit> enpPermits;
        private BELRITIAProductCatalogueManager catalogueManager;
        /// <summary>
        /// Debounce timer for the search box, created on the first keystroke.
        /// </summary>
        private DispatcherTimer timer;

        public ENPCatalogGrid()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Copies the grid's Items, which reflect the active filters, into a new list, so the
        /// caller gets a snapshot that later filtering does not change.
        /// </summary>
        public IEnumerable<Publication> FilteredPubs
        {
            get
            {
                List<Publication> filteredPubs = new List<Publication>();
                foreach (Publication enc in uiDataGrid.Items)
                {
                    filteredPubs.Add(enc);
                }

                return filteredPubs;
            }
        }

        /// <summary>
        /// Same snapshot approach as FilteredPubs, taken from the grid's current selection.
        /// </summary>
        public IEnumerable<Publication> SelectedPubs
        {
            get
            {
                List<Publication> selectedPubs = new List<Publication>();
                foreach (Publication enc in uiDataGrid.SelectedItems)
                {
                    selectedPubs.Add(enc);
                }

                return selectedPubs;
            }
        }

        public IEnumerable<EnpPermit> EnpPermits
        {
            get
            {
                // The read happens once and later calls reuse the cached sequence; a null result
                // would cause another read on the next access.
                if (enpPermits == null)
                {
                    enpPermits = EnpPermitReader.RetrieveEnpPermits(AppConfig.Current.FleetManagerLicenceId);
                }

                return enpPermits;
            }
        }

        public bool ShowSearchPanel
        {
            get { return (bool)GetValue(ShowSearchPanelProperty); }
            set { SetValue(ShowSearchPanelProperty, value); }
        }

        private static void ShowSearchPanelPropertyChangedCallback(DependencyObject property, DependencyPropertyChangedEventArgs args)
        {
            ENPCatalogGrid control = property as ENPCatalogGrid;

            if (args.NewValue != null)
            {

                // Collapsed removes the panel from layout rather than leaving blank space as
                // Hidden would.
                if ((bool)args.NewValue == true)
                {
                    control.uiSearchPanel.Visibility = Visibility.Visible;
                }
                else
                {
                    control.uiSearchPanel.Visibility = Visibility.Collapsed;
                }
            }
        }

        public DataGrid DataGrid => uiDataGrid;

        private void uiLoadButton_Click(object sender, RoutedEventArgs e)
        {
            Publication pub = uiDataGrid.SelectedItem as Publication;
            string exePath = @"C:\BELRITIA\e-NP\Beta\enpViewer.installer1.2.19294.1\enpViewer.installer";
            // The publication file is located by its FileName under the configured publications
            // folder.
            string pubPath = Path.Combine(AppConfig.Current.EnpPublicationsFolder, pub.FileName);
            // Empty string when no permit's PublicationId matches this ShortName.
            string permit = FindEncPermit(pub.ShortName);
            string upPath = AppConfig.Current.EnpUpdatesFolder;

            // if we don't have a permit, we can't examine the publication, but as this is just a display
            // function, it isn't a major concern
            if (!String.IsNullOrEmpty(permit))
            {
                // The console viewer gets ShowBook followed by -b, -p and -u with the book path,
                // permit and updates folder; ArgumentList quotes each entry, so paths with spaces
                // stay single arguments.
                ProcessStartInfo startInfo = new ProcessStartInfo($@"{exePath}\belritia.eNPViewer.Console.exe");
                startInfo.ArgumentList.Add("ShowBook");
                startInfo.ArgumentList.Add("-b");
                startInfo.ArgumentList.Add(pubPath);
                startInfo.ArgumentList.Add("-p");
                startInfo.ArgumentList.Add(permit);
                startInfo.ArgumentList.Add("-u");
                // A null updates folder is passed as an empty argument, so -u still has a value
                // after it.
                startInfo.ArgumentList.Add(upPath ?? string.Empty);
                try
                {
                    // The viewer is started without waiting for it; only a Win32Exception, such as
                    // a missing executable, is caught and reported.
                    Process.Start(startInfo);
                }
                catch (System.ComponentModel.Win32Exception ex)
                {
                    MessageBox.Show($"The e-NP viewer could not be started from {exePath}: {ex.Message}");
                }
            }
            else
            {
                MessageBox.Show($"No permit provided for {(uiDataGrid.SelectedItem as Publication).Title}.  Please contact your chart agent to have this publication added to your permit.");
            }
        }

        private void Filters_Changed(object sender, RoutedEventArgs e)
        {
            (FindResource("enpSource") as CollectionViewSource).Source = catalogueManager.FilteredPublications;
            UpdateDisplay?.Invoke();
        }

        public BELRITIAProductCatalogueManager CatalogueManager
        {
            get { return catalogueManager; }
            set
            {
                catalogueManager = value;
                // Assigning the DataContext lets the XAML bindings resolve against the manager.
                DataContext = catalogueManager;
            }
        }

        private string FindEncPermit(string pubName)
        {
            string result = string.Empty;
            // Takes the first permit whose PublicationId equals the name exactly, which is
            // case-sensitive; any later duplicates are ignored.
            EnpPermit match = EnpPermits.Where(x => x.PublicationId == pubName).FirstOrDefault();
            if (match != null)
            {
                result = match.Permit;
            }

            return result;
        }

        private void uiSearchTerm_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (timer == null)
            {
                timer = new DispatcherTimer();
                timer.Interval = TimeSpan.FromMilliseconds(500);
                timer.Tick += Timer_Tick;
            }

            // Stop then Start resets the interval, so the refresh runs 500 ms after the last
            // keystroke; five characters typed 100 ms apart give one refresh.
            timer.Stop();
            timer.Start();
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            if (timer != null)
            {
                // Stopping makes the timer one-shot; otherwise it would refresh every 500 ms.
                timer.Stop();
            }

            if (uiDataGrid.ItemsSource != null)
            {
                // Refresh reruns CollectionViewSource_Filter for every item in the source.
                System.Windows.Data.CollectionViewSource.GetDefaultView(uiDataGrid.ItemsSource).Refresh();
            }

            UpdateDisplay?.Invoke();
        }

        private void CollectionViewSource_Filter(object sender, FilterEventArgs e)
        {

            // Dispatcher.Invoke makes the read of uiSearchTerm.Text happen on the UI thread.
            Dispatcher.Invoke(() =>
            {
                Publication pub = e.Item as Publication;
                // With an empty box, e.Accepted keeps its incoming value of true, so every item
                // passes.
                if (uiSearchTerm.Text.Length > 0)
                {
                    // Case-insensitive substring match on ShortName or Title; for example, "abc"
                    // matches the short name "NP-ABC1".
                    string match = uiSearchTerm.Text.ToLower();
                    if (pub != null)
                    {
                        if (pub.Title != null)
                        {
                            e.Accepted = pub.ShortName.ToLower().Contains(match) || pub.Title.ToLower().Contains(match);
                        }
                        else
                        {
                            // With no title, only the short name is matched.
                            e.Accepted = pub.ShortName.ToLower().Contains(match);
                        }
                    }
                    else
                    {
                        // While a search term is set, items that are not Publication objects are
                        // hidden.
                        e.Accepted = false;
                    }
                }
            });
        }

        private void uiClearButton_Click(object sender, RoutedEventArgs e)
        {
            // Clearing the text raises TextChanged, so the debounce timer refreshes the view and
            // all items show again.
            uiSearchTerm.Text = string.Empty;
        }

        /// <summary>
        /// Host-supplied callback; when it is null, no notification is sent.
        /// </summary>
        public System.Action UpdateDisplay { get; set; }


        private void uiDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateDisplay?.Invoke();
        }

        private void uiAddToOrder_Click(object sender, RoutedEventArgs e)
        {
            Button btn = (Button)sender;
            Publication pub = (Publication)uiDataGrid.SelectedItem;
            // The selected publication becomes one DigitalPublication item keyed by ShortName,
            // with ENCId set to 0, and the order is saved after each add.
            OrderItem order = new OrderItem();
            order.ProductType = "DigitalPublication";
            order.ProductID = pub.ShortName;
            order.ProductDescription = pub.Title;
            order.ENCId = 0;
            order.ProductQuantity = 1;
            AppConfig.Current.Order.Add(order);
            AppConfig.Current.SaveOrder();
        }
    }
}
