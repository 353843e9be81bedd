/*
 * Shows and edits one logbook entry taken from DataContext. Load fills the controls from the
 * entry. Enum choices are written to the entry as soon as they change, while course, speed, time,
 * position and note are written on unload, which also saves the current voyage plan, reinitialises
 * the manual fixing device when an instrument panel exists and calls OnUpdateComplete. Delete
 * closes the enclosing popup, confirms, removes the entry from the plan's logbook, saves and calls
 * the same callback. The edit and move buttons switch between the edit form and the position
 * control.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Drasavo.Data.VoyagePlan;
using Drasavo.Data.Navigation;
using Drasavo.UI.Utils.Popups;
using Drasavo.UI.Controls;
using Drasavo.IO.NMEA.Instruments;
using MessageBox = Drasavo.UI.Utils.Popups.MessageBox;
using Drasavo.UI.Utils;

namespace Drasavo.UI.Components.PropertiesPanel
{
    /// <summary>
    /// Interaction logic for LogBookItemPanel.xaml
    /// </summary>
    public partial class LogBookItemPanel : UserControl
    {
        /// <summary>
        /// Entry being edited, read from DataContext on load and used by the selection handlers and
        /// by unload.
        /// </summary>
        private LogbookItem LogbookItem { get; set; }
        /// <summary>
        /// Callback invoked after the unload save and after a confirmed deletion, if one is set.
        /// </summary>
        public Action OnUpdateComplete { get; set; }

        public LogBookItemPanel(double maxScroviewerHeight)
        {
            // Caps the scroll viewer at the height the caller supplies and sets the speed and
            // course labels, for example "SOG kn".
            InitializeComponent();
            this.uiScrollviewer.MaxHeight = maxScroviewerHeight;
            uiSoGLabel.Text = string.Format("SOG {0}", "kn");
            uiCoGLabel.Text = string.Format("COG {0}", "° (true)");

        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Skips data loading in the designer, where there is no real entry.
            if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
                return;

            LogbookItem = (LogbookItem)DataContext;
            if (LogbookItem != null)
            {
                this.uiNote.Text = LogbookItem.Note;
                // Each enum is mapped to a combo index by its integer value, so the combo items
                // must be listed in enum order.
                this.uiSeaState.SelectedIndex = (int)LogbookItem.SeaState;
                this.uiWindDirection.SelectedIndex = (int)LogbookItem.WindDirection;
                this.uiFixType.SelectedIndex = (int)LogbookItem.FixType;
                this.uiPosition.GeogPosition = LogbookItem.Position;
                this.uiFixQuality.SelectedIndex = (int)LogbookItem.FixQuality;
                this.uiTimeStamp.Value = LogbookItem.DateTime;

            }

        }

        private void uiWindDirection_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Enum choices go to the entry immediately. The text and numeric fields wait for
            // unload.
            LogbookItem.WindDirection = (WindDirection)this.uiWindDirection.SelectedItem;
        }

        private void uiSeaState_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            LogbookItem.SeaState = (SeaState)this.uiSeaState.SelectedItem;
        }

        private void uiCoG_ValueChanged(object sender, RoutedPropertyChangedEventArgs<decimal> e)
        {
            // Wraps the course spinner around the compass: stepping up from 359 gives 360, which
            // becomes 0, and stepping down from 0 gives -1, which becomes 359.
            if (e.NewValue == 360)
            {
                this.uiCoG.Value = 0;
            }

            if (e.NewValue == -1)
            {
                this.uiCoG.Value = 359;
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
                return;

            // Writes the spinner, time, position and note values back before saving. The timestamp
            // is kept unchanged when the picker is empty.
            LogbookItem.CoG = (double)this.uiCoG.Value;
            LogbookItem.SoG = (double)this.uiSoG.Value;
            if (this.uiTimeStamp.Value != null)
            {
                LogbookItem.DateTime = this.uiTimeStamp.Value.Value;
            }
            
            LogbookItem.Position = this.uiPosition.GeogPosition;
            LogbookItem.Note = this.uiNote.Text;

            // Saves the plan, then reinitialises the manual fixing device, which presumably reads
            // the saved fix, and finally notifies the owner.
            VoyagePlan.CurrentPlan.SaveToDB();

            if (InstrumentPanel.TheInstrumentPanel != null)
                InstrumentPanel.TheInstrumentPanel.ManualFixingDevice.InitialiseFromManualFix();

            if (OnUpdateComplete != null)
                OnUpdateComplete();
        }
        
        private void uiFixType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            LogbookItem.FixType = (Drasavo.Data.Navigation.FixType)this.uiFixType.SelectedItem;
        }

        private void uiFixQuality_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            LogbookItem.FixQuality = (FixQuality)this.uiFixQuality.SelectedItem;
        }

        private void uiDeleteButton_Click(object sender, RoutedEventArgs e)
        {
            //Ugly duckling, the result list item button delete button has no reference to the QuameroPopup
            //which wants to be closed when it is deleted
            StackPanel uiStackPanel = (StackPanel)this.Parent;
            if(uiStackPanel != null)
            {
                Border uiBorder = (Border)uiStackPanel.Parent; 
                if (uiBorder != null)
                {
                    QuameroPopup popup = (QuameroPopup)uiBorder.Parent;
                    if(popup != null)
                        popup.IsOpen = false;
                }
            }

            if (MessageBox.Show("This action will delete the log book entry.  Are you sure you want to continue?", "", MessageBoxButton.YesNoCancel, MessageBoxImage.None, MessageBoxResult.None) == MessageBoxResult.Yes)
            {
                // Deletes the entry bound to the clicked button and saves with the two flags
                // shown.
                LogbookItem LogbookItem = (LogbookItem)((Button)sender).DataContext;
                if (LogbookItem != null)
                {
                    VoyagePlan.CurrentPlan.LogBook.Remove(LogbookItem);
                    VoyagePlan.CurrentPlan.SaveToDB(true, false);
                    if (OnUpdateComplete != null)
                        OnUpdateComplete();
                }
            }
        }

        private void uiEditButton_Click(object sender, RoutedEventArgs e)
        {
            this.uiEditPanel.Visibility = Visibility.Visible;
            this.uiPosition.Visibility = Visibility.Collapsed;
        }

        private void uiMoveButton_Click(object sender, RoutedEventArgs e)
        {
            // Sizes the position control to the edit form's current size, so swapping between them
            // keeps the same footprint.
            this.uiPosition.Width = this.uiEditPanel.ActualWidth;
            this.uiPosition.Height = this.uiEditPanel.ActualHeight;

            this.uiEditPanel.Visibility = Visibility.Collapsed;
            this.uiPosition.Visibility = Visibility.Visible;
        }
    }
}
