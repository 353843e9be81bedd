namespace Quamero.Data.IHO.Model
{
    /// <summary>
    /// Kind of feature record, stored as a coded integer.
    /// </summary>
    public enum IHOFeatureType
    {
        Feature = 0,
        Geo = 1,
        Meta = 2,
        Collection = 3,

        // --- other names the parts use for these codes
        None = Feature,

    }
}
