using System.Windows;
using Quamero.SkiaUI.GlobeViewer;

namespace Drasavo.UI.Components
{
    /// <summary>
    /// The window of the chart editor: a globe view on which manual chart updates are drawn. The
    /// feature panels set its mouse tool mode and refresh its layers after an edit.
    /// </summary>
    public class ENCEditWindow : Window
    {
        // ---------------------------------------------------------------------------------------
        public ENCEditWindow()
        {
            GlobeViewer = new global::Quamero.SkiaUI.Utils.GlobeViewer();
            Content = GlobeViewer;
        }

        public global::Quamero.SkiaUI.Utils.GlobeViewer GlobeViewer { get; }

        public GlobeController GlobeController
        {
            get
            {
                return GlobeViewer.GlobeController;
            }
        }
    }
}
