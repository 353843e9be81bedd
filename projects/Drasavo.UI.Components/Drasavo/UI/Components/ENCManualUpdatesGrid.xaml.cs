/*
 * A WPF control that lists ENCManualUpdate items in a data grid and edits the selected one in an
 * ENCFeaturePanel shown in a popup to the left of the grid. Selecting a row re-raises the
 * selection as a routed event and marks the update's feature on UserDefinedCellAdorner. It then
 * opens the popup, or rebuilds it when the row differs from the one the panel shows, and refreshes
 * the globe layers of ENCEditWindow. The popup and its panel live in fields and are replaced
 * together. Deletes from the grid button or from the panel both leave through
 * ManualUpdateDeletedEvent; the control never removes rows itself.
 */
using Drasavo.UI.Components.PropertiesPanel;
using Quamero.Data.S100;
using Quamero.Data.S101;
using Quamero.SkiaUI;
using Quamero.SkiaUI.Utils.Adorners;
using System;
using System.Windows;
using System.Windows.Controls;
using Drasavo.UI.Utils;

namespace Drasavo.UI.Components
{
    /// <summary>
    /// Interaction logic for ENCManualUpdatesGrid.xaml
    /// </summary>
    public partial class ENCManualUpdatesGrid : UserControl
    {
        /// <summary>
        /// The editor inside the current popup. A new instance is created for each new popup, and
        /// its DataContext shows which update it edits.
        /// </summary>
        private ENCFeaturePanel panel;

        /// <summary>
        /// Null until a row is first selected. After that it holds the latest popup, which may be
        /// open or closed.
        /// </summary>
        private QuameroPopup featureEditPopup;

        public ENCManualUpdatesGrid()
        {
            InitializeComponent();
        }

        #region Properites
        public ENCEditWindow ENCEditWindow { get; set; }

        public UserDefinedCellAdorner UserDefinedCellAdorner { get; set; }

        /// <summary>
        /// Read from the shared database singleton on each access rather than stored.
        /// </summary>
        public S101CatalogueManager S101CatalogueManager { get => global::Quamero.Data.S100.S100_DatabaseManager.TheDataBase.S101CatalogueManager; }

        #endregion
        #region Public Utilities

        public bool IsEditing { get => featureEditPopup != null && featureEditPopup.IsOpen; }

        public void Refresh()
        {
            try
            {
                // Any exception is swallowed, for example when the grid is in an edit transaction,
                // so the call then does nothing.
                this.uiManualUpdatesGrid.Items.Refresh();
            }
            catch
            {

            }
        }

        public void HighlightUpdateByFeature(UserDefinedCellFeature feature)
        {


            // Setting SelectedItem here raises the grid's SelectionChanged, which also opens the
            // editor for the matched update. When no update matches, the selection is left as it
            // was.
            foreach(ENCManualUpdate update in this.uiManualUpdatesGrid.ItemsSource)
            {

                if(update.Feature==feature)
                {
                    this.uiManualUpdatesGrid.SelectedItem = update;
                    break;
                }
                }
        }

        public void CloseEditor()
        {
            if(featureEditPopup!=null)
            {
                featureEditPopup.IsOpen = false;
                // The popup's Closed handler also clears this, so clearing it here as well does no
                // harm.
                UserDefinedCellAdorner.SelectedFeature = null;
            }
        }
        #endregion

        #region Events


        #region Selection

        public event SelectionChangedEventHandler SelectionChanged
        {
            // Add the event handler    
            add { AddHandler(SelectionChangedEvent, value); }
            // Remove the event handler    
            remove { RemoveHandler(SelectionChangedEvent, value); }
        }

        public static readonly RoutedEvent SelectionChangedEvent =
        EventManager.RegisterRoutedEvent(
        "SelectionChangedEvent",
        RoutingStrategy.Bubble, typeof(SelectionChangedEventHandler), typeof(ENCManualUpdatesGrid));


        #endregion

        #region Delete



        /// <summary>
        /// A plain CLR event rather than a routed one, so only direct subscribers to this control
        /// receive it.
        /// </summary>
        public event EventHandler<ENCManualUpdate> ManualUpdateDeletedEvent;

        #endregion



        #endregion

        #region UI 

        #region Selection
        public ENCManualUpdate SelectedManualUpdate
        {
            get
            {
                if (this.uiManualUpdatesGrid.SelectedItem != null)
                {
                    return (ENCManualUpdate)this.uiManualUpdatesGrid.SelectedItem;
                }
                return null;
            }
        }

