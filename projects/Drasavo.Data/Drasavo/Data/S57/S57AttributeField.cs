using System.Collections.Generic;

using Quamero.Data.IHO;
using Quamero.Data.IHO.Data;

namespace Drasavo.Data.S57
{
    /// <summary>
    /// ATTF, NATF and ATTV fields: repeated pairs of a b12 attribute label and a text value ended
    /// by a unit terminator. Values are UCS-2 at lexical level 2, otherwise ISO 8859-1.
    /// </summary>
    public class S57AttributeField : S57BaseField
    {
        #region Class Fields
        readonly FieldTag tag;
        readonly List<IHOAttrValue> attributes = new List<IHOAttrValue>();
        readonly LexicalLevel level;
        #endregion

        #region Constructors
        /// <summary>
        /// Decode
        /// </summary>
        public S57AttributeField(FieldArea fieldArea, LexicalLevel level)
        {
            this.level = level;
            System.Enum.TryParse(fieldArea.DirectoryEntry.Tag, out tag);
            bool ucs2 = level == LexicalLevel.UCS2;
            int offset = 0;
            // Each pair needs its label and at least a terminator, so the field terminator alone
            // ends the loop; a value without a unit terminator ends it too.
            while (offset + 2 < fieldArea.Data.Length)
            {
                int label = fieldArea.GetB12(ref offset);
                int start = offset;
                string value = ucs2 ? fieldArea.GetVariableUCS2String(ref offset)
                                    : fieldArea.GetVariableISO8859String(ref offset);
                if (offset == start)
                {
                    break;
                }
                attributes.Add(new IHOAttrValue(label, value));
            }
        }

        /// <summary>
        /// Encode
        /// </summary>
        public S57AttributeField(FieldTag tag, Dictionary<int, IHOAttrValue> attributes, LexicalLevel level)
        {
            this.tag = tag;
            this.level = level;
            this.attributes.AddRange(attributes.Values);
        }
        #endregion

        #region Class Properties
        public IEnumerable<IHOAttrValue> Attributes => attributes;
        #endregion

        #region Class Methods
        public override FieldArea EncodeField()
        {
            bool ucs2 = level == LexicalLevel.UCS2;
            using (var fieldEncoder = new FieldAreaEncoder())
            {
                foreach (var attribute in attributes)
                {
                    fieldEncoder.AddB12((ushort)attribute.Label);
                    if (ucs2)
                    {
                        fieldEncoder.AddVariableUCS2String(attribute.Value);
                    }
                    else
                    {
                        fieldEncoder.AddVariableISO8859String(attribute.Value);
                    }
                }
                return fieldEncoder.ToField(tag.ToString(), ucs2);
            }
        }
        #endregion
    }
}
