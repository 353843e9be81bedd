/*
 * Bridges managed code and the native spatial library. It copies a native buffer of point pairs
 * into managed PointPair objects and then releases that buffer. It also builds LineTestQuery
 * values whose pts pointer refers to a pinned GPoint array. The pinned handle is per-thread state
 * kept between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Drasavo.Data.Query;
using Drasavo.IO.Spatial;

namespace Drasavo.Data.API
{
    /// <summary>
    /// Do not delete any method. Needed for the native RUST lib.
    /// </summary>
    public static class InteropHelper
    {
        /// <summary>
        /// One handle per thread, so a thread never frees another thread's pinned array.
        /// </summary>
        [ThreadStatic]
        private static GCHandle pinnedLine;

        /// <summary>
        /// Reads len pairs as 32 bytes each, four doubles x1, y1, x2, y2, then asks the native side
        /// to drop the buffer, so ptr must not be used after this returns.
        /// </summary>
        public static PointPair[] CreatePointPairArrayFromUnmanagedPtr(IntPtr ptr, int len)
        {
            unsafe
            {
                PointPair[] ppArr = new PointPair[len];
                int size = sizeof(GPoint) * 2 * len;
                byte[] buff = new byte[size];
                System.Runtime.InteropServices.Marshal.Copy(ptr, buff, 0, size);
                double[] doubs = new double[4];
                int count = 0;
                for (int i = 0; i < len; i++)
                {
                    System.Buffer.BlockCopy(buff, count, doubs, 0, 32);
                    count += 32;
                    double a = doubs[0];
                    double b = doubs[1];
                    double c = doubs[2];
                    double d = doubs[3];
                    GPoint pt1 = new GPoint(a, b);
                    GPoint pt2 = new GPoint(c, d);
                    PointPair pp = new PointPair(pt1, pt2);
                    ppArr[i] = pp;
                }
                RustSpatialTester.drop_point_pair(ptr);
                return ppArr;
            }

        }

        /// <summary>
        /// Builds a query whose pts field points straight into the managed array, which stays pinned
        /// and alive until the next query is built on the same thread.
        /// </summary>
        public static LineTestQuery CreateLineTestQuery(IEnumerable<GPoint> line, GBounds bounds, double x0, double y0, double x1, double y1)
        {
            try
            {
                GPoint[] _line = null;
                // An array is pinned as is, so native code reads the caller's own array; other
                // sequences are copied first.
                if (line is GPoint[])
                {
                    _line = line as GPoint[];
                }
                else
                {
                    _line = line.ToArray();
                }
                // Unpins the previous query's array before pinning the new one, so repeated calls
                // leave only one array pinned.
                if (pinnedLine.IsAllocated)
                    pinnedLine.Free();
                pinnedLine = GCHandle.Alloc(_line, GCHandleType.Pinned);
                var pta = new GPoint()
                {
                    x = x0,
                    y = y0
                };
                var ptb = new GPoint()
                {
                    x = x1,
                    y = y1
                };
                return new LineTestQuery()
                {
                    bounds = bounds,
                    pta = pta,
                    ptb = ptb,
                    pts = pinnedLine.AddrOfPinnedObject(),
                    size = (UIntPtr)_line.Length
                };
            }
            catch { }
            // Reached only after a swallowed exception; the default query has a zero pts pointer
            // and size 0.
            return default(LineTestQuery);
        }

    }
}
