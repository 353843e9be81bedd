/*
 * Declares a globe viewer with an ENC volume loader, the cell data model loader and S-100
 * settings, plus a monitored-region path delegate.
 */
using Drasavo.Data.DownLoad;
using Drasavo.IO.Spatial;
using Quamero.Data.S100;
using Quamero.SkiaUI.GlobeViewer;
using SkiaSharp;

namespace Quamero.SkiaUI.Utils.S100
{
    public delegate SKPath OnGetMonitoredRegion();

    public interface IS100GlobeViewer : IGlobeViewer
    {
        ENCVolumeLoader ENCVolumeLoader { get; }
        Quamero.Data.S100.CellDataModelLoader CellDataModelLoader { get; }
        S100AppSettings S100AppSettings { get; set; }
    }
}
