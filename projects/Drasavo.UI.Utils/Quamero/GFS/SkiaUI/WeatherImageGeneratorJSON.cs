/*
 * Renders weather overlays off screen and saves each one as a WebP file. The constructor builds a
 * globe viewer of the given size, turns off threaded refresh, makes the canvas render overlays
 * only, and adds a WeatherGeneratorAdornerJson to it. CreateOverlayImageAsync switches on one
 * layer for the given forecast, renders the world view at the presenter's size, and writes the
 * image to WorkingFolder/Images under a name built from the overlay and the forecast's reference
 * time. The private helpers convert between pixel and geographic points through the globe
 * presenter.
 */
using SkiaSharp;
using Quamero.SkiaUI.GlobeViewer;
using System.Collections.Generic;
using System.Numerics;
using Drasavo.Data.General;
using System;
using Drasavo.IO.Spatial;
using System.IO;
using System.Threading.Tasks;
using Drasavo.GFS;
using Quamero.SkiaUI.Weather.Animations.Common;

namespace Quamero.GFS.SkiaUI;

public class WeatherImageGeneratorJSON
{
    public WeatherGeneratorAdornerJson ImageGenerator { get; set; }

    public Quamero.SkiaUI.Utils.GlobeViewer GlobeViewer { get; private set; }

    public GlobeController GlobeController { get; private set; }

    public string WorkingFolder { get; private set; }
    public string WeatherImageFolder { get; private set; }

    public WeatherImageGeneratorJSON(string workingFolder, int width = 2000, int height = 2000)
    {
        WorkingFolder = workingFolder;
        WeatherImageFolder = Path.Combine(WorkingFolder, "Images");
        GlobeViewer = new Quamero.SkiaUI.Utils.GlobeViewer();
        GlobeViewer.Width = width;
        GlobeViewer.Height = height;
        GlobeController = GlobeViewer.GlobeController;
        GlobeController.GlobePresenter.UseThreadedRefresh = false;
        this.ImageGenerator = new WeatherGeneratorAdornerJson(GlobeController.GlobePresenter)
        {
            IsEnabled = true,
            IsShowing = true
        };
        GlobeViewer.Canvas.RenderOverlayOnly = true;
        GlobeViewer.Canvas.Add(ImageGenerator);
    }
    public async Task CreateOverlayImageAsync(WeatherOverlays overlay, IGribJsonRecord forecast)
    {
        try
        {
            // All layers are cleared first because the generator is reused, so a layer from an
            // earlier call would otherwise still be drawn.
            ImageGenerator.DisplayRainLayer = false;
            ImageGenerator.DisplayTemperatureLayer = false;
            ImageGenerator.DisplaySwellLayer = false;
            ImageGenerator.DisplayWindLayer = false;

            switch (overlay)
            {
                case WeatherOverlays.Rain:
                   ImageGenerator.RainRecord = forecast;
                   ImageGenerator.DisplayRainLayer = true;
                   break;
                case WeatherOverlays.Temperature:
                   ImageGenerator.TempRecord = forecast;
                   ImageGenerator.DisplayTemperatureLayer = true;
                   break;
                case WeatherOverlays.Swell:
                   ImageGenerator.SwellRecord = forecast;
                   ImageGenerator.DisplaySwellLayer = true;
                   break;
                // For wind only the layer flag is set; the forecast is used here just for the file
                // name.
                case WeatherOverlays.Wind:
                        ImageGenerator.DisplayWindLayer = true;
                    break;
            }
            GlobeController.SetView(ViewPortArea.WorldView);

            // The size is read after SetView, so it matches the world view.
            int width = (int)GlobeController.GlobePresenter.ViewWidth;
            int height = (int)GlobeController.GlobePresenter.ViewHeight;
            var info = new SKImageInfo(width, height, SKImageInfo.PlatformColorType, SKAlphaType.Premul);

            using (var image = GlobeController.Canvas.Render(info).Snapshot())
            {
                if (!Directory.Exists(WeatherImageFolder)) Directory.CreateDirectory(WeatherImageFolder);
                string p = "";
                // Files are named <overlay>_<RefTime>.webp, so a second render for the same
                // overlay and reference time overwrites the first. An overlay outside the four
                // cases leaves the path empty, File.Create throws, and the catch below takes the
                // exception.
                switch (overlay)
                {
                    case WeatherOverlays.Rain:
                        p = Path.Combine(WeatherImageFolder, "rain_" + forecast.header.RefTime + ".webp");
                        break;
                    case WeatherOverlays.Temperature:
                        p = Path.Combine(WeatherImageFolder, "temperature_" + forecast.header.RefTime + ".webp");
                        break;
                    case WeatherOverlays.Swell:
                        p = Path.Combine(WeatherImageFolder, "swell_" + forecast.header.RefTime + ".webp");
                        break;
                    case WeatherOverlays.Wind:
                        p = Path.Combine(WeatherImageFolder, "wind_" + forecast.header.RefTime + ".webp");
                        break;

                }
                using (var stream = System.IO.File.Create(p))
                {
                    // Encoding at quality 90 runs on the thread pool, and the stream stays open
                    // until that task completes.
                    await System.Threading.Tasks.Task.Run(() => { 
                    image.Encode(SKEncodedImageFormat.Webp, 90).SaveTo(stream);
                    });
                    image.Dispose();
                }
            }
        }
        catch (Exception ex)
        {
            // Exceptions go to ExceptionHandler and are not rethrown, so the caller sees a
            // completed task even when no file was written.
            var exh = new ExceptionHandler(ex);
        }
    }
    #region Utils
    private double GetScale()
    {
        return GlobeController.GlobePresenter.ViewScale;
    }

    private Vector2 GetLatLong(Vector2 pp)
    {
        GPoint gpt = GlobeController.GlobePresenter.GetGeographicPoint(pp);
        return new Vector2((float)gpt.x, (float)gpt.y);
    }

    /// <summary>
    /// Does the same conversion as ExtentenQuery.GetLatLongList but through the globe presenter;
    /// results keep the input order.
    /// </summary>
    private List<Vector2> GetLatLongList(List<Vector2> pp)
    {
        List<Vector2> p = new List<Vector2>();
        foreach (Vector2 vv in pp)
        {
            GPoint gpt = GlobeController.GlobePresenter.GetGeographicPoint(vv);
            p.Add(new Vector2((float)gpt.x, (float)gpt.y));
        }
        return p;
    }

    private Vector2 GetPixelPoint(Vector2 pp)
    {
        GPoint gp = new GPoint(pp.X, pp.Y);
        return GlobeController.GlobePresenter.GetPixelPoint(gp);
    }
    #endregion
}

public enum WeatherOverlays
{
    Rain,
    Temperature,
    Swell,
    Wind
}
