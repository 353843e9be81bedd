/*
 * Adapts the generic contour finder to bathymetry grids by supplying each cell's four corner
 * depths from an S102Reading array indexed [row, column].
 */
using Drasavo.Data.Contours;

namespace Quamero.Data.S102
{
    /// <summary>
    /// Provides an algorithm for deriving contours from a grid of <see cref="S102Reading"/> depths.
    /// </summary>
    public class S102ContourFinder : ContourFinderBase<S102Reading>
    {
        /// <summary>
        /// Covers the whole grid: x runs to the last column (dimension 1) and y to the last row
        /// (dimension 0).
        /// </summary>
        public S102ContourFinder(S102Reading[,] gridData, float contourValue, float fillValue = 1000000) : base(gridData, 0, 0, gridData.GetLength(1) - 1, gridData.GetLength(0) - 1, contourValue, fillValue) { }

        public S102ContourFinder(S102Reading[,] gridData, int x0, int y0, int x1, int y1, float contourValue, float fillValue = 1000000) : base(gridData, x0, y0, x1, y1, contourValue, fillValue) { }

        protected override (float topLeft, float topRight, float bottomRight, float bottomLeft) GetCornerValues(Cell cell)
        {
            // The row with the larger index is treated as the top, matching latitude increasing
            // with row. With SampleRate 1, the cell at x 2, y 5 reads topLeft from [6, 2] and
            // bottomLeft from [5, 2].
            var topLeft = data[cell.y + SampleRate, cell.x].depth;
            var topRight = data[cell.y + SampleRate, cell.x + SampleRate].depth;
            var bottomRight = data[cell.y, cell.x + SampleRate].depth;
            var bottomLeft = data[cell.y, cell.x].depth;
            return (topLeft, topRight, bottomRight, bottomLeft);
        }
    }
}
