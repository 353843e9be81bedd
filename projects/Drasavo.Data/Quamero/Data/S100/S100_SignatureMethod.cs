using Drasavo.IO.XML;

namespace Quamero.Data.S100
{
    /// <summary>
    /// The SignatureMethod element of an XML signature (sub-element of DigitalSignatureValue in CATALOG.XML).
    /// </summary>
    public partial class S100_SignatureMethod : FormatElement
    {
    }
}
