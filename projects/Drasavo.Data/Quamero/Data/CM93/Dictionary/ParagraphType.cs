namespace Quamero.Data.CM93.Dictionary
{
    /// <summary>
    /// Type byte of a paragraph of a dictionary article (DataDictionaryDecoder).
    /// </summary>
    public enum ParagraphType : byte
    {
        ObjectClassOrAttributeFlags = 1,
        ObjectClassOrAttributeLongName = 2,
        ListOfAllowedAttributes = 3,
        AttributeType = 4,
        PreDefinedValues = 5,
        MinimumValue = 6,
        MaximumValue = 7,
        AttributeFormatString = 8,
        ObjectDescriptorAttribute = 9
    }
}
