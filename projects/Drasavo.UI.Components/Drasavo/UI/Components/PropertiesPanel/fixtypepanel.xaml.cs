/*
 * A panel bound to a RoutePoint that shows its two fix types in combo boxes. On load it caches the
 * DataContext and selects indexes equal to the enum values, so the items must follow the enum
 * order. Each selection change writes back the chosen item. The enum is fully qualified in the
 * casts because this class is also named FixType.
 */
using System.Windows;
using System.Windows.Controls;
using Drasavo.Data.VoyagePlan;
using Drasavo.Data.Navigation;

namespace Drasavo.UI.Components.PropertiesPanel
{
    /// <summary>
    /// Interaction logic for FixTypePanel.xaml
    /// </summary>
    public partial class FixType : UserControl
    {
        RoutePoint current;

        public FixType()
        {
            this.InitializeComponent();
        }

        public RoutePoint CurrentPoint
        {
            get { return current; }
        }


        private void uiFixType2_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
          
            // Relies on Loaded having already set current to a non-null point.
            this.CurrentPoint.FixType2 = ( Drasavo.Data.Navigation.FixType ) this.uiFixType2.SelectedItem;


        }

        private void uiFixType1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
           

            this.CurrentPoint.FixType1 = ( Drasavo.Data.Navigation.FixType ) this.uiFixType1.SelectedItem;
            

        }

        private void UserControl_Loaded( object sender, RoutedEventArgs e )
        {
            current = ( RoutePoint ) this.DataContext;

            if ( CurrentPoint != null )
            {
                uiFixType1.SelectedIndex = ( int ) CurrentPoint.FixType1;
                uiFixType2.SelectedIndex = ( int ) CurrentPoint.FixType2;

            }
        }
    }
}
