namespace Quamero.SkiaUI
{
    /// <summary>
    /// The S-101 layer provider as the S-57 and CM93 providers hold it: they keep a reference to
    /// the S-101 provider of their band without depending on the S-101 assembly's types. Nothing
    /// is called through it.
    /// </summary>
    public interface IS101GlobeLayerProvider
    {
    }
}
