/*
 * Draws weather overlays onto a SkiaSharp canvas for a globe presenter. Render stores the canvas
 * it is given. Then, for each enabled layer flag, DrawLayer asks the GribManager for the matching
 * forecast record and a readings interpolator; for wind it builds the interpolator itself from
 * speeds combined from the U and V records. Colour and coordinate-conversion handlers are attached
 * to the interpolator only while its image is built. The image is clipped to the visible pixel
 * bounds, blurred and drawn. Changing a layer flag or the selected forecast calls InvalidateVisual
 * so the change shows on the next render.
 */
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using Drasavo.Data.Navigation;
using Drasavo.GFS;
using Quamero.GlobeViewer.GlobeView;
using Quamero.SkiaUI.GlobeViewer;
using Quamero.SkiaUI.Utils;
using Tortedex.GribCS.Grib2;
using SkiaSharp;

namespace Quamero.GFS.SkiaUI
{
    public class WeatherGeneratorAdorner : AdornerBase
    {
        /// <summary>
        /// Source of forecast records, interpolators, readings and the pixel/geographic conversion
        /// callbacks used when drawing.
        /// </summary>
        private GribManager _gribManager;
        private GlobePresenter presenter;
        private bool displayRainLayer;
        private bool displaySwellLayer;
        private bool displayTemperatureLayer;
        private bool displayWindLayer;
        private readonly ReadingsPresenter readingsPresenter = new ReadingsPresenter();
        /// <summary>
        /// Set at the start of each Render and used by DisplayImage, so DrawLayer only has a target
        /// to draw into once Render has run.
        /// </summary>
        private SKCanvas canvas;
        public string WorkingFolder { get; set; }

        public WeatherGeneratorAdorner(
            GlobePresenter presenter,
            GribManager gribManager)
            : base(presenter)
        {
            this.presenter = presenter;
            this._gribManager = gribManager;
        }

        public GlobePresenter GlobePresenter => presenter;

        public ReadingsPresenter ReadingsPresenter => readingsPresenter;

        /// <summary>
        /// Layers are drawn in a fixed order (rain, swell, temperature, wind), so where they
        /// overlap a later layer is painted over an earlier one.
        /// </summary>
        public override void Render(SKCanvas drawingContext)
        {
            canvas = drawingContext;

            if (displayRainLayer)
                DrawLayer(WeatherOverlay.Rain);
            if (displaySwellLayer)
                DrawLayer(WeatherOverlay.Swell);
            if (displayTemperatureLayer)
                DrawLayer(WeatherOverlay.Temperature);
            if (displayWindLayer)
                DrawLayer(WeatherOverlay.Wind);
        }

        public bool IsShowing { get; set; }

        /// <summary>
        /// Exposed as objects; the SelectedForecast setter casts back to Grib2Record, so any value
        /// passed there from this list must be one.
        /// </summary>
        public IEnumerable<object> ForecastTimesRecords => _gribManager.ForecastTimes;

        public bool DisplayRainLayer
        {
            get => displayRainLayer;
            set
            {
                displayRainLayer = value;
                InvalidateVisual();
            }
        }

        public bool DisplaySwellLayer
        {
            get => displaySwellLayer;
            set
            {
                displaySwellLayer = value;
                InvalidateVisual();
            }
        }

        public bool DisplayTemperatureLayer
        {
            get => displayTemperatureLayer;
            set
            {
                displayTemperatureLayer = value;
                InvalidateVisual();
            }
        }

        public bool DisplayWindLayer
        {
            get => displayWindLayer;
            set
            {
                displayWindLayer = value;
                InvalidateVisual();
            }
        }

        /// <summary>
        /// The setter casts to Grib2Record, so a value of any other type throws
        /// InvalidCastException; null passes the cast and is stored as-is.
        /// </summary>
        public object SelectedForecast
        {
            get => _gribManager.SelectedForecast;
            set
            {
                _gribManager.SelectedForecast = (Grib2Record)value;
                InvalidateVisual();
            }
        }

        /// <summary>
        /// Picks the record and interpolator for one overlay, produces readings and an image from
        /// them, and draws the image onto the current canvas.
        /// </summary>
        private void DrawLayer(WeatherOverlay overlay)
        {
            Grib2Record record = null;
            ReadingsInterpolator interpolator = null;

            switch (overlay)
            {
                case WeatherOverlay.Rain:
                    record = _gribManager.GetRainForecast();
                    interpolator = _gribManager.GetReadingsInterpolator(record);
                    break;

                case WeatherOverlay.Temperature:
                    record = _gribManager.GetTemperatureForecast();
                    interpolator = _gribManager.GetReadingsInterpolator(record);
                    break;

                case WeatherOverlay.Swell:
                    record = _gribManager.GetSwellForecast();
                    interpolator = _gribManager.GetReadingsInterpolator(record);
                    break;

                // Wind has no single record: the U and V components are combined into speed data,
                // and the U record supplies the grid size (Nx, Ny) and spacing (Dx, Dy) for the
                // new interpolator.
                case WeatherOverlay.Wind:
                    var recordU = _gribManager.GetWindUForecast();
                    var recordV = _gribManager.GetWindVForecast();
                    var data = _gribManager.GetWindSpeedData(recordU, recordV);
                    record = recordU;

                    var gds = record.GDS;
                    interpolator = new ReadingsInterpolator(
                        data,
                        gds.Nx, gds.Ny,
                        gds.Dx, gds.Dy);

                    // The grid's first point (La1, Lo1) becomes the interpolator's bottom-left
                    // corner after passing through GeogPosition.
                    var latitude = record.GDS.La1;
                    var longitude = record.GDS.Lo1;
                    GeogPosition bltr = new GeogPosition(latitude, longitude, true);
                    interpolator.BottomLeftLatitude = (float)bltr.Latitude;
                    interpolator.BottomLeftLongitude = (float)bltr.Longitude;

                    break;

            }
            // Handlers are attached only for this one draw and removed right after it, so if the
            // same interpolator is handed out again the delegates do not pile up across renders.
            AttachEventHandlers(interpolator, overlay);
            DisplayImage(interpolator, _gribManager.GetWetherReadings(interpolator, true));
            DetachEventHandlers(interpolator, overlay);
        }

