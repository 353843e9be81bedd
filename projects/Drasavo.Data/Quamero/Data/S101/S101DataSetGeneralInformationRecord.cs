namespace Quamero.Data.S101
{
    /// <summary>
    /// The data set general information record: DSID and its DSSI.
    /// </summary>
    public class S101DataSetGeneralInformationRecord
    {
        private S101DataSetIdentificationField idField;

        public S101DataSetGeneralInformationRecord(S101DataSetIdentificationField idField)
        {
            this.idField = idField;
        }

        public S101DataSetIdentificationField DataSetIdentification { get { return idField; } }

        public S101DatasetStructureInformationField DataSetStructureInformation { get; set; }
    }
}
