/*
 * Lets the user delete, load and rename saved S101 user settings picked in the
 * uiAvailableConfigurations grid, handing each action to AppConfig.Current.SavedS101UserSettings.
 * Delete and load first ask a Yes/No question, and a confirmed load then calls the OnLoaded
 * callback so the host can react. Rename locates the "Name" cell of the selected row through
 * GetCell, GetRow and GetVisualChild, scrolling it into view when its container has not been
 * generated, and puts it into edit mode. The new name is committed only when the editing TextBox
 * loses focus, which also closes the popup keyboard.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

using Drasavo.UI.Utils;
using Drasavo.UI.Utils.Configuration;
using Drasavo.UI.Utils.Popups;

using MessageBox = Drasavo.UI.Utils.Popups.MessageBox;

namespace Drasavo.UI.Components.PropertiesPanel
{
    /// <summary>
    /// Interaction logic for S101UserSettingsPanel.xaml
    /// </summary>
    public partial class S101UserSettingsPanel : UserControl
    {
        public S101UserSettingsPanel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Optional callback run only after a confirmed load; when it is null it is skipped.
        /// </summary>
        public Action OnLoaded { get; set; }

        private void uiDeleteSettingsButton_Click(object sender, RoutedEventArgs e)
        {
            // If nothing is selected, or the item is not S101UserControlSettings, current is null
            // and that null is what Delete receives.
            var current = uiAvailableConfigurations.SelectedItem as S101UserControlSettings;

            if (MessageBox.Show("This action will delete the saved settings and cannot be reversed. Are you sure?",
                                "",
                                MessageBoxButton.YesNo, MessageBoxImage.None, MessageBoxResult.None) == MessageBoxResult.Yes)
            {
                AppConfig.Current.SavedS101UserSettings.Delete(current);
            }
        }

        private void uiLoadSettingsButton_Click(object sender, RoutedEventArgs e)
        {
            var current = uiAvailableConfigurations.SelectedItem as S101UserControlSettings;

            if (MessageBox.Show("This action will change the chart display to take account of the saved settings.  Are you sure you want to continue?",
                                "Change Chart Display",
                                MessageBoxButton.YesNo, MessageBoxImage.None, MessageBoxResult.None) == MessageBoxResult.Yes)
            {
                AppConfig.Current.SavedS101UserSettings.Load(current);

                // Runs after Load, so the callback sees the settings already applied.
                if (this.OnLoaded != null)
                {
                    this.OnLoaded();
                }
            }
        }

        private void uiRenameSettingsButton_Click(object sender, RoutedEventArgs e)
        {
            // The column is found by its header text, so the header must read exactly "Name"; its
            // DisplayIndex, the on-screen position, is then used as the cell's column index.
            var index = this.uiAvailableConfigurations.Columns.Where(x => x.Header.ToString() == "Name").FirstOrDefault().DisplayIndex;
            // SelectedIndex is -1 when no row is selected, so there is nothing to rename.
            if (this.uiAvailableConfigurations.SelectedIndex < 0)
            {
                return;
            }

            var cell = GetCell(this.uiAvailableConfigurations.SelectedIndex, index);

            if (cell != null)
            {
                // The popup keyboard opens only when that setting is on; TextBox_LostFocus closes
                // it again.
                if (AppConfig.Current.PopupKeyboardEnabled)
                {
                    KeyBoard.Launch();
                }

                // Focus comes before IsEditing so the cell swaps to its editing template as the
                // focused cell.
                cell.Focus();
                cell.IsEditing = true;
            }
        }

        /// <summary>
        /// Returns the cell at the given row and column index, or null if the row cannot be
        /// realized. The cell comes from the row's DataGridCellsPresenter; if virtualization has
        /// not created it yet, the row and column are scrolled into view and the lookup is tried
        /// once more.
        /// </summary>
        public DataGridCell GetCell(int row, int column)
        {
            var rowContainer = GetRow(row);

            if (rowContainer != null)
            {
                var presenter = GetVisualChild<DataGridCellsPresenter>(rowContainer);
                var cell = (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(column);

                if (cell == null)
                {
                    this.uiAvailableConfigurations.ScrollIntoView(rowContainer, this.uiAvailableConfigurations.Columns[column]);
                    cell = (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(column);
                }

                return cell;
            }

            return null;
        }

        /// <summary>
        /// Row containers exist only for realized rows, so a null container leads to ScrollIntoView
        /// of that item and one retry; the result can still be null.
        /// </summary>
        public DataGridRow GetRow(int index)
        {
            var container = (DataGridRow)this.uiAvailableConfigurations.ItemContainerGenerator.ContainerFromIndex(index);

            if (container == null)
            {
                this.uiAvailableConfigurations.ScrollIntoView(this.uiAvailableConfigurations.Items[index]);
                container = (DataGridRow)this.uiAvailableConfigurations.ItemContainerGenerator.ContainerFromIndex(index);
            }

            return container;
        }

        /// <summary>
        /// Depth-first search: each child is tested in order, and if it is not T its own subtree is
        /// searched before the next sibling; returns the first match, or null when none is found.
        /// </summary>
        private static T GetVisualChild<T>(Visual parent) where T : Visual
        {
            T child = default(T);

            int children = VisualTreeHelper.GetChildrenCount(parent);

            for (int i = 0; i < children; i++)
            {
                Visual v = (Visual)VisualTreeHelper.GetChild(parent, i);

                if ((child = v as T) == null)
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

        /// <summary>
        /// Commits the rename with the TextBox's current text when it loses focus, then closes the
        /// popup keyboard.
        /// </summary>
        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            var current = this.uiAvailableConfigurations.SelectedItem as S101UserControlSettings;
            AppConfig.Current.SavedS101UserSettings.Rename(current, (sender as TextBox).Text);
            KeyBoard.Kill();
        }
    }
}
