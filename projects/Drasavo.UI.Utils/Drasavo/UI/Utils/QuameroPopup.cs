namespace Drasavo.UI.Utils
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Media;

    /// <summary>
    /// The application's panel popup: a bordered panel with a title bar (title, optional secondary
    /// action button, close button) above its content. The content sits in a StackPanel inside a
    /// Border that is the popup's child, so a hosted panel reaches its popup through
    /// Parent (StackPanel) → Parent (Border) → Parent (popup).
    /// </summary>
    public class QuameroPopup : Popup
    {
        // ---------------------------------------------------------------------------------------
        /// <summary>
        /// Set by the main window: closes its child windows, so they do not cover a new popup.
        /// </summary>
        public static Action CloseWindows { get; set; }

        /// <summary>
        /// Set by the host: the tallest a panel's scroll viewer may be inside a popup.
        /// </summary>
        public static Func<double> GetMaxScrollViewerHeight { get; set; }

        public event Action<QuameroPopup> OnClosedEvent;
        public event Action<QuameroPopup> OnReceivedFocus;
        public event Action<QuameroPopup> OnSecondaryAction;

        /// <summary>
        /// The panel shown under the title bar.
        /// </summary>
        public UIElement PopupContent { get; private set; }

        // ---------------------------------------------------------------------------------------
        public static QuameroPopup CreateButtonPopup(UIElement target, UIElement content, string title, PlacementMode placement = PlacementMode.Bottom)
        {
            return CreateButtonPopup(target, content, title, null, placement);
        }

        /// <summary>
        /// Builds the popup for the content, placed against the target (centred on the screen
        /// when there is none). A secondary action text adds a button that raises
        /// OnSecondaryAction.
        /// </summary>
        public static QuameroPopup CreateButtonPopup(UIElement target, UIElement content, string title, string secondaryAction, PlacementMode placement = PlacementMode.Bottom)
        {
            var popup = new QuameroPopup
            {
                PlacementTarget = target,
                Placement = target != null ? placement : PlacementMode.Center,
                StaysOpen = true,
                AllowsTransparency = true,
                PopupContent = content,
            };

            var header = new DockPanel { LastChildFill = true, Margin = new Thickness(2) };
            var close = new Button { Content = "X", MinWidth = 24, Margin = new Thickness(2, 0, 0, 0) };
            close.Click += (s, e) => popup.IsOpen = false;
            DockPanel.SetDock(close, Dock.Right);
            header.Children.Add(close);

            if (!string.IsNullOrEmpty(secondaryAction))
            {
                var secondary = new Button { Content = secondaryAction, Margin = new Thickness(2, 0, 0, 0) };
                secondary.Click += (s, e) => popup.OnSecondaryAction?.Invoke(popup);
                DockPanel.SetDock(secondary, Dock.Right);
                header.Children.Add(secondary);
            }

            header.Children.Add(new TextBlock { Text = title, VerticalAlignment = VerticalAlignment.Center, FontWeight = FontWeights.Bold });

            var stack = new StackPanel();
            stack.Children.Add(header);
            stack.Children.Add(content);

            popup.Child = new Border
            {
                BorderThickness = new Thickness(1),
                BorderBrush = Brushes.Gray,
                Background = (Application.Current?.TryFindResource("ControlBackgroundBrush") as Brush) ?? SystemColors.ControlBrush,
                Padding = new Thickness(4),
                Child = stack,
            };

            popup.Opened += (s, e) => CloseWindows?.Invoke();
            popup.Closed += (s, e) => popup.OnClosedEvent?.Invoke(popup);
            popup.PreviewMouseDown += (s, e) => popup.OnReceivedFocus?.Invoke(popup);
            return popup;
        }
    }
}
