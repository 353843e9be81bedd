namespace Quamero.Data.S101
{
    /// <summary>
    /// C3IT: vertical CRS id (b11), then one 3D coordinate, Y, X, Z.
    /// </summary>
    public class S101Coordinate3DIntegerField : S101BaseField
    {
        private int vcid;
        private S101Point3 point;

        public S101Coordinate3DIntegerField(S101FieldArea fieldArea)
        {
            vcid = fieldArea.GetB11(ref offset);
            int y = fieldArea.GetB24(ref offset);
            int x = fieldArea.GetB24(ref offset);
            int z = fieldArea.GetB24(ref offset);
            point = new S101Point3(x, y, z);
        }

        public int VerticalCRSId { get { return vcid; } }

        public S101Point3 Point { get { return point; } }
    }
}
