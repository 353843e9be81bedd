/*
 * Converts the FFPT field, a sequence of feature-to-feature pointers, between its encoded bytes
 * and FeaturePointer values, and can render the pointers as CSV lines. Each pointer is an 8-byte
 * long name, a 1-byte relationship indicator and a variable-length ISO 8859 comment. Encoding
 * writes the pointers in that same order.
 */
using System.Collections.Generic;
using System.Linq;
using Quamero.Data.IHO;
using Quamero.Data.IHO.Data;

namespace Drasavo.Data.S57
{
    public class S57FeatureRecordFeatureObjectPointer : S57BaseField
    {
        /// <summary>
        /// Fixed part of one pointer: the 8-byte long name plus the 1-byte relationship indicator.
        /// </summary>
        const int cMinPointerSubFieldByteCount = 9;

        FeaturePointer[] pointers;

        public S57FeatureRecordFeatureObjectPointer(FieldArea fieldArea)
        {
            var n = 0;
            var pointerList = new List<FeaturePointer>();
            // Another pointer is read only while more than these 9 bytes remain beyond offset n.
            // Comment lengths vary, so the pointer count is not known in advance.
            while ((n + cMinPointerSubFieldByteCount) < fieldArea.DirectoryEntry.FieldLength)
            {
                var agency = fieldArea.GetObjectIdentifier(ref n, 8);
                var usage = (Relationship)fieldArea.GetB11(ref n);
                var comment = fieldArea.GetVariableISO8859String(ref n);

                var pointer = new FeaturePointer(agency, usage, comment);
                pointerList.Add(pointer);
            }

            pointers = pointerList.ToArray();
            n++;
        }

        public S57FeatureRecordFeatureObjectPointer(IEnumerable<FeaturePointer> pointers)
        {
            this.pointers = pointers.ToArray();
        }

        public FeaturePointer[] Pointers => pointers;

        public override FieldArea EncodeField()
        {
            using (var fieldEncoder = new FieldAreaEncoder())
            {
                foreach (var pointer in pointers)
                {
                    fieldEncoder.AddObjectIdentifier(pointer.LongName, 8);
                    fieldEncoder.AddB11((byte)pointer.RelationshipIndicator);
                    fieldEncoder.AddVariableISO8859String(pointer.Comment);
                }
                return fieldEncoder.ToField(FieldTag.FFPT.ToString());
            }
        }

        /// <summary>
        /// One line per pointer, indexed from 0 and joined with CRLF. An empty array gives an empty
        /// string.
        /// </summary>
        public string ToCSVString()
        {
            var lines = new string[pointers.Length];
            for (int i = 0; i < pointers.Length; i++)
                lines[i] = $"Feature record Feature object pointer,{i},{pointers[i].LongName},{pointers[i].RelationshipIndicator},{pointers[i].Comment} ";
            return string.Join("\r\n", lines);
        }
    }
}
