/*
 * Converts the FSPT field, a list of feature-to-spatial record pointers, between encoded bytes and
 * SpatialPointer values, and can render them as CSV lines. Every pointer has a fixed 8-byte
 * layout: a 5-byte record name followed by orientation, usage and mask bytes. Encoding writes them
 * in that same order.
 */
using System.Collections.Generic;
using System.Linq;
using Quamero.Data.IHO;
using Quamero.Data.IHO.Data;

namespace Drasavo.Data.S57
{
    public class S57FeatureRecordSpatialRecordPointer : S57BaseField
    {
        const int cPointerSubFieldByteCount = 8;
        SpatialPointer[] pointers;

        public S57FeatureRecordSpatialRecordPointer(FieldArea fieldArea)
        {
            // With a fixed 8 bytes per pointer, the count is the field length divided by 8.
            // Integer division drops any remainder, so a 25-byte field yields 3 pointers.
            int pointerCount = fieldArea.DirectoryEntry.FieldLength / cPointerSubFieldByteCount;
            pointers = new SpatialPointer[pointerCount];

            var n = 0;

            for (int i = 0; i < pointerCount; i++)
            {
                var name = fieldArea.GetObjectIdentifier(ref n, 5);
                var orientation = (Orientation)fieldArea.GetB11(ref n); /* b11 */
                var usageIndicator = (UsageIndicator)fieldArea.GetB11(ref n); /* b11 */
                var mask = (MaskIndicator)fieldArea.GetB11(ref n); /* b11 */
                pointers[i] = new SpatialPointer(name, orientation, usageIndicator, mask);
            }

            n++;
        }

        public S57FeatureRecordSpatialRecordPointer(IEnumerable<SpatialPointer> pointers)
        {
            this.pointers = pointers.ToArray();
        }

        public SpatialPointer[] Pointers => pointers;

        public override FieldArea EncodeField()
        {
            using (var fieldEncoder = new FieldAreaEncoder())
            {
                foreach (var pointer in pointers)
                {
                    fieldEncoder.AddObjectIdentifier(pointer.Name, 5);
                    fieldEncoder.AddB11((byte)pointer.Orientation);
                    fieldEncoder.AddB11((byte)pointer.UsageIndicator);
                    fieldEncoder.AddB11((byte)pointer.MaskIndicator);
                }
                return fieldEncoder.ToField(FieldTag.FSPT.ToString());
            }
        }

        /// <summary>
        /// One line per pointer, indexed from 0 and joined with CRLF. No pointers gives an empty
        /// string.
        /// </summary>
        public string ToCSVString()
        {
            var lines = new string[pointers.Length];
            for (int i = 0; i < pointers.Length; i++)
                lines[i] = $"Feature record spatial pointer,{i},{pointers[i].Name},{pointers[i].Orientation},{pointers[i].UsageIndicator},{pointers[i].MaskIndicator} ";
            return string.Join("\r\n", lines);
        }

    }
}
