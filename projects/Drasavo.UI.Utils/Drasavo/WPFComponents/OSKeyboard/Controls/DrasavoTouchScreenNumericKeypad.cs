namespace Drasavo.WPFComponents.OSKeyboard.Controls
{
    /// <summary>
    /// The on-screen numeric keypad for touch screens: digits, sign and decimal point.
    /// </summary>
    public class DrasavoTouchScreenNumericKeypad : OnScreenKeyPopup
    {
        // ---------------------------------------------------------------------------------------
        public DrasavoTouchScreenNumericKeypad()
            : base(new[]
            {
                new[] { "7", "8", "9" },
                new[] { "4", "5", "6" },
                new[] { "1", "2", "3" },
                new[] { "-", "0", "." },
                new[] { Backspace, Enter },
            })
        {
        }
    }
}
