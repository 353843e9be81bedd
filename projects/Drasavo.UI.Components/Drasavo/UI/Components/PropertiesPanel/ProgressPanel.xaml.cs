/*
 * Shows a progress message, a busy indicator and a cancel button, passing its CLR properties
 * straight through to those child controls without storing copies. The DisplayIsPopup dependency
 * property switches the label's text style between a popup and a page look through its change
 * callback.
 */
#region Imports

using Drasavo.UI.Controls;

using System.Windows;
using System.Windows.Controls;

#endregion

namespace Drasavo.UI.Components.PropertiesPanel
{
    /// <summary>
    /// Progress bar for the progress panel
    /// </summary>
    public partial class ProgressPanel : UserControl
    {
        #region Dependencies properties

        #region DisplayIsPopup

        /// <summary>
        /// Defaults to false, and WPF does not run the callback for the default value, so the label
        /// keeps its XAML style until the property is set.
        /// </summary>
        public static readonly DependencyProperty DisplayIsPopupProperty = DependencyProperty.Register("DisplayIsPopupProperty",
            typeof(bool),
            typeof(ProgressPanel),
            new UIPropertyMetadata(false, DisplayIsPopupPropertyChangedCallback));

        #endregion

        #endregion

        #region Initialization

        public ProgressPanel()
        {
            // Creates the uiProgressLabel, uiBusyIndicator and uiCancelButton fields that every
            // property below reads or writes.
            InitializeComponent();
        }

        #endregion

        #region Properties

        public string Text
        {
            get { return uiProgressLabel.Text; }
            set { uiProgressLabel.Text = value; }
        }

        public double Progress
        {
            get { return uiBusyIndicator.Progress; }
            set { uiBusyIndicator.Progress = value; }
        }

        /// <summary>
        /// Only the button is exposed, so callers attach their own Click handlers to it.
        /// </summary>
        public Button CancelButton { get { return uiCancelButton; } }

        public bool IsIndeterminate
        {
            get { return uiBusyIndicator.IsIndeterminate; }
            set { uiBusyIndicator.IsIndeterminate = value; }
        }

        public bool DisplayIsPopup
        {
            get { return (bool)GetValue(DisplayIsPopupProperty); }
            set { SetValue(DisplayIsPopupProperty, value); }
        }

        #endregion

        #region Callbacks

        private static void DisplayIsPopupPropertyChangedCallback(DependencyObject property, DependencyPropertyChangedEventArgs args)
        {
            var instance = (ProgressPanel)property;

            if (args.NewValue != null)
            {
                // With true the label gets "PopupStandardText", otherwise "PageStandardText".
                // FindResource searches up the element tree and throws if neither key is found.
                if ((bool)args.NewValue)
                    instance.uiProgressLabel.Style = (Style)instance.FindResource("PopupStandardText");
                else
                    instance.uiProgressLabel.Style = (Style)instance.FindResource("PageStandardText");
            }
        }

        #endregion
    }
}
