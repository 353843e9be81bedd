/*
 * The settings pages that can be shown, each tagged with the title displayed on screen.
 */
using Drasavo.Data.Utils;
using Quamero.Data.Utils;

namespace Drasavo.UI.Utils
{
    public enum SettingsViews
    {
        [EnumDisplayString(DisplayString = "Chart Data Management")]
        ChartManagement,
        [EnumDisplayString(DisplayString = "System Management")]
        SystemManagement
    }
}
