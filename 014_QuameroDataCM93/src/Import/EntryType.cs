namespace Quamero.Data.CM93.Import
{
    /// <summary>
    /// Kind of a catalogue directory entry (CatalogueDecoder, CM93DatasetDiscovery).
    /// </summary>
    public enum EntryType : byte
    {
        ProductBase = 0,
        S57Cell = 1,
        InformationCell = 2,
        DataSet = 3
    }
}
