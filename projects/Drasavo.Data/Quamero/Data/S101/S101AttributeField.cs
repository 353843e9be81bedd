using System.Collections.Generic;
using System.Diagnostics;

namespace Quamero.Data.S101
{
    /// <summary>
    /// ATTR: one attribute of a repeated attribute field: NATC (b12), ATIX (b12), PAIX (b12),
    /// ATIN (b11) and the value ATVL (A, up to the unit terminator).
    /// </summary>
    [DebuggerDisplay("NATC={NumericAttributeCode},ATIX={AttributeIndex},PAIX={ParentIndex},ATVL={AttributeValue}")]
    public class S101AttributeField : S101BaseField
    {
        private int natc;
        private int atix;
        private int paix;
        private AttributeInstruction atin;
        private string atvl;

        /// <summary>
        /// Reads one attribute after another until the field ends.
        /// </summary>
        public static List<S101AttributeField> GetFields(S101FieldArea fieldArea)
        {
            List<S101AttributeField> list = new List<S101AttributeField>();
            int offsetIndex = 0;
            do
            {
                S101AttributeField f = new S101AttributeField(fieldArea, offsetIndex);
                list.Add(f);
                offsetIndex = f.offset;
            }
            while (fieldArea.NotEndOfField(offsetIndex));
            return list;
        }

        public S101AttributeField(S101FieldArea fieldArea, int index = 0)
        {
            offset = index;
            natc = fieldArea.GetB12(ref offset);
            atix = fieldArea.GetB12(ref offset);
            paix = fieldArea.GetB12(ref offset);
            atin = (AttributeInstruction)fieldArea.GetB11(ref offset);
            atvl = fieldArea.GetVariableUTF8String(ref offset);
        }

        public int NumericAttributeCode { get { return natc; } }

        public int AttributeIndex { get { return atix; } }

        public int ParentIndex { get { return paix; } }

        public AttributeInstruction AttributeInstruction { get { return atin; } }

        public string AttributeValue { get { return atvl; } }
    }
}
