/*
 * Supplies the data descriptive record for update cells to S57EncoderBase. Compared with the base
 * cell record, its tag tree and field list add the control fields VRPC, SGCC, FFPC and FSPC. Each
 * of these sits directly before the pointer or coordinate field it controls.
 */
namespace Drasavo.Data.S57
{
    public class CellUpdateEncoder : S57EncoderBase
    {
        public CellUpdateEncoder(S57ENCDataSet dataSet) : base(dataSet)
        {
        }

        /// <summary>
        /// Read in four-character parent/child pairs. VRIDVRPC and VRIDVRPT, for example, place
        /// both VRPC and VRPT under VRID, and the control pair comes first.
        /// </summary>
        static readonly S57FieldControlField fieldControlField =
            new S57FieldControlField("0001DSIDDSIDDSSI0001DSPM0001VRIDVRIDATTVVRIDVRPCVRIDVRPTVRIDSGCCVRIDSG2DVRIDSG3D0001FRIDFRIDFOIDFRIDATTFFRIDNATFFRIDFFPCFRIDFFPTFRIDFSPCFRIDFSPT");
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
                    DDRFields.VRPC.EncodeField(),
                    DDRFields.VRPT.EncodeField(),
                    DDRFields.SGCC.EncodeField(),
                    DDRFields.SG2D.EncodeField(),
                    DDRFields.SG3D.EncodeField(),
                    DDRFields.FRID.EncodeField(),
                    DDRFields.FOID.EncodeField(),
                    DDRFields.ATTF.EncodeField(),
                    DDRFields.NATF.EncodeField(),
                    DDRFields.FFPC.EncodeField(),
                    DDRFields.FFPT.EncodeField(),
                    DDRFields.FSPC.EncodeField(),
                    DDRFields.FSPT.EncodeField()
                }
            };
        }
    }
}
