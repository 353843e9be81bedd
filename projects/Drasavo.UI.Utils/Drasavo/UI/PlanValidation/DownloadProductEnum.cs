/*
 * Lists the chart download sources, each with a fixed integer value.
 */
namespace Drasavo.UI.PlanValidation
{
    public enum DownLoadProductEnum
    {
        AVCS = 0,
        PRIMAR = 1,        
        NOAA = 2
    }
}
