namespace Drasavo.Data.Contours
{
    /// <summary>
    /// Where a contour crosses one edge of a cell: crossesAt is the fraction along the edge, from
    /// its left (horizontal edges) or bottom (vertical edges) end.
    /// </summary>
    public class Crossing
    {
        public Cell cell;
        public Edge edge;
        public float crossesAt;

        public Crossing(Cell cell, Edge edge, float crossesAt)
        {
            this.cell = cell;
            this.edge = edge;
            this.crossesAt = crossesAt;
        }
    }
}
