/*
 * How a path's ends are closed or capped when it is offset.
 */
namespace Drasavo.Data.Query.ClipperLib
{
    public enum EndType { etClosedPolygon, etClosedLine, etOpenButt, etOpenSquare, etOpenRound };
}
