namespace Quamero.Data.S102
{
    /// <summary>
    /// Display scale limits for an S-102 grid by its cell size: the maximum display scale is the
    /// S-100 standard scale nearest to 1 mm of screen per grid cell (cell size in metres x 1000),
    /// and the minimum display scale lies three standard scales smaller.
    /// </summary>
    public static class S102Data
    {
        static readonly double[] standardScales = { 1000, 2000, 3000, 4000, 8000, 12000, 22000, 45000, 90000, 180000, 350000, 700000, 1500000, 3500000, 10000000 };

        /// <summary>
        /// (maximum, minimum) display scale denominators; null for a cell size that is not
        /// positive.
        /// </summary>
        public static (double, double)? GetMinMaxScalesForResolution(double cellSizeMetres)
        {
            if (!(cellSizeMetres > 0))
            {
                return null;
            }
            double wanted = cellSizeMetres * 1000d;
            int nearest = 0;
            for (int i = 1; i < standardScales.Length; i++)
            {
                if (System.Math.Abs(standardScales[i] - wanted) < System.Math.Abs(standardScales[nearest] - wanted))
                {
                    nearest = i;
                }
            }
            int smaller = System.Math.Min(nearest + 3, standardScales.Length - 1);
            return (standardScales[nearest], standardScales[smaller]);
        }
    }
}
