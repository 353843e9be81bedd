/*
 * Attached property for numeric input. When set true on a TextBox, the numeric keypad opens while
 * that box has focus and closes when focus leaves, but only while
 * AppConfig.Current.PopupKeyboardEnabled is on. Setting it false removes both handlers, and
 * element types other than TextBox are ignored.
 */
using System.Windows;
using System.Windows.Controls;

namespace Drasavo.UI.Utils.Themes.Generic
{
    public static class NumericTextBoxBehaviour
    {
        public static readonly DependencyProperty IsKeyboardLaunchEnabled = DependencyProperty.RegisterAttached("IsKeyboardLaunchEnabled", typeof(bool), typeof(NumericTextBoxBehaviour), new UIPropertyMetadata(false, OnIsKeyboardLaunchEnabled));

        public static bool GetIsKeyboardLaunchEnabled(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsKeyboardLaunchEnabled);
        }

        public static void SetIsKeyboardLaunchEnabled(DependencyObject obj, bool value)
        {
            obj.SetValue(IsKeyboardLaunchEnabled, value);
        }

        /// <summary>
        /// WPF calls this only when the value actually changes, so setting true again does not
        /// attach the handlers a second time.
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
                NumericKeypad.Kill();
            }
        }

        private static void OnInputTextBoxGotFocus(object sender, RoutedEventArgs e)
        {
            if (AppConfig.Current.PopupKeyboardEnabled)
            {
                // OriginalSource, the element that raised the focus event, is passed to the
                // keypad. Unlike TextBoxBehaviour, read-only boxes are not excluded.
                NumericKeypad.Launch(e.OriginalSource);
            }
        }
    }
}
