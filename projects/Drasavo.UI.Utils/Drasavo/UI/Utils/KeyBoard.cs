/*
 * Shows a single shared on-screen touch keyboard. Launch creates it on first use, anchors it below
 * the sending TextBox, and opens it. Kill closes it and drops the instance, so the next Launch
 * builds a fresh one.
 */
namespace Drasavo.UI.Utils
{
    using System.Windows;
    using System.Windows.Controls;
    using Drasavo.WPFComponents.OSKeyboard.Controls;

    public class KeyBoard
    {
        /// <summary>
        /// Shared by all callers; it stays null between Kill and the next Launch.
        /// </summary>
        private static DrasavoTouchScreenKeyboard osKeyboard;

        public static void Launch( object sender = null )
        {
            if ( osKeyboard == null )
            {
                osKeyboard = new DrasavoTouchScreenKeyboard();
                osKeyboard.Width = 900.0;
                osKeyboard.Height = 400.0;
                osKeyboard.IsAllowedToFade = false;
            }

            // Only an exact TextBox is matched, so subclasses of TextBox are not anchored. Any
            // other sender keeps the placement from the previous launch.
            if ( sender != null && sender.GetType() == typeof( TextBox ) )
            {
                osKeyboard.PlacementTarget = ( TextBox )sender;
                osKeyboard.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
            }

            osKeyboard.IsOpen = true;
        }

        public static void Kill()
        {
            if ( osKeyboard != null )
            {
                osKeyboard.IsOpen = false;
                osKeyboard = null;
            }
        }
    }
}
