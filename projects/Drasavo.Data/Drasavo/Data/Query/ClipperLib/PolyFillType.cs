/*
 * Fill rule deciding which regions count as inside: even-odd, non-zero, positive or negative
 * winding.
 */
namespace Drasavo.Data.Query.ClipperLib
{
    public enum PolyFillType { pftEvenOdd, pftNonZero, pftPositive, pftNegative };
}
