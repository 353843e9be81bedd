/*
 * Drives an on-screen numeric keypad: each button click edits the DisplayValue string, which is
 * then copied into the uiDisplayValue password box. A digit is kept only if the appended text
 * still parses as a decimal.
 */
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace Drasavo.UI.Utils.Popups
{
    public partial class NumericKeypadPopupControl : UserControl, INotifyPropertyChanged
    {
        public NumericKeypadPopupControl()
        {
            InitializeComponent();
        }

        public new event PropertyChangedEventHandler PropertyChanged;

        public new static readonly DependencyProperty DisplayValueProperty = DependencyProperty.Register(
            nameof(DisplayValue),
            typeof(string),
            typeof(NumericKeypadPopupControl),
            new UIPropertyMetadata(string.Empty, DisplayValuePropertyChangedCallback));

        public new string DisplayValue
        {
            get { return (string)GetValue(DisplayValueProperty); }
            set
            {
                SetValue(DisplayValueProperty, value);
                // Raised only for assignments through this setter, not for SetValue calls or
                // binding updates.
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(nameof(DisplayValue)));
                }
            }
        }

        private static void DisplayValuePropertyChangedCallback(
            DependencyObject property,
            DependencyPropertyChangedEventArgs args)
        {
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            var button = (Button)e.Source;
            var value = button.Content.ToString();

            // The button's Content text selects the action, so these strings must match the button
            // labels exactly.
            if (value == "C")
            {
                DisplayValue = string.Empty;
            }
            else if (value == ".")
            {
                DisplayValue += CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            }
            else
            {
                decimal number;
                // Parsing uses the current culture, matching the separator appended above: "12."
                // plus "5" parses to 12.5 and is stored as "12.5"; a failed parse leaves the value
                // unchanged.
                if (decimal.TryParse(DisplayValue + value, out number))
                {
                    DisplayValue = number.ToString();
                }
            }

            // Runs after every branch, including a rejected digit.
            uiDisplayValue.Password = DisplayValue;
        }
    }
}
