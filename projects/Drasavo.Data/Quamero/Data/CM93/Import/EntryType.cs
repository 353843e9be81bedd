namespace Quamero.Data.CM93.Import
{
    /// <summary>
    /// Kind of a catalogue directory entry (CatalogueDecoder, CM93DatasetDiscovery). The callers name
    /// one kind of entry, the base product's data set (a chart cell), four ways: the catalogue reads
    /// its usage and scale for DataSet, the importer takes InformationCell entries with a usage band,
    /// the discovery record keeps usage and scale for ProductBase and the layer provider draws
    /// S57Cell. The four names are therefore one value; any other type byte is another kind of entry.
    /// The byte value itself is not documented.
    /// </summary>
    public enum EntryType : byte
    {
        DataSet = 1,
        ProductBase = DataSet,
        InformationCell = DataSet,
        S57Cell = DataSet
    }
}
