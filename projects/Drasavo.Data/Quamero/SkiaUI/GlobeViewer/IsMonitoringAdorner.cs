namespace Quamero.SkiaUI.GlobeViewer
{
    /// <summary>
    /// Marks an adorner that stays due for redraw after each refresh (its RefreshRequired is not
    /// cleared by the canvas).
    /// </summary>
    public interface IsMonitoringAdorner
    {
    }
}
