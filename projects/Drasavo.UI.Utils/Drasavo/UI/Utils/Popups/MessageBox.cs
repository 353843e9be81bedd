/*
 * Wraps the message box so that any registered dialog-hiding callback runs first. It then shows a
 * toolkit message box with the application's style and falls back to the standard WPF message box
 * if that call throws.
 */
namespace Drasavo.UI.Utils.Popups
{
    using System.Windows;

    public static class MessageBox
    {

        public static HideDialogs OnHideDialogs { get; set; }

        public delegate void HideDialogs();

        public static void ShowInfo(string message, string caption)
        {
           // This resolves to this class's own Show, so info messages also run the hide-dialogs
           // callback and get the fallback.
           MessageBox.Show(message,caption,MessageBoxButton.OK,MessageBoxImage.Information, MessageBoxResult.None);
        }

        public static MessageBoxResult Show(string message, string caption, MessageBoxButton buttons, MessageBoxImage image, MessageBoxResult result)
        {
            if (OnHideDialogs != null)
            {
                OnHideDialogs();
            }

            MessageBoxResult messageBoxResult = MessageBoxResult.None;
            try
            {
                // TryFindResource returns null for a missing key, and the as cast gives null for a
                // non-Style resource; either way a null style is passed.
                messageBoxResult = Xceed.Wpf.Toolkit.MessageBox.Show(message, caption, buttons, image, result, Application.Current.TryFindResource("MessageBoxStyle") as Style);
            }
            catch
            {
                messageBoxResult = System.Windows.MessageBox.Show(message, caption, buttons, image, result);
            }

            return messageBoxResult;
        }
    }
}
