/*
 * Twelve sea-state steps from Force 1 to Force 12, each labelled "Force n" for display.
 */
using Drasavo.Data.Utils;
using Quamero.Data.Utils;

namespace Drasavo.Data.Navigation
{
    /// <summary>
    /// No member has an explicit value, so each integer is the force number minus one: Force1 is 0,
    /// Force5 is 4 and Force12 is 11. Any stored or cast values must keep that offset.
    /// </summary>
    public enum SeaState
    {
        [EnumDisplayString(DisplayString = "Force 1")]
        Force1,
        [EnumDisplayString(DisplayString = "Force 2")]
        Force2,
        [EnumDisplayString(DisplayString = "Force 3")]
        Force3,
        [EnumDisplayString(DisplayString = "Force 4")]
        Force4,
        [EnumDisplayString(DisplayString = "Force 5")]
        Force5,
        [EnumDisplayString(DisplayString = "Force 6")]
        Force6,
        [EnumDisplayString(DisplayString = "Force 7")]
        Force7,
        [EnumDisplayString(DisplayString = "Force 8")]
        Force8,
        [EnumDisplayString(DisplayString = "Force 9")]
        Force9,
        [EnumDisplayString(DisplayString = "Force 10")]
        Force10,
        [EnumDisplayString(DisplayString = "Force 11")]
        Force11,
        [EnumDisplayString(DisplayString = "Force 12")]
        Force12
    }
}
