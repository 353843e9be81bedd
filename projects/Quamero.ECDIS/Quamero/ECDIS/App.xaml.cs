/*
 * Handles application startup and UI-thread errors: on startup it ends one other running process
 * with this process's name, and unhandled dispatcher exceptions are shown in a message box instead
 * of crashing.
 */
using System.Windows;

namespace Quamero.ECDIS
{
    public partial class App : Application
    {
        public App()
        {
            this.Startup += new StartupEventHandler(App_Startup);
            this.DispatcherUnhandledException += this.OnDispatcherUnhandledException;
        }

        private void App_Startup(object sender, StartupEventArgs e)
        {
            var currentProc = System.Diagnostics.Process.GetCurrentProcess();
            foreach (var proc in System.Diagnostics.Process.GetProcesses())
            {
                // The Id check excludes this process itself. The break stops after the first
                // match, so at most one other copy is killed.
                if ((proc.Id != currentProc.Id) && (proc.ProcessName == currentProc.ProcessName))
                {
                    proc.Kill();
                    break;
                }
            }
        }

        private void OnDispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            MessageBox.Show("Error: " + e.Exception.Message);
            // Marking it handled keeps the application running instead of letting WPF shut it
            // down.
            e.Handled = true;
        }

        public void LoadResources()
        {
            var branding = new ResourceDictionary() { Source = new System.Uri("pack://application:,,,/Drasavo.UI.Utils;component/Themes\\Branding\\Default\\BrandedResources.xaml", System.UriKind.RelativeOrAbsolute) };
            Resources.MergedDictionaries.Add(branding);
            // Added after branding, so on a duplicate key the Day theme's value wins.
            var themeSkin = new ResourceDictionary() { Source = new System.Uri("pack://application:,,,/Drasavo.UI.Utils;component/Themes\\Day\\Theme.xaml", System.UriKind.RelativeOrAbsolute) };
            Resources.MergedDictionaries.Add(themeSkin);
        }
    }
}
