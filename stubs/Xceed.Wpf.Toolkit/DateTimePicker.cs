// Stand-in for Xceed.Wpf.Toolkit.DateTimePicker (Extended.Wpf.Toolkit is not served here): a text box
// that shows and parses a nullable DateTime Value and raises ValueChanged when it changes.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace Xceed.Wpf.Toolkit
{
    public class DateTimePicker : TextBox
    {
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register(nameof(Value), typeof(DateTime?), typeof(DateTimePicker),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));

        public static readonly RoutedEvent ValueChangedEvent =
            EventManager.RegisterRoutedEvent(nameof(ValueChanged), RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<object>), typeof(DateTimePicker));

        public const string Format = "yyyy-MM-dd HH:mm:ss";

        public DateTime? Value
        {
            get { return (DateTime?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public event RoutedPropertyChangedEventHandler<object> ValueChanged
        {
            add { AddHandler(ValueChangedEvent, value); }
            remove { RemoveHandler(ValueChangedEvent, value); }
        }

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            base.OnLostFocus(e);
            if (DateTime.TryParse(Text, CultureInfo.CurrentCulture, DateTimeStyles.None, out var parsed))
            {
                Value = parsed;
            }
            else if (string.IsNullOrWhiteSpace(Text))
            {
                Value = null;
            }
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var picker = (DateTimePicker)d;
            var value = (DateTime?)e.NewValue;
            picker.Text = value.HasValue ? value.Value.ToString(Format, CultureInfo.CurrentCulture) : string.Empty;
            picker.RaiseEvent(new RoutedPropertyChangedEventArgs<object>(e.OldValue, e.NewValue, ValueChangedEvent));
        }
    }
}
