/*
 * Serves as the properties panel for one position line. On load it labels the speed and course
 * fields and lists fix candidates built from the shared position-line adorner's intersections. On
 * unload it writes the edited values back into the PositionLine taken from DataContext and redraws
 * the adorner. Accepting a candidate gives it the current COG and SOG, plots it through the manual
 * fix adorner, empties the current plan's position lines and saves the plan. Deleting a line
 * removes it from the plan and then calls OnDelete.
 */
using Drasavo.Data.Navigation;
using Drasavo.Data.VoyagePlan;
using Drasavo.WPFComponents.GlobeView.Adorners;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace Drasavo.UI.Components.PropertiesPanel
{
    /// <summary>
    /// Interaction logic for PositionLinePanel.xaml
    /// </summary>
    public partial class PositionLinePanel : UserControl
    {
        public PositionLinePanel(double maxScrollViewerHeight)
        {
            InitializeComponent();
            // Content taller than the height the caller passes in scrolls inside the viewer.
            uiScrollviewer.MaxHeight = maxScrollViewerHeight;
        }

        /// <summary>
        /// Called after the delete button removes a line. If it is left null, the removal still
        /// happens.
        /// </summary>
        public Action OnDelete { get; set; }

        public void ShowFixCandidates()
        {
            // Stays empty when there are no intersections or no selected line, and binding it then
            // clears the grid.
            List<FixCandidate> fixCandidates = new List<FixCandidate>();
            if (PositionLineAdorner.TheAdorner.Intersections != null && PositionLineAdorner.TheAdorner.Selected != null)
            {
                int index = 1;
                // Each key holds view coordinates (Key is x, Value is y), which are converted to a
                // geographic point. The key maps to the lines crossing there.
                foreach (var location in PositionLineAdorner.TheAdorner.Intersections.Keys)
                {
                    Point point = new Point(location.Key, location.Value);
                    var position = PositionLineAdorner.TheAdorner.GISView.GetGeographicPoint(point.X, point.Y);

                    string name;
                    // With three locations where only the second has two lines, the names come out
                    // as EP 1, Fix 2, EP 3, because index counts every candidate.
                    if (PositionLineAdorner.TheAdorner.Intersections[location].Count() > 1)
                        name = string.Format("Fix {0}", index);
                    else
                        name = string.Format("EP {0}", index);

                    FixCandidate candidate = new FixCandidate();
                    candidate.Point = position;
                    candidate.FixName = name;
                    StringBuilder builder = new StringBuilder();
                    builder.AppendLine("Plotted:");
                    builder.AppendLine(PositionLineAdorner.TheAdorner.Selected.Description);

                    // The selected line is already listed under Plotted, so it is skipped here by
                    // reference comparison.
                    foreach (var line in PositionLineAdorner.TheAdorner.Intersections[location])
                    {
                        if (!object.ReferenceEquals(PositionLineAdorner.TheAdorner.Selected, line))
                        {
                            builder.AppendLine(line.Description);
                        }
                    }
                    candidate.Description = builder.ToString();
                    candidate.Lines = PositionLineAdorner.TheAdorner.Intersections[location];

                    // The quality follows the same line-count rule as the name.
                    if (candidate.Lines.Count() > 1)
                        candidate.Quaility = FixQuality.Fix;
                    else
                        candidate.Quaility = FixQuality.EP;

                    fixCandidates.Add(candidate);
                    index++;
                }
            }
            uiFixCandidates.ItemsSource = fixCandidates;
        }

        public PositionLine PositionLine
        {
            get
            {
                return (PositionLine)DataContext;
            }
        }

        /// <summary>
        /// Wraps the course so that 360 becomes 0 and -1 becomes 359. Setting the value raises this
        /// handler again, but 0 and 359 match neither case, so it stops.
        /// </summary>
        private void uiCoG_ValueChanged(object sender, RoutedPropertyChangedEventArgs<decimal> e)
        {
            if (e.NewValue == 360)
            {
                uiCoG.Value = 0;
            }
            if (e.NewValue == -1)
            {
                uiCoG.Value = 359;
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // If the time picker was cleared, the time stamp keeps its previous value.
            if (uiTimeStamp.Value.HasValue)
                PositionLine.TimeStamp = uiTimeStamp.Value.Value;
            // The control values are decimal and are cast to double for the model.
            PositionLine.CoG = (double)uiCoG.Value;
            PositionLine.SoG = (double)uiSoG.Value;
            PositionLine.RunTime = (double)uiRun.Value;
            PositionLine.Note = uiFrom.Text;
            // Redraws so the plotted lines reflect the values just written.
            PositionLineAdorner.TheAdorner.InvalidateVisual();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Labels carry the units the fields are read in.
            uiSoGLabel.Text = string.Format("SOG {0}", "kn");
            uiCoGLabel.Text = string.Format("COG {0}", "° (true)");
            ShowFixCandidates();
        }

        private void uiAccept_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The Accept button sits inside a row, so this reads the clicked row's candidate
                // rather than the grid's selection.
                FixCandidate fix = (FixCandidate)((Button)sender).DataContext;
                // The candidate takes the course and speed shown at the moment Accept is clicked.
                fix.COG = (double)uiCoG.Value;
                fix.SOG = (double)uiSoG.Value;

                // plot the selected candidate
                ManualFixAdorner.TheAdorner.PlotFix(fix);

                // remove all position lines, so user can produce a new set for another fix
                foreach (PositionLine line in VoyagePlan.CurrentPlan.PositionLines.ToList())
                {
                    // Enumerates a copy, so each removal does not change the sequence being
                    // walked.
                    VoyagePlan.CurrentPlan.PositionLines.Remove(line);
                }

                // The selected line is no longer in the plan, so the selection is cleared.
                PositionLineAdorner.TheAdorner.Selected = null;
                VoyagePlan.CurrentPlan.SaveToDB();
            }
            catch (Exception ex)
            {
                // Any failure goes to ExceptionHandler. Steps already done before the failure,
                // such as plotting or removals, stay in effect.
                new Data.General.ExceptionHandler(ex);
            }
        }

        private void uiDeletePositionLine_Click(object sender, RoutedEventArgs e)
        {
            PositionLine line = (PositionLine)((Button)sender).DataContext;
            // A null DataContext leaves the plan untouched and does not call OnDelete.
            if (line != null)
            {
                VoyagePlan.CurrentPlan.PositionLines.Remove(line);
                if (OnDelete != null)
                {
                    OnDelete();
                }
            }
        }
    }
}
