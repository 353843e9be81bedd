/*
 * Attached property for text input. When true on a TextBox, the on-screen KeyBoard opens as the
 * box gains focus and closes when it loses focus, provided AppConfig.Current.PopupKeyboardEnabled
 * is set. Setting it false detaches both handlers, and targets other than TextBox are ignored.
 */
using System.Windows;
using System.Windows.Controls;

namespace Drasavo.UI.Utils.Themes.Generic
{
    public static class TextBoxBehaviour
    {
        public static readonly DependencyProperty IsKeyboardLaunchEnabled = DependencyProperty.RegisterAttached("IsKeyboardLaunchEnabled", typeof(bool), typeof(TextBoxBehaviour), new UIPropertyMetadata(false, OnIsKeyboardLaunchEnabled));

        public static bool GetIsKeyboardLaunchEnabled(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsKeyboardLaunchEnabled);
        }

        public static void SetIsKeyboardLaunchEnabled(DependencyObject obj, bool value)
        {
            obj.SetValue(IsKeyboardLaunchEnabled, value);
        }

        /// <summary>
        /// WPF invokes this only on a change of value, so repeating true does not attach the
        /// handlers twice.
        /// </summary>
        static void OnIsKeyboardLaunchEnabled(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender is TextBox textBox)
            {
                if ((bool)e.NewValue)
                {
                    textBox.GotFocus += OnInputTextBoxGotFocus;
                    textBox.LostFocus += OnInputTextBoxLostFocus;
                }
                else
                {
                    textBox.GotFocus -= OnInputTextBoxGotFocus;
                    textBox.LostFocus -= OnInputTextBoxLostFocus;
                }
            }
        }

        private static void OnInputTextBoxLostFocus(object sender, RoutedEventArgs e)
        {
            if (AppConfig.Current.PopupKeyboardEnabled)
            {
                KeyBoard.Kill();
            }
        }

        private static void OnInputTextBoxGotFocus(object sender, RoutedEventArgs e)
        {
            // Read-only boxes get no keyboard. Sender is the TextBox the handler was attached to,
            // and the close on lost focus happens regardless.
            if (AppConfig.Current.PopupKeyboardEnabled && !(sender as TextBox).IsReadOnly)
            {
                KeyBoard.Launch(e.OriginalSource);

            }
        }
    }
}
