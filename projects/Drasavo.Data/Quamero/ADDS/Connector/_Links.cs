namespace Quamero.ADDS.Connector
{
    /// <summary>
    /// The links block of a ProductVersionsResponce: where to poll the batch status, read the
    /// batch details and fetch the exchange-set file.
    /// </summary>
    public class _Links
    {
        public Exchangesetbatchstatusuri exchangeSetBatchStatusUri { get; set; }
        public Exchangesetbatchdetailsuri exchangeSetBatchDetailsUri { get; set; }
        public Exchangesetfileuri exchangeSetFileUri { get; set; }
    }
}
