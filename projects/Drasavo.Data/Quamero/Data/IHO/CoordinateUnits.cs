/*
 * LatLong is fixed at 1, so EastingNorthing becomes 2 and UnitsOnChart 3 by implicit increment.
 */
namespace Quamero.Data.IHO {
    public enum CoordinateUnits {
        LatLong = 1,
        EastingNorthing,
        UnitsOnChart
    }
}
