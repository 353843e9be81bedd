namespace Quamero.Data.IHO {
    /// <summary>
    /// Exchange purpose, where 1 is a new data set and 2 is a revision.
    /// </summary>
    public enum ExchangePurpose {
        NewDataSet = 1, RevisedDataSet = 2,

        // --- other names the parts use for these codes
        Update = RevisedDataSet,
    }
}
