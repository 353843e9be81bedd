namespace Drasavo.IO.XML
{
    /// <summary>
    /// Base of the classes that hold one element of an XML format (S100_DigitalSignatureValue
    /// and its sub-elements, from CATALOG.XML); each holds its sub-elements as fields.
    /// </summary>
    public abstract class FormatElement
    {
    }
}
