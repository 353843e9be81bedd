namespace Drasavo.Data.S52
{
    /// <summary>
    /// A list of the available S52 Display Categories
    /// </summary>
    public enum DisplayCategory
    {
        /// <summary>
        /// Base is listed first, followed by Standard, then Other.
        /// </summary>
        DisplayBase,
        Standard,
        Other
    }
}
