/*
 * Combines a drive selector, a FileBrowser and Open/Cancel buttons into a file-picking panel.
 * Choosing a drive refreshes the browser at that drive using SearchPattern. The two display
 * properties are forwarded to the inner controls whenever they change. SelectedPath holds the
 * result: Open copies the browser's path and raises FileExplorerOpenEvent, while Cancel empties it
 * and raises FileExplorerClosedEvent. When the selector reports no drives, everything except a
 * message is collapsed.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Drasavo.UI.Components
{
    public partial class FileExplorer : UserControl
    {
        #region "Dependency Properties"

        /// <summary>
        /// Read only when a drive is selected, and its callback does nothing. A new value therefore
        /// reaches the browser at the next drive selection, while folder navigation inside the
        /// browser keeps the pattern from its last refresh.
        /// </summary>
        public static readonly DependencyProperty SearchPatternProperty =
            DependencyProperty.Register("SearchPattern", typeof(string), typeof(FileExplorer),
            new UIPropertyMetadata("*.*", SearchPatternPropertyChangedCallback));

        /// <summary>
        /// WPF calls a changed-callback only when the value changes, so the AllRemovableDrives
        /// default is never pushed to uiDriveSelector. The inner control keeps its own default
        /// until this property is set.
        /// </summary>
        public static readonly DependencyProperty DriveSelectorDisplayProperty =
            DependencyProperty.Register("DriveSelectorDisplay", typeof(DriveSelectorDisplayOption), typeof(FileExplorer),
            new UIPropertyMetadata(DriveSelectorDisplayOption.AllRemovableDrives, DriveSelectorDisplayPropertyChangedCallback));

        public static readonly DependencyProperty FileBrowserDisplayProperty =
            DependencyProperty.Register("FileBrowserDisplay", typeof(FileBrowserDisplayOption), typeof(FileExplorer),
            new UIPropertyMetadata(FileBrowserDisplayOption.FilesAndFolders, FileBrowserDisplayPropertyChangedCallback));

        #endregion

        #region "Routed Events"

        public static readonly RoutedEvent FileExplorerClosedEvent = EventManager.RegisterRoutedEvent("FileExplorerClosedEvent", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(FileExplorer));
        public static readonly RoutedEvent FileExplorerOpenEvent = EventManager.RegisterRoutedEvent("FileExplorerOpenEvent", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(FileExplorer));
        public static readonly RoutedEvent FileExplorerCancelledEvent = EventManager.RegisterRoutedEvent("FileExplorerCancelledEvent", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(FileExplorer));

        #endregion

        /// <summary>
        /// Empty until Open, a file double-click or the setter assigns it. Cancel resets it to
        /// empty.
        /// </summary>
        private string selectedPath = string.Empty;

        #region "Constructors"

        public FileExplorer()
        {
            InitializeComponent();
        }

        #endregion

        #region "Methods"

        /// <summary>
        /// Rescans devices only. The file browser is refreshed separately, when the selector raises
        /// SelectionChanged.
        /// </summary>
        public void RefreshData()
        {
            uiDriveSelector.RefreshDevices();
        }

        #endregion

        #region "Properties"

        public string SearchPattern
        {
            get { return (string)GetValue(SearchPatternProperty); }
            set { SetValue(SearchPatternProperty, value); }
        }

        #endregion

        #region "Property Callback Method"

        private static void SearchPatternPropertyChangedCallback(DependencyObject property, DependencyPropertyChangedEventArgs args)
        {
        }

        #endregion

        #region "Properties"

        public DriveSelectorDisplayOption DriveSelectorDisplay
        {
            get { return (DriveSelectorDisplayOption)GetValue(DriveSelectorDisplayProperty); }
            set { SetValue(DriveSelectorDisplayProperty, value); }
        }

        #endregion

        #region "Property Callback Method"

        private static void DriveSelectorDisplayPropertyChangedCallback(DependencyObject property, DependencyPropertyChangedEventArgs args)
        {
            FileExplorer control = (FileExplorer)property;

            if (args.NewValue != null)
            {
                // Converts the boxed value to the enum by its text and copies it to the inner
                // selector, which applies it itself.
                control.uiDriveSelector.DriveSelectorDisplay = (DriveSelectorDisplayOption)Enum.Parse(typeof(DriveSelectorDisplayOption), args.NewValue.ToString());
            }
        }

        #endregion

        #region "Properties"

        public FileBrowserDisplayOption FileBrowserDisplay
        {
            get { return (FileBrowserDisplayOption)GetValue(FileBrowserDisplayProperty); }
            set { SetValue(FileBrowserDisplayProperty, value); }
        }

        #endregion

        #region "Property Callback Method"

        private static void FileBrowserDisplayPropertyChangedCallback(DependencyObject property, DependencyPropertyChangedEventArgs args)
        {
            FileExplorer control = (FileExplorer)property;

            if (args.NewValue != null)
            {
                control.uiFileBrowser.FileBrowserDisplay = (FileBrowserDisplayOption)Enum.Parse(typeof(FileBrowserDisplayOption), args.NewValue.ToString());
            }
        }

        #endregion

        #region "Properties"

        public string SelectedPath
        {
            get { return selectedPath; }
            set { selectedPath = value; }
        }

        #endregion

        #region "Event Handler Methods"

        // FileExplorerClosedEvent
        public event RoutedEventHandler FileExplorerClosed
        {
            add { this.AddHandler(FileExplorerClosedEvent, value); }
            remove { this.RemoveHandler(FileExplorerClosedEvent, value); }
        }

        //FileExplorerOpenEvent
        public event RoutedEventHandler FileExplorerOpen
        {
            add { this.AddHandler(FileExplorerOpenEvent, value); }
            remove { this.RemoveHandler(FileExplorerOpenEvent, value); }
        }

        //FileExplorerCancelledEvent
        public event RoutedEventHandler FileExplorerCancelled
        {
            add { this.AddHandler(FileExplorerCancelledEvent, value); }
            remove { this.RemoveHandler(FileExplorerCancelledEvent, value); }
        }

        /// <summary>
        /// The selected drive's Name becomes the folder path for the browser, together with the
        /// current SearchPattern. A cleared selection leaves the browser on the folder it already
        /// shows.
        /// </summary>
        private void uiDriveSelector_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (uiDriveSelector.SelectedDrive != null)
            {
                uiFileBrowser.RefreshData(uiDriveSelector.SelectedDrive.Name, SearchPattern);
            }
        }

        /// <summary>
        /// With zero drives, the selector, browser and buttons are all hidden so that only the
        /// message shows. Any other count restores them and hides the message.
        /// </summary>
        private void uiDriveSelector_ContentUpdated(object sender, RoutedEventArgs e)
        {
            if (uiDriveSelector.DriveCount == 0)
            {
                uiDriveSelector.Visibility = Visibility.Collapsed;
                uiFileBrowser.Visibility = Visibility.Collapsed;
                uiButtonsPanel.Visibility = Visibility.Collapsed;
                uiMessageText.Visibility = Visibility.Visible;
            }
            else
            {
                uiDriveSelector.Visibility = Visibility.Visible;
                uiFileBrowser.Visibility = Visibility.Visible;
                uiButtonsPanel.Visibility = Visibility.Visible;
                uiMessageText.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Runs when a file is double-clicked in the browser. It copies the path at once, so
        /// SelectedPath is current even before Open is pressed.
        /// </summary>
        private void uiFileBrowser_FileSelectionChanged(object sender, RoutedEventArgs e)
        {
            selectedPath = uiFileBrowser.SelectedPath;
        }

        /// <summary>
        /// Copies the path again before raising the event, because a folder or file may have been
        /// selected after the last double-click. Listeners read SelectedPath in their handler.
        /// </summary>
        private void uiOpenButton_Click(object sender, RoutedEventArgs e)
        {
            selectedPath = uiFileBrowser.SelectedPath;
            this.RaiseEvent(new RoutedEventArgs(FileExplorer.FileExplorerOpenEvent));
        }

        /// <summary>
        /// Clears the path first, so listeners on FileExplorerClosedEvent see an empty SelectedPath
        /// and can tell a cancel from an open.
        /// </summary>
        private void uiCancelButton_Click(object sender, RoutedEventArgs e)
        {
            selectedPath = string.Empty;
            this.RaiseEvent(new RoutedEventArgs(FileExplorer.FileExplorerClosedEvent));
        }

        #endregion
    }
}
