/*
 * Holds only a viewing group name for a polygon drawing instruction; no drawing is done here.
 */
using Drasavo.IO.Spatial;
using Quamero.Data.S100.S101;
using Quamero.Data.S101;
using Quamero.GlobeViewer.GlobeView;
using Quamero.SkiaUI.GlobeViewer;
using SkiaSharp;
using static Quamero.SkiaUI.GlobeViewer.AbstractSkiaRendering;

namespace Quamero.SkiaUI.S101ENCProvider
{
    public class PolygonDrawingInstruction
    {
        public string ViewingGroup;
    }
}
