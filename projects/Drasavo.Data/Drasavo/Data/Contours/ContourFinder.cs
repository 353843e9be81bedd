/*
 * Reads a cell's corners straight from a float grid indexed [x, y], with the top corners at y +
 * SampleRate and the right corners at x + SampleRate.
 */
namespace Drasavo.Data.Contours
{
    /// <summary>
    /// Contours of a plain grid of values indexed [x, y].
    /// </summary>
    public class ContourFinder : ContourFinderBase<float>
    {
        /// <summary>
        /// Covers the whole grid: a 5 by 4 array gives x1 = 4 and y1 = 3.
        /// </summary>
        public ContourFinder(float[,] gridData, float contourValue, float fillValue = 1000000) : base(gridData, 0, 0, gridData.GetLength(0) - 1, gridData.GetLength(1) - 1, contourValue, fillValue) { }

        public ContourFinder(float[,] gridData, int x0, int y0, int x1, int y1, float contourValue, float fillValue = 1000000) : base(gridData, x0, y0, x1, y1, contourValue, fillValue) { }

        protected override (float topLeft, float topRight, float bottomRight, float bottomLeft) GetCornerValues(Cell cell)
        {
            return (data[cell.x, cell.y + SampleRate], data[cell.x + SampleRate, cell.y + SampleRate], data[cell.x + SampleRate, cell.y], data[cell.x, cell.y]);
        }
    }
}
