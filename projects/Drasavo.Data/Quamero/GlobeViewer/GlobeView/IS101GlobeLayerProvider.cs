namespace Quamero.GlobeViewer.GlobeView
{
    /// <summary>
    /// The S-101 layer provider as the S-57 and CM93 providers hold it, beside
    /// IS57GlobeLayerProvider.
    /// </summary>
    public interface IS101GlobeLayerProvider : IGlobeLayerProvider
    {
    }
}
