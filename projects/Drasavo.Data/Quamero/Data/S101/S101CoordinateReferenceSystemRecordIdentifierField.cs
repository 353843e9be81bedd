namespace Quamero.Data.S101
{
    /// <summary>
    /// CSID: record name and number, then the number of CRS components (NCRC b11).
    /// </summary>
    public class S101CoordinateReferenceSystemRecordIdentifierField : S101BaseRecordIdentificationField
    {
        private int ncrc;

        public S101CoordinateReferenceSystemRecordIdentifierField(S101FieldArea fieldArea) : base(new S101BinaryRecordIdentifier(fieldArea))
        {
            ncrc = fieldArea.GetB11(ref offset);
        }

        public int NumberOfCRSComponents { get { return ncrc; } }
    }
}
