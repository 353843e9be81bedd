/*
 * Maps the DSID field both ways. One constructor fills defaults for a new data set, another reads
 * the subfields from a FieldArea, and EncodeField writes them back in the same order. Each read
 * advances a shared offset, so decode and encode must match subfield for subfield; a skipped or
 * reordered read shifts every later value. Variable strings run to their terminators. The two
 * dates and the S-57 edition are fixed width, read at 8, 8 and 4 characters, and forced to those
 * widths by Fixed on encode.
 */
using Quamero.Data.IHO;
using Quamero.Data.IHO.Model;

namespace Drasavo.Data.S57
{
    /// <summary>
    /// DSID field (b11,b14,2b11,3A,2A(8),R(4),b11,2A,b11,b12,A): the name, edition, update and
    /// dates of a data set. Edition and update numbers stay text, as in the file.
    /// </summary>
    public class S57DataSetIdentificationField : S57BaseField, IDataSetIdentifier
    {
        #region Constructors
        /// <summary>
        /// Encode: a new identification with today's dates and the S-57 3.1 specification.
        /// </summary>
        public S57DataSetIdentificationField(uint recordID)
        {
            // ProducingAgency is not set here and stays 0.
            RecordIdentificationNumber = recordID;
            ExchangePurpose = ExchangePurpose.NewDataSet;
            IntendedUsage = 1;
            DataSetName = string.Empty;
            EditionNumber = "0";
            UpdateNumber = "0";
            // Uses the UTC date, so the result does not depend on the machine's time zone. The
            // issue date reuses the same string, so both dates always match on a new
            // identification.
            UpdateApplicationDate = System.DateTime.UtcNow.ToString("yyyyMMdd");
            IssueDate = UpdateApplicationDate;
            EditionNumberOfS57 = "03.1";
            ProductSpecification = 1;
            ProductSpecificationDescription = string.Empty;
            ProductSpecificationEditionNumber = "2.0";
            ApplicationProfileIdentification = ApplicationProfile.ENCNew;
            Comment = string.Empty;
        }

        /// <summary>
        /// Decode
        /// </summary>
        public S57DataSetIdentificationField(FieldArea fieldArea)
        {
            int offset = 0;
            // The leading record-name byte is read only to move the offset past it. EncodeField
            // writes the constant RecordName.DataSetGeneralInformation rather than a stored value.
            fieldArea.GetB11(ref offset);
            RecordIdentificationNumber = fieldArea.GetB14(ref offset);
            // The byte is cast with no range check, so an unknown code becomes an unnamed enum
            // value instead of failing.
            ExchangePurpose = (ExchangePurpose)fieldArea.GetB11(ref offset);
            IntendedUsage = fieldArea.GetB11(ref offset);
            DataSetName = fieldArea.GetVariableISO8859String(ref offset);
            EditionNumber = fieldArea.GetVariableISO8859String(ref offset);
            UpdateNumber = fieldArea.GetVariableISO8859String(ref offset);
            // These fixed-width reads must use the same widths that EncodeField passes to Fixed:
            // 8, 8 and 4.
            UpdateApplicationDate = fieldArea.GetISO8859String(ref offset, 8);
            IssueDate = fieldArea.GetISO8859String(ref offset, 8);
            EditionNumberOfS57 = fieldArea.GetISO8859String(ref offset, 4);
            ProductSpecification = fieldArea.GetB11(ref offset);
            ProductSpecificationDescription = fieldArea.GetVariableISO8859String(ref offset);
            ProductSpecificationEditionNumber = fieldArea.GetVariableISO8859String(ref offset);
            ApplicationProfileIdentification = (ApplicationProfile)fieldArea.GetB11(ref offset);
            // Read as a two-byte B12 value, unlike the single-byte codes around it.
            ProducingAgency = fieldArea.GetB12(ref offset);
            Comment = fieldArea.GetVariableISO8859String(ref offset);
        }
        #endregion

        #region Class Properties
        public uint RecordIdentificationNumber { get; set; }
        public ExchangePurpose ExchangePurpose { get; set; }
        public int IntendedUsage { get; set; }
        public string DataSetName { get; set; }
        public string EditionNumber { get; set; }

        /// <summary>
        /// DSID has no separate field for it: an update names in EDTN the edition it applies to.
        /// </summary>
        public string PreviousEditionNumber => EditionNumber;
        public string UpdateNumber { get; set; }
        /// <summary>
        /// yyyyMMdd
        /// </summary>
        public string UpdateApplicationDate { get; set; }
        /// <summary>
        /// yyyyMMdd
        /// </summary>
        public string IssueDate { get; set; }
        public string EditionNumberOfS57 { get; set; }
        public int ProductSpecification { get; set; }
        public string ProductSpecificationDescription { get; set; }
        public string ProductSpecificationEditionNumber { get; set; }
        public ApplicationProfile ApplicationProfileIdentification { get; set; }
        public int ProducingAgency { get; set; }
        public string Comment { get; set; }
        #endregion

        #region Class Methods
        public override FieldArea EncodeField()
        {
            using (var fieldEncoder = new FieldAreaEncoder())
            {
                fieldEncoder.AddB11((byte)RecordName.DataSetGeneralInformation);
                fieldEncoder.AddB14(RecordIdentificationNumber);
                fieldEncoder.AddB11((byte)ExchangePurpose);
                // The byte cast keeps only the low eight bits: an IntendedUsage of 300 is written
                // as 44.
                fieldEncoder.AddB11((byte)IntendedUsage);
                fieldEncoder.AddVariableISO8859String(DataSetName);
                fieldEncoder.AddVariableISO8859String(EditionNumber);
                fieldEncoder.AddVariableISO8859String(UpdateNumber);
                fieldEncoder.AddISO8859String(Fixed(UpdateApplicationDate, 8));
                fieldEncoder.AddISO8859String(Fixed(IssueDate, 8));
                fieldEncoder.AddISO8859String(Fixed(EditionNumberOfS57, 4));
                fieldEncoder.AddB11((byte)ProductSpecification);
                fieldEncoder.AddVariableISO8859String(ProductSpecificationDescription);
                fieldEncoder.AddVariableISO8859String(ProductSpecificationEditionNumber);
                fieldEncoder.AddB11((byte)ApplicationProfileIdentification);
                // The ushort cast wraps an agency number above 65535.
                fieldEncoder.AddB12((ushort)ProducingAgency);
                fieldEncoder.AddVariableISO8859String(Comment);
                return fieldEncoder.ToField(FieldTag.DSID.ToString());
            }
        }

        /// <summary>
        /// Pads with spaces or cuts to the fixed width of an A(n) subfield.
        /// </summary>
        static string Fixed(string value, int width)
        {
            // Null becomes empty, so a null date is written as eight spaces. For example, "abc" at
            // width 4 becomes "abc " and "12345" becomes "1234".
            value = value ?? string.Empty;
            return value.Length >= width ? value.Substring(0, width) : value.PadRight(width);
        }
        #endregion
    }
}
