namespace Drasavo.Data.Contours
{
    /// <summary>
    /// A grid cell by the indices of its bottom-left corner; its other corners are SampleRate
    /// steps further along x and y.
    /// </summary>
    public class Cell
    {
        public int x;
        public int y;

        public Cell(int x, int y)
        {
            this.x = x;
            this.y = y;
        }
    }
}
