namespace Drasavo.Data.S57
{
    /// <summary>
    /// The second data record of a base cell: DSPM. Updates carry none.
    /// </summary>
    public class S57DataSetGeographicReferenceRecord
    {
        public S57DataSetGeographicReferenceRecord(S57DataSetParameterField parameterField)
        {
            DataSetParameterField = parameterField;
        }

        public S57DataSetParameterField DataSetParameterField { get; set; }

        public IEC8211LogicalRecord GetRecord(int index)
        {
            var record = new IEC8211LogicalRecord();
            record.FieldAreas.Add(new ISO8211IdentifierField((ushort)index, true).EncodeField());
            record.FieldAreas.Add(DataSetParameterField.EncodeField());
            return record;
        }
    }
}
