using Drasavo.Data.IHO;
using Drasavo.Data.S52;

namespace Quamero.SkiaUI.S57ENCProvider
{
}