        #endregion

        #region Embedded Button Control events


        private void uiDeleteButton_Click(object sender, RoutedEventArgs e)
        {
            // 'as' makes a click with no selection, or with a non-update item selected, do
            // nothing.
            ENCManualUpdate selected = this.uiManualUpdatesGrid.SelectedItem as ENCManualUpdate;


            if (selected != null)
            {
                UpdateDeleted(this, selected);
                }
        }


        #endregion

        #region Control  Events
        private void uiManualUpdatesGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            RaiseEvent(new SelectionChangedEventArgs(SelectionChangedEvent, e.RemovedItems, e.AddedItems));

            // A cleared selection skips the editor but still refreshes the globe layers below, so
            // an open popup stays open.
            ENCManualUpdate selectedItem = this.uiManualUpdatesGrid.SelectedItem as ENCManualUpdate;

            if(selectedItem!=null)
            {
                if (UserDefinedCellAdorner != null)
                {
                    UserDefinedCellAdorner.SelectedFeature = selectedItem.Feature;
                }
               // The sender is the grid, which then becomes the popup's anchor.
               ShowFeaturePanel((UIElement)sender);
            }
          

            if (ENCEditWindow != null)
            {
                ENCEditWindow.GlobeController.GlobePresenter.RefreshLayers();
            }

        }

        #endregion


        #region Feature Editor - Popup

        private void ShowFeaturePanel(UIElement anchor)
        {
            if (featureEditPopup == null)
            {
                CreateFeaturePopup(anchor);
            }
            else if (panel.DataContext != this.uiManualUpdatesGrid.SelectedItem)
            {
                featureEditPopup.IsOpen = false;
                CreateFeaturePopup(anchor);
            }
            // PopupClosed unsubscribes itself, so removing and then adding keeps exactly one
            // subscription whether or not the popup was just created.
            panel.CloseFeaturePanel -= PopupClosed;
            panel.CloseFeaturePanel += PopupClosed;
            featureEditPopup.IsOpen = true;
        }

        private void CreateFeaturePopup(UIElement anchor)
        {

            // Each rebuild makes a fresh panel. The subscriptions on the old panel stay attached
            // to it.
            panel = new ENCFeaturePanel();


            panel.DataContext = this.uiManualUpdatesGrid.SelectedItem;

            panel.CloseFeaturePanel += PopupClosed;
            panel.ENCEditWindow = ENCEditWindow;
            panel.ManualUpdateDeletedEvent += UpdateDeleted;
            featureEditPopup =QuameroPopup.CreateButtonPopup(
                anchor, panel,"Feature Editor", System.Windows.Controls.Primitives.PlacementMode.Left);


           

            // Closing the popup by any route clears a single selection of the popup's own row, so
            // picking the same row again raises SelectionChanged and reopens the editor. This
            // handler also needs UserDefinedCellAdorner to be set.
            ENCFeaturePanel popupPanel = panel;
            // popupPanel is captured instead of reading the panel field, because the field may
            // already hold a newer panel when this runs. For example, after moving from update A
            // to B, A's popup closes with B selected and DataContext A, so B stays selected.
            featureEditPopup.Closed += (s, e) =>
            {

                if(this.uiManualUpdatesGrid.SelectedItems.Count==1
                    && this.uiManualUpdatesGrid.SelectedItem == popupPanel.DataContext)
                {
                    this.uiManualUpdatesGrid.SelectedItem = null;
                }

                UserDefinedCellAdorner.SelectedFeature = null;
            };
         
        }



        /// <summary>
        /// Runs when the panel raises CloseFeaturePanel. It unsubscribes so that ShowFeaturePanel
        /// can subscribe again without doubling the handler.
        /// </summary>
        private void PopupClosed()
        {
            if (featureEditPopup != null)
            {
                featureEditPopup.IsOpen = false;
            }
            if(panel!=null)
            {
                panel.CloseFeaturePanel -= PopupClosed;
            }
            UserDefinedCellAdorner.SelectedFeature = null;
        }


        private void UpdateDeleted(object sender, ENCManualUpdate deleted)
        {
            // Both the grid button and the panel's event come through here, and the control is
            // always reported as the sender.
            ManualUpdateDeletedEvent?.Invoke(this, deleted);
        }





        #endregion


        #endregion





    }
}
