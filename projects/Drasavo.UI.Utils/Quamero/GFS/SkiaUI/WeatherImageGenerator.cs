/*
 * Renders weather overlays off-screen and saves them as WebP files. The constructor builds a
 * fixed-size globe viewer and a GribManager that reads World.Grb from the working folder and uses
 * this class's pixel/geographic converters. It also adds a WeatherGeneratorAdorner to the viewer's
 * canvas. GenerateWeatherOverlays selects each forecast record in turn and renders four overlays
 * for it, each with only that layer enabled. Each image is written as <layer>_<forecast time>.webp
 * under Images. When all are done, the manager's callbacks are cleared, the manager is cleared,
 * and the viewer reference is dropped.
 */
using Drasavo.Data.Navigation;
using Drasavo.Data.General;
using Drasavo.GFS;
using Drasavo.IO.Spatial;
using Quamero.SkiaUI.Utils;
using Tortedex.GribCS.Grib2;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.IO;
using System.Numerics;
using System.Threading.Tasks;
using Quamero.SkiaUI.GlobeViewer;

namespace Quamero.GFS.SkiaUI
{
    /// <summary>
    /// This class takes over temporary control of the GlobeView
    /// while it automatically generates the weather overlays.
    /// </summary>
    
    public class WeatherImageGenerator
    {
        /// <summary>
        /// The adorner whose layer flags and selected forecast are switched for every image.
        /// </summary>
        public WeatherGeneratorAdorner ImageGenerator { get; set; }
        public Quamero.SkiaUI.Utils.GlobeViewer GlobeViewer { get; private set; }
        public GlobeController GlobeController { get; private set; }

        public GribManager GribManager { get; private set; }

        public string WorkingFolder { get; private set; }

        public string WeatherImageFolder { get; private set; }

        /// <summary>
        /// The viewer defaults to 2000 by 2000 pixels, and the rendered image size comes from the
        /// presenter's view size.
        /// </summary>
        public WeatherImageGenerator(
            string workingFolder,
            int width = 2000,
            int height = 2000)
        {
            WorkingFolder = workingFolder;
            WeatherImageFolder = Path.Combine(WorkingFolder, "Images");
            GlobeViewer = new Quamero.SkiaUI.Utils.GlobeViewer { Width = width, Height = height };
            GribManager = new GribManager()
            {
                GribFile = Path.Combine(WorkingFolder, "World.Grb"),

                OnGetLatLong = GetLatLong,
                OnGetLatLongList = GetLatLongList,
                OnGetPixelPoint = GetPixelPoint,
                OnGetScale = GetScale,
            };
            GlobeController = GlobeViewer.GlobeController;
            // Threaded refresh is turned off so presenter refreshes are not handed to another
            // thread while images are generated.
            GlobeController.GlobePresenter.UseThreadedRefresh = false;

            ImageGenerator = new WeatherGeneratorAdorner(GlobeController.GlobePresenter, GribManager)
            {
                IsEnabled = true,
                IsShowing = true
            };

            GlobeViewer.Canvas.RenderOverlayOnly = true;
            GlobeViewer.Canvas.Add(ImageGenerator);
        }

        public async Task GenerateWeatherOverlays()
        {
            // Records and overlays are processed one after another, each awaited, because they all
            // share the adorner's selected forecast and layer flags; running them concurrently
            // would mix layers and forecasts.
            await Task.Run(async () =>
            {
                foreach (var record in ImageGenerator.ForecastTimesRecords)
                {
                    ImageGenerator.SelectedForecast = record;
                    await CreateOverlayImageAsync(WeatherOverlays.Rain, record);
                    await CreateOverlayImageAsync(WeatherOverlays.Temperature, record);
                    await CreateOverlayImageAsync(WeatherOverlays.Swell, record);
                    await CreateOverlayImageAsync(WeatherOverlays.Wind, record);
                }
            });
            // Stop listening to events
            GribManager.OnGetLatLong = null;
            GribManager.OnGetLatLongList = null;
            GribManager.OnGetPixelPoint = null;
            GribManager.OnGetScale = null;

            // Cleared only after the callbacks are detached, so nothing calls back into this
            // object's presenter during the clear.
            GribManager.Clear();
            GlobeViewer = null;
        }

