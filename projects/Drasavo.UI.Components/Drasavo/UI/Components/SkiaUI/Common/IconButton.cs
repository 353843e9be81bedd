using System.Windows;
using System.Windows.Controls;

namespace Drasavo.UI.Components.SkiaUI.Common
{
    /// <summary>
    /// A title bar button named by its icon (TitleBarControl: minimise, maximise, close, and the
    /// CloseIcon property). The icon name is shown as the button's text.
    /// </summary>
    public class IconButton : Button
    {
        public static readonly DependencyProperty IconNameProperty =
            DependencyProperty.Register(nameof(IconName), typeof(string), typeof(IconButton), new PropertyMetadata(string.Empty, OnIconNameChanged));

        public string IconName
        {
            get => (string)GetValue(IconNameProperty);
            set => SetValue(IconNameProperty, value);
        }

        private static void OnIconNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((IconButton)d).Content = e.NewValue;
        }
    }
}
