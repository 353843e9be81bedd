// Stand-in for Xceed.Wpf.Toolkit.DropDownButton (Extended.Wpf.Toolkit is not served here): a button
// that raises Click and opens its DropDownContent in a popup below itself; Closed when it shuts.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Xceed.Wpf.Toolkit
{
    public class DropDownButton : Button
    {
        public static readonly DependencyProperty DropDownContentProperty =
            DependencyProperty.Register(nameof(DropDownContent), typeof(object), typeof(DropDownButton), new PropertyMetadata(null));

        public static readonly DependencyProperty IsOpenProperty =
            DependencyProperty.Register(nameof(IsOpen), typeof(bool), typeof(DropDownButton), new PropertyMetadata(false, OnIsOpenChanged));

        public static readonly RoutedEvent ClosedEvent =
            EventManager.RegisterRoutedEvent(nameof(Closed), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(DropDownButton));

        private Popup popup;

        public object DropDownContent
        {
            get { return GetValue(DropDownContentProperty); }
            set { SetValue(DropDownContentProperty, value); }
        }

        public bool IsOpen
        {
            get { return (bool)GetValue(IsOpenProperty); }
            set { SetValue(IsOpenProperty, value); }
        }

        public event RoutedEventHandler Closed
        {
            add { AddHandler(ClosedEvent, value); }
            remove { RemoveHandler(ClosedEvent, value); }
        }

        protected override void OnClick()
        {
            base.OnClick();
            if (DropDownContent != null)
            {
                IsOpen = !IsOpen;
            }
        }

        private static void OnIsOpenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var button = (DropDownButton)d;
            if (button.popup == null)
            {
                button.popup = new Popup { PlacementTarget = button, Placement = PlacementMode.Bottom, StaysOpen = false };
                button.popup.Closed += (s, a) => button.IsOpen = false;
            }

            button.popup.Child = button.DropDownContent as UIElement ?? new ContentControl { Content = button.DropDownContent };
            button.popup.IsOpen = (bool)e.NewValue;
            if (!(bool)e.NewValue)
            {
                button.RaiseEvent(new RoutedEventArgs(ClosedEvent, button));
            }
        }
    }
}
