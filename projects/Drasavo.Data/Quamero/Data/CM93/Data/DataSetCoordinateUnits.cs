/*
 * Plain holder for grid origins (signed) and widths and per-axis multiplication factors
 * (unsigned).
 */
namespace Quamero.Data.CM93.Data
{
    public class DataSetCoordinateUnits
    {
        public int XOrigin { get; set; }
        public int YOrigin { get; set; }
        public uint XWidth { get; set; }
        public uint YWidth { get; set; }
        public uint XMultiplicationFactor { get; set; }
        public uint YMultiplicationFactor { get; set; }
    }
}
