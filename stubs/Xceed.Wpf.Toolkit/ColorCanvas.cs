// Stand-in for Xceed.Wpf.Toolkit.ColorCanvas (Extended.Wpf.Toolkit is not served here): a text box for
// a colour as "#AARRGGBB"; SelectedColor and HexadecimalString follow each other.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Xceed.Wpf.Toolkit
{
    public class ColorCanvas : TextBox
    {
        public static readonly DependencyProperty SelectedColorProperty =
            DependencyProperty.Register(nameof(SelectedColor), typeof(Color?), typeof(ColorCanvas),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedColorChanged));

        public Color? SelectedColor
        {
            get { return (Color?)GetValue(SelectedColorProperty); }
            set { SetValue(SelectedColorProperty, value); }
        }

        public string HexadecimalString
        {
            get { return SelectedColor?.ToString(); }
            set { SelectedColor = string.IsNullOrEmpty(value) ? (Color?)null : (Color)ColorConverter.ConvertFromString(value); }
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            try
            {
                var color = (Color)ColorConverter.ConvertFromString(Text);
                if (SelectedColor != color)
                {
                    SelectedColor = color;
                }
            }
            catch (System.FormatException)
            {
                // Not a colour yet: the selection stays until the text is one.
            }
        }

        private static void OnSelectedColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var canvas = (ColorCanvas)d;
            var text = ((Color?)e.NewValue)?.ToString() ?? string.Empty;
            if (canvas.Text != text)
            {
                canvas.Text = text;
            }
        }
    }
}
