namespace Quamero.GFS.SkiaUI
{
    /// <summary>
    /// A pressure grid laid out for Conrec: the longitude of each column, the latitude of each
    /// row and the reading at [column, row].
    /// </summary>
    public class PressureData
    {
        public PressureData(int cols, int rows)
        {
            gridX = new double[cols];
            gridY = new double[rows];
            readings = new double[cols, rows];
        }

        public double[] gridX;

        public double[] gridY;

        public double[,] readings;
    }
}
