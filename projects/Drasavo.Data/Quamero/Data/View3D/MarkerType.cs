/*
 * Kinds of 3D marker, with fixed integer values 0 to 3.
 */
namespace Quamero.Data.View3D
{
    public enum MarkerType : int
    {
        Cardinal = 0,
        LateralRed = 1,
        LateralGreen = 2,
        General = 3
    }
}
