namespace Drasavo.IO.Spatial
{
    /// <summary>
    /// Identifies a zone O...8 where the object resides.
    /// E.g. For entityt in Zone 5, it is above (north) and left (west)
    /// </summary>
    public enum Zone
    {
        /// <summary>
        /// Each side is its own bit, so a corner zone is the OR of two sides.
        /// </summary>
        Inside = 0,

        Left = 1,
        Right = 2,

        /// <summary>
        /// Above and Below must stay separate bits from Left and Right; for example AboveLeft is 4
        /// | 1 = 5.
        /// </summary>
        Above = 4, // ## IMPORTANT ## 
        Below = 8, // ## IMPORTANT ##

        AboveLeft = Above | Left,
        BelowLeft = Below | Left,
        AboveRight = Above | Right,
        BelowRight = Below | Right,
    }
}
