namespace Quamero.Data.IHO
{
 
    /// <summary>
    /// The value says how a spatial item relates to an area. 255 is the null value, which fits in
    /// one byte.
    /// </summary>
    public enum UsageIndicator
    {
        Exterior = 1,
        Interior = 2,
        ExteriorBoundary = 3,
        Null = 255,

        // --- other names the parts use: a link of a point or line feature has no usage (null)
        NotApplicable = Null,
        Geo = Null,
        Geographic = Null
    }
}
