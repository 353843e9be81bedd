/*
 * Parses a feature record identifier field. The base reads the record name and number, then the
 * feature type code, record version and update instruction are read in that order.
 */
namespace Quamero.Data.S101
{
    public class S101FeatureTypeRecordIdentifierField : S101BaseRecordIdentificationField
    {
        private int nftc;
        private int rver ;
        private RecordUpdateInstruction ruin;

        public S101FeatureTypeRecordIdentifierField(S101FieldArea fieldArea) : base(new S101BinaryRecordIdentifier(fieldArea))
        {
            nftc = fieldArea.GetB12(ref offset);
            rver = fieldArea.GetB12(ref offset);
            ruin =(RecordUpdateInstruction)fieldArea.GetB11(ref offset);
        }

        public int NumericFeatureTypeCode { get { return nftc; } }
        public int RecordVersion { get { return rver; } }
        /// <summary>
        /// ApplyUpdate switches on this value to choose insert, modify or delete.
        /// </summary>
        public RecordUpdateInstruction RecordUpdateInstruction { get { return ruin; } }
        /// <summary>
        /// Returns the same value as NumericFeatureTypeCode.
        /// </summary>
        public int NFTC { get { return nftc; } }
    }
}
