namespace Quamero.Data.IHO.Model
{
    /// <summary>
    /// Kind of spatial record, stored as a coded integer.
    /// </summary>
    public enum IHOSpatialType
    {
        Spatial = 0,
        Node = 1,
        ConnectedNode = 2,
        Edge = 3,

        // --- other names the parts use for these codes
        None = Spatial,

    }
}
