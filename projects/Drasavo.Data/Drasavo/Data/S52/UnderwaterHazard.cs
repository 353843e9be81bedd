namespace Drasavo.Data.S52
{
    /// <summary>
    /// Options for S52 underwater hazard colouring
    /// </summary>
    public enum UnderwaterHazard
    {
        /// <summary>
        /// NoHazard has value zero and is the default.
        /// </summary>
        NoHazard,
        AboveWaterInOwnShipSafeWater,
        BelowWaterInOwnShipSafeWater,
        AboveWaterInShallowWater,
        BelowWaterInShallowWater
    }
}
