namespace Quamero.Data.S101
{
    /// <summary>
    /// A 3D coordinate as encoded (YCOO, XCOO, ZCOO b24), z being the sounding.
    /// </summary>
    public class S101Point3
    {
        public int x;
        public int y;
        public int z;

        public S101Point3(int x, int y, int z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }
}
