/*
 * Declares an empty class that has only a parameterless constructor and no other members.
 */
namespace Drasavo.GFS
{
    using SkiaSharp;

    public class Constants
    {
        public Constants()
        {
        }
    }
}
