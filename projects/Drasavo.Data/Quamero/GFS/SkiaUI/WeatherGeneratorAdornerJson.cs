using SkiaSharp;
using Quamero.SkiaUI.GlobeViewer;
using Drasavo.Data.Navigation;
using Drasavo.IO.Spatial;
using System.Numerics;
using Drasavo.GFS;

namespace Quamero.GFS.SkiaUI;

/// <summary>
/// Draws each enabled weather layer onto the canvas as a blurred, colour-coded overlay.
/// </summary>
public class WeatherGeneratorAdornerJson : AdornerBase
{
    GlobePresenter presenter;
    public IGribJsonRecord RainRecord { get; set; }

    public IGribJsonRecord SwellRecord { get; set; }

    public IGribJsonRecord TempRecord { get; set; }

    public IGribJsonRecord WindRecordU { get; set; }

    public IGribJsonRecord WindRecordV { get; set; }

    public WeatherGeneratorAdornerJson(GlobePresenter presenter) : base(presenter)
    {
        this.presenter = presenter;
    }
    public GlobePresenter GlobePresenter
    {
        get { return presenter; }
    }

    public string WorkingFolder { get; set; }
    SKCanvas canvas;
    public override void Render(SKCanvas drawingContext)
    {
        // The canvas is kept so DisplayImage, called from DrawLayer, can draw without passing it
        // along.
        canvas = drawingContext;

        if (displayRainLayer)
        {
            if(RainRecord != null)
                DrawLayer(WeatherOverlay.Rain, RainRecord);
        }
        if (displaySwellLayer)
        {
            if (SwellRecord != null)
                DrawLayer(WeatherOverlay.Swell, SwellRecord);
        }
        if (displayTemperatureLayer)
        {
            if (TempRecord != null)
                DrawLayer(WeatherOverlay.Temperature, TempRecord);
        }
        if (displayWindLayer)
        {
            // As with the other layers, the wind layer is drawn only once both wind records are
            // set.
            if (WindRecordU != null && WindRecordV != null)
                DrawLayer(WeatherOverlay.Wind, WindRecordU, WindRecordV);
        }
    }

    #region properties 
    public bool IsShowing { get; set; }
    bool displayRainLayer;
    public bool DisplayRainLayer
    {
        get { return displayRainLayer; }
        set
        {
            displayRainLayer = value;
            InvalidateVisual();
        }
    }
    bool displaySwellLayer;
    public bool DisplaySwellLayer
    {
        get { return displaySwellLayer; }
        set
        {
            displaySwellLayer = value;
            InvalidateVisual();
        }
    }

    bool displayTemperatureLayer;
    public bool DisplayTemperatureLayer
    {
        get { return displayTemperatureLayer; }
        set
        {
            displayTemperatureLayer = value;
            InvalidateVisual();
        }
    }

    bool displayWindLayer;
    public bool DisplayWindLayer
    {
        get { return displayWindLayer; }
        set
        {
            displayWindLayer = value;
            InvalidateVisual();
        }
    }

    void DrawLayer(WeatherOverlay overlay, IGribJsonRecord forecastItem, IGribJsonRecord forecastItem2 = null)
    {
        ReadingsInterpolatorJson readingsInterpolator = null;
        var readingsPresenter = new Drasavo.GFS.ReadingsPresenter();
        switch (overlay)
        {
            case WeatherOverlay.Rain:
                {
                    readingsInterpolator = new ReadingsInterpolatorJson(presenter, forecastItem.data, forecastItem.header.Nx, forecastItem.header.Ny, forecastItem.header.Dx, forecastItem.header.Dy);
                    readingsInterpolator.GetColour += readingsPresenter.GetRainColour;
                    break;
                }
            case WeatherOverlay.Temperature:
                {
                    readingsInterpolator = new ReadingsInterpolatorJson(presenter, forecastItem.data, forecastItem.header.Nx, forecastItem.header.Ny, forecastItem.header.Dx, forecastItem.header.Dy);
                    readingsInterpolator.GetColour += readingsPresenter.GetTemperatureColour;
                    break;
                }
            case WeatherOverlay.Swell:
                {
                    readingsInterpolator = new ReadingsInterpolatorJson(presenter, forecastItem.data, forecastItem.header.Nx, forecastItem.header.Ny, forecastItem.header.Dx, forecastItem.header.Dy);
                    readingsInterpolator.GetColour += readingsPresenter.GetSwellColour;
                    break;
                }
            case WeatherOverlay.Wind:
                {
                    var uWindForecast = forecastItem;
                    var vWindForecast = forecastItem2;
                    var windSpeed = ReadingsInterpolatorJson.GetWindSpeedData(uWindForecast, vWindForecast);
                    readingsInterpolator = new ReadingsInterpolatorJson(presenter, windSpeed, forecastItem.header.Nx, forecastItem.header.Ny, forecastItem.header.Dx, forecastItem.header.Dy);
                    readingsInterpolator.GetColour += readingsPresenter.GetWindColour;
                    break;
                }
        }
        if (readingsInterpolator != null)
        {
            var bottomLeftLatitude = forecastItem.header.La1;
            var bottomLeftLongitude = forecastItem.header.Lo1;
            var p = new GeogPosition(bottomLeftLatitude, bottomLeftLongitude, true);
            readingsInterpolator.BottomLeftLatitude = (float)p.Latitude;
            readingsInterpolator.BottomLeftLongitude = (float)p.Longitude;
            // These constants overwrite the corner read from the record header. Every grid is
            // anchored at latitude -85, longitude -180.
            readingsInterpolator.BottomLeftLatitude = -85;
            readingsInterpolator.BottomLeftLongitude = -180;

            DisplayImage(readingsInterpolator, true);
        }
    }
    void DisplayImage(ReadingsInterpolatorJson readingsInterpolator, bool interpolate = true, bool drawImage = true)
    {
        var weatherReadings = readingsInterpolator.GetWetherReadings(interpolate);
        var view = readingsInterpolator.GetReadingsView();
        var pb = GISView.GetPixelBounds();
        // top and bottom are swapped when building the rectangle, so the intersection works with y
        // increasing downward.
        var pbSKRect = new SKRect((float)pb.left, (float)pb.bottom, (float)pb.right, (float)pb.top);
        view.Intersect(pbSKRect);

        using (var image = readingsInterpolator.GetImage( view, weatherReadings ,interpolate))
        {
            if (image != null && drawImage)
            {
                using (var blur = SKImageFilter.CreateBlur(5f, 5f))
                using (var paint = new SKPaint { ImageFilter = blur })
                {
                    // The image is stretched into the clipped view with a blur of 5 in each
                    // direction, which softens the 2 by 2 pixel blocks.
                    canvas.DrawImage(image, view, paint);
                    image.Dispose();
                }
            }
        }
    }
    #endregion
}
