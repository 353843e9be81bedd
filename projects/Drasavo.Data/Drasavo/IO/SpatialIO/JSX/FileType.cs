namespace Drasavo.IO.SpatialIO.JSX
{
    /// <summary>
    /// The three types of JSX files:
    /// 1. Combined
    /// 2. Geometry
    /// 3. Index
    /// </summary>
    public enum FileType
    {
        /// <summary>
        /// Unknown
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Index
        /// </summary>
        Index = 0x69, // i

        /// <summary>
        /// Geometry
        /// </summary>
        Geometry = 0x67, // g

        /// <summary>
        /// Combined Index & Geometry
        /// </summary>
        Combined = 0x63, // c
    }
}
