/*
 * Draws piracy incident points as text on a Skia canvas and lists the file names of the piracy
 * icons in five colours. The presenter reports itself visible at every size. RenderPoint converts
 * a point's projected position to a vector, shifts it by the caller's offset and draws the point's
 * text there.
 */
using System.Collections.Generic;
using System.Numerics;

using Quamero.SkiaUI.GlobeViewer;
using Quamero.SkiaUI.Utils.LayerProviders;
using Quamero.SkiaUI.WPF;
using SkiaSharp;
using Drasavo.Data.Navigation;
using Drasavo.Data.S52;
using static Quamero.GlobeViewer.GlobeView.GlobeData;
using Drasavo.Data;
using Drasavo.Data.General;
using Quamero.GlobeViewer.GlobeView;
using Quamero.SkiaUI.Utils;
using Quamero.SkiaUI.S57ENCProvider;

namespace Drasavo.UI.Utils.LayerProviders;

/// <summary>
/// The presenter rendering an overlay of piracy incidents.
/// </summary>
public class PiracyLayerPresenter : SkiaGlobeTextPointPresenter
{
    public PiracyLayerPresenter(float radius)
    {
        Radius = radius;
        // A text size of 10 makes the check in RenderPoint pass; Radius is only stored.
        RenderTextSize = 10;
    }

    public float Radius { get; set; }

    public override bool VisibleAccordingToSize()
    {
        return true;
    }

    public void RenderPoint(SKCanvas canvas, TextPoint point, Vector2 projectedOffset)
    {
        // Nothing is drawn when the text size is zero or less, or when the point has no text.
        if (RenderTextSize > 0 && !string.IsNullOrEmpty(point.Text))
        {
            Vector2 location = PointAdapter.ConvertToVector2(point.Projected) + projectedOffset;
            // The font size comes from AdornerHelper.OverlayTextFontSize, so RenderTextSize only
            // decides whether anything is drawn.
            var bitmap = AdornerHelper.GetFormattedText(point.Text, AdornerHelper.OverlayTextFontSize);
            canvas.DrawText(bitmap, location.X, location.Y, SKPaint);
        }
    }
}

public static class PiracyIcon
{
    public static readonly string RED = "piratesRed.png";
    public static readonly string ORANGE = "piratesOrange.png";
    public static readonly string YELLOW = "piratesYellow.png";
    public static readonly string PURPLE = "piratesPurple.png";
    public static readonly string GREEN = "piratesGreen.png";
    /// <summary>
    /// The list keeps the icons in order from red to green.
    /// </summary>
    public static readonly List<string> LIST = new List<string>()
    {
        RED, ORANGE, YELLOW, PURPLE, GREEN
    }; 
}
