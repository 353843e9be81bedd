namespace Quamero.SkiaUI.GlobeViewer
{
    /// <summary>
    /// Base of the Skia rendering items; the S-101 renderings import it with 'using static'.
    /// </summary>
    public abstract class AbstractSkiaRendering
    {
    }
}
