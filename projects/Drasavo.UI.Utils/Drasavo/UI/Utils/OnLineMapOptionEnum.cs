/*
 * Online background map choices, where None is the zero default.
 */
namespace Drasavo.UI.Utils
{
    public enum OnLineMapOptionEnum
    {
        None = 0,
        Satellite = 1,
        Ocean = 2,
    }
}
