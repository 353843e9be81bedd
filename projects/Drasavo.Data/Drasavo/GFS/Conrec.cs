using System;

namespace Drasavo.GFS
{
    /// <summary>
    /// Contouring of a regular grid (CONREC, P. Bourke): each cell is split into four triangles
    /// round its centre and every contour level crossing a triangle gives one line segment,
    /// handed to the renderer as (x1, y1, x2, y2, level).
    /// </summary>
    public static class Conrec
    {
        public delegate void RendererDelegate(double x1, double y1, double x2, double y2, double z);

        // --- case table: which edges of a triangle the level crosses, by the signs of its corners
        private static readonly int[,,] castab =
        {
            { { 0, 0, 8 }, { 0, 2, 5 }, { 7, 6, 9 } },
            { { 0, 3, 4 }, { 1, 3, 1 }, { 4, 3, 0 } },
            { { 9, 6, 7 }, { 5, 2, 0 }, { 8, 0, 0 } }
        };

        private static readonly int[] im = { 0, 1, 1, 0 };
        private static readonly int[] jm = { 0, 0, 1, 1 };

        /// <summary>
        /// d[i, j] is the value at (x[i], y[j]); z holds the contour levels in ascending order.
        /// </summary>
        public static void Contour(double[,] d, double[] x, double[] y, double[] z, RendererDelegate renderer)
        {
            int ilb = d.GetLowerBound(0), iub = d.GetUpperBound(0);
            int jlb = d.GetLowerBound(1), jub = d.GetUpperBound(1);
            int nc = z.Length;
            double[] h = new double[5];
            int[] sh = new int[5];
            double[] xh = new double[5];
            double[] yh = new double[5];

            for (int j = jub - 1; j >= jlb; j--)
            {
                for (int i = ilb; i <= iub - 1; i++)
                {
                    double dmin = Math.Min(Math.Min(d[i, j], d[i, j + 1]), Math.Min(d[i + 1, j], d[i + 1, j + 1]));
                    double dmax = Math.Max(Math.Max(d[i, j], d[i, j + 1]), Math.Max(d[i + 1, j], d[i + 1, j + 1]));
                    if (nc == 0 || dmax < z[0] || dmin > z[nc - 1])
                        continue;

                    for (int k = 0; k < nc; k++)
                    {
                        if (z[k] < dmin || z[k] > dmax)
                            continue;

                        for (int m = 4; m >= 0; m--)
                        {
                            if (m > 0)
                            {
                                h[m] = d[i + im[m - 1], j + jm[m - 1]] - z[k];
                                xh[m] = x[i + im[m - 1]];
                                yh[m] = y[j + jm[m - 1]];
                            }
                            else
                            {
                                h[0] = 0.25 * (h[1] + h[2] + h[3] + h[4]);
                                xh[0] = 0.5 * (x[i] + x[i + 1]);
                                yh[0] = 0.5 * (y[j] + y[j + 1]);
                            }
                            sh[m] = h[m] > 0 ? 1 : h[m] < 0 ? -1 : 0;
                        }

                        for (int m = 1; m <= 4; m++)
                        {
                            int m1 = m, m2 = 0, m3 = m != 4 ? m + 1 : 1;
                            int caseValue = castab[sh[m1] + 1, sh[m2] + 1, sh[m3] + 1];
                            if (caseValue == 0)
                                continue;

                            double x1, y1, x2, y2;
                            switch (caseValue)
                            {
                                case 1: // through vertices 1 and 2
                                    x1 = xh[m1]; y1 = yh[m1]; x2 = xh[m2]; y2 = yh[m2];
                                    break;
                                case 2: // through vertices 2 and 3
                                    x1 = xh[m2]; y1 = yh[m2]; x2 = xh[m3]; y2 = yh[m3];
                                    break;
                                case 3: // through vertices 3 and 1
                                    x1 = xh[m3]; y1 = yh[m3]; x2 = xh[m1]; y2 = yh[m1];
                                    break;
                                case 4: // vertex 1 and side 2-3
                                    x1 = xh[m1]; y1 = yh[m1]; x2 = Sect(h, xh, m2, m3); y2 = Sect(h, yh, m2, m3);
                                    break;
                                case 5: // vertex 2 and side 3-1
                                    x1 = xh[m2]; y1 = yh[m2]; x2 = Sect(h, xh, m3, m1); y2 = Sect(h, yh, m3, m1);
                                    break;
                                case 6: // vertex 3 and side 1-2
                                    x1 = xh[m3]; y1 = yh[m3]; x2 = Sect(h, xh, m1, m2); y2 = Sect(h, yh, m1, m2);
                                    break;
                                case 7: // sides 1-2 and 2-3
                                    x1 = Sect(h, xh, m1, m2); y1 = Sect(h, yh, m1, m2); x2 = Sect(h, xh, m2, m3); y2 = Sect(h, yh, m2, m3);
                                    break;
                                case 8: // sides 2-3 and 3-1
                                    x1 = Sect(h, xh, m2, m3); y1 = Sect(h, yh, m2, m3); x2 = Sect(h, xh, m3, m1); y2 = Sect(h, yh, m3, m1);
                                    break;
                                default: // 9: sides 3-1 and 1-2
                                    x1 = Sect(h, xh, m3, m1); y1 = Sect(h, yh, m3, m1); x2 = Sect(h, xh, m1, m2); y2 = Sect(h, yh, m1, m2);
                                    break;
                            }
                            renderer(x1, y1, x2, y2, z[k]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Where the level crosses the side p1-p2 (linear between the two corner values).
        /// </summary>
        private static double Sect(double[] h, double[] c, int p1, int p2)
        {
            return (h[p2] * c[p1] - h[p1] * c[p2]) / (h[p2] - h[p1]);
        }
    }
}
