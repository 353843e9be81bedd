/*
 * Callback signatures for resolving colour tokens and obtaining a text renderer.
 */
using SkiaSharp;

namespace Quamero.SkiaUI.S101ENCProvider
{
    public delegate SKColor GetColourFromToken(string token);
    public delegate Quamero.SkiaUI.GlobeViewer.ITextRendering GetTextRendering();
}
