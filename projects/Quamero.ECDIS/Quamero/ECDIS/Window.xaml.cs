/*
 * Code-behind for the Splash window: the constructor builds the XAML-defined content, and the
 * Loaded handler does nothing.
 */
using System.Windows;

namespace Quamero.ECDIS
{
    /// <summary>
    /// Interaction logic for Splash.xaml
    /// </summary>
    public partial class Splash : Window
    {
        public Splash()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

        }
    }
}
