/*
 * Internal flag for horizontal travel: right to left or left to right.
 */
namespace Drasavo.Data.Query.ClipperLib
{
    internal enum Direction { dRightToLeft, dLeftToRight };
}
