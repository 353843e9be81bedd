/*
 * Lists one folder's subfolders and files in two expandable lists. Selecting or double-clicking a
 * folder moves into it, the Up button moves out, and double-clicking a file raises a bubbling
 * routed event. All navigation goes through RefreshData, which stores the folder and pattern that
 * later navigation and SelectedPath reuse. A static 250 ms timer and static counter, shared by all
 * instances, throttle RefreshData. Read or access failures replace the lists with an error
 * message.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Drasavo.UI.Components
{
    public partial class FileBrowser : UserControl
    {
        /// <summary>
        /// Folder last given to RefreshData. It is null until the first call and is what
        /// SelectedPath returns when nothing is selected.
        /// </summary>
        private string currentFolderPath;
        /// <summary>
        /// Static, so every FileBrowser shares one timer. RefreshData creates it on first use, this
        /// class never stops it, and each Elapsed clears requestCount on a thread-pool thread.
        /// </summary>
        public static System.Timers.Timer ClickTimer;
        /// <summary>
        /// Pattern from the last refresh. Folder clicks and Up pass it again, so the file filter
        /// stays the same while navigating.
        /// </summary>
        private string searchPattern = "*.*";

        #region "Dependency Properties"

        public static readonly DependencyProperty FileBrowserDisplayProperty =
            DependencyProperty.Register("FileBrowserDisplay", typeof(FileBrowserDisplayOption), typeof(FileBrowser),
            new UIPropertyMetadata(FileBrowserDisplayOption.FilesAndFolders, FileBrowserDisplayPropertyChangedCallback));

        #endregion

        #region "Routed Events"

        public static readonly RoutedEvent FileSelectionChangedEvent = EventManager.RegisterRoutedEvent("FileSelectionChangedEvent", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(FileBrowser));

        #endregion

        #region "Constructors"

        public FileBrowser()
        {
            InitializeComponent();
        }

        #endregion

        /// <summary>
        /// A selected file takes precedence over a selected folder, and the item's ToString text is
        /// joined to currentFolderPath with Path.Combine. With no selection, or before any refresh,
        /// it returns currentFolderPath, which may be null.
        /// </summary>
        public string SelectedPath
        {
            get
            {
                string name = string.Empty;

                if (uiFilesList.SelectedItem != null)
                {
                    name = uiFilesList.SelectedItem.ToString();
                }
                else if (uiFoldersList.SelectedItem != null)
                {
                    name = uiFoldersList.SelectedItem.ToString();
                }
                else
                {
                    name = string.Empty;
                }

                if ((!string.IsNullOrEmpty(currentFolderPath)) && (!string.IsNullOrEmpty(name)))
                {
                    name = Path.Combine(currentFolderPath, name);
                    return name;
                }

                return currentFolderPath;
            }
        }

        #region "Methods"

        /// <summary>
        /// Does work only while requestCount is 0, then sets it to 1. Any further call before the
        /// timer's next tick does nothing. Because the counter is static, a refresh in one instance
        /// also drops calls made by another instance during that tick.
        /// </summary>
        public void RefreshData(string folderPath, string searchPattern = "*.*")
        {
            try
            {
                if (requestCount == 0)
                {
                    requestCount++;
                    if (ClickTimer == null)
                    {
                        ClickTimer = new Timer(250);
                        ClickTimer.Elapsed += t_Elapsed;
                        ClickTimer.Start();
                    }

                    this.searchPattern = searchPattern;
                    currentFolderPath = folderPath;

                    uiFilesExpander.Header = string.Format("Available Files ({0})", searchPattern);

                    // A null folderPath throws ArgumentNullException here, and the exception
                    // filter below does not catch it. By then currentFolderPath and the header
                    // have already been updated.
                    DirectoryInfo directoryInfo = new DirectoryInfo(folderPath);

                    uiFoldersList.ItemsSource = directoryInfo.GetDirectories("*", SearchOption.TopDirectoryOnly);

                    // Based on the folder count, so every refresh overrides the folder expander
                    // visibility that FileBrowserDisplay set.
                    if (uiFoldersList.Items.Count == 0)
                    {
                        uiFoldersExpander.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        uiFoldersExpander.Visibility = Visibility.Visible;
                    }

                    // '|' separates patterns. For example, '*.jpg|*.png' makes two GetFiles calls
                    // and appends their results in that order, so a file matching both patterns is
                    // listed twice.
                    string[] searchPatterns = searchPattern.Split("|".ToArray());

                    var files = new List<FileInfo>();

                    foreach (string sPattern in searchPatterns)
                    {
                        files.AddRange(directoryInfo.GetFiles(sPattern, SearchOption.TopDirectoryOnly));
                    }

                    uiFilesList.ItemsSource = files;

                    uiContentsPanel.Visibility = Visibility.Visible;

                    uiMessageText.Visibility = Visibility.Collapsed;
                }
                else if (requestCount > 1)
                {
                    requestCount = 0;
                }
            }
            catch (Exception ex) when (ex is System.IO.IOException || ex is UnauthorizedAccessException)
            {
                // Reached for I/O errors, such as a missing directory or a drive that is not
                // ready, and for denied access. requestCount stays 1, so calls are still dropped
                // until the next tick.
                uiContentsPanel.Visibility = Visibility.Collapsed;
                uiMessageText.Visibility = Visibility.Visible;

                uiMessageText.Text = String.Format(CultureInfo.CurrentCulture, "An error occurred attempting to read the media: {0}", ex.Message);
            }
        }

        /// <summary>
        /// 0 allows a refresh. RefreshData sets it to 1 and t_Elapsed sets it back to 0.
        /// </summary>
        private static int requestCount = 0;

        void t_Elapsed(object sender, ElapsedEventArgs e)
        {
            requestCount = 0;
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

        /// <summary>
        /// Enum.Parse on the value's text turns the boxed NewValue back into the enum.
        /// FilesAndFolders, and any other value, falls to the default branch, which shows both
        /// expanders.
        /// </summary>
        private static void FileBrowserDisplayPropertyChangedCallback(DependencyObject property, DependencyPropertyChangedEventArgs args)
        {
            FileBrowser control = (FileBrowser)property;

            if (args.NewValue != null)
            {
                switch ((FileBrowserDisplayOption)Enum.Parse(typeof(FileBrowserDisplayOption), args.NewValue.ToString()))
                {
                    case FileBrowserDisplayOption.FilesOnly:
                        control.uiFoldersExpander.Visibility = Visibility.Collapsed;
                        control.uiFilesExpander.Visibility = Visibility.Visible;
                        break;
                    case FileBrowserDisplayOption.FoldersOnly:
                        control.uiFoldersExpander.Visibility = Visibility.Visible;
                        control.uiFilesExpander.Visibility = Visibility.Collapsed;
                        break;
                    default:
                        control.uiFoldersExpander.Visibility = Visibility.Visible;
                        control.uiFilesExpander.Visibility = Visibility.Visible;
                        break;
                }
            }
        }

        #endregion

        #region "Event Handler Methods"

        public event RoutedEventHandler FileSelectionChanged
        {
            add { AddHandler(FileSelectionChangedEvent, value); }
            remove { RemoveHandler(FileSelectionChangedEvent, value); }
        }

        /// <summary>
        /// Detaches itself while RefreshData runs, so a double-click raised in the meantime does
        /// not re-enter, then re-attaches. Nothing happens when no folder is selected.
        /// </summary>
        private void uiFoldersList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            uiFoldersList.MouseDoubleClick -= uiFoldersList_MouseDoubleClick;
            if (uiFoldersList.SelectedItem != null)
            {
                RefreshData(((DirectoryInfo)uiFoldersList.SelectedItem).FullName, searchPattern);
            }
            uiFoldersList.MouseDoubleClick += uiFoldersList_MouseDoubleClick;
        }

        /// <summary>
        /// Outside FoldersOnly, selecting a folder navigates into it at once. In FoldersOnly,
        /// selecting only marks the folder, and navigation is left to double-click. Detaching first
        /// stops the SelectionChanged raised when RefreshData replaces the folder list from calling
        /// back in.
        /// </summary>
        private void uiFoldersList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            uiFoldersList.SelectionChanged -= uiFoldersList_SelectionChanged;
            if (FileBrowserDisplay != FileBrowserDisplayOption.FoldersOnly)
            {
                if (uiFoldersList.SelectedItem != null)
                {
                    RefreshData(((DirectoryInfo)uiFoldersList.SelectedItem).FullName, searchPattern);
                }
            }
            uiFoldersList.SelectionChanged += uiFoldersList_SelectionChanged;
        }

        /// <summary>
        /// Bubbles to ancestors, which read SelectedPath to get the chosen file.
        /// </summary>
        private void uiFilesList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            this.RaiseEvent(new RoutedEventArgs(FileBrowser.FileSelectionChangedEvent));
        }

        /// <summary>
        /// Does nothing before the first refresh, or at a drive root where Parent is null.
        /// </summary>
        private void uiNavigateUp_Click(object sender, RoutedEventArgs e)
        {
            if (currentFolderPath != null)
            {
                DirectoryInfo directoryInfo = new DirectoryInfo(currentFolderPath);
                if (directoryInfo.Parent != null)
                {
                    RefreshData(directoryInfo.Parent.FullName, searchPattern);
                }
            }
        }

        #endregion
    }
}
