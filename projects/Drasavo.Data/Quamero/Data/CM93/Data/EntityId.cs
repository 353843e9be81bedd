namespace Quamero.Data.CM93.Data
{
    /// <summary>
    /// Kind of spatial record; stored in the last slot of a vector record id (SpatialRecord).
    /// </summary>
    public enum EntityId : byte
    {
        Unknown = 0,
        Node = 1,
        Edge = 2,
        Arc = 3,
        ThreeD = 4
    }
}
