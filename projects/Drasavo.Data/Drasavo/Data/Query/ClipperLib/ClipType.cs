/*
 * Boolean operation applied between subject and clip polygons.
 */
namespace Drasavo.Data.Query.ClipperLib
{
    public enum ClipType { ctIntersection, ctUnion, ctDifference, ctXor };
}
