namespace Quamero.SkiaUI.GlobeViewer
{
    /// <summary>
    /// Marks an adorner that animates on its own: the canvas never bakes it into the saved
    /// background.
    /// </summary>
    public interface IAnimatedAdorner
    {
    }
}
