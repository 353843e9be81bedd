/*
 * Displays either the appraisal or the planning checklist of VoyagePlan.CurrentPlan and handles
 * approving or withdrawing approval of the plan. Setting DisplayPhase runs Bind, which does
 * several things. It points the two "all checks" toggle buttons at the checklists, resets control
 * states, and picks which checklist feeds the grid. It binds the approver box to
 * RevisionControl.ModifiedBy and then narrows what is enabled by approval flag and plan phase. The
 * approve and unapprove handlers change the plan, may switch the shown phase and notify the host
 * through UpdateDisplayPhase, then call Bind again. Checkbox and toggle clicks also call Bind so
 * the grid and buttons reflect the new check state.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Drasavo.Data.VoyagePlan;
using System.Windows.Data;
using Drasavo.UI.Utils.Popups;
using MessageBox = Drasavo.UI.Utils.Popups.MessageBox;

namespace Drasavo.UI.Components
{
    /// <summary>
    /// Interaction logic for ChecklistGrid.xaml
    /// </summary>
    public partial class ChecklistGrid : UserControl
    {
        PhaseCheckListDisplay displayPhase;

        public ChecklistGrid()
        {
            InitializeComponent();
        }

        void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // A DataGridHeight of 0, its default, leaves the grid height uncapped.
            if (DataGridHeight != 0)
            {
                this.uiCheckListGrid.MaxHeight = DataGridHeight;
            }
        }

        public PhaseCheckListDisplay DisplayPhase
        {
            get
            {
                return displayPhase;
            }
            set
            {
                displayPhase = value;
                Bind();
            }
        }

        /// <summary>
        /// Callback used to tell the host that the approve or unapprove handlers switched the shown
        /// phase.
        /// </summary>
        public Action UpdateDisplayPhase { get; set; }
        public double DataGridHeight { get; set; }

        private void Bind()
        {
            
            this.uiAllAppraisalChecksButton.DataContext = VoyagePlan.CurrentPlan.AppraisalPhaseChecklist;
            // UpdateTarget makes IsChecked re-read its value from the new DataContext straight
            // away.
            var bindingExpression = this.uiAllAppraisalChecksButton.GetBindingExpression(ToggleButton.IsCheckedProperty);
            if ( bindingExpression != null)
            {
                bindingExpression.UpdateTarget();
            }
            
            this.uiAllPlanningChecksButton.DataContext = VoyagePlan.CurrentPlan.PlanningPhaseChecklist;
            bindingExpression = this.uiAllPlanningChecksButton.GetBindingExpression(ToggleButton.IsCheckedProperty);
            if (bindingExpression != null)
            {
                bindingExpression.UpdateTarget();
            }

            // This establishes a baseline: both toggle buttons disabled, grid enabled and
            // editable. The later steps only enable or lock from there, so their order decides the
            // final state.
            DisableAllControls();

            // A DisplayPhase that is neither Appraisal nor Planning leaves the grid's ItemsSource
            // and the labels as they were.
            if (DisplayPhase == PhaseCheckListDisplay.Appraisal)
            {
                uiAllPlanningPhaseLabel.Visibility = Visibility.Hidden;
                uiAllPlanningChecksButton.Visibility = Visibility.Hidden;
                uiAllAppraisalChecksButton.IsEnabled = true;
                uiAllAppraisalPhaseLabel.Visibility = Visibility.Visible;
                this.uiCheckListGrid.ItemsSource = VoyagePlan.CurrentPlan.AppraisalPhaseChecklist;
                this.uiCheckListGrid.Items.Refresh();
            }

            if (DisplayPhase == PhaseCheckListDisplay.Planning)
            {
                uiAllPlanningPhaseLabel.Visibility = Visibility.Visible;
                uiAllPlanningChecksButton.Visibility = Visibility.Visible;
                uiAllAppraisalChecksButton.IsEnabled = false;
                uiAllAppraisalPhaseLabel.Visibility = Visibility.Hidden;
                this.uiCheckListGrid.ItemsSource = VoyagePlan.CurrentPlan.PlanningPhaseChecklist;
                this.uiCheckListGrid.Items.Refresh();
            }

            // A fresh TwoWay binding is set on every Bind, so typing in the approver box writes to
            // ModifiedBy on the current plan's RevisionControl.
            var binding = new Binding("ModifiedBy")
            {
                Source = VoyagePlan.CurrentPlan.RevisionControl,
                Mode = BindingMode.TwoWay
            };

            uiApprovedBy.SetBinding(TextBox.TextProperty, binding);

            if ( VoyagePlan.CurrentPlan.RevisionControl.ApprovalFlag)
            {
                uiAllPlanningChecksButton.IsEnabled = false;
                uiApproveButton.IsEnabled = false;
            }
            else
            {
                uiAllPlanningChecksButton.IsEnabled = true;
                uiApproveButton.IsEnabled = true;
            }

            // This switch runs last, so it overrides the approval-flag step. For example, in the
            // Amending phase the approve and planning buttons end disabled and the grid read-only,
            // even when the plan is not approved.
            switch (VoyagePlan.CurrentPlan.RevisionControl.CurrentPhase)
            {
                case PlanPhase.Planning:
                    if (DisplayPhase == PhaseCheckListDisplay.Appraisal)
                    {
                        uiAllPlanningChecksButton.IsEnabled = false;
                        uiApproveButton.IsEnabled = false;
                        uiCheckListGrid.IsReadOnly = true;
                    }
                    break;

                case PlanPhase.Amending:
                    uiAllPlanningChecksButton.IsEnabled = false;
                    uiApproveButton.IsEnabled = false;
                    uiCheckListGrid.IsReadOnly = true;
                    break;
            }
        }

        void DisableAllControls()
        {
            uiAllPlanningChecksButton.IsEnabled = false;
            uiAllAppraisalChecksButton.IsEnabled = false;
            uiCheckListGrid.IsEnabled = true;
            uiCheckListGrid.IsReadOnly = false;
        }

        private void uiApproveButton_Click(object sender, RoutedEventArgs e)
        {
            // Approval needs a non-blank name, since ApprovedBy receives it.
            if ( String.IsNullOrWhiteSpace( uiApprovedBy.Text ))
            {
                MessageBox.Show("Please enter the name of the approver.", "", MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.None);
                return;
            }
            if (VoyagePlan.CurrentPlan.CanBeApproved)
            {
                VoyagePlan.CurrentPlan.ApprovedBy(uiApprovedBy.Text);
                if (VoyagePlan.CurrentPlan.RevisionControl.CurrentPhase != PlanPhase.Review)
                {
                    // Assigning the field rather than DisplayPhase skips the setter's Bind, so
                    // Bind runs only once, at the end of the handler.
                    displayPhase = PhaseCheckListDisplay.Planning;
                    UpdateDisplayPhase?.Invoke();
                }
                Bind();
            }
            else
            {
                MessageBox.Show("All checks must be completed before approval can be given.", "", MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.None);
            }
        }

        private void uiUnApproveButton_Click(object sender, RoutedEventArgs e)
        {
            VoyagePlan.CurrentPlan.UnApproved();
            // Mirrors approval: returning to Review switches the view back to the appraisal
            // checklist before rebinding.
            if (VoyagePlan.CurrentPlan.RevisionControl.CurrentPhase == PlanPhase.Review)
            {
                displayPhase = PhaseCheckListDisplay.Appraisal;
                UpdateDisplayPhase?.Invoke();
            }
            Bind();
        }

        private void uiCheckBox_Click(object sender, RoutedEventArgs e)
        {
            // Rebinding after a check changes refreshes the toggle buttons' IsChecked and the
            // grid's items.
            Bind();
        }

        private void ToggleButton_Click(object sender, RoutedEventArgs e)
        {
            Bind();
        }
    }
}
