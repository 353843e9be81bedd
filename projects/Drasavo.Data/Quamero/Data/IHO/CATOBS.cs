using Quamero.Data.Utils;

namespace Quamero.Data.IHO
{
    // Hazard Category
    // FLOATING (1001) has no known S-57 code.
    public enum CATOBS { [EnumDisplayString(DisplayString = "Unset")] Unset = -1, [EnumDisplayString(DisplayString = "Snag/stump")] SnagStump = 1, [EnumDisplayString(DisplayString = "Wellhead")] Wellhead = 2, [EnumDisplayString(DisplayString = "Diffuser")] Diffuser = 3, [EnumDisplayString(DisplayString = "Crib")] Crib = 4, [EnumDisplayString(DisplayString = "Fish haven")] FishHaven = 5, [EnumDisplayString(DisplayString = "Foul area")] FoulArea = 6, [EnumDisplayString(DisplayString = "Foul ground")] FoulGround = 7, [EnumDisplayString(DisplayString = "Ice boom")] IceBoom = 8, [EnumDisplayString(DisplayString = "Ground tackle")] GroundTackle = 9, [EnumDisplayString(DisplayString = "Boom")] Boom = 10, FLOATING = 1001 }
}
