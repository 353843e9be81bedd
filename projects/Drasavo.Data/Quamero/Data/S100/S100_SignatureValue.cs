using Drasavo.IO.XML.Specific;

namespace Quamero.Data.S100
{
    /// <summary>
    /// The SignatureValue element of an XML signature: its text is the signature
    /// (sub-element of DigitalSignatureValue in CATALOG.XML).
    /// </summary>
    public partial class S100_SignatureValue : LeafTextElement
    {
    }
}
