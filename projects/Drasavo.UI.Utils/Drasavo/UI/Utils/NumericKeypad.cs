/*
 * Shows a single shared on-screen numeric keypad, following the same pattern as the keyboard.
 * Launch creates the keypad on first use, anchors it below the sending TextBox, and opens it. Kill
 * closes it and discards the instance.
 */
namespace Drasavo.UI.Utils
{
    using System.Windows;
    using System.Windows.Controls;
    using Drasavo.WPFComponents.OSKeyboard.Controls;

    public class NumericKeypad
    {
        private static DrasavoTouchScreenNumericKeypad osKeypad;

        public static void Launch( object sender = null )
        {
            if ( osKeypad == null )
            {
                osKeypad = new DrasavoTouchScreenNumericKeypad();
                osKeypad.Width = 150.0;
                osKeypad.Height = 260.0;
                osKeypad.IsAllowedToFade = false;
            }

            // Only an exact TextBox is matched. Any other sender leaves the earlier placement
            // target in place.
            if ( sender != null && sender.GetType() == typeof( TextBox ) )
            {
                osKeypad.PlacementTarget = ( TextBox )sender;
                osKeypad.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
            }

            osKeypad.IsOpen = true;
        }

        public static void Kill()
        {
            if ( osKeypad != null )
            {
                osKeypad.IsOpen = false;
                // Clearing the field means the next Launch rebuilds the keypad with the default
                // size.
                osKeypad = null;
            }
        }
    }
}
