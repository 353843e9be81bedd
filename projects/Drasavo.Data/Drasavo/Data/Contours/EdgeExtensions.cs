using System;
using System.Collections.Generic;

namespace Drasavo.Data.Contours
{
    /// <summary>
    /// Splits a set of cell edges into its single edges, in flag order (Top, Right, Bottom, Left).
    /// </summary>
    public static class EdgeExtensions
    {
        public static Edge[] Split(this Edge edges)
        {
            var result = new List<Edge>();
            foreach (Edge single in new[] { Edge.Top, Edge.Right, Edge.Bottom, Edge.Left })
            {
                if ((edges & single) != 0)
                {
                    result.Add(single);
                }
            }
            return result.ToArray();
        }
    }
}
