namespace Drasavo.IO.XML.Specific
{
    /// <summary>
    /// An element whose content is text only ("As LeafText" in the element holders).
    /// </summary>
    public abstract class LeafTextElement : FormatElement
    {
    }
}
