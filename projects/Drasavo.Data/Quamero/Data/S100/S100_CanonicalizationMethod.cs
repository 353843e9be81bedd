using Drasavo.IO.XML;

namespace Quamero.Data.S100
{
    /// <summary>
    /// The CanonicalizationMethod element of an XML signature (sub-element of DigitalSignatureValue in CATALOG.XML).
    /// </summary>
    public partial class S100_CanonicalizationMethod : FormatElement
    {
    }
}
