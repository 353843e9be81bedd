using System.Windows.Controls.Primitives;

namespace Drasavo.UI.Controls
{
    /// <summary>
    /// An on/off switch: a toggle button (IsChecked, Checked, Unchecked, Click, Content).
    /// </summary>
    public class ToggleSwitch : ToggleButton
    {
    }
}
