using SkiaSharp;

namespace Quamero.SkiaUI.GlobeViewer
{
    /// <summary>
    /// Lets MediaConverter.AddAlphaTo be called on the colour itself, as the adorners and layer
    /// providers do.
    /// </summary>
    public static class ColourExtensions
    {
        public static SKColor AddAlphaTo(this SKColor color, int opacity)
            => MediaConverter.AddAlphaTo(color, opacity);
    }
}
