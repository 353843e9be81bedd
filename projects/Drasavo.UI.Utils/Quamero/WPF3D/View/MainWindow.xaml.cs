/*
 * Shows one reused window and passes 3D feature, vessel and heading data on to its embedded 3D
 * control.
 */
using Drasavo.Data.ENC;
using Quamero.Data.View3D;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Quamero.WPF3D.View {
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window {

        /// <summary>
        /// The instance CreateWindow hands out; null before the first call and again after that
        /// window closes.
        /// </summary>
        static MainWindow? win;
        public MainWindow() {
            InitializeComponent();
        }

        public static MainWindow CreateWindow() {
            if (win == null) {
                win = new();
                // Clearing the cache on close makes the next call build and show a new window.
                win.Closed += Win_Closed;
                win.Show();
            }
            return win;
        }

        private static void Win_Closed(object? sender, EventArgs e) {
            win = null;
        }

        public void ShowFeatures(I3DFeatures i3DFeatures, IVesseInfo? vesseInfo = null, double shipsHeading = 0) {
            userControl3D.ShowFeatures(i3DFeatures, vesseInfo, shipsHeading);
        }

        private void Window_Deactivated(object sender, EventArgs e)
        {
            // Once focus leaves, the window is kept above other windows.
            Topmost = true;
        }
    }
}
