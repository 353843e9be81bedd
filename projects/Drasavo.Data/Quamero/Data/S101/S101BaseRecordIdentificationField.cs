namespace Quamero.Data.S101
{
    /// <summary>
    /// A field that opens with the record name and number (RCNM b11, RCID b14). The identifier has
    /// read those 5 bytes, so the derived field reads on from offset 5.
    /// </summary>
    public class S101BaseRecordIdentificationField : S101BaseField
    {
        private S101RecordIdentifier id;

        public S101BaseRecordIdentificationField(S101RecordIdentifier id)
        {
            this.id = id;
            offset = 5;
        }

        public S101RecordIdentifier Identifier { get { return id; } }

        public RecordName RecordName { get { return id.RecordName; } }

        public uint RecordIdentificationNumber { get { return id.RecordIdentificationNumber; } }

        public uint RCID { get { return id.RCID; } }

        /// <summary>
        /// Record name and number packed together, the key records are matched on.
        /// </summary>
        public ulong RecordIdentifier { get { return id.RecordIdentifier; } }

        public override string ToString()
        {
            return id.Key;
        }
    }
}
