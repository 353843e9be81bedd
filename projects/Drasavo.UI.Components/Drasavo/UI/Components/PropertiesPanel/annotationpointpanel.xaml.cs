/*
 * Shows and edits one AnnotationPoint taken from the DataContext. On load it copies the point's
 * coordinates into the geographic position editor, and on unload it writes them back and saves the
 * current voyage plan. Each DataContext change picks a view: the standard view, or for automatic
 * points a tree of the group that holds the point, split by warning type. Delete removes the point
 * from the adorner's annotation list, saves the plan and closes the host popup. The Edit and Move
 * buttons switch between two sub-panels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.ComponentModel;

using Drasavo.UI.Utils;
using Drasavo.UI.Utils.ValueConverters;
using Drasavo.UI.Utils.Adorners;

using Drasavo.Data.Navigation;
using Drasavo.Data.VoyagePlan;


namespace Drasavo.UI.Components.PropertiesPanel
{
	/// <summary>
	/// Interaction logic for AnnotationPointPanel.xaml
	/// </summary>
	public partial class AnnotationPointPanel : UserControl
	{
        /// <summary>
        /// One static converter shared by all panels, used to turn a warning type into the display
        /// text of its tree header.
        /// </summary>
        private static EnumToDisplayNameConverter converter = new EnumToDisplayNameConverter();
        public AnnotationPointPanel()
		{
            this.InitializeComponent();

		}

		/// <summary>
		/// Casting a null DataContext gives null, and callers check for that; a DataContext of
		/// another type throws InvalidCastException.
		/// </summary>
		public AnnotationPoint AnnotationPoint
		{
			get { return ( AnnotationPoint ) DataContext; }
		}

		/// <summary>
		/// Removes the annotation bound to the clicked button, saves the plan, then closes the host
		/// popup. The panel must sit in a StackPanel inside a Border inside a QuameroPopup; a null
		/// parent ends the walk, but another type fails the cast.
		/// </summary>
		private void uiDeleteButton_Click( object sender, RoutedEventArgs e )
		{
			AnnotationPoint ap = ( sender as Button ).DataContext as AnnotationPoint;
			AnnotationsAdorner.TheAdorner.Annotations.Remove( ap );

			VoyagePlan.CurrentPlan.SaveToDB();

			StackPanel sp = ( StackPanel ) this.Parent;
			if ( sp != null )
			{
				Border bdr = ( Border ) sp.Parent;
				if ( bdr != null )
				{
					QuameroPopup pop = ( QuameroPopup ) bdr.Parent;
					if ( pop != null )
					{
						pop.IsOpen = false;
					}
				}
			}
		}

		/// <summary>
		/// The point is read from the sender's DataContext, not this panel's. A move made in the
		/// position editor is written to the point, and saved with the whole plan, only when the
		/// panel unloads, for example when its popup closes.
		/// </summary>
		private void UserControl_Unloaded( object sender, RoutedEventArgs e )
		{
			AnnotationPointPanel p = sender as AnnotationPointPanel;
			AnnotationPoint ap = p.DataContext as AnnotationPoint;
			ap.Latitude = this.uiGeogPointPanel.GeogPosition.Latitude;
			ap.Longitude = this.uiGeogPointPanel.GeogPosition.Longitude;

			VoyagePlan.CurrentPlan.SaveToDB();

		}

		private void UserControl_Loaded( object sender, RoutedEventArgs e )
		{

            // In the designer there is no bound point, so reading its Latitude would throw; the
            // guard skips filling the editor there.
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                this.uiGeogPointPanel.GeogPosition = new GeogPosition(AnnotationPoint.Latitude, AnnotationPoint.Longitude, true);
            }
		}

		/// <summary>
		/// Edit and Move each show one sub-panel and collapse the other, so only one is visible at
		/// a time.
		/// </summary>
		private void uiEditButton_Click(object sender, RoutedEventArgs e)
		{

			this.uiMovePanel.Visibility = System.Windows.Visibility.Collapsed;
			this.uiEditPanel.Visibility = System.Windows.Visibility.Visible;
			
		}

		private void uiMoveButton_Click(object sender, RoutedEventArgs e)
		{
			this.uiMovePanel.Visibility = System.Windows.Visibility.Visible;
			this.uiEditPanel.Visibility = System.Windows.Visibility.Collapsed;
			
		}

        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // On a null DataContext both sub-panels keep their current visibility.
            if (this.AnnotationPoint == null)
            {
                return;
            }
            if (this.AnnotationPoint.IsAutomatic)
            {
                this.uiStandardAnnotationPointPanel.Visibility = System.Windows.Visibility.Collapsed;
                this.uiGroupedAnnotationPointPanel.Visibility = System.Windows.Visibility.Visible;
                
                PopulateAnnotationTree();
            }
            else
            {
                this.uiStandardAnnotationPointPanel.Visibility = System.Windows.Visibility.Visible;
                this.uiGroupedAnnotationPointPanel.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Clears the tree, then finds the first grouped annotation in the current plan whose Group
        /// contains this point. That group gets a header item with one child per warning type. The
        /// method returns after the first match, so only one group is ever shown; if no group
        /// matches, the tree stays empty.
        /// </summary>
        private void PopulateAnnotationTree()
        {
            this.uiGroupedAnnotationsTree.Items.Clear();

            // locate relevant tree
            var trees = VoyagePlan.CurrentPlan.Annotations.GroupedAnnotations;
            foreach (AnnotationPoint tree in trees)
            {
                if (tree.Group.Contains(this.AnnotationPoint))
                {

                    // headline
                    // Group {name} - {coords}
                    string lat = GeogPosition.FormatAsLatToString(tree.Point);
                    string lon = GeogPosition.FormatAsLongToString(tree.Point);

                    // Header reads "Group", the group's display text, then its formatted latitude
                    // and longitude.
                    TreeViewItem groupItem = new TreeViewItem() { Header = string.Format("Group {0} - {1} {2}", tree.DisplayText, lat, lon) };
                    groupItem.DataContext = tree;
                    this.uiGroupedAnnotationsTree.Items.Add(groupItem);

                    // Groups the members by WarningType in ascending key order and keeps each
                    // group's count, e.g. two members of one type and one of another give two type
                    // items.
                    var typegroup = from a in tree.Group
                                       group a by a.WarningType into grp
                                       orderby grp.Key
                                       select new { type = grp.Key, annotations = grp, cnt = grp.Count() };

                    foreach (var type in typegroup)
                    {
                        TreeViewItem typeItem = new TreeViewItem();

                        // Header is the converter's display name followed by the count, e.g. "name
                        // (2)"; the target type is HazardType, and the parameter and culture are
                        // null.
                        typeItem.Header = string.Format("{0} ({1})", converter.Convert(type.type, typeof(HazardType), null, null), type.cnt);
                        // Stored as a List because PopulateHazardTreeviewItem casts DataContext
                        // back to List<AnnotationPoint>; a bare grouping would fail that cast.
                        typeItem.DataContext = type.annotations.ToList();
                        groupItem.Items.Add(typeItem);

                        // sub items are the annotations of the group and type
                        PopulateHazardTreeviewItem(typeItem);
                        groupItem.IsExpanded = true;
                    }

                    return;
                }
            }
        }

        /// <summary>
        /// For each annotation in the item's list, adds a child headed "Number - DisplayText" with
        /// one grandchild that shows its Description. Each child's DataContext is a one-element
        /// list, which keeps the same shape as the type item.
        /// </summary>
        private void PopulateHazardTreeviewItem(TreeViewItem tvi)
        {
            List<AnnotationPoint> annotations = (List<AnnotationPoint>)tvi.DataContext;
            
               foreach (AnnotationPoint ap in annotations)
               {
                   // headline
                   string damage = string.Format("{0} - {1}", ap.Number.ToString(), ap.DisplayText);
                   TreeViewItem tviHeader = new TreeViewItem() { Header = damage };

                   tviHeader.DataContext = new List<AnnotationPoint>() { ap };
                   tviHeader.Items.Add(new TreeViewItem() { Header = ap.Description });

                   tvi.Items.Add(tviHeader);
                   tvi.Expanded += new RoutedEventHandler(tvi_HazardExpandedOrSelected);
                   tvi.Selected += new RoutedEventHandler(tvi_HazardExpandedOrSelected);
                   

                   tvi.IsExpanded = true;

                   
               }
           
        }

        /// <summary>
        /// Once the tree has a laid-out width, its first expand or select fixes MaxWidth and
        /// MinWidth to that width, while each is still at its default (infinity or 0). After that,
        /// expanding long entries does not resize the tree.
        /// </summary>
        void tvi_HazardExpandedOrSelected(object sender, RoutedEventArgs e)
        {
            if (this.uiGroupedAnnotationsTree.ActualWidth > 0 && double.IsInfinity(this.uiGroupedAnnotationsTree.MaxWidth))
            {
                this.uiGroupedAnnotationsTree.MaxWidth = this.uiGroupedAnnotationsTree.ActualWidth;
            }
            if (uiGroupedAnnotationsTree.ActualWidth > 0 && uiGroupedAnnotationsTree.MinWidth == 0)
            {
                uiGroupedAnnotationsTree.MinWidth = uiGroupedAnnotationsTree.ActualWidth;
            }
        }

	}
}
