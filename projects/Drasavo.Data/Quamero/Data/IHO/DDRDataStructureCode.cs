namespace Quamero.Data.IHO {
    /// <summary>
    /// Data structure codes start at 0, so LinearStructure is 1 and MultiDimensionalStructure is 2.
    /// </summary>
    public enum DDRDataStructureCode {
        SingleDataItem = 0, LinearStructure, MultiDimensionalStructure,

        // --- other names the parts use for these codes
        SingleField = SingleDataItem,
        Vector = LinearStructure,
        Array = MultiDimensionalStructure,
    }
}
