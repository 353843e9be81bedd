/*
 * Supplies the data descriptive record for catalogue files. Its tag tree holds only CATD under the
 * record identifier 0001, followed by the identifier description and the CATD field description.
 */
namespace Drasavo.Data.S57
{
    public class CatalogueEncoder : S57EncoderBase
    {
        public CatalogueEncoder(S57ENCDataSet dataSet) : base(dataSet)
        {
        }

        static readonly S57FieldControlField fieldControlField =
            new S57FieldControlField("0001CATD");
        /// <summary>
        /// The identifier format here is (I(5)), while the two cell encoders use (b12).
        /// </summary>
        public static readonly S57DDRFieldControl iso8211ID =
            new S57DDRFieldControl(FieldControls.ISO8211ID, "0001", "ISO 8211 Record Identifier", "", "(I(5))");

        protected override IEC8211LogicalRecord BuildDDR()
        {
            return new IEC8211LogicalRecord(new DDRLeader())
            {
                FieldAreas =
                {
                    fieldControlField.EncodeField(),
                    iso8211ID.EncodeField(),
                    DDRFields.CATD.EncodeField()
                }
            };
        }
    }
}
