/*
 * Supplies the data descriptive record for base cells to S57EncoderBase, which writes it ahead of
 * the data records. The record holds the field control field with the parent/child tag tree, the
 * record identifier description, and the data set, vector and feature field descriptions taken
 * from DDRFields.
 */
namespace Drasavo.Data.S57
{
    public class BaseCellEncoder : S57EncoderBase
    {
        public BaseCellEncoder(S57ENCDataSet dataSet) : base(dataSet)
        {
        }

        /// <summary>
        /// Read as four-character parent/child pairs. For example, 0001DSID places DSID under the
        /// record identifier 0001, and DSIDDSSI places DSSI under DSID.
        /// </summary>
        static readonly S57FieldControlField fieldControlField =
            new S57FieldControlField("0001DSIDDSIDDSSI0001DSPM0001VRIDVRIDATTVVRIDVRPTVRIDSG2DVRIDSG3D0001FRIDFRIDFOIDFRIDATTFFRIDNATFFRIDFFPTFRIDFSPT");
        static readonly S57DDRFieldControl iso8211ID =
            new S57DDRFieldControl(FieldControls.ISO8211ID, "0001", "ISO 8211 Record Identifier", "", "(b12)");

        protected override IEC8211LogicalRecord BuildDDR()
        {
            return new IEC8211LogicalRecord(new DDRLeader())
            {
                FieldAreas =
                {
                    fieldControlField.EncodeField(),
                    iso8211ID.EncodeField(),
                    DDRFields.DSID.EncodeField(),
                    DDRFields.DSSI.EncodeField(),
                    DDRFields.VRID.EncodeField(),
                    DDRFields.ATTV.EncodeField(),
                    DDRFields.VRPT.EncodeField(),
                    DDRFields.SG2D.EncodeField(),
                    DDRFields.SG3D.EncodeField(),
                    DDRFields.FRID.EncodeField(),
                    DDRFields.FOID.EncodeField(),
                    DDRFields.ATTF.EncodeField(),
                    DDRFields.NATF.EncodeField(),
                    DDRFields.FFPT.EncodeField(),
                    DDRFields.FSPT.EncodeField()
                }
            };
        }
    }
}
