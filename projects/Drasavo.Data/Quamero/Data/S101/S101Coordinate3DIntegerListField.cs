using System.Collections.Generic;

namespace Quamero.Data.S101
{
    /// <summary>
    /// C3IL: vertical CRS id (b11), then repeated 3D coordinates (Y, X, Z) up to the field
    /// terminator.
    /// </summary>
    public class S101Coordinate3DIntegerListField : S101BaseField
    {
        private int vcid;
        private S101Point3[] points;

        public S101Coordinate3DIntegerListField(S101FieldArea fieldArea)
        {
            vcid = fieldArea.GetB11(ref offset);
            List<S101Point3> list = new List<S101Point3>();
            while (fieldArea.NotEndOfField(offset))
            {
                int y = fieldArea.GetB24(ref offset);
                int x = fieldArea.GetB24(ref offset);
                int z = fieldArea.GetB24(ref offset);
                list.Add(new S101Point3(x, y, z));
            }
            points = list.ToArray();
        }

        public int VerticalCRSId { get { return vcid; } }

        public S101Point3[] S101Point3D { get { return points; } }
    }
}
