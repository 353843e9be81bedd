/*
 * Declares a void delegate type taking an int count of days.
 */
using System.Windows;
using System.Windows.Controls;

namespace Drasavo.UI.Components.Instrumentation.PropertiesPanels
{
    public delegate void LaunchAlarmLog(int days);
}
