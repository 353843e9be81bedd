namespace Quamero.Data.CM93.Decoding
{
    /// <summary>
    /// Type byte of an update record (UpdateDecoder).
    /// </summary>
    public enum UpdateRecordType : byte
    {
        NodeRecord = 1,
        EdgeRecord = 2,
        ThreeDRecord = 3,
        FeatureRecord = 4,
        IsolatedNodeRecord = 5,
        ConnectedNodeRecord = 6
    }
}
