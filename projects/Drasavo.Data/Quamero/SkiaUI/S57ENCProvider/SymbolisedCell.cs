using Drasavo.Data.ENC;
using Drasavo.Data.IHO;
using Quamero.SkiaUI.GlobeViewer;

namespace Quamero.SkiaUI.S57ENCProvider
{
}
