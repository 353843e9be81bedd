/*
 * Callback signatures for clearing or setting a caution message on an S57Cell.
 */
using Drasavo.Data.ENC;

namespace Quamero.SkiaUI.S57ENCProvider
{
    public delegate void OnClearCaution(S57Cell cell, string msg);
    public delegate void OnSetCaution(S57Cell cell, string msg);
}
