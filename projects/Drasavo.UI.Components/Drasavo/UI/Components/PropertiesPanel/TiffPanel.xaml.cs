/*
 * Shows a TIFF image and opens the file in the system's default viewer when the image is clicked
 * or the expand button is pressed. Both paths go through ExpandImage, which does nothing while
 * TiffFilePath is null or empty.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Drasavo.UI.Components.PropertiesPanel
{
    /// <summary>
    /// Interaction logic for TiffPanel.xaml
    /// </summary>
    public partial class TiffPanel : UserControl
    {
        public TiffPanel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Provides Access to the Tiff FileName
        /// </summary>
        public string TiffFilePath { get; set; }

        private void ExpandImage()
        {
            if (!string.IsNullOrEmpty(this.TiffFilePath))
            {
                // UseShellExecute set to true makes the shell open the file with its associated
                // application instead of starting it as a program.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(TiffFilePath) { UseShellExecute = true });
            }
        }

        private void Image_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ExpandImage();
        }

        private void uiExpandImageDisplay_Click(object sender, RoutedEventArgs e)
        {
            ExpandImage();
        }
    }
}
