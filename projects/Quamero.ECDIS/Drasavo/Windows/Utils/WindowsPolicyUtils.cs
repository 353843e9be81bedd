using Microsoft.Win32;

namespace Drasavo.Windows.Utils
{
    /// <summary>
    /// Turns the Windows user policies that let an operator leave the chart display on or off.
    /// They live under the current user's policy keys, so no administrator rights are needed.
    /// </summary>
    public static class WindowsPolicyUtils
    {
        // ------------------------------------------------------------------------
        // Constants

        private const string SystemPolicies = @"Software\Microsoft\Windows\CurrentVersion\Policies\System";

        private const string ExplorerPolicies = @"Software\Microsoft\Windows\CurrentVersion\Policies\Explorer";

        // ------------------------------------------------------------------------
        // Public Methods

        /// <summary>
        /// Locks (true) or releases (false) the task manager, the workstation lock and the Windows keys.
        /// </summary>
        public static void LockDown(bool lockDown)
        {
            int value = lockDown ? 1 : 0;

            using (RegistryKey system = Registry.CurrentUser.CreateSubKey(SystemPolicies))
            {
                system.SetValue("DisableTaskMgr", value, RegistryValueKind.DWord);
                system.SetValue("DisableLockWorkstation", value, RegistryValueKind.DWord);
            }

            using (RegistryKey explorer = Registry.CurrentUser.CreateSubKey(ExplorerPolicies))
            {
                explorer.SetValue("NoWinKeys", value, RegistryValueKind.DWord);
            }
        }
    }
}
