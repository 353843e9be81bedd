/*
 * Delegate mapping a search feature to the S57Cell it resolves to.
 */
using Drasavo.Data.ENC;
using Drasavo.Data.IHO;

namespace Quamero.SkiaUI.S57ENCProvider
{
    public delegate S57Cell LookUpS57Cell(Feature searchFeature);
}
