/*
 * Holds one DDR data descriptive field as ready-made parts: field controls, tag, name, subfield
 * labels and format controls. EncodeField writes them in that order. The name and labels go
 * through the variable-length string writer, and the formats go through the plain string writer.
 */
namespace Drasavo.Data.S57
{
    /// <summary>
    /// One data descriptive field of the DDR: field controls, field name, the subfield labels
    /// (array descriptor) and the format controls, separated by unit terminators.
    /// </summary>
    public class S57DDRFieldControl : S57BaseField
    {
        #region Class Fields
        readonly FieldControls fieldControls;
        readonly string tag;
        readonly string name;
        readonly string labels;
        readonly string formats;
        #endregion

        #region Constructors
        /// <summary>
        /// Nothing is checked or reshaped here. Labels and formats must already be in
        /// array-descriptor and format-control syntax, because EncodeField hands them to the
        /// encoder as stored.
        /// </summary>
        public S57DDRFieldControl(FieldControls fieldControls, string tag, string name, string labels, string formats)
        {
            this.fieldControls = fieldControls;
            this.tag = tag;
            this.name = name;
            this.labels = labels;
            this.formats = formats;
        }
        #endregion

        #region Class Properties
        public string Tag => tag;
        public string Name => name;
        public string Labels => labels;
        public string Formats => formats;
        public FieldControls FieldControls => fieldControls;
        #endregion

        #region Class Methods
        public override FieldArea EncodeField()
        {
            using (var fieldEncoder = new FieldAreaEncoder())
            {
                // The field controls go first, so they start the field data ahead of the name.
                fieldControls.EncodeToField(fieldEncoder);
                fieldEncoder.AddVariableISO8859String(name);
                fieldEncoder.AddVariableISO8859String(labels);
                // The formats are the last part and use the plain string call, unlike the name and
                // labels before them.
                fieldEncoder.AddISO8859String(formats);
                // The tag comes from the constructor rather than a FieldTag member. The second
                // argument is false here, where the data fields in this set call ToField with the
                // tag alone.
                return fieldEncoder.ToField(tag, false);
            }
        }
        #endregion
    }
}
