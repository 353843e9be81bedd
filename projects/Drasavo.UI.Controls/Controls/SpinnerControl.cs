/*
 * Builds its visual tree in code: a text box docked beside two stacked repeat buttons. Every
 * change to Value goes through CoerceValue and is clamped to Minimum and Maximum. OnValueChanged
 * then rewrites the text and raises the bubbling ValueChanged event. Typed text reaches Value only
 * through CommitText, on Enter or when the box loses focus. Value binds two-way by default.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Drasavo.UI.Controls
{
    /// <summary>
    /// A numeric up/down box: a text box with two repeat buttons that step a decimal value between
    /// Minimum and Maximum, raising ValueChanged whenever the value changes.
    /// </summary>
    public class SpinnerControl : UserControl
    {
        // --- Dependency properties

        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(nameof(Value), typeof(decimal), typeof(SpinnerControl),
            new FrameworkPropertyMetadata(0m, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged, CoerceValue));

        /// <summary>
        /// With the default bounds of decimal.MinValue and decimal.MaxValue, the value is
        /// effectively unbounded.
        /// </summary>
        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register(nameof(Minimum), typeof(decimal), typeof(SpinnerControl), new PropertyMetadata(decimal.MinValue));

        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register(nameof(Maximum), typeof(decimal), typeof(SpinnerControl), new PropertyMetadata(decimal.MaxValue));

        /// <summary>
        /// The step used by the up and down buttons; it defaults to 1.
        /// </summary>
        public static readonly DependencyProperty IncrementProperty = DependencyProperty.Register(nameof(Increment), typeof(decimal), typeof(SpinnerControl), new PropertyMetadata(1m));

        /// <summary>
        /// Because the event bubbles, a parent element can handle ValueChanged from several
        /// spinners at once.
        /// </summary>
        public static readonly RoutedEvent ValueChangedEvent = EventManager.RegisterRoutedEvent(nameof(ValueChanged), RoutingStrategy.Bubble,
            typeof(RoutedPropertyChangedEventHandler<decimal>), typeof(SpinnerControl));

        private readonly TextBox _text = new TextBox { MinWidth = 50, VerticalContentAlignment = VerticalAlignment.Center };

        public SpinnerControl()
        {
            var up = new RepeatButton { Content = "▲", FontSize = 8 };
            var down = new RepeatButton { Content = "▼", FontSize = 8 };
            // The step goes through coercion. For example, with Maximum 10, Value 9.5 and
            // Increment 1, the result is clamped to 10, and further clicks leave it there.
            up.Click += (s, e) => Value += Increment;
            down.Click += (s, e) => Value -= Increment;
            // Typing alone does not change Value, so a half-typed number does not reach the
            // binding until it is committed.
            _text.LostFocus += (s, e) => CommitText();
            _text.KeyDown += (s, e) => { if (e.Key == System.Windows.Input.Key.Enter) CommitText(); };

            var buttons = new UniformGrid { Rows = 2, Columns = 1 };
            buttons.Children.Add(up);
            buttons.Children.Add(down);
            var panel = new DockPanel();
            DockPanel.SetDock(buttons, Dock.Right);
            panel.Children.Add(buttons);
            panel.Children.Add(_text);
            Content = panel;
            // Only the changed callback writes the text, and it does not run for the default
            // value. This line therefore shows the initial 0.
            _text.Text = Value.ToString(CultureInfo.CurrentCulture);
        }

        public decimal Value
        {
            get { return (decimal)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public decimal Minimum
        {
            get { return (decimal)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        public decimal Maximum
        {
            get { return (decimal)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        public decimal Increment
        {
            get { return (decimal)GetValue(IncrementProperty); }
            set { SetValue(IncrementProperty, value); }
        }

        public event RoutedPropertyChangedEventHandler<decimal> ValueChanged
        {
            add { AddHandler(ValueChangedEvent, value); }
            remove { RemoveHandler(ValueChangedEvent, value); }
        }

        // --- Value handling

        private void CommitText()
        {
            // Text that cannot be parsed is ignored. Parsing follows the current culture, so "1,5"
            // reads as 1.5 where the comma is the decimal separator.
            if (decimal.TryParse(_text.Text, NumberStyles.Number, CultureInfo.CurrentCulture, out decimal v))
            {
                Value = v;
            }
            // The text is rewritten even when Value did not change, because OnValueChanged does
            // not run then. For example, "abc" goes back to the old number, and 150 with Maximum
            // 100 and Value already 100 shows 100.
            _text.Text = Value.ToString(CultureInfo.CurrentCulture);
        }

        private static object CoerceValue(DependencyObject d, object value)
        {
            var s = (SpinnerControl)d;
            // Example with Minimum 0 and Maximum 10: 12 becomes Max(0, 12) = 12 and then Min(10,
            // 12) = 10. Changing Minimum or Maximum later does not re-clamp the current Value.
            return Math.Min(s.Maximum, Math.Max(s.Minimum, (decimal)value));
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var s = (SpinnerControl)d;
            // This keeps the text in step with every source of change: bindings, the buttons and
            // code.
            s._text.Text = ((decimal)e.NewValue).ToString(CultureInfo.CurrentCulture);
            // The event carries the old and new coerced values, and it is raised only when they
            // differ.
            s.RaiseEvent(new RoutedPropertyChangedEventArgs<decimal>((decimal)e.OldValue, (decimal)e.NewValue, ValueChangedEvent));
        }
    }
}
