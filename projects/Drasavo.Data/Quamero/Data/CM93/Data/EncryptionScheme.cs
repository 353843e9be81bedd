namespace Quamero.Data.CM93.Data
{
    /// <summary>
    /// Protection of a data set as stored in the catalogue database (CM93DatasetDiscovery).
    /// </summary>
    public enum EncryptionScheme
    {
        None,
        MIP,
        IDEA,
        DongleId,
        Decrypted
    }
}
