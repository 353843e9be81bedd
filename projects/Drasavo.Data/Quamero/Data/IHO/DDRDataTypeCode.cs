namespace Quamero.Data.IHO {
    /// <summary>
    /// Data type codes skip 3 and 4. BinaryForm is set to 5, so MixedDataTypes becomes 6.
    /// </summary>
    public enum DDRDataTypeCode {
        CharacterString = 0,
        ImplicitIntegerPoint,
        ExplicitRealPoint,
        BinaryForm = 5,
        MixedDataTypes,

        // --- other names the parts use for these codes
        Char = CharacterString,
        Int = ImplicitIntegerPoint,
        Binary = BinaryForm,
        Mixed = MixedDataTypes,
    }
}
