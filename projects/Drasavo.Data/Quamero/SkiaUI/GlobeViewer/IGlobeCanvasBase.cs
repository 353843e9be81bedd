using Quamero.GlobeViewer.GlobeView;
using Drasavo.Data.S52;
using Drasavo.Data.S57;
using SkiaSharp;
using Quamero.Media;
using Drasavo.IO.Spatial;

namespace Quamero.SkiaUI.GlobeViewer
{
}
