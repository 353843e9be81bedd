namespace Quamero.Data.S101
{
    /// <summary>
    /// A field that opens with a referenced record name and number (RRNM b11, RRID b14). The
    /// reference has read those 5 bytes, so the derived field reads on from offset 5.
    /// </summary>
    public class S101ReferenceRecordBaseIdentificationField : S101BaseField
    {
        private S101ReferenceRecordIdentifier id;

        public S101ReferenceRecordBaseIdentificationField(S101ReferenceRecordIdentifier id)
        {
            this.id = id;
            offset = 5;
        }

        public S101ReferenceRecordIdentifier Identifier { get { return id; } }

        /// <summary>
        /// Name of the referenced record (point, curve, composite curve ...).
        /// </summary>
        public RecordName Name { get { return id.Name; } }

        /// <summary>
        /// Referenced name and number packed the way S101BaseRecordIdentificationField packs them,
        /// so the two compare equal for the same record.
        /// </summary>
        public ulong RecordIdentifier { get { return id.RecordIdentifier; } }
    }
}
