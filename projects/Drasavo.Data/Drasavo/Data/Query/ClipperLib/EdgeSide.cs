/*
 * Internal marker telling whether an edge lies on the left or the right side.
 */
namespace Drasavo.Data.Query.ClipperLib
{
    internal enum EdgeSide { esLeft, esRight };
}
