namespace Drasavo.Data.ENC.SQLDB
{
    /// <summary>
    /// The S-63 service level indicator of a cell permit.
    /// </summary>
    public enum CellPermitTypeEnum
    {
        Subscription = 0,
        SinglePurchase = 1
    }
}
