/*
 * A modal message window built from MessageBox-style arguments. The five-argument constructor sets
 * the title and the message, then adds buttons to uiMessageOptions to match the MessageBoxButton
 * value. Confirming buttons set DialogResult to true and cancelling buttons set it to false. In
 * WPF this closes a window opened with ShowDialog and returns that value to the caller.
 */
using System.Windows;
using System.Windows.Controls;

namespace Drasavo.UI.Components.PropertiesPanel
{
    /// <summary>
    /// Interaction logic for CustomWarning.xaml
    /// </summary>
    public partial class CustomWarning : Window
    {
       
        public bool Confirmed { get; set; }


        public CustomWarning(string v)
        {
            InitializeComponent();
        }


        /// <summary>
        /// Setting DialogResult closes a window opened with ShowDialog; WPF throws if the window
        /// was not shown as a dialog.
        /// </summary>
        void closeDialogConfirmed(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        void closeDialogCancel(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }


        public CustomWarning(string message, string title, MessageBoxButton messageBoxButtons, MessageBoxImage messageBoxImage, MessageBoxResult messageBoxResult)
        {
            InitializeComponent();

            // With a null or empty title, the title from the XAML stays.
            if (!string.IsNullOrEmpty(title))
            {
                this.Title = title;
            }

            this.uiWarningLabel.Text = message;
            this.uiMessageOptions.Visibility = Visibility.Visible;


            // OK and OKCancel add OK; YesNo and YesNoCancel add Yes then No; an undefined value
            // adds no buttons.
            switch (messageBoxButtons)
            {
                // OK
                case MessageBoxButton.OK: 
                case MessageBoxButton.OKCancel:
                    AddNewDialogButton(this.uiMessageOptions, "OK", closeDialogConfirmed);
                    break;
                // Yes No Cancel
                case MessageBoxButton.YesNoCancel: 
                case MessageBoxButton.YesNo:
                    AddNewDialogButton(this.uiMessageOptions, "Yes", closeDialogConfirmed);
                    AddNewDialogButton(this.uiMessageOptions, "No", closeDialogCancel);
                    break;
                default:
                    break;
            }


            // Cancel is added after the switch, so it always comes last, e.g. YesNoCancel gives
            // Yes, No, Cancel.
            if (messageBoxButtons == MessageBoxButton.OKCancel || messageBoxButtons == MessageBoxButton.YesNoCancel)
            {
                AddNewDialogButton(this.uiMessageOptions, "Cancel", closeDialogCancel);
            }

        }

        /// <summary>
        /// TryFindResource returns null when "PopupButton" is not found, and the button then keeps
        /// its default style. Tag holds the same text as the label.
        /// </summary>
        private static Button AddNewDialogButton(StackPanel uiMessageOptions, string content, RoutedEventHandler eventClick)
        {
            Button newButton = new Button();
            newButton.Style = ( Style ) newButton.TryFindResource("PopupButton");
			newButton.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
            newButton.Content = content;
            newButton.Tag = content;
            newButton.Margin = new Thickness(10, 0, 10, 0);
            newButton.Click += eventClick;

            uiMessageOptions.Children.Add(newButton);
            return newButton;
        }

       
       
    }
}