        /// <summary>
        /// Renders one overlay for one forecast and writes it to disk. forecast must be a
        /// Grib2Record because it is cast to build the file name. Any exception is passed to
        /// ExceptionHandler, so one failed image does not stop the loop.
        /// </summary>
        public async Task CreateOverlayImageAsync(WeatherOverlays overlay, object forecast)
        {
            try
            {
                // All four flags are cleared first so that only the requested layer is drawn; each
                // setter also invalidates the adorner.
                ImageGenerator.DisplayRainLayer = false;
                ImageGenerator.DisplayTemperatureLayer = false;
                ImageGenerator.DisplaySwellLayer = false;
                ImageGenerator.DisplayWindLayer = false;
                switch (overlay)
                {
                    case WeatherOverlays.Rain:
                        ImageGenerator.DisplayRainLayer = true;
                        break;
                    case WeatherOverlays.Temperature:
                        ImageGenerator.DisplayTemperatureLayer = true;
                        break;
                    case WeatherOverlays.Swell:
                        ImageGenerator.DisplaySwellLayer = true;
                        break;
                    case WeatherOverlays.Wind:
                        ImageGenerator.DisplayWindLayer = true;
                        break;
                }
                // Set the world view
				GlobeController.SetView(ViewPortArea.WorldView);
                // The view size is read after the world view has been set, so the image covers the
                // whole world view.
                int width = (int)GlobeController.GlobePresenter.ViewWidth;
                int height = (int)GlobeController.GlobePresenter.ViewHeight;
                // Renders the canvas into a surface of the view size and takes a snapshot image of
                // it.
                using (var image = GlobeController.Canvas.Render(
                    new SKImageInfo(width, height,
                    SKImageInfo.PlatformColorType, SKAlphaType.Premul)).Snapshot())

                {
                    if (!Directory.Exists(WeatherImageFolder))
                        Directory.CreateDirectory(WeatherImageFolder);

                    // An overlay that matches no case leaves the name empty, so File.Create throws
                    // and the catch handles it. For example, rain with forecast time 6 gives
                    // Images/rain_6.webp.
                    string file = "";
                    switch (overlay)
                    {
                        case WeatherOverlays.Rain:
                            file = Path.Combine(
                                WeatherImageFolder,
                                $"rain_{((Grib2Record)forecast).PDS.ForecastTime}.webp");
                            break;
                        case WeatherOverlays.Temperature:
                            file = Path.Combine(
                                WeatherImageFolder,
                                $"temperature_{((Grib2Record)forecast).PDS.ForecastTime}.webp");
                            break;
                        case WeatherOverlays.Swell:
                            file = Path.Combine(
                                WeatherImageFolder,
                                $"swell_{((Grib2Record)forecast).PDS.ForecastTime}.webp");
                            break;
                        case WeatherOverlays.Wind:
                            file = Path.Combine(
                                WeatherImageFolder,
                                $"wind_{((Grib2Record)forecast).PDS.ForecastTime}.webp");
                            break;
                    }
                    using (var stream = File.Create(file))
                    {
                        // Encoding at quality 90 runs on a pool thread while the file stream stays
                        // open in the enclosing using block.
                        await Task.Run(() =>
                        {
                            image.Encode(SKEncodedImageFormat.Webp, 90).SaveTo(stream);
                        });
                        image.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex);
            }
        }

        /// <summary>
        /// Given to GribManager as OnGetScale and reports the presenter's current view scale.
        /// </summary>
        private double GetScale()
        {
            return GlobeController.GlobePresenter.ViewScale;

        }
        /// <summary>
        /// Converts a pixel point to geographic coordinates, with X taken from point.x and Y from
        /// point.y.
        /// </summary>
        private Vector2 GetLatLong(Vector2 pp)
        {
            var result = new Vector2();
            GPoint point = GlobeController.GlobePresenter.GetGeographicPoint(pp);
            result.X = (float)point.x;
            result.Y = (float)point.y;
            return result;
        }

        /// <summary>
        /// The same conversion as GetLatLong, done for each point and returned in the input order.
        /// </summary>
        private List<Vector2> GetLatLongList(List<Vector2> pp)
        {
            var result = new List<System.Numerics.Vector2>();
            foreach (var point in pp)
            {
                GPoint gPoint = GlobeController.GlobePresenter.GetGeographicPoint(point);
                result.Add(new Vector2((float)gPoint.x, (float)gPoint.y));
            }
            return result;
        }

        /// <summary>
        /// The reverse of GetLatLong: X and Y are treated as a geographic point and projected to
        /// pixels by the presenter.
        /// </summary>
        private Vector2 GetPixelPoint(Vector2 pp)
        {
            GPoint gPoint = new GPoint(pp.X, pp.Y);
            return GlobeController.GlobePresenter.GetPixelPoint(gPoint);
        }
    }
}
