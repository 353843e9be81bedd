/*
 * A WPF user control that shows a list of Feature objects in a data grid and passes the grid's
 * selection and a delete click out as bubbling routed events raised by this control. The
 * DataContext handler feeds the grid, and the ShowDeleteButton dependency property shows or
 * collapses the delete column through its change callback. A delete click only raises
 * FeatureDeleted while a row is selected. The control never removes the feature, so handlers read
 * SelectedFeature to learn which one to delete.
 */
#nullable disable

using Drasavo.UI.Components.PropertiesPanel;
using Drasavo.Data.IHO;
using Quamero.SkiaUI;
using Quamero.SkiaUI.Utils.S100;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Drasavo.UI.Components
{
    /// <summary>
    /// Interaction logic for ENCFeatureGrid.xaml
    /// </summary>
    public partial class ENCFeatureGrid : UserControl
    {

        #region Dependency Properties



        /// <summary>
        /// The default is true. The callback runs only when the value changes, so until
        /// ShowDeleteButton is set to false the column keeps the visibility it has in XAML.
        /// </summary>
        public static readonly DependencyProperty ShowDeleteButtonProperty = DependencyProperty.Register(
            "ShowDeleteButtonProperty",
            typeof(Boolean),
            typeof(ENCFeatureGrid),
            new UIPropertyMetadata(true, new PropertyChangedCallback(ShowDeleteButtonPropertyChangedCallback)));

        #endregion


        #region Constructor

        public ENCFeatureGrid()
        {


            InitializeComponent();
        }

        #endregion


        #region UI Utilities

        // the selected feature in the datagrid the selected data context
        public global::Drasavo.Data.IHO.Feature SelectedFeature
        {
            get
            {
                // The item is cast directly rather than with 'as', so the grid is expected to hold
                // only Feature items. With no selection this returns null.
                return this.uiFeatureGrid.SelectedItem != null ? (global::Drasavo.Data.IHO.Feature)this.uiFeatureGrid.SelectedItem : null;
            }

        }

        public bool ShowDeleteButton
        {
            get => (bool)GetValue(ShowDeleteButtonProperty);
            set => SetValue(ShowDeleteButtonProperty, value);
        }

        private static void ShowDeleteButtonPropertyChangedCallback(DependencyObject property, DependencyPropertyChangedEventArgs args)
        {
            ENCFeatureGrid editor = (ENCFeatureGrid)property;

            if (args.NewValue != null)
            {
                // Collapsed rather than Hidden, so the hidden column takes no width in the grid.
                if ((bool)args.NewValue == true)
                {
                    editor.uiDeleteColumn.Visibility = Visibility.Visible;
                }
                else
                {
                    editor.uiDeleteColumn.Visibility = Visibility.Collapsed;
                }
            }
        }


        #endregion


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
        RoutingStrategy.Bubble, typeof(SelectionChangedEventHandler), typeof(ENCFeatureGrid));


        #endregion



        #region Delete

        public event EventHandler FeatureDeleted
        {
            // Add the event handler    
            add { AddHandler(FeatureDeletedEvent, value); }
            // Remove the event handler    
            remove { RemoveHandler(FeatureDeletedEvent, value); }
        }

        public static readonly RoutedEvent FeatureDeletedEvent =
        EventManager.RegisterRoutedEvent(
        "FeatureDeletedEvent",
        RoutingStrategy.Bubble, typeof(EventHandler), typeof(ENCFeatureGrid));




        #endregion



        #region Data Grid


        private void uiFeatureGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            // The inner grid's removed and added lists are reused, but the event is this control's
            // own, so ancestors subscribe to ENCFeatureGrid.SelectionChanged rather than to the
            // inner grid.
            RaiseEvent(new SelectionChangedEventArgs(SelectionChangedEvent, e.RemovedItems, e.AddedItems));
        }

        #endregion

        #region Embedded Button Control events

        // raise the event if we've clicked to delete a feature
        private void uiDelete_Click(object sender, RoutedEventArgs e)
        {
            if (this.SelectedFeature != null)
            {
                // The arguments carry no feature. Handlers take the target from SelectedFeature,
                // which is still set while the event is raised.
                RaiseEvent(new RoutedEventArgs(FeatureDeletedEvent));
            }
        }


        #endregion


        #region Data Context handling

        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The exact type is compared, so a subclass of List<Feature> or any other collection
            // is ignored. A null DataContext also leaves the previous ItemsSource in place.
            if (DataContext != null && DataContext.GetType() == typeof(List<Feature>))
            {
                this.uiFeatureGrid.ItemsSource = (List<Feature>)DataContext;
            }

        }
        #endregion
    }

}
