namespace Quamero.Data.CM93.Data
{
    /// <summary>
    /// Production technique byte of the data set general information record.
    /// </summary>
    public enum ProductionTechnique : byte
    {
        Unknown = 0
    }
}
