/*
 * Carries a point projected through a perspective matrix and its local scale factor.
 */
using SkiaSharp;

namespace Quamero.SkiaUI.GlobeViewer
{
    internal class PerspectiveProjectionResult
    {
        public SKPoint Position { get; set; }
        public float Scale { get; set; }
    }
}