        /// <summary>
        /// Hooks up the colour function for the overlay plus the manager's three coordinate
        /// callbacks; the interpolator calls these while producing readings and the image.
        /// </summary>
        private void AttachEventHandlers(
            ReadingsInterpolator interpolator,
            WeatherOverlay overlay)
        {
            switch (overlay)
            {
                case WeatherOverlay.Rain:
                    interpolator.GetColour += ReadingsPresenter.GetRainColour;
                    break;

                case WeatherOverlay.Temperature:
                    interpolator.GetColour += ReadingsPresenter.GetTemperatureColour;
                    break;

                case WeatherOverlay.Swell:
                    interpolator.GetColour += ReadingsPresenter.GetSwellColour;
                    break;

                case WeatherOverlay.Wind:
                    interpolator.GetColour += ReadingsPresenter.GetWindColour;
                    break;

            }
            // The same coordinate callbacks are used for every overlay; only the colour function
            // depends on the overlay.
            interpolator.OnGetLatLong += _gribManager.OnGetLatLong;
            interpolator.OnGetLatLongList += _gribManager.OnGetLatLongList;
            interpolator.OnGetPixelPoint += _gribManager.OnGetPixelPoint;
        }

        /// <summary>
        /// Must remove exactly what AttachEventHandlers added for the same overlay, or that
        /// delegate stays subscribed.
        /// </summary>
        private void DetachEventHandlers(
            ReadingsInterpolator interpolator,
            WeatherOverlay overlay)
        {
            switch (overlay)
            {
                case WeatherOverlay.Rain:
                    interpolator.GetColour -= ReadingsPresenter.GetRainColour;
                    break;

                case WeatherOverlay.Temperature:
                    interpolator.GetColour -= ReadingsPresenter.GetTemperatureColour;
                    break;
                case WeatherOverlay.Swell:
                    interpolator.GetColour -= ReadingsPresenter.GetSwellColour;
                    break;

                case WeatherOverlay.Wind:
                    interpolator.GetColour -= ReadingsPresenter.GetWindColour;
                    break;

            }

            interpolator.OnGetLatLong -= _gribManager.OnGetLatLong;
            interpolator.OnGetLatLongList -= _gribManager.OnGetLatLongList;
            interpolator.OnGetPixelPoint -= _gribManager.OnGetPixelPoint;
        }

        /// <summary>
        /// Computes the readings' pixel rectangle, clips it to the view, asks the interpolator for
        /// an image of that area, and draws it with a blur; with drawImage false the image is still
        /// built but not drawn.
        /// </summary>
        private void DisplayImage(
           ReadingsInterpolator readingsInterpolator,
           HashSet<WeatherReading> weatherReadings,
           bool interpolate = true,
           bool drawImage = true)
        {
            var rect = GetReadingsView(readingsInterpolator);

            // The view's pixel bounds are passed to SKRect in the order left, bottom, right, top.
            var bounds = GISView.GetPixelBounds();
            var r = new SKRect(
                (float)bounds.left,
                (float)bounds.bottom,
                (float)bounds.right,
                (float)bounds.top);

            // Only draw the intersection
            rect.Intersect(r);

            // The image is requested for the clipped rectangle only; if the readings do not
            // overlap the view, Intersect leaves the rectangle empty.
            using (var image = readingsInterpolator.GetImage(rect, weatherReadings, interpolate))
            {
                if (image != null && drawImage)
                {
                    // A 5-pixel blur in both directions softens the edges between the interpolated
                    // cells.
                    using (SKImageFilter imageFilter = SKImageFilter.CreateBlur(5f, 5f))
                    {
                        using (SKPaint paint = new SKPaint() { ImageFilter = imageFilter })
                        {
                            canvas.DrawImage(image, rect, paint);
                            image.Dispose();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Builds the on-screen rectangle of the readings grid. The top-left corner takes the
        /// top-right latitude and the bottom-left longitude, the bottom-right corner takes the
        /// bottom-left latitude and the top-right longitude, and both are projected to pixels
        /// through the manager's callback.
        /// </summary>
        private SKRect GetReadingsView(
            ReadingsInterpolator readingsInterpolator)
        {
            var tl = new GeogPosition(
                readingsInterpolator.TopRightLatitude,
                readingsInterpolator.BottomLeftLongitude,
                true);
            var br = new GeogPosition(
                readingsInterpolator.BottomLeftLatitude,
                readingsInterpolator.TopRightLongitude,
                true);

            var ppTL = _gribManager.OnGetPixelPoint(tl.Point.ToVector2());
            var ppBR = _gribManager.OnGetPixelPoint(br.Point.ToVector2());
            var rect = new SKRect(ppTL.X, ppTL.Y, ppBR.X, ppBR.Y);
            return rect;

        }
    }

}
