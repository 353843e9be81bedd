using System.Collections.Generic;
using System.Linq;

using Quamero.Data.IHO;
using Quamero.Data.IHO.Data;

namespace Drasavo.Data.S57
{
    /// <summary>
    /// SG2D field: repeated 2-D points, each two b24 values with Y before X.
    /// </summary>
    public class S57CoordinateField2D : S57BaseField
    {
        const int cPointByteCount = 8;
        readonly IHOPoint2[] points;

        /// <summary>
        /// Decode; the trailing field terminator is left out by the integer division.
        /// </summary>
        public S57CoordinateField2D(FieldArea fieldArea)
        {
            int count = fieldArea.Data.Length / cPointByteCount;
            points = new IHOPoint2[count];
            int offset = 0;
            for (int i = 0; i < count; i++)
            {
                int y = fieldArea.GetB24(ref offset);
                int x = fieldArea.GetB24(ref offset);
                points[i] = new IHOPoint2(x, y);
            }
        }

        /// <summary>
        /// Encode
        /// </summary>
        public S57CoordinateField2D(IEnumerable<IHOPoint2> points)
        {
            this.points = points.ToArray();
        }

        public IEnumerable<IHOPoint2> Points => points;

        public override FieldArea EncodeField()
        {
            using (var fieldEncoder = new FieldAreaEncoder())
            {
                foreach (var point in points)
                {
                    fieldEncoder.AddB24((int)point.y);
                    fieldEncoder.AddB24((int)point.x);
                }
                return fieldEncoder.ToField(FieldTag.SG2D.ToString());
            }
        }
    }
}
