/*
 * Lets the user load, delete and rename saved user control settings listed in the
 * uiAvailableConfigurations grid, working on the shared AppConfig.Current. Load and delete ask for
 * confirmation first and act only on a Yes. Rename finds the cell in the "Name" column of the
 * selected row by walking the grid's visual tree through GetRow, GetCell and GetVisualChild, then
 * puts that cell into edit mode. When the edit TextBox loses focus, its text becomes the new name
 * and is saved to file.
 */
using Drasavo.UI.Utils;
using Drasavo.UI.Utils.Popups;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using MessageBox = Drasavo.UI.Utils.Popups.MessageBox;

namespace Drasavo.UI.Components.PropertiesPanel
{
    public partial class UserSettingsPanel : UserControl
    {
        #region Static Members

        /// <summary>
        /// Bubbling routed event, so ancestor elements can handle it.
        /// </summary>
        public static readonly RoutedEvent UserSettingsDeletingEvent = EventManager.RegisterRoutedEvent("RouteDeletingEvent", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(UserSettingsPanel));

        #endregion Static Members



        #region Constructors

        public UserSettingsPanel()
        {
            InitializeComponent();
        }

        #endregion Constructors



        #region Events

        /// <summary>
        /// Wrapper that lets handlers attach to the routed event with += in code or XAML.
        /// </summary>
        public event RoutedEventHandler UserSettingsDeleting
        {
            add { AddHandler(UserSettingsDeletingEvent, value); }
            remove { RemoveHandler(UserSettingsDeletingEvent, value); }
        }

        #endregion



        private void uiDeleteSettingsButton_Click(object sender, RoutedEventArgs e)
        {
            var selectedFile = (Utils.Configuration.UserControlSettings)uiAvailableConfigurations.SelectedItem;

            // Raised before the confirmation prompt, so handlers run even when the user then
            // declines.
            RaiseEvent(new RoutedEventArgs(UserSettingsDeletingEvent));

            // Only Yes deletes; No, Cancel or closing the prompt leaves the saved settings
            // untouched.
            if (MessageBox.Show("This action will delete the saved settings and cannot be reversed.  Are you sure? ", "", MessageBoxButton.YesNoCancel, MessageBoxImage.None, MessageBoxResult.None) == MessageBoxResult.Yes)
            {
                Utils.AppConfig.Current.SavedUserSettings.Delete(selectedFile);
            }

        }

        private void uiLoadSettingsButton_Click(object sender, RoutedEventArgs e)
        {
            // With no row selected the click does nothing.
            if (uiAvailableConfigurations.SelectedItem == null) return;
            var selectedFileName = ((Utils.Configuration.UserControlSettings)uiAvailableConfigurations.SelectedItem).FileName;


            if (MessageBox.Show("This action will change the chart display to take account of the saved settings.  Are you sure you want to continue?", "Change Chart Display", MessageBoxButton.YesNoCancel, MessageBoxImage.None, MessageBoxResult.None) == MessageBoxResult.Yes)
            {
                // Reads the file into the existing current settings object rather than replacing
                // it.
                Utils.AppConfig.Current.CurrentUserControlSettings.LoadFromFile(selectedFileName);

                // OnSave is an optional callback and is only invoked when one is attached.
                if (Utils.AppConfig.Current.CurrentUserControlSettings.OnSave != null)
                {
                    Utils.AppConfig.Current.CurrentUserControlSettings.OnSave();
                }
            }
            // Runs on every path past the selection check, including when the user declines.
            this.DataContext = Utils.AppConfig.Current;
        }

        private void uiRenameSettingsButton_Click(object sender, RoutedEventArgs e)
        {
            // A SelectedIndex of -1 means no row is selected.
            if (uiAvailableConfigurations.SelectedIndex < 0) return;
            // The column is found by its header text, and its DisplayIndex is used as the cell's
            // position inside the row.
            var displayIndex = uiAvailableConfigurations.Columns.Where(x => x.Header.ToString() == "Name").FirstOrDefault().DisplayIndex;
            var newName = GetCell(uiAvailableConfigurations.SelectedIndex,displayIndex);

            if (newName != null)
            {
                if (AppConfig.Current.PopupKeyboardEnabled)
                {
                    // The popup keyboard opened here is closed in TextBox_LostFocus.
                    KeyBoard.Launch(null);
                }
                // Focusing the cell and then setting IsEditing switches it to its editing
                // template, whose TextBox commits the rename on LostFocus.
                newName.Focus();
                newName.IsEditing = true;
            }
        }

        /// <summary>
        /// Returns null only when the row container cannot be obtained.
        /// </summary>
        public DataGridCell GetCell(int row, int column)
        {
            var rowContainer = GetRow(row);

            if (rowContainer != null)
            {
                DataGridCellsPresenter presenter = GetVisualChild<DataGridCellsPresenter>(rowContainer);
                DataGridCell cell = (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(column);
                if (cell == null)
                {
                    // A virtualized cell has no container until it is scrolled into view, so the
                    // lookup is retried once afterwards.
                    uiAvailableConfigurations.ScrollIntoView(rowContainer, uiAvailableConfigurations.Columns[column]);
                    cell = (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(column);
                }
                return cell;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// ContainerFromIndex returns null for rows that have not been generated, for example row
        /// 40 when only rows 0 to 15 are visible. The row is scrolled into view and looked up once
        /// more.
        /// </summary>
        public DataGridRow GetRow(int index)
        {
            var row = (DataGridRow)uiAvailableConfigurations.ItemContainerGenerator.ContainerFromIndex(index);
            if (row == null)
            {
                uiAvailableConfigurations.ScrollIntoView(uiAvailableConfigurations.Items[index]);
                row = (DataGridRow)uiAvailableConfigurations.ItemContainerGenerator.ContainerFromIndex(index);
            }
            return row;
        }

        /// <summary>
        /// Depth-first search that checks each child before recursing into it and returns the first
        /// match, or null if none is found.
        /// </summary>
        private static T GetVisualChild<T>(Visual parent) where T : Visual
        {
            T child = default(T);
            int numVisuals = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < numVisuals; i++)
            {
                Visual v = (Visual)VisualTreeHelper.GetChild(parent, i);
                child = v as T;
                if (child == null)
                {
                    child = GetVisualChild<T>(v);
                }
                if (child != null)
                {
                    break;
                }
            }
            return child;
        }

        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // The selected item is the row being edited, because rename works on the selected row.
            var currentConfig = (Utils.Configuration.UserControlSettings)uiAvailableConfigurations.SelectedItem;
            currentConfig.Name = (sender as TextBox).Text;
            // The rename is written to file immediately.
            currentConfig.SaveToFile();

            KeyBoard.Kill();

        }

    }

    
}
