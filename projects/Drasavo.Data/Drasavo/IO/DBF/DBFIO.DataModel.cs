namespace Drasavo.IO.DBF
{
    /// <summary>
    /// DBF field info container class
    /// </summary>
    public struct DBaseField
    {
        /// <summary>
        /// Field name in the header.
        /// </summary>
        public string FieldName;

        /// <summary>
        /// Field type.
        /// </summary>
        public char FieldType;

        /// <summary>
        /// Field data address in memory.
        /// </summary>
        public int FieldDataAddress;

        /// <summary>
        /// Length of the field in bytes.
        /// </summary>
        public int FieldLength;

        /// <summary>
        /// Field decimal count in Binary Coded Decimal (BCD).
        /// </summary>
        public int FieldDecimalPlaces;

        /// <summary>
        /// Field work area ID.
        /// </summary>
        public int FieldWorkAreaID;
    }
}
