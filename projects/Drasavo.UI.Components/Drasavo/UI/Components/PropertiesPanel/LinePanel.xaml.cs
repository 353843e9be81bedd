/*
 * Edits the properties of one map line that arrives as the panel's DataContext. Most edits stay in
 * the controls and are copied back to the line only when the panel unloads. The colour swatch is
 * refreshed on load and whenever the colour picker loses focus. Deleting raises a bubbling routed
 * event, asks for confirmation, removes the line from the adorner's collection and saves the
 * current voyage plan.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Drasavo.Data.Navigation;
using Xceed.Wpf.Toolkit;
using Drasavo.UI.Controls;
using Drasavo.UI.Utils.Adorners;
using Drasavo.UI.Utils.Popups;
using Drasavo.Data.VoyagePlan;
using MessageBox = Drasavo.UI.Utils.Popups.MessageBox;

namespace Drasavo.UI.Components.PropertiesPanel
{
    public partial class LinePanel : UserControl
    {

        /// <summary>
        /// Bound line, set from DataContext on load and on every DataContext change. Unload writes
        /// the control values back into it.
        /// </summary>
        private Line line;
        /// <summary>
        /// Adorner whose LinesCollection the line is removed from on delete. If it is null, the
        /// delete still saves the plan but removes nothing.
        /// </summary>
        private LineAdorner lineAdorner;

        public LinePanel(LineAdorner activeLineAdorner)
        {
            InitializeComponent();
            lineAdorner = activeLineAdorner;
        }

        /// <summary>
        /// Bubbling event raised before the delete confirmation, so handlers run whether or not the
        /// user then confirms.
        /// </summary>
        public static readonly RoutedEvent LineDeletingEvent = EventManager.RegisterRoutedEvent(
            "PlanDeletingEvent", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(LinePanel));

        // Provide CLR accessors for the event
        public event RoutedEventHandler LineDeleting
        {
            add { AddHandler(LineDeletingEvent, value); }
            remove { RemoveHandler(LineDeletingEvent, value); }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The cast throws if the DataContext is not a Line. The swatch brush is rebuilt from
            // the stored colour string, for example "#FFFF0000".
            line = (Line)DataContext;
            uiSelectedColour.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString(line.ColourString));

            // Gives the colour picker the line as its own DataContext, so its bindings resolve
            // against the line.
            uiColourCanvas.DataContext = line;
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Forces each spinner's current value into its bound source before the panel goes
            // away, so a value still being typed is not lost.
            BindingExpression bndSpinnerThickness = uiThicknessSpinner.GetBindingExpression(SpinnerControl.ValueProperty);

            if (bndSpinnerThickness != null)
            {
                bndSpinnerThickness.UpdateSource();
            }

            BindingExpression bndSpinnerOpacity = uiOpacitySpinner.GetBindingExpression(SpinnerControl.ValueProperty);
            
            if (bndSpinnerOpacity != null)
            {
                bndSpinnerOpacity.UpdateSource();
            }

            // Copies the remaining edits into the line here rather than as each value changes.
            if (line != null)
            {
                line.ColourString = uiColourCanvas.SelectedColor.ToString();
                line.ObjectName = uiObjNam.Text;
                line.Description = uiNote.Text;
                line.IsDangerHighlight = uiIsDangerHighlight.IsChecked.Value;

                // Keeps the existing style when nothing is selected.
                if (uiLineStyle.SelectedItem != null)
                {
                    line.LineStyle = (LineStyle)uiLineStyle.SelectedItem;
                }
                
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Toggles completion on the line behind the clicked button, not on the field.
            Line line = (sender as Button).DataContext as Line;
            line.IsComplete = !line.IsComplete;
        }

        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            line = (Line)e.NewValue;
        }


        private void uiDeleteButton_Click(object sender, RoutedEventArgs e)
        {
            RaiseEvent(new RoutedEventArgs(LinePanel.LineDeletingEvent));
            if (MessageBox.Show("This action will delete the line and cannot be reversed.  Are you sure? ", "", MessageBoxButton.YesNoCancel, MessageBoxImage.None, MessageBoxResult.None) == MessageBoxResult.Yes)
            {
                Line line = (sender as Button).DataContext as Line;
                // Removal from the adorner's collection is skipped when no adorner was supplied,
                // but the plan is still saved.
                if (lineAdorner != null)
                    lineAdorner.LinesCollection.Remove(line);
                VoyagePlan.CurrentPlan.SaveToDB();
            }
        }

        private void uiIsDangerHighlight_Checked(object sender, RoutedEventArgs e)
        {
            // Hidden rather than Collapsed keeps the panel's layout space, so the rest of the form
            // does not shift.
            this.uiStackPanel.Visibility = uiIsDangerHighlight.IsChecked.GetValueOrDefault() ? Visibility.Hidden : Visibility.Visible;
        }

        private void uiColourCanvas_LostFocus(object sender, RoutedEventArgs e)
        {
            // Updates the swatch only when the picked colour differs from the line's stored
            // string. The line itself is not changed until unload.
            if (line != null && line.ColourString != uiColourCanvas.SelectedColor.ToString())
            {
                uiSelectedColour.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString(uiColourCanvas.SelectedColor.ToString()));
            }
        }
    }
}
