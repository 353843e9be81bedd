using System.Runtime.CompilerServices;
using System.Windows;
using Drasavo.UI.Utils;
using Quamero.SkiaUI.Reporting;

namespace Drasavo.UI.Components
{
    /// <summary>
    /// The report builders (built in Drasavo.Data, without WPF) show their reports in the
    /// FileViewerWindow and take the night theme from AppConfig: this hands both on when this
    /// assembly loads.
    /// </summary>
    internal static class ReportBuilderHooks
    {
        [ModuleInitializer]
        internal static void Register()
        {
            // Runs on the UI dispatcher so it can be called from a worker thread; Invoke blocks
            // until the window call returns.
            ReportBuilderBase.OnLaunchReport = filePath => Application.Current.Dispatcher.Invoke(new System.Action(() =>
                { FileViewerWindow.DisplayFile(filePath, "File Viewer"); }));
            ReportBuilderBase.OnGetApplicationTheme = () => AppConfig.Current.ApplicationTheme;
        }
    }
}
