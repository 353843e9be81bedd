namespace Quamero.Data.CM93.Data
{
    /// <summary>
    /// Source of a data set, one byte in the catalogue and the general information record.
    /// </summary>
    public enum SourceType : byte
    {
        Unknown = 0
    }
}
