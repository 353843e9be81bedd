namespace Quamero.Data.IHO
{
    /// <summary>
    /// The masking indicator softcoded value enum.
    /// </summary>
    public enum MaskIndicator : int
    {
        /// <summary>
        /// Mask (pre V3.1) - Masked by higher scale object - code erased.
        /// </summary>
        Mask = 1,

        /// <summary>
        /// Show (pre V3.1) - Visible feature - code unchanged.
        /// </summary>
        Show = 2,

        /// <summary>
        /// Null value enumeration
        /// </summary>
        Null = 255,

        // --- other names the parts use
        Masked = Mask,
        NotMasked = Show,
        NoMask = Show,
        NotApplicable = Null,

        // --- other names the parts use for these codes
        MASK = Mask,
    }
}
