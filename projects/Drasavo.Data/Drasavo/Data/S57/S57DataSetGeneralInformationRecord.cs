/*
 * Pairs a DSID field with a DSSI field. The DSID is either built fresh for a record ID or wraps
 * one that was already decoded. Either constructor starts DSSI at its defaults. GetRecord builds a
 * logical record from the identifier field for the given index, then DSID, then DSSI.
 */
namespace Drasavo.Data.S57
{
    /// <summary>
    /// The first data record of a cell: DSID and DSSI.
    /// </summary>
    public class S57DataSetGeneralInformationRecord
    {
        public S57DataSetGeneralInformationRecord(uint recordID)
        {
            DataSetIdentification = new S57DataSetIdentificationField(recordID);
            DataSetStructureInformation = new S57DataSetStructureInformationField();
        }

        public S57DataSetGeneralInformationRecord(S57DataSetIdentificationField identification)
        {
            DataSetIdentification = identification;
            DataSetStructureInformation = new S57DataSetStructureInformationField();
        }

        public S57DataSetIdentificationField DataSetIdentification { get; set; }
        public S57DataSetStructureInformationField DataSetStructureInformation { get; set; }

        public IEC8211LogicalRecord GetRecord(int index)
        {
            var record = new IEC8211LogicalRecord();
            // The index is cast to ushort, which wraps in an unchecked context: 65536 becomes 0.
            record.FieldAreas.Add(new ISO8211IdentifierField((ushort)index, true).EncodeField());
            record.FieldAreas.Add(DataSetIdentification.EncodeField());
            // DataSetStructureInformation has a public setter and can be null. In that case the
            // record carries only the identifier field and DSID.
            if (DataSetStructureInformation != null)
            {
                record.FieldAreas.Add(DataSetStructureInformation.EncodeField());
            }
            return record;
        }
    }
}
