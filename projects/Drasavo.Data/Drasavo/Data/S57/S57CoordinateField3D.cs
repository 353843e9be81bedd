using System.Collections.Generic;
using System.Linq;

using Quamero.Data.IHO;
using Quamero.Data.IHO.Data;

namespace Drasavo.Data.S57
{
    /// <summary>
    /// SG3D field: repeated soundings, each three b24 values in the order Y, X, depth.
    /// </summary>
    public class S57CoordinateField3D : S57BaseField
    {
        const int cPointByteCount = 12;
        readonly IHOPoint3[] points;

        /// <summary>
        /// Decode; the trailing field terminator is left out by the integer division.
        /// </summary>
        public S57CoordinateField3D(FieldArea fieldArea)
        {
            int count = fieldArea.Data.Length / cPointByteCount;
            points = new IHOPoint3[count];
            int offset = 0;
            for (int i = 0; i < count; i++)
            {
                int y = fieldArea.GetB24(ref offset);
                int x = fieldArea.GetB24(ref offset);
                int z = fieldArea.GetB24(ref offset);
                points[i] = new IHOPoint3(x, y, z);
            }
        }

        /// <summary>
        /// Encode
        /// </summary>
        public S57CoordinateField3D(IEnumerable<IHOPoint3> points)
        {
            this.points = points.ToArray();
        }

        public IEnumerable<IHOPoint3> Points => points;

        public override FieldArea EncodeField()
        {
            using (var fieldEncoder = new FieldAreaEncoder())
            {
                foreach (var point in points)
                {
                    fieldEncoder.AddB24((int)point.y);
                    fieldEncoder.AddB24((int)point.x);
                    fieldEncoder.AddB24((int)point.z);
                }
                return fieldEncoder.ToField(FieldTag.SG3D.ToString());
            }
        }
    }
}
