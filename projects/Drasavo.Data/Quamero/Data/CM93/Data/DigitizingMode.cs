namespace Quamero.Data.CM93.Data
{
    /// <summary>
    /// Digitizing mode (signed byte) of the data set general information record.
    /// </summary>
    public enum DigitizingMode : sbyte
    {
        Unknown = 0
    }
}
