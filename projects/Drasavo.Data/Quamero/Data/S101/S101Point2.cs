namespace Quamero.Data.S101
{
    /// <summary>
    /// A 2D coordinate as encoded (YCOO, XCOO b24); divide by the DSSI multiplication factors for
    /// degrees.
    /// </summary>
    public class S101Point2
    {
        public int x;
        public int y;

        public S101Point2(int x, int y)
        {
            this.x = x;
            this.y = y;
        }
    }
}
