/*
 * Renders ENC chart views to encoded images without an on-screen window. The constructor builds a
 * GlobeViewer at the given size, turns off threaded refresh, sets the S-63 cypher bytes and the
 * DayWhiteTheme, and initialises the background and S-57 layers from the working folder. GetView
 * then moves the view to the requested bounds, redraws through Refresh and returns the encoded
 * bytes in an already completed task.
 */
using Drasavo.Data.ENC.OEMProcesses;
using Drasavo.Data.ValueConverters;
using Drasavo.IO;
using static Quamero.GlobeViewer.GlobeView.GlobeData;
using Quamero.SkiaUI.S57ENCProvider;
using Quamero.SkiaUI.Utils;
using SkiaSharp;
using System.Collections.Concurrent;
using System.IO;
using System.Threading.Tasks;

namespace Quamero.SkiaUI.Utils
{
    public class ENCImageProviderService
    {
        private readonly GlobeViewer globeViewer;

        public ENCImageProviderService(string workingFolder = null, int width = 1024, int height = 768)
        {
            // Without a folder from the caller, the configured root data folder is used.
            workingFolder ??= Drasavo.UI.Utils.AppConfig.Current.RootDataFolder;
            this.globeViewer = new GlobeViewer();
            this.GlobeViewer.Width = width;
            this.GlobeViewer.Height = height;

            this.GlobeController.GlobePresenter.UseThreadedRefresh = false;
            // The cypher bytes are set before the S-57 display is initialised from the working
            // folder.
            this.ApplyLicence();

            ENCTheme.ActiveTheme = "DayWhiteTheme";
            this.GlobeViewer.InitialiseBackGroundLayer(false);
            this.GlobeViewer.InitialiseS57ENCDisplay(workingFolder);
        }

        public Task<byte[]> GetView(Quamero.GlobeViewer.GlobeView.GlobeData.Bounds gBounds, SKEncodedImageFormat sKEncodedImageFormat = SKEncodedImageFormat.Webp, string filePath="")
        {
            this.GlobeController.SetView(gBounds, true);
            var output = default(byte[]);
            using (var image = this.Refresh())
            using (MemoryStream memoryStream = new MemoryStream())
            {
                // Encoding quality is fixed at 90; the image and stream are disposed once the
                // bytes have been copied out.
                image
                    .Encode(sKEncodedImageFormat, 90)
                    .SaveTo(memoryStream);
                output= memoryStream.ToArray();
                // A non-empty filePath only has its folder created if missing. Any exception in
                // this step is swallowed, and the bytes are still returned.
                try
                {
                    if (!string.IsNullOrEmpty(filePath))
                    {
                        var f = new FileInfo(filePath);
                        if (!Directory.Exists(f.DirectoryName))
                        {
                            Directory.CreateDirectory(f.DirectoryName);
                        }
                    }
                }
                catch { }
            }
            return Task.FromResult(output);
        }

        private SKImage Refresh()
        {
            this.GlobeController.GlobePresenter.RefreshLayers();

            var width = (int)this.GlobeController.GlobePresenter.ViewWidth;
            var height = (int)this.GlobeController.GlobePresenter.ViewHeight;

            // The snapshot matches the presenter's current view size, truncated to whole pixels;
            // the caller owns and disposes the returned image.
            var info = new SKImageInfo(width, height, SKImageInfo.PlatformColorType, SKAlphaType.Premul);

            this.GlobeController.Canvas.Render(info); 

            return this.GlobeController.Canvas.TakeSnapShot();
        }

        public Quamero.SkiaUI.GlobeViewer.GlobeController GlobeController => this.globeViewer.GlobeController;
        public GlobeViewer GlobeViewer => this.globeViewer;

        private void ApplyLicence()
        {
            // Sets a static member of the S-63 scheme, so the value applies to every instance in
            // the process.
            S63ProtectionScheme.CypherBytes = ByteArrayConverter.StringToByteArray("YOUR_S63_CYPHER_KEY_HEX");
        }

    }
}
