/*
 * A WPF user control that shows ENC cells in a grid through the "encSource" collection view, with
 * an order basket panel and column that ShowBasket toggles together. Callers feed it either by
 * setting EncsToDisplay, which also keeps the list for the add-all button, or by calling
 * SetSource, which only rebinds the view. The single-cell and add-all buttons append OrderItem
 * entries to AppConfig.Current.Order and save it. RefreshData re-evaluates the view on the UI
 * thread and then calls the host's UpdateDisplay callback.
 */
using Drasavo.Data.ENC;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Drasavo.Data.ENC.SQLDB;
using Drasavo.OEM.DataModel;
using System.Collections.Generic;
using Drasavo.UI.Utils;
using Quamero.Data.IHO.Model;
using Drasavo.Data.VoyagePlan;
using System.Collections;

namespace Drasavo.UI.Components
{
    public partial class ENCValidationGrid : UserControl
    {
        /// <summary>
        /// The default is true, so the basket panel and its grid column start visible.
        /// </summary>
        public static readonly DependencyProperty ShowBasketProperty = DependencyProperty.Register(
           "ShowBasketProperty", typeof(bool), typeof(ENCValidationGrid),
           new UIPropertyMetadata(true, ShowBasketPropertyChangedCallback));

        public ENCValidationGrid()
        {
            InitializeComponent();
        }

        public bool ShowBasket
        {
            get { return (bool)GetValue(ShowBasketProperty); }
            set { SetValue(ShowBasketProperty, value); }
        }

        private static void ShowBasketPropertyChangedCallback(DependencyObject property, DependencyPropertyChangedEventArgs args)
        {
            ENCValidationGrid control = property as ENCValidationGrid;

            if (args.NewValue != null)
            {
                // The panel and the basket column are switched together, so neither is shown
                // without the other.
                if ((bool)args.NewValue == true)
                {
                    control.uiOrderBasketPanel.Visibility = Visibility.Visible;
                    control.uiBasketColumn.Visibility = Visibility.Visible;
                }
                else
                {
                    control.uiOrderBasketPanel.Visibility = Visibility.Collapsed;
                    control.uiBasketColumn.Visibility = Visibility.Collapsed;
                }
            }
        }

        public System.Action UpdateDisplay { get; set; }
        public DataGrid TheGrid { get { return uiENCGrid; } }

        private System.Collections.Generic.IList<IS57ENC> encsToDisplay;
        public System.Collections.Generic.IList<IS57ENC> EncsToDisplay
        {
            get
            {
                return encsToDisplay;
            }

            set
            {
                // Keeps the list for uiAddAllToBasket_Click and rebinds the view to it
                // immediately.
                encsToDisplay = value;
                (FindResource("encSource") as CollectionViewSource).Source = encsToDisplay;
            }
        }

        /// <summary>
        /// Returns a new list of the grid's current filtered Items, so later filtering does not
        /// change the caller's copy.
        /// </summary>
        public IEnumerable<IS57ENC> FilteredEncs
        {
            get
            {
                List<IS57ENC> filteredEnc = new List<IS57ENC>();
                foreach (IS57ENC enc in uiENCGrid.Items)
                {
                    filteredEnc.Add(enc);
                }

                return filteredEnc;
            }
        }

        public IEnumerable<IS57ENC> SelectedEncs
        {
            get
            {
                List<IS57ENC> selectedEnc = new List<IS57ENC>();
                foreach (IS57ENC enc in uiENCGrid.SelectedItems)
                {
                    selectedEnc.Add(enc);
                }

                return selectedEnc;
            }
        }

        /// <summary>
        /// Rebinds the view without updating encsToDisplay, so the add-all button still works from
        /// the last list set through EncsToDisplay.
        /// </summary>
        public void SetSource(IEnumerable<IDataSetDiscovery> encs)
        {
            (FindResource("encSource") as CollectionViewSource).Source = encs;
        }

        /// <summary>
        /// Grid with binding to "encSource" CollectionViewSource
        /// </summary>
        public DataGrid DataGrid => uiENCGrid;

        /// <summary>
        /// Leaves e.Accepted untouched, so every item stays visible.
        /// </summary>
        private void CollectionViewSource_Filter(object sender, FilterEventArgs e)
        {

        }

        public void RefreshData()
        {
            // The refresh runs on the UI thread and the caller blocks until it completes;
            // uiENCGrid.ItemsSource must already be bound.
            Dispatcher.Invoke(() =>
            {
                System.Windows.Data.CollectionViewSource.GetDefaultView(uiENCGrid.ItemsSource).Refresh();
                UpdateDisplay?.Invoke();
            });
        }

        /// <summary>
        /// Shorthand for the shared AppConfig.Current instance.
        /// </summary>
        private AppConfig AppConfig
        {
            get { return AppConfig.Current; }
        }

        private void uiAddToBasket_Click(object sender, RoutedEventArgs e)
        {
            // The button's CommandParameter must hold the row's ENC for the cast to work;
            // ProductQuantity is not set, and the order is saved after each click.
            ENC enc = (ENC)(sender as Button).CommandParameter;
            OrderItem order = new OrderItem();
            order.ProductType = enc.Product.Name;
            order.ProductID = enc.CellName;
            order.ProductDescription = enc.Title;
            order.ENCId = enc.ID;
            AppConfig.Order.Add(order);
            AppConfig.SaveOrder();
        }

        private void uiAddAllToBasket_Click(object sender, RoutedEventArgs e)
        {
            // Only cells whose checklist status is Old or Expired are added, each with quantity 3,
            // and the order is saved once after the loop; four cells with two Expired add two
            // items. This relies on EncsToDisplay having been set.
            foreach (IS57ENC enc in encsToDisplay)
            {
                if (((ProductCheckListItem)enc.CheckListItem).OnBoardStatus == OnBoardStatus.Old || ((ProductCheckListItem)enc.CheckListItem).OnBoardStatus == OnBoardStatus.Expired)
                {
                    OrderItem order = new OrderItem();
                    order.ProductType = enc.Product.Name;
                    order.ProductID = enc.CellName;
                    order.ProductDescription = enc.Title;
                    order.ENCId = enc.ID;
                    order.ProductQuantity = 3;
                    AppConfig.Order.Add(order);
                }
            }
            AppConfig.SaveOrder();
        }
    }
}
