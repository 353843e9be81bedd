/*
 * Chooses whether water level adjustment is by area or by route.
 */
namespace Quamero.SkiaUI.Utils.S100
{
    public enum WaterLevelAdjustmentMode
    {
        Area,
        Route
    }
}
