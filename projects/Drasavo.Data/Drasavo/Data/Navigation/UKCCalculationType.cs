/*
 * Chooses open-water or confined-water UKC calculation, each member with its display label.
 */
using Drasavo.Data.Utils;
using Quamero.Data.Utils;

namespace Drasavo.Data.Navigation
{
    public enum UKCCalculationType
    {
        [EnumDisplayString(DisplayString = "Open Water")]
        OpenWater,
        [EnumDisplayString(DisplayString = "Confined Water")]
        ConfindedWater
    }
}
