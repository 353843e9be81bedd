namespace Drasavo.Data.Query.ClipperLib
{
    /// <summary>
    /// //used internally
    /// </summary>
    public enum JoinType
    {
        /// <summary>
        /// all join corners get squared off with an angle of 90 degrees 
        /// limiting the join point to a simple square
        /// so neatly joining the beginning and end of a line
        /// </summary>
        jtSquare,

        /// <summary>
        /// all join corners get rounded off with a radius  equal to the offset size.
        /// </summary>
        jtRound,

        /// <summary>
        /// all join corners get squared off with an angle less than 90 degrees 
        /// limiting the join point squared off using simple trigonometry.
        /// </summary>
        jtMiter
    }
}
