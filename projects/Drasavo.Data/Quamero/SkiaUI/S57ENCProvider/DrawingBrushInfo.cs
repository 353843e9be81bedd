/*
 * Holds one parsed brush: its SkiaSharp paths, source and destination rectangles, and whether it
 * tiles.
 */
using SkiaSharp;
using System.Collections.Generic;

namespace Quamero.SkiaUI.S57ENCProvider
{
    public class DrawingBrushInfo
    {
        public List<SKPath> Drawing { get; set; }

        public SKRect SourceRect { get; set; }

        public SKRect DestinationRect { get; set; }

        public bool TileMode { get; set; }
    }
}
