/*
 * Names the cargo categories numbered 0 to 4, each with a display string from EnumDisplayString.
 * Unspecified is 0, so it is also the enum's default value.
 */
using Drasavo.Data.Utils;
using Quamero.Data.Utils;

namespace Drasavo.IO.NMEA.AIS
{
    public enum CargoCategory
    {
        [EnumDisplayString(DisplayString = "Unspecified")]//not specified
        Unspecified = 0,
        [EnumDisplayString(DisplayString = "Category A")]//Material_Cat_A
        CategoryA = 1,
        [EnumDisplayString(DisplayString = "Category B")]//Material_Cat_B 
        CategoryB = 2,
        [EnumDisplayString(DisplayString = "Category C")]//Material_Cat_C
        CategoryC = 3,
        [EnumDisplayString(DisplayString = "Category D")]//Material_Cat_D
        CategoryD = 4
    }
}
