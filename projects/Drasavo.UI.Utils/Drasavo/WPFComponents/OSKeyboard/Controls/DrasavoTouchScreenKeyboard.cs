/*
 * A popup keyboard with four key rows, built on the key popup base. The base lays out the buttons
 * and passes each press to OnKey. Here Shift is handled locally and every other key goes back to
 * the base to be typed.
 */
namespace Drasavo.WPFComponents.OSKeyboard.Controls
{
    using System.Windows.Controls;

    /// <summary>
    /// The on-screen keyboard for touch screens: letters, digits and punctuation, with Shift for
    /// capitals.
    /// </summary>
    public class DrasavoTouchScreenKeyboard : OnScreenKeyPopup
    {
        // ---------------------------------------------------------------------------------------
        private const string Shift = "Shift";
        /// <summary>
        /// True while the letter keys show capitals. Each Shift press flips it, so a second press
        /// returns to lower case.
        /// </summary>
        private bool shifted;

        public DrasavoTouchScreenKeyboard()
            : base(new[]
            {
                new[] { "1", "2", "3", "4", "5", "6", "7", "8", "9", "0", "-", Backspace },
                new[] { "q", "w", "e", "r", "t", "y", "u", "i", "o", "p", "/", "@" },
                new[] { "a", "s", "d", "f", "g", "h", "j", "k", "l", ".", ",", Enter },
                new[] { Shift, "z", "x", "c", "v", "b", "n", "m", "_", ":", "'", Space },
            })
        {
        }

        // ---------------------------------------------------------------------------------------
        protected override void OnKey(string key)
        {
            if (key == Shift)
            {
                this.shifted = !this.shifted;
                this.ForEachKey(b =>
                {
                    string text = (string)b.Content;
                    // Only single-letter captions change case, so Shift, Space and the symbol keys
                    // keep their text. The base types whatever a button currently shows, so
                    // relabelling a key is what makes it type a capital.
                    if (text.Length == 1 && char.IsLetter(text[0]))
                    {
                        b.Content = this.shifted ? text.ToUpperInvariant() : text.ToLowerInvariant();
                    }
                });
                return;
            }

            base.OnKey(key);
        }
    }
}
