namespace Quamero.Data.IHO
{
    /// <summary>
    /// The orientation soft-coded value enum.
    /// </summary>
    public enum Orientation : int
    {
        /// <summary>
        /// Forward (pre V3.1) - ORNT – Orientation with respect to the spatial primitive.
        /// </summary>
        Forward =1,

        /// <summary>
        /// Reverse (pre V3.1) - ORNT – Orientation with respect to the spatial primitive.
        /// </summary>
        Reverse =2,

        /// <summary>
        /// Null value enumeration.
        /// </summary>
        Null = 255,

        // --- other names the parts use for these codes
        REVERSE = Reverse,
        NotApplicable = Null,
    }
}
